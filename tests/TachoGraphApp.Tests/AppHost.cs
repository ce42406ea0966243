using System;
using System.Diagnostics;
using System.IO;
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
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        static string Quote(string path) => "\"" + path + "\"";

        static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "TachoGraphApp.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>Waits until text appears on the screen after the last command, and returns
        /// the screen from there.</summary>
        public string WaitFor(string text, int seconds = 60)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                var now = Output.Substring(mark);
                if (now.Contains(text))
                    return now;
                Thread.Sleep(200);
            }
            throw new Xunit.Sdk.XunitException($"\"{text}\" did not appear; the screen since the last command:\n{Output.Substring(mark)}");
        }

        /// <summary>The number of the first numbered line of the last screen that holds text.</summary>
        public int Line(string text)
        {
            var screen = Output;
            var start = screen.LastIndexOf("=== ", StringComparison.Ordinal);
            foreach (var line in screen.Substring(start).Split('\n'))
                if (line.StartsWith("[") && line.Contains(text))
                    return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
            throw new Xunit.Sdk.XunitException($"no line with \"{text}\" on the screen:\n{screen.Substring(start)}");
        }

        public void Send(string command)
        {
            mark = Output.Length;
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        /// <summary>Taps the line that holds text on the current screen.</summary>
        public void Tap(string text) => Send("tap " + Line(text));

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
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
