using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// A Wrong Update Mode exception.	 <br>
	/// The SM103 is in FW update mode.
	/// </summary>
	[Preserve(AllMembers = true)]
    public class UpdateModeError : ZensaVioError
	{
		private const long serialVersionUID = -7888104351519070513L;

		public UpdateModeError(int id) : base(id)
		{
		}
		
		public override string ToString()
		{
			return "UpdateMode";
		}


		/// <summary>
		/// Code -12 matches ERROR_UPDATE_MODE. The device is in firmware update mode.
		/// </summary>
		public override int Code => -12;
    }
}
