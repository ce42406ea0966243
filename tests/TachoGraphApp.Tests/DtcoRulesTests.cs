/*
 * Unit tests for the tachograph helpers: parsing name and card-number replies given as hex
 * strings, building the remote session id from two time stamps and a token, and turning version
 * numbers into a display string and feature gates. The static constructor sets a minimal Android
 * IPlatformServices into Xamarin.Forms once per test process, before any test here runs.
 * SignedCommandTests forces that constructor to run too, through
 * RuntimeHelpers.RunClassConstructor. The version test writes to the shared static PreferencesUtil
 * settings, so each assertion depends on the values written just before it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace TachoGraphApp.Tests
{
    public class DtcoRulesTests
    {
        /// <summary>The app's constants ask Forms for the platform: an Android one that does nothing else.</summary>
        sealed class AndroidPlatform : IPlatformServices
        {
            public string RuntimePlatform => Device.Android;
            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            /// <summary>
            /// Actions posted to the main thread run inline on the caller's thread, and
            /// IsInvokeRequired is false, so UI-thread work happens synchronously inside the test.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            /// <summary>
            /// Members the tests do not need throw NotSupportedException, so any code path that
            /// reaches timers, hashing, streams, storage or URIs fails loudly.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() { }
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => default(SizeRequest);
        }

        static DtcoRulesTests()
        {
            // Xamarin.Forms reads Device.PlatformServices whenever app code asks Device for the
            // platform, so it must be set before the first such call.
            Device.PlatformServices = new AndroidPlatform();
        }

        /// <summary>
        /// Encodes each character as its ASCII byte in two uppercase hex digits; for example "Max"
        /// becomes "4D6178". With Encoding.ASCII, a non-ASCII character turns into '?', which is
        /// 3F.
        /// </summary>
        static string Hex(string text) => string.Concat(Encoding.ASCII.GetBytes(text).Select(b => b.ToString("X2")));

        [Fact]
        public void DriverNameAndCardNumberAreReadFromTheirDtcoReplies()
        {
            // 22 F931: code page and 35 bytes of surname, then code page and 35 bytes of first name.
            var names = "62F931" + "01" + Hex("Mustermann".PadRight(35)) + "01" + Hex("Max".PadRight(35));
            // The expected value shows that the 35-byte padding is trimmed and that the surname
            // comes before the first name, with one space between them.
            Assert.Equal("Mustermann Max", DTCOHelper.ReturnDriverNameWithEncoding(names, true));
            // 22 F916: the nation (3 characters) and the 16 characters of the card number.
            Assert.Equal("D  DF00001234567800", DTCOHelper.ReturnCardNumber("62F916" + Hex("D  DF00001234567800")));
        }

        [Fact]
        public void EachHalfOfTheRemoteSessionIdKeepsItsEightHexDigits()
        {
            // The two DTCO time stamps XOR the pairing token; here the first half starts with a
            // zero byte and the second is all zeros.
            new HMIUtility(Util.HexToBin("12AB0000"), Util.HexToBin("12345678"));
            // The HMIUtility object is discarded, so the test relies on its constructor storing
            // state that the static GetSessionId reads. Worked example: 0x12AB0000 XOR 0x12345678
            // is 0x009F5678. Printing it as a plain number would drop the two leading zeros, so
            // the expected half is the padded, lowercase "009f5678".
            Assert.Equal("009f567800000000", HMIUtility.GetSessionId("12345678"));
        }

        /// <summary>
        /// Writes the three stored version parts directly as strings, so the gate checks below read
        /// them without going through VersionCreator.
        /// </summary>
        static void Version(string part1, string part2, string part3)
        {
            PreferencesUtil.DTCOVersionPart1 = part1;
            PreferencesUtil.DTCOVersionPart2 = part2;
            PreferencesUtil.DTCOVersionPart3 = part3;
        }

        [Fact]
        public void TheVersionPartsGiveTheShownVersionAndGateTheCounterAndTheRemoteSession()
        {
            // VersionCreator returns major.minor as a float (4 and 1 give 4.1f) and stores a
            // display string in DTCOVersionFull. The assertions show the build number choosing a
            // letter suffix: 46 gives "u", 43 gives "a" and 14 gives none.
            Assert.Equal(4.1f, DTCOHelper.VersionCreator(4, 1, 46));
            Assert.Equal("4.1u", PreferencesUtil.DTCOVersionFull);
            DTCOHelper.VersionCreator(2, 0, 14);
            Assert.Equal("2.0", PreferencesUtil.DTCOVersionFull);
            DTCOHelper.VersionCreator(1, 3, 43);
            Assert.Equal("1.3a", PreferencesUtil.DTCOVersionFull);

            // The counter needs a 2.0 from build 39 on, or any 2.1; the remote session a 3.0.
            Version("2", "0", "38");
            // Build 38 fails and build 39 passes, which pins the exact boundary of the 2.0 counter
            // gate.
            Assert.False(DTCOHelper.DoesDTCOVersionQualify());
            Version("2", "0", "39");
            Assert.True(DTCOHelper.DoesDTCOVersionQualify());
            Version("2", "1", "0");
            Assert.True(DTCOHelper.DoesDTCOVersionQualify());
            // Version 2.1 passes the counter gate but not the remote-session gate, so the two
            // checks use different thresholds.
            Assert.False(DTCOHelper.IsDTCO3AndAbove());
            Version("3", "0", "0");
            Assert.True(DTCOHelper.IsDTCO3AndAbove());
        }
    }
}
