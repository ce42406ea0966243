/*
 * Reports that the device is busy. It uses code -2, which is ERROR_BUSY in ZensaVioMessage.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// Busy Exception
	/// </summary>
	[Preserve(AllMembers = true)]
    public class BusyError : ZensaVioError
	{
		private const long serialVersionUID = 8346443857950362567L;

		public BusyError(int id) : base(id)
		{
		}

		public override string ToString()
		{
			return "Busy";
		}


		/// <summary>
		/// ZensaVioClient.Error can copy this value into the second data byte of an error message.
		/// </summary>
		public override int Code => -2;
    }
}
