using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace TachoGraphApp.Tests
{
    public class CounterTests
    {
        [Fact]
        public void TheHistoryCountsTheWeeklyRestsAndTheReportCarriesThemWithTheCumulatedDrivingTime()
        {
            using (var run = new OnlineRun(device: true))
            {
                var app = run.App;
                run.SignInAndConnect();
                app.WaitFor("=== PairDriverCardView");
                app.Send("back");

                // The DTCO's weekly rest bytes 0x11 and 0x01 hold two 4-bit counts each.
                app.Tap("tap: QUARIREX counter");
                app.Tap("tab: History");
                app.Tap("button: Weekly");
                var weekly = app.WaitFor("Rests for the last week");
                Assert.Contains("row: Rests for the current week | 2", weekly);
                Assert.Contains("row: Rests for the last week | 1", weekly);

                // The refresh button sends the counter report at once. It is read from the app's
                // log: every FleetServer on the broker consumes TISWeb_DTCO_Queue, so the report
                // may reach another run's server.
                app.Tap("tab: Daily");
                app.Tap("(ic_refresh)");
                var report = AppLog(app, "QUARIREXCounter JSON string : ");
                Assert.Contains("\"cumulatedDrivingTimePreviousAndCurrentWeekHHMM\":\"54:20\"", report);
            }
        }

        /// <summary>Waits for a line of the app's device log that holds text and returns it.</summary>
        static string AppLog(AppHost app, string text, int seconds = 90)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                using (var log = new StreamReader(new FileStream(Path.Combine(app.DataHome, "app.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    var line = log.ReadToEnd().Split('\n').FirstOrDefault(l => l.Contains(text));
                    if (line != null)
                        return line;
                }
                if (DateTime.Now > until)
                    throw new Xunit.Sdk.XunitException($"\"{text}\" was not in the app's log");
                System.Threading.Thread.Sleep(500);
            }
        }
    }

    public class RemoteControlTests
    {
        /// <summary>Connects, pairs the card with the token the DTCO shows and opens remote control.</summary>
        static string OpenRemoteControl(StandIn device, AppHost app)
        {
            ZensaVio.Connect(app);
            ZensaVio.PairCard(app, device);
            app.Tap("tap: Remote control");
            return app.WaitFor(": Printout vehicle");
        }

        /// <summary>Opens manual entry from remote control and deletes the entries it proposes; returns the remote control menu.</summary>
        static string OpenEmptyManualEntry(StandIn device, AppHost app)
        {
            var menu = OpenRemoteControl(device, app);
            app.Tap("tap: Manual entry");
            app.Tap("button: Delete all");
            app.WaitFor("message: Delete the selected entry?");
            app.Send("answer 1");
            return menu;
        }

        [Fact]
        public void WithNoManualEntryDueEveryRemoteCommandIsOpen()
        {
            using (var device = StandIn.Device())
            using (var app = ZensaVio.Start(device))
            {
                var menu = OpenRemoteControl(device, app);
                Assert.Contains("tap: Eject card", menu);
                Assert.Contains("tap: Printout driver", menu);
            }
        }

        [Fact]
        public void ActivitiesAddedByHandFillingTheDtcosWindowCanBeConfirmed()
        {
            using (var device = StandIn.Device("tests/TachoGraphApp.Tests/device-manual-entry.txt"))
            using (var app = ZensaVio.Start(device))
            {
                Assert.Contains("tap (disabled): Eject card", OpenEmptyManualEntry(device, app));

                // Rest from the card's withdrawal for an hour, then working up to its insertion:
                // the DTCO's times have seconds, the entries whole minutes.
                app.Tap("button: Add activities");
                app.Tap("tap: Rest");
                var start = DateTime.ParseExact(Value(app, "date:") + " " + Value(app, "time:"), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                var split = start.AddHours(1);
                app.Send($"type {app.Line("date:") + 5} {split:yyyy-MM-dd}");
                app.Send($"type {app.Line("time:") + 5} {split:HH:mm}");
                app.WaitFor("time: " + split.ToString("HH:mm"));
                app.Tap("button: Save activities");
                app.WaitFor("=== ManualEntryView");
                app.Tap("button: Add activities");
                app.Tap("tap: Working");
                app.Tap("button: Save activities");
                app.WaitFor("=== ManualEntryView");
                app.Tap("button: Confirm activities");
                app.WaitFor("Entries saved.");
                device.WaitFor("manual entry 2:");
            }
        }

        [Fact]
        public void AdjacentEntriesDeletedTogetherLeaveNoGap()
        {
            using (var device = StandIn.Device("tests/TachoGraphApp.Tests/device-manual-entry.txt"))
            using (var app = ZensaVio.Start(device))
            {
                OpenEmptyManualEntry(device, app);
                // Rest, working and available for an hour each, then rest up to the insertion.
                // Working and available deleted together leave one rest over the whole window:
                // each gap is closed with the neighbours the delete before it left.
                var kinds = new[] { "Rest", "Working", "Available", "Rest" };
                var first = DateTime.MinValue;
                for (int i = 0; i < kinds.Length; i++)
                {
                    app.Tap("button: Add activities");
                    app.Tap("tap: " + kinds[i]);
                    if (i == 0)
                        first = DateTime.ParseExact(Value(app, "date:") + " " + Value(app, "time:"), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                    if (i < kinds.Length - 1)
                    {
                        var end = first.AddHours(i + 1);
                        app.Send($"type {app.Line("date:") + 5} {end:yyyy-MM-dd}");
                        app.Send($"type {app.Line("time:") + 5} {end:HH:mm}");
                        app.WaitFor("time: " + end.ToString("HH:mm"));
                    }
                    app.Tap("button: Save activities");
                    app.WaitFor("=== ManualEntryView");
                }
                app.Send($"hold {app.Line("tap: " + first.AddHours(1).ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture) + " |")}");
                app.WaitFor("label: 1 Selected");
                app.Tap("(ic_available)");
                app.WaitFor("label: 2 Selected");
                app.Tap("button: Delete");
                app.WaitFor("button: Delete all");
                System.Threading.Thread.Sleep(3000);
                app.Send("show");
                var rows = app.WaitFor("=== ManualEntryView").Split('\n').Where(l => l.StartsWith("[") && l.Contains(" | ")).ToList();
                Assert.Single(rows);
                Assert.Contains("tap: " + first.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture) + " | ", rows[0]);
            }
        }

        [Fact]
        public void AMinuteAddedToTheUtcTimeAtTheYearsLastMinuteCarriesIntoTheNewYear()
        {
            using (var device = StandIn.Device("tests/TachoGraphApp.Tests/device-newyear.txt"))
            using (var app = ZensaVio.Start(device))
            {
                OpenRemoteControl(device, app);
                app.Tap("tap: Entry vehicle");
                // The page reads the DTCO's state first and then shows it; a tap before that is lost.
                app.WaitFor("tap: Ferry/train begin");
                app.Tap("tap: UTC correction");
                app.Tap("tap: +1 | min");
                app.Tap("button: OK");
                app.WaitFor("UTC time adjusted by +1 minute.");
                device.WaitFor("UTC time set to 2027-01-01 00:00:");
            }
        }

        /// <summary>The value of the first line after the last command that starts with the element's kind.</summary>
        static string Value(AppHost app, string kind)
        {
            var screen = app.WaitFor("] " + kind);
            return screen.Split('\n').First(line => line.Contains("] " + kind)).Split(new[] { kind }, StringSplitOptions.None)[1].Trim();
        }
    }
}
