/*
 * Holds fixed hexadecimal strings for requests and the responses expected back, shared as static
 * read-only fields with no other state or behavior.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    /// <summary>
    /// Tells the Xamarin linker to keep all members, so these fields survive linking.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CommandSet
    {
        public CommandSet()
        {
        }

        /// <summary>
        /// Is RESPONSE_CARD_NO followed by 00 and then only F digits.
        /// </summary>
        public static readonly string NO_CARD_INSERTED = "62FE0400FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
        public static readonly string CARD_NO = "FE04";
        /// <summary>
        /// Is CARD_NO with 62 in front.
        /// </summary>
        public static readonly string RESPONSE_CARD_NO = "62FE04";
        public static readonly string PAIRHMICLIENT = "3101F013";
        /// <summary>
        /// Differs from PAIRHMICLIENT only in its first byte, 71 instead of 31; the request and
        /// response pairs below follow the same pattern.
        /// </summary>
        public static readonly string RESPONSE_PAIRHMICLIENT = "7101F013";
        public static readonly string RESPONSE_DTCO_TIMESTAMP = "62F90B";
        public static readonly string RESPONSE_PAIRHMI_COMMAND = "7101F014";
        public static readonly string GETRHMISESSIONSTATUS_REQUEST = "3103F011";
        public static readonly string GETRHMISESSIONSTATUS_RESPONSE = "7103F011";
        public static readonly string OPENRHMI_SESSION_REQUEST = "3101F011";
        public static readonly string OPENHMI_SESSION_RESPONSE = "7101F011";
        public static readonly string CloseRHMISession = "3101F012";
        public static readonly string CloseRHMISession_response = "7101F012";
    }
}
