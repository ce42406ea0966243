/*
 * Reports a wrong session token with code -6, which is ERROR_INVALID_TOKEN. The device sends it
 * when a message header carries the wrong token.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// An Invalid Token Exception.
	/// </summary>
	[Preserve(AllMembers = true)]
    public class InvalidTokenError : ZensaVioError
	{
		private const long serialVersionUID = 7124547112441016978L;

		public InvalidTokenError(int id) : base(id)
		{
		}

		
		public override string ToString()
		{
			return "InvalidToken";
		}


		public override int Code => -6;
    }
}
