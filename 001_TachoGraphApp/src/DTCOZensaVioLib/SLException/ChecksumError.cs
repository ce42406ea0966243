using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// A Checksum error exception, thrown when the checksum value at the end
	///  of the received data set does not match the calculated checksum.
	/// </summary>
	[Preserve(AllMembers = true)]
    public class ChecksumError : ZensaVioError
	{
		private const long serialVersionUID = -2812775333916461052L;

		/// <summary>
		///The default constructor.
		/// </summary>
		/// <param name="id"></param>
		public ChecksumError(int id) : base(id)
		{
		}


		public override string ToString()
		{
			return "ChecksumError";
		}


		/// <summary>
		/// The code is -5, the same as TransmissionError and ERROR_TRANSMISSION_ERROR. The two
		/// types cannot be told apart by Code, only by their runtime type.
		/// </summary>
		public override int Code => -5;
    }
}
