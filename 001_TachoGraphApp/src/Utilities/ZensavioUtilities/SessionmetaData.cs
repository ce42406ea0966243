/*
 * Lazily creates one shared holder for the current session's id, card number and VRN. Because
 * instance is public, setting it to null makes the next GetInstance start empty.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    [Preserve(AllMembers = true)]
    public class SessionMetaData
    {
        public static SessionMetaData instance;
        public static SessionMetaData GetInstance()
        {
            if (instance == null)
            {
                instance = new SessionMetaData();
            }
            return instance;
        }
        public string SessionId { get; set; }
        public string CardNumber { get; set; }
        public string VRN { get; set; }
    }
}
