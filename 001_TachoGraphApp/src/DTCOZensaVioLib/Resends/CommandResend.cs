/*
 * Static fields hold a single command and its interface, priority and request type for resending.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.Resends
{
    [Preserve(AllMembers = true)]
    public class CommandResend
    {
        public static sbyte[] command;
        public static int iface;
        public static int priority;
        public static int configRequestType;
    }
}
