// AndroidHost.exe, the launcher of the host (Android) stand-in: loads the app assembly (argument, or
// the newest 002_TachoGraphAppDroid/bin/**/TachoGraphApp.Droid.dll), starts its Application, launches
// the [Activity(MainLauncher = true)] activity (OnCreate, OnStart, OnPostCreate, OnResume) and runs
// the main looper on this thread. Standard input takes the commands of the text screen (Screen.cs):
// tap N, hold N, type N text, answer N, back, show, quit. End of input quits.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            var path = args.Length > 0 ? Path.GetFullPath(args[0]) : DefaultApp();
            if (path == null || !File.Exists(path))
            {
                Console.Error.WriteLine("usage: mono AndroidHost.exe [path/to/TachoGraphApp.Droid.dll]  (not found: " + path + ")");
                return 2;
            }
            var dir = Path.GetDirectoryName(path);
            // The app's debug output is the device log (logcat): standard error.
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(Console.Error));
            System.Diagnostics.Trace.AutoFlush = true;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var name = new AssemblyName(e.Name).Name;
                var file = new[] { ".dll", ".exe" }.Select(x => Path.Combine(dir, name + x)).FirstOrDefault(File.Exists);
                return file == null ? null : Assembly.LoadFrom(file);
            };
            Environment.CurrentDirectory = dir;
            Host.Run(Assembly.LoadFrom(path));
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }

        /// <summary>The newest Droid build of the checkout this host was built in.</summary>
        static string DefaultApp()
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                var bin = Path.Combine(d.FullName, "002_TachoGraphAppDroid", "bin");
                if (Directory.Exists(bin))
                    return Directory.GetFiles(bin, "TachoGraphApp.Droid.dll", SearchOption.AllDirectories)
                        .OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault() ?? Path.Combine(bin, "TachoGraphApp.Droid.dll");
            }
            return null;
        }
    }

    static class Host
    {
        public static void Run(Assembly app)
        {
            Looper.PrepareMainLooper();
            var main = new Handler(Looper.MainLooper);
            var screen = new Screen();
            ActivityThread.Start(app);
            var launcher = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("no [Activity(MainLauncher = true)] in " + app.GetName().Name);
            ActivityThread.Finished += () =>
            {
                Console.WriteLine("[activity] finished");
                Looper.MainLooper.Quit();
            };
            main.Post(() => ActivityThread.Launch(launcher, new Intent(Android.App.Application.Context, launcher) { Action = "android.intent.action.MAIN" }));
            Action poll = null;
            poll = () =>
            {
                screen.Print(false);
                main.PostDelayed(poll, 200);
            };
            main.PostDelayed(poll, 200);
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    var command = line.Trim();
                    if (command == "") continue;
                    main.Post(() => screen.Command(command));
                    if (command == "quit") return;
                }
                main.Post(() => Looper.MainLooper.Quit());
            }) { IsBackground = true, Name = "stdin" }.Start();
            Looper.Loop();
        }
    }
}
