/*
 * Reports that another ZensaVio session is already active. It uses code -8, which is
 * ERROR_OTHER_SESSION in ZensaVioMessage.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{    /// <summary>
     ///  Another Zensavio Session is Active.
     /// </summary>
    [Preserve(AllMembers = true)]
    public class OtherSessionActiveError : ZensaVioError
	{
		private const long serialVersionUID = 7704400473832212842L;


		public OtherSessionActiveError(int id) : base(id)
		{
		}


		public override string ToString()
		{
			return "Other Session Active";
		}


		/// <summary>
		/// When errors go to the listener as messages, this value is passed with Id to
		/// ZensaVioMessage.Error.
		/// </summary>
		public override int Code => -8;
    }
}
