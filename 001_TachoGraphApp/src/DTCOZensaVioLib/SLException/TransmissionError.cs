/*
 * Reports a transmission error with code -5, which is ERROR_TRANSMISSION_ERROR in ZensaVioMessage.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// Transmission Error Exception.
	/// </summary>
	[Preserve(AllMembers = true)]
    public class TransmissionError : ZensaVioError
	{
		private const long serialVersionUID = -5245103793520892490L;

		public TransmissionError(int id) : base(id)
		{
		}

		
		public override string ToString()
		{
			return "TransmissionError";
		}


		/// <summary>
		/// ChecksumError also returns -5, so the code alone does not tell the two errors apart.
		/// </summary>
		public override int Code => -5;
    }
}
