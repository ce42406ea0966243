/*
 * End-to-end tests that run the app through the AppHost text interface against a local FleetServer
 * process and, when asked, a StandIn device. They send commands such as "type", "tap", "answer",
 * "show" and "back", then wait for lines on the app's screen or in the server's log. OnlineRun
 * ties the processes to a fresh temporary server data folder. It starts the server first because
 * the app needs the server's Hosts, and Dispose stops everything before deleting the folder. Each
 * test is one ordered script in which every WaitFor holds back the next step until the app or
 * server has reached the expected state.
 */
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
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) gives each run its own folder, so
        /// runs never share server files.
        /// </summary>
        public readonly string ServerData = Path.Combine(Path.GetTempPath(), "fleettest-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Not readonly: a test may dispose the server and start a new one on the same port and
        /// folder, and Dispose then stops that replacement.
        /// </summary>
        public StandIn Server;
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
            // The Logout button is the way to LoginView even when nobody is signed in. The runs
            // start at the dashboard, so the first OpenLogin takes this route too.
            App.Tap("toolbar: menu");
            App.Tap("button: Logout");
            App.WaitFor("=== LoginView");
        }

        public void SignIn(string password)
        {
            // App.Line gives the position of the labelled entry's line on the current screen, and
            // the "type" command addresses the field by that position.
            App.Send($"type {App.Line("entry [Account]")} DEMOFLEET");
            App.Send($"type {App.Line("entry [User name]")} driver1");
            App.Send($"type {App.Line("entry [Password]")} {password}");
            // The checkbox is tapped only when the login screen lists it, so SignIn works whether
            // or not it is shown.
            if (App.WaitFor("=== LoginView").Contains("(ic_checkbox)"))
                App.Tap("(ic_checkbox)");
            App.Tap("button: Sign in");
        }

        /// <summary>Logs in and connects the device; the back office adds the DTCO's vehicle it does not know yet.</summary>
        public void SignInAndConnect()
        {
            OpenLogin();
            SignIn("drive123");
            // The "Card download" tile appears on the signed-in dashboard, so waiting for it makes
            // sure the login has finished before connecting.
            App.WaitFor("tap: Card download");
            ZensaVio.Connect(App);
            // The 90 s timeout covers the scan and the connection; "answer 1" picks the dialog's
            // first button.
            App.WaitFor("message: Add this VRN?", 90);
            App.Send("answer 1");
        }

        public void Dispose()
        {
            // Teardown order: the app first, then the device if there is one, then the server. The
            // data folder is deleted recursively only after the server that writes to it has been
            // disposed.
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
                // With every field empty, the account message comes first; "answer 1" closes it.
                app.Tap("button: Sign in");
                app.WaitFor("message: Please enter the account.");
                app.Send("answer 1");

                run.SignIn("wrongpass");
                app.WaitFor("message: Wrong user name or password.");
                // Checking the server log as well shows that the refusal came from the server's
                // reply (flag 0), not from a check inside the app.
                run.Server.WaitFor("LoginFleetApp -> 200 {\"flag\":0");
                app.Send("answer 1");

                run.SignIn("drive123");
                // "tap: Reminder" is the tests' sign that the dashboard is fully listed. The
                // signed-in tiles are then checked in that same screen text.
                var dashboard = app.WaitFor("tap: Reminder");
                Assert.Contains("tap: Card download", dashboard);
                Assert.Contains("tap: Vehicle check", dashboard);
                Assert.Contains("tap: Vehicle load", dashboard);

                run.OpenLogin();
                app.Tap("button: Skip login");
                // After Skip login the dashboard lacks Vehicle check, which shows the account-only
                // tiles are gone.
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
                run.SignInAndConnect();
                ZensaVio.PairCard(app, run.Device);

                app.Tap("tap: Card download");
                app.Tap("button: Download");
                app.WaitFor("message: Download and upload the driver card data now?");
                app.Send("answer 1");
                // The 120 s timeout covers both the card read and the upload.
                app.WaitFor("message: Card download successful.", 120);

                // The device logs the downloaded file's SHA-1 as the last word of its "card
                // download:" line. BitConverter.ToString gives "AB-CD-…", so the hyphens are
                // removed before the two values are compared.
                var sha1 = run.Device.WaitFor("card download:").Split(' ').Last();
                // Single() fails the test if the upload left no file, or more than one, in the
                // server's cards folder.
                var file = Directory.GetFiles(Path.Combine(run.ServerData, "cards")).Single();
                Assert.EndsWith(".DDD", file);
                Assert.Equal(sha1, BitConverter.ToString(SHA1.Create().ComputeHash(File.ReadAllBytes(file))).Replace("-", ""));

                // The next login answer dates the last download today: the next one is due in a week.
                app.Send("answer 1");
                app.WaitFor("label: Success");
                app.Send("back");
                // The reminder label is expected to show today plus seven days, formatted "dd-MMM"
                // in the invariant culture.
                Assert.Contains("label: " + DateTime.Today.AddDays(7).ToString("dd-MMM", CultureInfo.InvariantCulture), app.WaitFor("tap: Reminder"));
            }
        }
    }

    public class VehicleCheckTests
    {
        static void SearchVrn(AppHost app)
        {
            // Enters the registration and waits until the checklist with its Tyres item is shown.
            app.Send($"type {app.Line("entry [VRN]")} B-TG 1234");
            app.Tap("button: Search VRN");
            app.WaitFor("tap: Tyres");
        }

        [Fact]
        public void ACheckWithCommentAndPhotoIsSentOneMadeOfflineIsQueuedAndTheHistoryListsBoth()
        {
            using (var run = new OnlineRun())
            {
                var app = run.App;
                run.OpenLogin();
                run.SignIn("drive123");
                app.Tap("tap: Vehicle check");
                SearchVrn(app);
                app.Tap("tap: Tyres");
                app.Tap("button: OK");
                app.WaitFor("tap: Tread depth | Warning");
                app.Tap("button: Add comment");
                app.Send($"type {app.Line("editor:")} Front left tyre worn");
                app.Tap("button: Upload photo");
                app.WaitFor("button: Delete");
                app.Tap("button: Save");
                // The entry whose line still reads "0" receives 123456; the history later shows
                // this value as a label.
                app.Send($"type {app.Line("entry: 0")} 123456");
                app.Tap("button: Save");
                app.Tap("button: Send check list");
                app.WaitFor("[toast] Check list uploaded.");
                // A 200 from the image endpoint shows the photo itself reached the server, not
                // only the check list.
                run.Server.WaitFor("UploadVehicleCheckImageNew -> 200");

                // The server is down: the second check is kept, and the sync manager sends it (and
                // logs in again) on its first round, a minute after the login.
                SearchVrn(app);
                System.Threading.Thread.Sleep(2000); // the send button's own pause after a send
                // The port is kept so that the restarted server answers at the address the app
                // already uses. Disposing the server first makes the next send end in "saved"
                // instead of "uploaded".
                int port = run.Server.Port;
                run.Server.Dispose();
                app.Tap("button: Send check list");
                app.WaitFor("[toast] Check list saved.");
                // Assigning to run.Server means OnlineRun.Dispose stops this new instance.
                run.Server = StandIn.FleetServer(run.ServerData, port: port);
                // The 120 s timeout leaves room for the sync manager's first round to run.
                run.Server.WaitFor("UpdateCheckPointDataNew -> 200", 120);
                run.Server.WaitFor("LoginFleetApp -> 200 {\"flag\":1");

                app.Tap("button: Vehicle check history");
                app.WaitFor("=== VehicleCheckHistoryListPage");
                // Dates are written as the history rows show them. App.Line gives the first line
                // holding today's date, and the tap goes to the line after it.
                var today = DateTime.Today.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
                // Newest first: the second row is the check with the warning and the comment.
                app.Send("tap " + (app.Line(today) + 1));
                app.Tap("tap: Tyres");
                var details = app.WaitFor("label: Warning");
                Assert.Contains("label: B-TG 1234", details);
                Assert.Contains("label: 123456", details);
                app.Tap("tap: Comment and photo");
                app.WaitFor("label: Front left tyre worn");
                // This log line shows the photo was fetched back from the server when the comment
                // page opened.
                run.Server.WaitFor("GetVehicleImages -> 200 {\"VehicleImages\":[{\"Image\"");
            }
        }
    }

    public class VehicleLoadTests
    {
        [Fact]
        public void TheLoadSetOnTheSliderIsKept()
        {
            using (var run = new OnlineRun())
            {
                var app = run.App;
                run.OpenLogin();
                run.SignIn("drive123");
                app.Tap("tap: Vehicle load");
                // The slider is set by typing 75 into its line, and the label echoes the value as
                // a percentage.
                app.Send($"type {app.Line("slider:")} 75");
                app.WaitFor("label: 75 %");
                app.Tap("button: Confirm");
                app.Tap("tap: Vehicle load");
                // Reopening Vehicle load shows the slider still at 75, so Confirm stored the
                // value.
                Assert.Contains("slider: 75", app.WaitFor("label: 75 %"));
            }
        }
    }

    public class AppVersionTests
    {
        [Fact]
        public void ANewerVersionOnTheServerBringsTheUpdatePrompt()
        {
            var data = Path.Combine(Path.GetTempPath(), "fleettest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            var settings = Path.Combine(data, "settings.json");
            // A copy of the stock settings gets a higher AppVersion. The Replace needs the exact
            // text "\"AppVersion\": \"1.0.0\"", otherwise the copy is unchanged.
            File.WriteAllText(settings, File.ReadAllText(Path.Combine(AppHost.Root, "stubs/FleetServer/settings.json")).Replace("\"AppVersion\": \"1.0.0\"", "\"AppVersion\": \"9.9.9\""));
            using (var server = StandIn.FleetServer(Path.Combine(data, "data"), settings))
            using (var app = new AppHost(null, ("TACHO_HOSTS", server.Hosts)))
            {
                app.WaitFor("message: A new version of the app is available. Update now?");
            }
            // The folder is deleted only after both the server and the app have been disposed.
            Directory.Delete(data, true);
        }
    }

    public class MessagingTests
    {
        [Fact]
        public void ADispatcherMessageOverTheBrokerReachesTheDriverWhoAnswersAndDeletesIt()
        {
            using (var run = new OnlineRun())
            {
                var app = run.App;
                run.OpenLogin();
                run.SignIn("drive123");
                // The message button sits in the dashboard's title view.
                app.WaitFor("tap: (head_email)");
                string sent;
                // The admin endpoint takes the message text as the raw request body, and its reply
                // holds the MessageId checked below.
                using (var web = new System.Net.WebClient())
                    sent = web.UploadString("http://127.0.0.1:" + run.Server.Port + "/admin/message", "Please call the office");
                // The driver's queue holds it until the app takes it; the sender is read between the
                // message's markers.
                app.WaitFor("[notification] Messaging: New message from Dispatcher");
                // The unread count shows as a disabled button labelled 1; tapping its text opens
                // the chat.
                app.WaitFor("button (disabled): 1");
                app.Tap("tap: 1");
                app.WaitFor("row: Dispatcher | Please call the office");

                app.Send($"type {app.Line("entry [Chat]")} On my way");
                app.Tap("(ic_send)");
                app.WaitFor("row: Max Mustermann | On my way");
                // The driver's reply reaches the broker's TISWeb_Queue with the text after the
                // "#BODY#" marker.
                Assert.EndsWith("#BODY#On my way", run.Server.WaitFor("broker: TISWeb_Queue <-"));
                // The app acknowledged the dispatcher message with its id.
                var id = System.Text.RegularExpressions.Regex.Match(sent, "\"MessageId\":\"(\\w+)\"").Groups[1].Value;
                // The regex takes the word characters of MessageId from the admin reply. The
                // broker log must then hold a TISWeb_Ack_Queue line whose body starts with that
                // id.
                Assert.Matches("TISWeb_Ack_Queue\t.*#BODY#" + id, File.ReadAllText(Path.Combine(run.ServerData, "broker-messages.log")));

                // A long press selects the message, Delete removes it.
                app.Send("hold " + app.Line("Please call the office"));
                // The expected text needs the Today header to be followed directly by the driver's
                // own row, which shows the dispatcher's row is gone.
                app.Tap("button: Delete");
                app.WaitFor("header: Today\n[3] row: Max Mustermann | On my way");
            }
        }
    }
}
