/*
 * An error for a wrong PIN that passes its id to the base class and always reports the code -13
 * and the text "WrongPin".
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
    [Preserve(AllMembers = true)]
    public class WrongPinError : ZensaVioError
    {
        /// <summary>
        /// WrongPinError
        /// </summary>
        public WrongPinError(int id)
             : base(id) { }

        private const long serialVersionUID = 5431277719767262106L;

        public override string ToString() { return "WrongPin"; }

        /// <summary>
        /// Code
        /// </summary>
        public override int Code { get => -13; }
    }
}
