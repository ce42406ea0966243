// Stand-in for Xamarin.Essentials (package not usable here: its netstandard build throws).
// Connectivity: the machine's network state; a change is raised while someone listens.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static EventHandler<ConnectivityChangedEventArgs> changed;
        static Timer poll;
        static NetworkAccess last;

        /// <summary>
        /// Any non-loopback interface that is up counts as Internet; unlike the real library, this
        /// never gives Local, ConstrainedInternet or Unknown.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkAccess.Internet : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (typeof(Connectivity))
                {
                    if (changed == null)
                    {
                        last = NetworkAccess;
                        // A change is found by polling every two seconds, so it is raised up to
                        // that late.
                        poll = new Timer(_ => Check(), null, 2000, 2000);
                    }
                    changed += value;
                }
            }
            remove
            {
                lock (typeof(Connectivity))
                {
                    changed -= value;
                    if (changed == null) { poll?.Dispose(); poll = null; }
                }
            }
        }

        static void Check()
        {
            var now = NetworkAccess;
            if (now == last) return;
            last = now;
            changed?.Invoke(null, new ConnectivityChangedEventArgs(now));
        }
    }
}
