/*
 * Listens to ZensaVio events for the vehicle load view, reacting only to session open, session
 * close and errors; fetching and the other callbacks are left empty.
 */
using System;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.VehicleLoad
{
    public class VehicleLoadViewModel : BaseViewModel , ZensaVioListener
    {
        public override void StartFetching() { }

        public override void StopFetching() { }

        public void ConnectionFailed(ZensaVioClient client) { }

        public void ConnectionEstablished(ZensaVioClient client) { }

        public void ConnectionLost(ZensaVioClient client) { }

        public void SessionOpened(ZensaVioClient client, int id)
        {   
            // Shows the connected state of the ZensaVio icon while a session is open;
            // SessionClosed clears it.
            UpdateZensavioIcon(true);
        }

        public void SessionClosed(ZensaVioClient client)
        {   
            UpdateZensavioIcon(false);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg) { }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            // Hides the loading indicator before logging the error code and passing it to the
            // shared base error handling.
            HideLoading();
            ConsoleManager.WriteLine(String.Format("Error - {0}", ex.Code));
            OnBaseError(client, ex);
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg) { }

    }
}
