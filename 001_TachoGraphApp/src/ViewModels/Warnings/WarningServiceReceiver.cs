/*
 * Sends the warning request 3103F002 to the tachograph, after copying the last command details
 * stored by CommandResend into static fields. Units older than DTCO 2.2, or a missing client, get
 * nothing. DTCO 3 and above go through the remote HMI path, and older units get a plain K-line
 * request.
 */
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using Xamarin.Forms;
using static TachoGraphApp.Utilities.DateTimeHelper;
using static TachoGraphApp.Utilities.ZensavioUtilities.CommandSet;
using static TachoGraphApp.Utilities.ZensavioUtilities.HMIPerformance;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.Localisation;
using static TachoGraphApp.Utilities.CommandCreator;

namespace TachoGraphApp.ViewModels.Warnings
{
    public class WarningServiceReceiver : BaseViewModel
    {
        string replyData;
        public static sbyte[] command;
        public static int configRequestType;
        public static int iface;
        public static int priority;

        public void ExecuteWarningCommand()
        {
            replyData = string.Empty;
            metaData = Utilities.ZensavioUtilities.SessionMetaData.GetInstance();
            // Takes the CommandResend values into this class's static fields on every call.
            command = CommandResend.command;
            configRequestType = CommandResend.configRequestType;
            iface = CommandResend.iface;
            priority = CommandResend.priority;
            if (App.SlClient != null && PreferencesUtil.DTCOVersion >= Utilities.DTCOUtilities.DTCOConstants.DTCO_2_2)
            {
                if (Utilities.DTCOUtilities.DTCOHelper.IsDTCO3AndAbove())
                {
                    if (PreferencesUtil.IsHMISessionEnabled)
                    {
                        // On DTCO 3 and above the request is built only when HMI sessions are
                        // enabled and the cached HMI timestamp is usable at the current Unix time
                        // in milliseconds; otherwise nothing is sent.
                        if (HMIPerformance.GetInstance().IsTimeStampUsable(CurrentUnixTimeMillis()))
                        {
                            FormCommand("3103F002",
                                true, HMIPerformance.GetInstance().GetTimeStamp());
                        }
                    }
                }
                else
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3103F002")));
                }
            }
        }

        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
