// Stand-in for the ZensaVio Bluetooth adapter with a DTCO tachograph behind it. The app's
// Bluetooth stand-in opens a TCP connection to this program where a real phone would open the
// RFCOMM serial link, and passes the bytes both ways unchanged. One connection is served at a
// time; the DTCO state (cards, pairings, activities, clock) lives on across connections.
// Usage: mono ZensaVioDevice.exe --port 47001 --data device.txt [--pairings FILE]
// (--pairings: the file where the DTCO keeps its card pairings, so that they outlive the program.)
// Each frame is logged in hex on stdout. The program ends on SIGTERM, on a "quit" line, or at the
// end of its standard input unless that is /dev/null (so it can run in the background).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ZensaVioDevice
{
    public static class Program
    {
        static readonly object logLock = new object();

        public static int Main(string[] args)
        {
            int port = 0;
            string data = null, pairings = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--pairings") pairings = args[++i];
            }
            if (port <= 0 || data == null)
            {
                Console.Error.WriteLine("usage: ZensaVioDevice.exe --port PORT --data FILE");
                return 2;
            }

            var dtco = new Dtco(new DeviceData(data), pairings);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Log($"listening on 127.0.0.1:{port}, data {data}");
            WatchStdin();
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    Log("app connected");
                    try
                    {
                        new Adapter(dtco).Serve(client.GetStream());
                    }
                    catch (Exception e)
                    {
                        Log("connection error: " + e.Message);
                    }
                    Log("app disconnected");
                }
            }
        }

        [DllImport("libc")]
        static extern long readlink(string path, byte[] buf, ulong size);

        static void WatchStdin()
        {
            var buf = new byte[256];
            long n = readlink("/proc/self/fd/0", buf, (ulong)buf.Length);
            bool devNull = n > 0 && Encoding.ASCII.GetString(buf, 0, (int)n) == "/dev/null";
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
                {
                }
                if (line != null || !devNull)
                {
                    Log("quit or end of stdin, exiting");
                    Environment.Exit(0);
                }
            }) { IsBackground = true }.Start();
        }

        public static void Log(string text)
        {
            lock (logLock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
            }
        }

        public static void Log(string what, byte[] frame) => Log(what + " " + Hex(frame, " "));

        public static string Hex(byte[] b, string sep = "") => string.Join(sep, b.Select(x => x.ToString("X2")));
    }
}
