/*
 * Covers the device link: a unit test of one request's byte layout and checksum, then end-to-end
 * scripts that run AppHost against a StandIn device and search its Output log. The static ZensaVio
 * helper chains the connect steps (open the PIN page, enter the PIN, pair the card with the shown
 * token), and other test files use it too. Restarts with the same DataHome show what the app kept,
 * such as the saved device reconnecting and an HMI session that skips pairing. Device waits pass a
 * start position, so that only log text after a known point counts.
 */
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using Xunit;

namespace TachoGraphApp.Tests
{
    public class ZensaVioMessageTests
    {
        [Fact]
        public void SessionRequestCarriesThePinAndAnXorChecksumThatADamagedByteBreaks()
        {
            // Finish is called before the bytes are compared; the expected array ends with the
            // checksum byte.
            var request = ZensaVioMessage.SessionGetToken("123456");
            request.Finish();
            // Interface 4, no token yet, length 8: the get-token code and seven PIN bytes, the six
            // digits padded with '0'.
            Assert.Equal(new byte[] { 4, 0xFF, 0xFF, 0, 8, 0, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x30, 0x3B }, request.Data.Select(b => (byte)b));
            // The last byte, 0x3B, is the XOR of the thirteen bytes before it: 4 ^ 0xFF ^ 0xFF ^ 0
            // ^ 8 ^ 0 ^ 0x31 … 0x36 ^ 0x30 = 0x3B.
            Assert.True(request.Valid);

            var damaged = new ZensaVioMessage(request.Data);
            // Data[8] is the third PIN byte, 0x33; XOR with 0x10 turns it into 0x23, so the stored
            // checksum no longer matches.
            damaged.Data[8] ^= 0x10;
            Assert.False(damaged.Valid);
        }
    }

    /// <summary>The connect job on the program's own pages against the device stand-in.</summary>
    static class ZensaVio
    {
        /// <summary>
        /// Points the app at the device's local port through ZENSAVIO_DEVICES and starts it at the
        /// dashboard.
        /// </summary>
        public static AppHost Start(StandIn device) =>
            AppHost.AtDashboard(("ZENSAVIO_DEVICES", "ZensaVio 1=127.0.0.1:" + device.Port));

        /// <summary>Side menu, Connect ZensaVio, the scan lists the device, its switch opens the PIN
        /// page.</summary>
        public static void OpenPinPage(AppHost app)
        {
            app.Tap("toolbar: menu");
            app.WaitFor("tap: Connect ZensaVio");
            app.Tap("tap: Connect ZensaVio");
            // The 90 s timeout covers the scan; the listed device's "switch: off" line only
            // appears once the scan has found it.
            app.WaitFor("switch: off", 90);
            app.Tap("switch: off");
            app.WaitFor("=== PairingSmarlinkView");
        }

        public static void EnterPin(AppHost app, string pin)
        {
            app.Send($"type {app.Line("entry:")} {pin}");
            app.Tap("button: Pair");
        }

        public static void Connect(AppHost app)
        {
            OpenPinPage(app);
            // 123456 is the PIN the device accepts; ConnectTests shows 111111 being refused.
            EnterPin(app, "123456");
        }

        /// <summary>Pairs the driver card with the token the DTCO shows (asked for after the device
        /// logged so much), and closes the notice.</summary>
        public static void PairCard(AppHost app, StandIn device, int after = 0)
        {
            app.WaitFor("=== PairDriverCardView", 90);
            // The after position makes the wait need a token logged past that point, so a token
            // from an earlier request does not count.
            device.WaitFor("DTCO display: pairing token", after: after);
            // The DTCO shows the token of the last pairing request.
            var token = device.Output.Split('\n').Last(line => line.Contains("DTCO display: pairing token")).Trim().Split(' ').Last();
            app.Send($"type {app.Line("entry:")} {token}");
            app.Tap("button: Pair");
            // The "Remote session opened" dialog marks a successful pairing, and "answer 1" closes
            // it.
            app.WaitFor("message: Remote session opened.");
            app.Send("answer 1");
        }
    }

    public class ConnectTests
    {
        [Fact]
        public void PinPageRefusesShortAndWrongPinsTheSavedDeviceConnectsAtStartAndAfterALoss()
        {
            // The device is not in a using block because the test replaces it partway through; the
            // finally block disposes whichever instance the variable holds at the end.
            var device = StandIn.Device();
            try
            {
                string data;
                using (var app = ZensaVio.Start(device))
                {
                    data = app.DataHome;
                    ZensaVio.OpenPinPage(app);
                    // A three-digit PIN gets the empty-PIN message, so a short PIN is treated like
                    // an empty one.
                    ZensaVio.EnterPin(app, "123");
                    app.WaitFor("message: The PIN cannot be empty.");
                    app.Send("answer 1");
                    ZensaVio.EnterPin(app, "111111");
                    app.WaitFor("[toast] Wrong PIN.");
                    device.WaitFor("wrong PIN");
                    // Waiting for the Pair button makes sure the PIN page is back before the right
                    // PIN is entered.
                    app.WaitFor("button: Pair");
                    ZensaVio.EnterPin(app, "123456");
                    device.WaitFor("session 01 opened");
                    app.WaitFor("=== PairDriverCardView");
                }

                // Same DataHome, same device: the device logs its second session as 02.
                using (var app = new AppHost(data, ("ZENSAVIO_DEVICES", "ZensaVio 1=127.0.0.1:" + device.Port)))
                {
                    // The saved device is connected at the start, and again after it went away.
                    device.WaitFor("session 02 opened", 90);
                    // A new device on the kept port starts its own count, so the app's reconnect
                    // shows up as "session 01"; the 120 s timeout covers that reconnect.
                    int port = device.Port;
                    device.Dispose();
                    device = StandIn.Device(port: port);
                    device.WaitFor("session 01 opened", 120);

                    app.Send("show");
                    // After reconnecting, the app may be showing the card pairing page; "back" is
                    // sent only in that case.
                    if (app.WaitFor("===").Contains("PairDriverCardView"))
                        app.Send("back");
                    app.Tap("toolbar: menu");
                    app.WaitFor("tap: Disconnect ZensaVio");
                    app.Tap("tap: Disconnect ZensaVio");
                    // The wait starts at the latest "session 01 opened", so only a disconnect
                    // after that session counts.
                    device.WaitFor("app disconnected", 30, device.Output.LastIndexOf("session 01 opened"));
                    app.Tap("toolbar: menu");
                    app.WaitFor("tap: Connect ZensaVio");
                }
            }
            finally
            {
                device.Dispose();
            }
        }

