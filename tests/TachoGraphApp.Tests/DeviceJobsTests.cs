using System;
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.SLInterface;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.ViewModels;
using Xunit;

namespace TachoGraphApp.Tests
{
    public class SignedCommandTests
    {
        /// <summary>Takes what the app sends instead of the Bluetooth link.</summary>
        sealed class Link : IZensaVioManager
        {
            public ZensaVioMessage Sent;
            public int State { get; set; } = 3;
            public int SessionId => 1;
            public bool ExclusiveDownload { get; set; }
            public string Device => "ZensaVio 1";
            public void Send(ZensaVioMessage msg) => Sent = msg;
            public void Send(ZensaVioMessage msg, int priority) => Sent = msg;
            public void OpenSession() { }
            public void CloseSession() { }
            public void ForceCloseSession() { }
            public void Disconnect() { }
            public void Shutdown() { }
            public void Sender(bool running) { }
            public void Receiver(bool running, bool mKeepAlive) { }
            public bool Equals(IZensaVioManager other) => other == this;
        }

        // The app's constants ask Forms for the platform: DtcoRulesTests sets an Android one.
        static SignedCommandTests() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DtcoRulesTests).TypeHandle);

        sealed class Page : BaseViewModel
        {
            public override void StartFetching() { }
            public override void StopFetching() { }
        }

        [Fact]
        public void AChecksumWithALeadingZeroIsSentWithAllEightDigits()
        {
            // Change activity to "Available" for driver 1 on a DTCO 3.0 or later: the command, the
            // DTCO time stamp, then the CRC of both with the session id. One stamp in 16 gives a
            // CRC below 0x10000000; the first such stamp from a DTCO time is taken.
            const string command = "3101F0050001", session = "0b6ed99d6ca542e7";
            var stamp = Enumerable.Range(0x6B1ED5BD, 1000).Select(t => t.ToString("X"))
                .First(t => Utility.GetChecksum(command + t + session).Length == 7);
            var link = new Link();
            App.SlClient = new ZensaVioClient(link, false);
            SessionMetaData.GetInstance().SessionId = session;

            new Page().FormCommand(command, true, stamp);

            var payload = link.Sent.Data.Skip(5).Take(link.Sent.Length).Select(b => ((byte)b).ToString("X2"));
            Assert.Equal(command + stamp + "0" + Utility.GetChecksum(command + stamp + session), string.Concat(payload));
        }
    }

    public class DeviceJobsTests
    {
        /// <summary>Waits until the device logs text after position from, and returns the
        /// position after it.</summary>
        internal static int After(StandIn device, string text, int from, int seconds = 60)
        {
            device.WaitFor(text, seconds, from);
            return device.Output.IndexOf(text, from, StringComparison.Ordinal) + text.Length;
        }

        [Fact]
        public void TheCalendarOpensTodayAndVehicleDataOutlivesItsSecondTellTaleReply()
        {
            using (var device = StandIn.Device())
            using (var app = ZensaVio.Start(device))
            {
                ZensaVio.Connect(app);
                app.WaitFor("=== PairDriverCardView", 90);
                app.Send("back");
                app.WaitFor("tap: Reminder");

                // The newest day record of the card file is today's.
                app.Tap("tap: Driver activity");
                app.WaitFor("message: Read the driver card data now?");
                app.Send("answer 1");
                app.WaitFor("label: Non-driving", 90);
                app.Tap("button: " + DateTime.UtcNow.Day);
                app.WaitFor("=== SummeryDetailPage");
                app.Send("back");
                app.WaitFor("=== DriverActivityView");
                app.Send("back");
                app.WaitFor("tap: Reminder");

                // The tell-tales are read every 30 s, four blocks each time: the second reading
                // replaces the rows of the first.
                int at = device.Output.Length;
                int shown = app.Output.Length;
                app.Tap("tap: Vehicle data");
                app.WaitFor("label: Block 3 tell-tale 14");
                for (int reads = 0; reads < 8; reads++)
                    at = After(device, "22 FD 4B", at);
                System.Threading.Thread.Sleep(3000);
                app.Send("show");
                Assert.Contains("label: Block 3 tell-tale 14", app.WaitFor("=== VehicleDataView"));

                // The fuel is read before the distance: until the distance is known the
                // consumption is not applicable (no infinite value), and then it is the total fuel
                // over the distance, 39506.144 l over 123456.7 km, from the first reading on.
                var fuel = app.Output.Substring(shown).Split('\n').Where(l => l.StartsWith("[") && l.EndsWith(" l")).Select(l => l.Substring(l.IndexOf("label: ") + 7)).Distinct();
                Assert.Equal(new[] { "32.0 l" }, fuel);
            }
        }

        [Fact]
        public void OnlineTheLinkComesBackToTheDashboardAfterVehicleLoadAndACardDownloadBesideItsReads()
        {
            using (var run = new OnlineRun(device: true))
            {
                var app = run.App;
                var device = run.Device;
                run.SignInAndConnect();
                ZensaVio.PairCard(app, device);
                app.WaitFor("tap: Reminder");

                // Back on the dashboard the warnings are read once, then the link is the
                // dashboard's again: no busy popup is left, and its reads go on.
                app.Tap("tap: Vehicle load");
                app.WaitFor("=== VehicleLoadView");
                int at = device.Output.Length;
                app.Send("back");
                After(device, "22 F9 03", After(device, "31 03 F0 02", at));
                app.Send("show");
                app.WaitFor("=== DashboardPage");

                // The card check run as the dashboard goes lets the dashboard's reads go on behind
                // the Card download page. The download's first request, sent while such a read
                // waits for its answer, queues behind it: the two answers are taken one by one, and
                // once the queue is empty again its keep-alive config request (08) goes out.
                app.Tap("tap: Card download");
                app.WaitFor("=== DriverCardDownloadView");
                After(device, "22 F9 03", device.Output.Length, 45);
                app.Tap("button: Download");
                app.WaitFor("message: Download and upload the driver card data now?");
                app.Send("answer 1");
                After(device, "RX 02", After(device, "card download:", at, 45), 70);
            }
        }
    }
}
