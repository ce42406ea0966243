/*
 * Carries one settable string, ReplyData, with no validation or behaviour.
 */
namespace TachoGraphApp.Messages
{
    public class ConnectionUpdate
    {
        public string ReplyData { get; set; }
    }
}
