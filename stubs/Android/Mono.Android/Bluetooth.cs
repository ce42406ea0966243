// Stand-in for Android.Bluetooth: the phone's adapter and the devices in range. Devices come from the
// setting ZENSAVIO_DEVICES ("name=host:port;..."); a device is in range while its port accepts TCP
// connections. Its address is made from its name and port. Bonds are kept in a file under
// LocalApplicationData/Android, so a later start still sees them. An RFCOMM socket is a TCP
// connection to the device's port passing raw bytes; the ACL broadcasts follow the link.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    public enum Bond { None = 10, Bonding = 11, Bonded = 12 }

    public enum ProfileType { Headset = 1, A2dp = 2, Gatt = 7 }

    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";

        /// <summary>How long an inquiry runs, as on phones.</summary>
        const int DiscoveryMillis = 12000;

        /// <summary>How long after the inquiry starts the devices in range answer it, as on phones.</summary>
        const int AnswerMillis = 5000;

        static readonly object gate = new object();
        bool enabled = true;
        bool discovering;
        int discoveryRun;

        BluetoothAdapter() { }

        /// <summary>
        /// This stub always gives an adapter. On Android, DefaultAdapter is null on a device that
        /// has no Bluetooth.
        /// </summary>
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled { get { lock (gate) return enabled; } }
        public bool IsDiscovering { get { lock (gate) return discovering; } }

        /// <summary>
        /// Enable and Disable take effect at once in this stub and broadcast no adapter state
        /// change. On Android, turning the adapter on or off runs asynchronously and is announced
        /// with BluetoothAdapter.ActionStateChanged.
        /// </summary>
        public bool Enable() { lock (gate) enabled = true; return true; }

        public bool Disable()
        {
            CancelDiscovery();
            lock (gate) enabled = false;
            return true;
        }

        public ICollection<BluetoothDevice> BondedDevices =>
            IsEnabled ? BluetoothDevice.All().Where(d => d.BondState == Bond.Bonded).ToList() : new List<BluetoothDevice>();

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$"))
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            return BluetoothDevice.Get(address);
        }

        /// <summary>
        /// In this stub every profile reads as Disconnected, even while a socket to a device is
        /// connected. On Android the call reports the profile's real connection state.
        /// </summary>
        public ProfileState GetProfileConnectionState(ProfileType profile) => ProfileState.Disconnected;

        /// <summary>Starts an inquiry: ActionFound for each device in range after about 5 s,
        /// ActionDiscoveryFinished after about 12 s.</summary>
        public bool StartDiscovery()
        {
            int run;
            lock (gate)
            {
                if (!enabled) return false;
                if (discovering) return true;
                discovering = true;
                run = ++discoveryRun;
            }
            Broadcasts.Send(new Intent(ActionDiscoveryStarted));
            new Thread(() =>
            {
                long start = SystemClock.UptimeMillis(), end = start + DiscoveryMillis;
                while (Running(run) && SystemClock.UptimeMillis() < start + AnswerMillis) Thread.Sleep(100);
                foreach (var device in BluetoothDevice.All().Where(d => d.Endpoint != null))
                {
                    if (!Running(run)) return;
                    if (!device.InRange()) continue;
                    // In this stub, ActionFound carries only ExtraDevice and ExtraName, and every
                    // device in range is reported in one burst about 5 s after the start. On
                    // Android the intent also carries ExtraClass, and ExtraRssi when it is known,
                    // and devices arrive one by one as they answer the inquiry.
                    var found = new Intent(BluetoothDevice.ActionFound);
                    found.PutExtra(BluetoothDevice.ExtraDevice, device);
                    found.PutExtra(BluetoothDevice.ExtraName, device.Name);
                    Broadcasts.Send(found);
                }
                while (Running(run) && SystemClock.UptimeMillis() < end) Thread.Sleep(100);
                lock (gate)
                {
                    if (run != discoveryRun || !discovering) return;
                    discovering = false;
                }
                Broadcasts.Send(new Intent(ActionDiscoveryFinished));
            }) { IsBackground = true, Name = "BluetoothDiscovery" }.Start();
            return true;
        }

        bool Running(int run) { lock (gate) return discovering && run == discoveryRun; }

        public bool CancelDiscovery()
        {
            lock (gate)
            {
                if (!discovering) return true;
                discovering = false;
                discoveryRun++;
            }
            Broadcasts.Send(new Intent(ActionDiscoveryFinished));
            return true;
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ActionAclConnected = "android.bluetooth.device.action.ACL_CONNECTED";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraName = "android.bluetooth.device.extra.NAME";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";

        static readonly Dictionary<string, BluetoothDevice> devices = new Dictionary<string, BluetoothDevice>();
        static HashSet<string> bonds;
        bool bonding;
        int links;

        BluetoothDevice(string address, string name, string host, int port)
        {
            Address = address;
            Name = name;
            if (host != null) Endpoint = (host, port);
        }

        public string Address { get; }
        public string Name { get; }
        internal (string Host, int Port)? Endpoint { get; }

        static string BondsFile => Path.Combine(Package.HostDir, "bluetooth-bonds");

        /// <summary>The devices of ZENSAVIO_DEVICES, with addresses 00:80:hh:hh:pp:pp (hash of the name, port).</summary>
        internal static List<BluetoothDevice> All()
        {
            lock (devices)
            {
                if (bonds == null)
                {
                    bonds = new HashSet<string>(File.Exists(BondsFile) ? File.ReadAllLines(BondsFile).Where(l => l.Trim() != "") : new string[0]);
                    foreach (var entry in (Environment.GetEnvironmentVariable("ZENSAVIO_DEVICES") ?? "").Split(';'))
                    {
                        var m = Regex.Match(entry.Trim(), @"^(.+)=(.+):(\d+)$");
                        if (!m.Success) continue;
                        int port = int.Parse(m.Groups[3].Value);
                        uint hash = 2166136261;
                        foreach (char c in m.Groups[1].Value) hash = (hash ^ c) * 16777619;
                        var address = string.Join(":", new[] { 0, 0x80, (int)(hash >> 8) & 0xFF, (int)hash & 0xFF, port >> 8, port & 0xFF }.Select(b => b.ToString("X2")));
                        devices[address] = new BluetoothDevice(address, m.Groups[1].Value, m.Groups[2].Value, port);
                    }
                }
                return devices.Values.ToList();
            }
        }

        internal static BluetoothDevice Get(string address)
        {
            All();
            lock (devices)
            {
                if (!devices.TryGetValue(address, out var device))
                    devices[address] = device = new BluetoothDevice(address, null, null, 0);
                return device;
            }
        }

        public Bond BondState
        {
            get
            {
                All();
                lock (devices) return bonding ? Bond.Bonding : bonds.Contains(Address) ? Bond.Bonded : Bond.None;
            }
        }

        internal bool InRange()
        {
            if (Endpoint == null || !BluetoothAdapter.DefaultAdapter.IsEnabled) return false;
            try
            {
                using (var probe = new TcpClient())
                    return probe.ConnectAsync(Endpoint.Value.Host, Endpoint.Value.Port).Wait(1000) && probe.Connected;
            }
            catch (Exception) { return false; }
        }

        /// <summary>Starts pairing; it succeeds if the device is in range. The bond state changes are broadcast.</summary>
        public bool CreateBond()
        {
            lock (devices)
            {
                if (!BluetoothAdapter.DefaultAdapter.IsEnabled || bonding || bonds.Contains(Address)) return false;
                bonding = true;
            }
            SendBondState(Bond.Bonding, Bond.None);
            // In this stub no pairing exchange takes place: the bond is made whenever the device
            // accepts a TCP connection half a second later, and no PIN or confirmation is ever
            // asked for. On Android, bonding runs the pairing protocol, which can ask the user to
            // confirm or enter a PIN.
            new Thread(() =>
            {
                Thread.Sleep(500);
                bool paired = InRange();
                lock (devices)
                {
                    bonding = false;
                    if (paired)
                    {
                        bonds.Add(Address);
                        File.WriteAllLines(BondsFile, bonds);
                    }
                }
                SendBondState(paired ? Bond.Bonded : Bond.None, Bond.Bonding);
            }) { IsBackground = true, Name = "BluetoothBond" }.Start();
            return true;
        }

        void SendBondState(Bond state, Bond previous)
        {
            var intent = new Intent(ActionBondStateChanged);
            intent.PutExtra(ExtraDevice, this);
            intent.PutExtra(ExtraBondState, (int)state);
            intent.PutExtra(ExtraPreviousBondState, (int)previous);
            Broadcasts.Send(intent);
        }

        /// <summary>
        /// The UUID is ignored in this stub: Connect opens a TCP connection straight to the
        /// device's port. On Android the UUID is used for an SDP lookup of the RFCOMM channel when
        /// the socket connects.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);

        internal void LinkUp()
        {
            bool first;
            lock (devices) first = links++ == 0;
            if (first) SendAcl(ActionAclConnected);
        }

        /// <summary>The last connection ended: the ACL link drops at once when the device went away, a moment later when closed here.</summary>
        internal void LinkDown(bool remote)
        {
            lock (devices) if (--links > 0) return;
            new Timer(_ =>
            {
                lock (devices) if (links > 0) return;
                SendAcl(ActionAclDisconnected);
            }, null, remote ? 0 : 1000, Timeout.Infinite);
        }

        void SendAcl(string action)
        {
            var intent = new Intent(action);
            intent.PutExtra(ExtraDevice, this);
            Broadcasts.Send(intent);
        }

        public override string ToString() => Address;
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        readonly object gate = new object();
        TcpClient client;
        NetworkStream stream;
        bool connected, closed, linked;

        internal BluetoothSocket(BluetoothDevice device) { RemoteDevice = device; }

        public BluetoothDevice RemoteDevice { get; }

        /// <summary>True from Connect until Close, as on Android (a link lost shows as IOException on read/write).</summary>
        public bool IsConnected { get { lock (gate) return connected; } }

        public Stream InputStream { get; private set; }
        public Stream OutputStream { get; private set; }

        public void Connect()
        {
            var endpoint = RemoteDevice.Endpoint;
            var tcp = new TcpClient { NoDelay = true };
            lock (gate)
            {
                if (closed) throw new Java.IO.IOException("socket closed");
                client = tcp;
            }
            try
            {
                if (endpoint == null || !BluetoothAdapter.DefaultAdapter.IsEnabled) throw new SocketException();
                tcp.Connect(endpoint.Value.Host, endpoint.Value.Port);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                tcp.Close();
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1", e);
            }
            lock (gate)
            {
                if (closed) { tcp.Close(); throw new Java.IO.IOException("socket closed"); }
                stream = tcp.GetStream();
                connected = linked = true;
                InputStream = new Input(this);
                OutputStream = new Output(this);
            }
            RemoteDevice.LinkUp();
        }

        public void Close()
        {
            bool wasLinked;
            lock (gate)
            {
                if (closed) return;
                closed = true;
                connected = false;
                wasLinked = linked;
                linked = false;
            }
            client?.Close();
            if (wasLinked) RemoteDevice.LinkDown(false);
        }

        protected override void Dispose(bool disposing) => Close();

        Java.IO.IOException Lost(string message, Exception cause = null)
        {
            bool wasLinked;
            lock (gate) { wasLinked = linked; linked = false; }
            if (wasLinked) RemoteDevice.LinkDown(true);
            return new Java.IO.IOException(message, cause);
        }

        NetworkStream Open()
        {
            lock (gate)
            {
                if (closed) throw new Java.IO.IOException("socket closed");
                return stream;
            }
        }

        internal int Available()
        {
            lock (gate) return closed || stream == null ? 0 : client.Available;
        }

        sealed class Input : Stream
        {
            readonly BluetoothSocket socket;
            public Input(BluetoothSocket socket) { this.socket = socket; }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (count == 0) return 0;
                var s = socket.Open();
                int n;
                try { n = s.Read(buffer, offset, count); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { throw socket.Lost("bt socket closed, read return: -1", e); }
                if (n == 0) throw socket.Lost("bt socket closed, read return: -1");
                return n;
            }

            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            protected override void Dispose(bool disposing) => socket.Close();
            internal int Available => socket.Available();
        }

        sealed class Output : Stream
        {
            readonly BluetoothSocket socket;
            public Output(BluetoothSocket socket) { this.socket = socket; }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override void Write(byte[] buffer, int offset, int count)
            {
                var s = socket.Open();
                try { s.Write(buffer, offset, count); }
                // As Android's stream wrapper does, the Java exception reaches the caller as System.IO's.
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { throw new IOException("Broken pipe", socket.Lost("Broken pipe", e)); }
            }

            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            protected override void Dispose(bool disposing) => socket.Close();
        }

        internal static int AvailableOf(Stream stream) => stream is Input input ? input.Available : 0;
    }

    public static class BluetoothStreamExtensions
    {
        /// <summary>Whether bytes can be read without blocking (InputStream.available() > 0).</summary>
        public static bool IsDataAvailable(this Stream stream) =>
            BluetoothSocket.AvailableOf(stream) > 0 || (stream != null && stream.CanSeek && stream.Position < stream.Length);
    }
}
