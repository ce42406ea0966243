/*
 * Checks that a first start with an empty data folder shows the licence page and, after it is
 * accepted, the dashboard. A second AppHost on the same DataHome then opens straight at the
 * dashboard and can reach App settings. The folder is deleted at the end.
 */
using System.IO;
using Xunit;

namespace TachoGraphApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartAsksForTheLicenceThenTheNextStartOpensTheDashboard()
        {
            string data;
            using (var app = new AppHost())
            {
                // DataHome is saved so the second start reuses the data folder the first start
                // wrote to.
                data = app.DataHome;
                app.WaitFor("=== LicenseAgreementView");
                app.Tap("button: Agree and continue");
                var dashboard = app.WaitFor("tap: Reminder");
                Assert.Contains("=== DashboardPage", dashboard);
                Assert.Contains("tap: QUARIREX counter", dashboard);
            }
            using (var app = new AppHost(data))
            {
                var screen = app.WaitFor("=== DashboardPage");
                Assert.DoesNotContain("LicenseAgreementView", screen);
                app.Tap("toolbar: menu");
                app.WaitFor("tap: App settings");
                app.Tap("tap: App settings");
                app.WaitFor("=== AppSettingsView");
            }
            Directory.Delete(data, true);
        }
    }
}
