/*
 * Reports whether the device has working internet access, and re-raises Xamarin.Essentials
 * connectivity changes as a static event. IsConnected needs both the platform's NetworkAccess to
 * report Internet and a real HTTP request to a fixed web address to return OK.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TachoGraphApp.Utilities
{
    public class ConnectionHelper
    {
        /// <summary>
        /// Starts with an empty handler, so the delegate is never null when raised.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> OnConnectivityChanged = (a, b) => { };

        /// <summary>
        /// Runs once, before the class is first used (subscribing to OnConnectivityChanged counts),
        /// and wires the platform event to the relay below.
        /// </summary>
        static ConnectionHelper()
        {
            Connectivity.ConnectivityChanged += OnConnectivityChangedHandler;
        }

        static void OnConnectivityChangedHandler(object sender, ConnectivityChangedEventArgs e)
        {
            OnConnectivityChanged?.Invoke(sender, e);
        }

        public static async Task<bool> IsConnected()
        {
            // && short-circuits, so without Internet access the web request is never sent.
            return
              Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet &&
              await CheckNetworkConnection();
        }

        private static async Task<bool> CheckNetworkConnection()
        {
            bool bDown = false;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://www.google.com");
                request.KeepAlive = false;
                // Five-second timeout. A timeout or any other failure lands in the catch blocks,
                // where bDown stays false, so the method returns false.
                request.Timeout = 5000;
                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                        return true;

                    return false;
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.Timeout)
                    bDown = false;
            }
#pragma warning disable RCS1075 // Avoid empty catch clause that catches System.Exception.
            catch (Exception)
            {
                bDown = false;
            }
#pragma warning restore RCS1075 // Avoid empty catch clause that catches System.Exception.

            return bDown;
        }

    }
}
