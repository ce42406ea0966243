using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// A Resend message Block exception  <br>
	/// Identification error for re-send message The ZensaVio message has been
	/// resended (ACK has not been received by LP) and the message itself
	/// contains a wrong ID value.
	/// </summary>
	[Preserve(AllMembers = true)]
    public class ResendBlockError : ZensaVioError
	{
		private const long serialVersionUID = -5454744643468354949L;

		public ResendBlockError(int id) : base(id)
		{
		}

		
		public override string ToString()
		{
			return "ResendBlock";
		}


		/// <summary>
		/// Code -9 matches ERROR_RESEND_BLOCK. A resent message carried a wrong ID value.
		/// </summary>
		public override int Code => -9;
    }
}
