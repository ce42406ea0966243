namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// Buffer Overflow Exception  <br>
	/// Thrown when the length of the received answer is greater than the expected length.
	/// </summary>
    public class BufferOverflowError : ZensaVioError
	{
		/// <summary>
		/// Code -4 matches ERROR_BUFFER_OVERFLOW in ZensaVioMessage.
		/// </summary>
		private const long serialVersionUID = 3143767906017579035L;


		public BufferOverflowError(int id) : base(id)
		{

		}


		public override string ToString()
		{
			return "BufferOverflow";
		}


		/// <summary>
		/// The answer was longer than the expected length.
		/// </summary>
		public override int Code => -4;
    }
}