        [Fact]
        public void AfterARestartTheSavedDeviceReconnectsAndTheDashboardsReadsGoOn()
        {
            using (var device = StandIn.Device())
            {
                string data;
                using (var app = ZensaVio.Start(device))
                {
                    data = app.DataHome;
                    ZensaVio.Connect(app);
                    ZensaVio.PairCard(app, device);
                }
                using (var app = new AppHost(data, ("ZENSAVIO_DEVICES", "ZensaVio 1=127.0.0.1:" + device.Port)))
                {
                    device.WaitFor("session 02 opened", 90);
                    int opened = device.Output.IndexOf("session 02 opened");
                    device.WaitFor("22 F9 03", 60, opened);
                    // The second wait starts one character past the first "22 F9 03" after the
                    // session opened, so it only succeeds once the read has been repeated.
                    device.WaitFor("22 F9 03", 30, device.Output.IndexOf("22 F9 03", opened) + 1);
                }
            }
        }
    }

    public class DtcoReadOutTests
    {
        [Fact]
        public void AfterConnectingTheMenuAndDiagnosisShowWhatTheDeviceHolds()
        {
            using (var device = StandIn.Device())
            using (var app = ZensaVio.Start(device))
            {
                ZensaVio.Connect(app);
                app.WaitFor("=== PairDriverCardView", 90);
                app.Send("back");
                app.WaitFor("=== DashboardPage");
                app.Tap("toolbar: menu");
                var menu = app.WaitFor("tap: Disconnect ZensaVio");
                // Removing "\r" lets the "\n" after the name match on CRLF output, and that
                // newline proves the label ends right after the name.
                Assert.Contains("label: Mustermann Max\n", menu.Replace("\r", ""));
                Assert.Contains("label: B-TG 4711", menu);
                Assert.Contains("label: D  DF00001234567800", menu);

                // App settings -> Diagnosis lists what the identification sequence read.
                app.Tap("tap: App settings");
                app.Tap("tap: Diagnosis");
                app.Tap("tap: DTCO");
                var dtco = app.WaitFor("label: WDB9634031L123456");
                Assert.Contains("label: 4.1u", dtco);
                Assert.Contains("label: B-TG 4711", dtco);
                app.Tap("tap: ZensaVio");
                var zensaVio = app.WaitFor("label: ZV100042");
                Assert.Contains("label: 2.14", zensaVio);
            }
        }

        [Fact]
        public void WithNoCardInTheDtcoTheAppSaysSo()
        {
            // This device file starts the device with no card inserted.
            using (var device = StandIn.Device("stubs/ZensaVioDevice/device-nocard.txt"))
            using (var app = ZensaVio.Start(device))
            {
                ZensaVio.Connect(app);
                app.WaitFor("message: Driver card not inserted.", 90);
            }
        }
    }

    public class PairDriverCardTests
    {
        [Fact]
        public void AWrongTokenIsRefusedTheTokenOnTheDtcoOpensTheRemoteSession()
        {
            using (var device = StandIn.Device())
            using (var app = ZensaVio.Start(device))
            {
                ZensaVio.Connect(app);
                app.WaitFor("=== PairDriverCardView", 90);
                device.WaitFor("DTCO display: pairing token");
                // This token is not the one the device showed, so both the app and the device
                // report the refusal.
                app.Send($"type {app.Line("entry:")} 12345678");
                app.Tap("button: Pair");
                app.WaitFor("message: Pairing failed.");
                device.WaitFor("HMI authentication refused");
                app.Send("answer 1");
                app.WaitFor("=== DashboardPage");

                // Remote control asks for the pairing again; the token the DTCO shows opens it, and
                // the session kept in HMISessionDB lets the next visit straight in.
                int shown = device.Output.Length;
                // The shown position is taken before the tap, so PairCard waits for a token
                // displayed after it and not the earlier one.
                app.Tap("tap: Remote control");
                ZensaVio.PairCard(app, device, shown);
                device.WaitFor("HMI session authenticated");
                app.WaitFor("=== RemoteControl22AndAboveView");
                app.Send("back");
                app.WaitFor("=== DashboardPage");
                app.Tap("tap: Remote control");
                var screen = app.WaitFor("=== RemoteControl22AndAboveView");
                // The second visit reaches the remote control page without passing through card
                // pairing.
                Assert.DoesNotContain("PairDriverCardView", screen);
            }
        }
    }
}
