using Xunit;

namespace TachoGraphApp.Tests
{
    public class CardCheckTests
    {
        [Fact]
        public void ACardInsertedAfterConnectingBringsTheManualEntryPromptYesOpensTheEntries()
        {
            // A DTCO 2.2 without a card at connect; the card comes in 45 s later, 14 h after it left.
            using (var device = StandIn.Device("tests/TachoGraphApp.Tests/device-cardlater.txt"))
            using (var app = ZensaVio.Start(device))
            {
                ZensaVio.Connect(app);
                app.WaitFor("message: Driver card not inserted.", 90);
                app.Send("answer 1");
                device.WaitFor("inserted into slot 1", 120);
                app.WaitFor("message: A card was inserted. Make the manual entries now?", 90);
                app.Send("answer 1");
                // The manual entry page spans the 14 h gap.
                var entries = app.WaitFor("button: Confirm activities");
                Assert.Contains("=== ManualEntryView", entries);
                Assert.Contains("| 13:50", entries);
            }
        }
    }
}
