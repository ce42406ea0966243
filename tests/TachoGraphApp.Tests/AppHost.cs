using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace TachoGraphApp.Tests
{
    /// <summary>
    /// Runs the program as README starts it: AndroidHost.exe launching the app's main activity,
    /// in a data folder of its own, driven through the text screen on stdin/stdout.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        public static readonly string Root = FindRoot();

        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        readonly StreamWriter log;
        int mark;

        public string DataHome { get; }

        public AppHost(string dataHome = null, params (string name, string value)[] settings)
        {
            DataHome = dataHome ?? Path.Combine(Path.GetTempPath(), "tachotest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataHome);
            var start = new ProcessStartInfo("mono", Quote(Path.Combine(Root, "stubs/Android/AndroidHost/bin/Debug/net48/AndroidHost.exe")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Root,
            };
            start.EnvironmentVariables["XDG_DATA_HOME"] = DataHome;
            foreach (var (name, value) in settings)
                start.EnvironmentVariables[name] = value;
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            // The app's device log, kept beside its data for a failing test.
            log = new StreamWriter(Path.Combine(DataHome, "app.log"), true) { AutoFlush = true };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.WriteLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Starts the program and accepts the licence, as a first start does, up to the
        /// dashboard.</summary>
        public static AppHost AtDashboard(params (string name, string value)[] settings)
        {
            var app = new AppHost(null, settings);
            app.WaitFor("=== LicenseAgreementView");
            app.Tap("button: Agree and continue");
            app.WaitFor("tap: Reminder");
            return app;
        }

        internal static string Quote(string path) => "\"" + path + "\"";

        static string FindRoot()
        {
            var dir = Path.GetDirectoryName(typeof(AppHost).Assembly.Location);
            while (dir != null && !File.Exists(Path.Combine(dir, "TachoGraphApp.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>Waits until text appears on the screen after the last command, and returns
        /// the screen from there, once the screen that holds the text is printed whole.</summary>
        public string WaitFor(string text, int seconds = 60)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                var now = Output.Substring(mark);
                int at = now.IndexOf(text, StringComparison.Ordinal);
                int Before(string s) => now.LastIndexOf(s, Math.Min(now.Length - 1, at + s.Length - 1), StringComparison.Ordinal);
                // A screen runs from its "=== " title line to a line "==="; a toast or an error
                // line stands between screens.
                if (at >= 0 && (Before("=== ") < Before("\n===\n") || now.IndexOf("\n===\n", at, StringComparison.Ordinal) >= 0))
                    return now;
                Thread.Sleep(200);
            }
            throw new Xunit.Sdk.XunitException($"\"{text}\" did not appear; the screen since the last command:\n{Output.Substring(mark)}");
        }

        /// <summary>The number of the first numbered line of the last screen that holds text,
        /// waiting for such a screen.</summary>
        public int Line(string text, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                var screen = Output;
                screen = screen.Substring(Math.Max(0, screen.LastIndexOf("=== ", StringComparison.Ordinal)));
                foreach (var line in screen.Split('\n'))
                    if (line.StartsWith("[") && line.Contains(text))
                        return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
                if (DateTime.Now > until)
                    throw new Xunit.Sdk.XunitException($"no line with \"{text}\" on the screen:\n{screen}");
                Thread.Sleep(200);
            }
        }

        public void Send(string command)
        {
            mark = Output.Length;
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        /// <summary>Taps the line that holds text on the current screen, again while the host finds
        /// another line under that number (the screen was printed anew meanwhile).</summary>
        public void Tap(string text)
        {
            for (int tries = 0; tries < 5; tries++)
            {
                var command = $"tap {Line(text)} {text}";
                var echo = "> " + command + "\n";
                Send(command);
                // The host answers a refused tap right after its echo, and prints a screen after
                // each command.
                var until = DateTime.Now.AddSeconds(30);
                string reply;
                int at;
                do
                {
                    Thread.Sleep(100);
                    reply = Output.Substring(mark);
                    at = reply.IndexOf(echo, StringComparison.Ordinal);
                }
                while ((at < 0 || reply.IndexOf("\n===\n", at, StringComparison.Ordinal) < 0) && DateTime.Now < until);
                if (!reply.Contains(echo + "! line "))
                    return;
            }
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.StandardInput.WriteLine("quit");
                    if (!process.WaitForExit(10000))
                        process.Kill();
                }
                process.WaitForExit();
            }
            catch (InvalidOperationException)
            {
            }
            lock (log)
                log.Dispose();
        }
    }

    /// <summary>
    /// A stand-in program of stubs/ (the ZensaVio device, FleetServer) run for a test on a free
    /// loopback port; its standard output is kept to wait for what it logs.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public int Port { get; }

        public StandIn(string exe, string ready, int port, params string[] args)
        {
            Port = port;
            var start = new ProcessStartInfo("mono", AppHost.Quote(Path.Combine(AppHost.Root, exe)) + " --port " + port + " " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppHost.Root,
            };
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            WaitFor(ready);
        }

        /// <summary>The ZensaVio device stand-in with a data file (path from the repository's root).</summary>
        public static StandIn Device(string data = "tests/TachoGraphApp.Tests/device-quiet.txt", int port = 0) =>
            new StandIn("stubs/ZensaVioDevice/bin/Debug/net48/ZensaVioDevice.exe", "listening on", port == 0 ? FreePort() : port, "--data " + data);

        /// <summary>FleetServer with its data in a folder of its own (and settings, if given).</summary>
        public static StandIn FleetServer(string data, string settings = null, int port = 0) =>
            new StandIn("stubs/FleetServer/bin/Debug/net48/linux-x64/FleetServer.exe", "FleetServer on", port == 0 ? FreePort() : port,
                "--data " + AppHost.Quote(data) + (settings == null ? "" : " --settings " + AppHost.Quote(settings)));

        /// <summary>TACHO_HOSTS: the host names the app calls, on this FleetServer.</summary>
        public string Hosts => string.Join(";", new[] { "www.fleetportal.example", "www.fleet-portal.example", "tachoservice.example", "www.google.com" }
            .Select(host => host + "=http://127.0.0.1:" + Port));

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>Waits for a logged line that holds text and returns the line.</summary>
        public string WaitFor(string text, int seconds = 60, int after = 0)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                var log = Output;
                int at = log.IndexOf(text, Math.Min(after, log.Length), StringComparison.Ordinal);
                if (at >= 0)
                    return log.Substring(at, (log.IndexOf('\n', at) is int end && end > at ? end : log.Length) - at).Trim();
                Thread.Sleep(200);
            }
            throw new Xunit.Sdk.XunitException($"\"{text}\" was not logged:\n{Output}");
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
