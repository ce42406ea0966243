/*
 * Holds process-wide, writable static settings for a remote download server and a device. They
 * start as null, except the port, which is kept as text and starts as "0".
 */
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    [Preserve(AllMembers = true)]
    public class RemoteDownloadService
    {
        public RemoteDownloadService()
        {

        }

        public static string RDSSERVER = null;

        public static string RDSPORT = "0";

        public static string ACCOUNT_NAME = null;

        public static string ZensaVioAddress = null;

        public static string ZensaVioPin = null;

    }
}
