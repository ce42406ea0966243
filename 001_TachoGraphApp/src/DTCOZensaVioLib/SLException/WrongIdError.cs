/*
 * Reports a wrong ID with code -10, which is ERROR_WRONG_ID. Id holds the value the constructor
 * passed to ZensaVioError.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// Wrong ID exception 
	/// </summary>
	[Preserve(AllMembers = true)]
    public  class WrongIdError : ZensaVioError
	{
		private const long serialVersionUID = -6824608391977842966L;

		public WrongIdError(int id) : base(id)
		{
		}


		public override string ToString()
		{
			return "WrongId";
		}


		public override int Code => -10;
    }
}
