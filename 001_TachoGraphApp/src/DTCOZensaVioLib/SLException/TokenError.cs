/*
 * Reports a token error with code -7, which is ERROR_TOKEN_ERROR. It is a separate type from
 * InvalidTokenError, which uses -6.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// An Invalid Token Exception .
	/// </summary>
	[Preserve(AllMembers = true)]
    public  class TokenError : ZensaVioError
	{
		private const long serialVersionUID = -2454770127338330405L;

		public TokenError(int id) : base(id)
		{
		}

		
		public override string ToString()
		{
			return "Token Error";
		}

		public override int Code => -7;
    }
}
