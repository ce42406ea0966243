using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace TachoGraphApp.Tests
{
    /// <summary>A run of the program against FleetServer (and the device stand-in), each with its
    /// own folders.</summary>
    sealed class OnlineRun : IDisposable
    {
        public readonly string ServerData = Path.Combine(Path.GetTempPath(), "fleettest-" + Guid.NewGuid().ToString("N"));
        public readonly StandIn Server;
        public readonly StandIn Device;
        public readonly AppHost App;

        public OnlineRun(bool device = false, string settings = null)
        {
            Server = StandIn.FleetServer(ServerData, settings);
            Device = device ? StandIn.Device() : null;
            var hosts = ("TACHO_HOSTS", Server.Hosts);
            App = device ? AppHost.AtDashboard(hosts, ("ZENSAVIO_DEVICES", "ZensaVio 1=127.0.0.1:" + Device.Port)) : AppHost.AtDashboard(hosts);
        }

        /// <summary>The side menu's login/logout button leads to LoginView.</summary>
        public void OpenLogin()
        {
            App.Tap("toolbar: menu");
            App.Tap("button: Logout");
            App.WaitFor("=== LoginView");
        }

        public void SignIn(string password)
        {
            App.Send($"type {App.Line("entry [Account]")} DEMOFLEET");
            App.Send($"type {App.Line("entry [User name]")} driver1");
            App.Send($"type {App.Line("entry [Password]")} {password}");
            if (App.Output.Substring(App.Output.LastIndexOf("=== LoginView")).Contains("(ic_checkbox)"))
                App.Tap("(ic_checkbox)");
            App.Tap("button: Sign in");
        }

        public void Dispose()
        {
            App.Dispose();
            Device?.Dispose();
            Server.Dispose();
            Directory.Delete(ServerData, true);
        }
    }

    public class LoginTests
    {
        [Fact]
        public void EmptyFieldsAndAWrongPasswordAreRefusedTheAccountLogsInLogoutAndSkipGoOffline()
        {
            using (var run = new OnlineRun())
            {
                var app = run.App;
                run.OpenLogin();
                app.Tap("button: Sign in");
                app.WaitFor("message: Please enter the account.");
                app.Send("answer 1");

                run.SignIn("wrongpass");
                app.WaitFor("message: Wrong user name or password.");
                run.Server.WaitFor("LoginFleetApp -> 200 {\"flag\":0");
                app.Send("answer 1");

                run.SignIn("drive123");
                var dashboard = app.WaitFor("tap: Reminder");
                Assert.Contains("tap: Card download", dashboard);
                Assert.Contains("tap: Vehicle check", dashboard);
                Assert.Contains("tap: Vehicle load", dashboard);

                run.OpenLogin();
                app.Tap("button: Skip login");
                Assert.DoesNotContain("tap: Vehicle check", app.WaitFor("tap: Reminder"));
            }
        }
    }

    public class CardUploadTests
    {
        [Fact]
        public void TheCardFileReadFromTheDtcoReachesTheServerUnchanged()
        {
            using (var run = new OnlineRun(device: true))
            {
                var app = run.App;
                run.OpenLogin();
                run.SignIn("drive123");
                app.WaitFor("tap: Card download");

                ZensaVio.Connect(app);
                // The back office does not know the DTCO's vehicle yet: it is added.
                app.WaitFor("message: Add this VRN?", 90);
                app.Send("answer 1");
                app.WaitFor("=== PairDriverCardView");
                var token = run.Device.WaitFor("DTCO display: pairing token").Split(' ').Last();
                app.Send($"type {app.Line("entry:")} {token}");
                app.Tap("button: Pair");
                app.WaitFor("message: Remote session opened.");
                app.Send("answer 1");

                app.Tap("tap: Card download");
                app.Tap("button: Download");
                app.WaitFor("message: Download and upload the driver card data now?");
                app.Send("answer 1");
                app.WaitFor("message: Card download successful.", 120);

                var sha1 = run.Device.WaitFor("card download:").Split(' ').Last();
                var file = Directory.GetFiles(Path.Combine(run.ServerData, "cards")).Single();
                Assert.EndsWith(".DDD", file);
                Assert.Equal(sha1, BitConverter.ToString(SHA1.Create().ComputeHash(File.ReadAllBytes(file))).Replace("-", ""));

                // The next login answer dates the last download today: the next one is due in a week.
                app.Send("answer 1");
                app.WaitFor("label: Success");
                app.Send("back");
                Assert.Contains("label: " + DateTime.Today.AddDays(7).ToString("dd-MMM", CultureInfo.InvariantCulture), app.WaitFor("tap: Reminder"));
            }
        }
    }
}
