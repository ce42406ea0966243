// Utility: shared helpers of the app: hex and text conversions of DTCO replies (VRN, VIN, ECU
// serial), the HMI session checksum, time and date formats, country and activity look-ups, and the
// alerts, toasts and loading popup shown to the driver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ActivityType = TachoGraphApp.Models.ActivityType;

namespace TachoGraphApp.Utilities
{
    [Preserve(AllMembers = true)]
    public static class Utility
    {
        /// <summary>
        /// Countries that have a "..._buynow_link" text; any other country gets Germany's, the
        /// app's default country.
        /// </summary>
        private static readonly string[] BuyNowCountries = { "at", "de", "es", "fr", "it", "nl", "uk" };
        private static readonly CRC Crc32 = new CRC(Parameters.CRC32);
        private static PopupPage loadingPopup;

        #region Hex and text

        /// <summary>
        /// Each pair of hex digits becomes one byte, e.g. "22F97E" gives 0x22, 0xF9, 0x7E.
        /// </summary>
        public static sbyte[] HexStringToSByteArray(string hex)
        {
            sbyte[] data = new sbyte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = unchecked((sbyte)Convert.ToByte(hex.Substring(i * 2, 2), 16));
            }
            return data;
        }

        /// <summary>
        /// Each pair of hex digits becomes one character, e.g. "3132" gives "12"; padding NULs and
        /// spaces at either end are dropped.
        /// </summary>
        public static string ConvertToChar(string hex)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i + 1 < hex.Length; i += 2)
            {
                text.Append((char)Convert.ToInt32(hex.Substring(i, 2), 16));
            }
            return text.ToString().Trim('\0', ' ');
        }

        /// <summary>
        /// The hex number from start up to end (exclusive); an end of 0 means up to the end.
        /// </summary>
        public static int GetSubStringPart16Radix(string text, int start, int end)
        {
            return Convert.ToInt32(StringHelper.GetSubString(text, start, end), 16);
        }

        /// <summary>
        /// Replaces the first match of the regular expression pattern.
        /// </summary>
        public static string ReplaceFirst(string text, string pattern, string replacement)
        {
            return new Regex(pattern).Replace(text, replacement, 1);
        }

        /// <summary>
        /// Vehicle registration (F97E reply, or a card's vehicle record cut to the same layout):
        /// the code page byte at character 6, then up to 13 bytes of registration. Empty for a
        /// reply of another layout.
        /// </summary>
        public static string ReturnVRNWithEncoding(string replyData)
        {
            try
            {
                int codePage = Convert.ToInt32(replyData.Substring(6, 2), 16);
                string vrn = replyData.Substring(8, Math.Min(26, replyData.Length - 8));
                return StringHelper.NewString(HexStringToSByteArray(vrn), EncodingName(codePage)).Trim('\0', ' ');
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Vehicle identification number (F190 reply): 17 bytes from character 6, ISO-8859-1.
        /// </summary>
        public static string ReturnVINWithEncoding(string replyData)
        {
            try
            {
                string vin = replyData.Substring(6, Math.Min(34, replyData.Length - 6));
                return StringHelper.NewString(HexStringToSByteArray(vin), EncodingName(1)).Trim('\0', ' ');
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// ECU serial number (F18C reply): the ASCII text after the reply header ("62F18C").
        /// </summary>
        public static string GetECUSerialNumber(string replyData)
        {
            return replyData.Length > 6 ? ConvertToChar(replyData.Substring(6)) : string.Empty;
        }

        /// <summary>
        /// The code page numbers of the tachograph's name and registration fields, as
        /// DTCOHelper.ReturnDriverNameWithEncoding maps them.
        /// </summary>
        private static string EncodingName(int codePage)
        {
            switch (codePage)
            {
                case 2:
                case 3:
                case 5:
                case 7:
                case 9:
                case 13:
                case 15:
                    return "ISO-8859-" + codePage;
                case 16:
                    return "Windows-1250";
                case 80:
                case 85:
                    return "Cyrillic";
                default:
                    return "ISO-8859-1";
            }
        }

        /// <summary>
        /// HMI session checksum: the CRC32 (Parameters.CRC32) of the bytes of the hex text, as
        /// upper-case hex without leading zeros.
        /// </summary>
        public static string GetChecksum(string hex)
        {
            return Crc32.CalculateCRC(HexStringToSByteArray(hex)).ToString("X");
        }

        #endregion

        #region Time and date

        /// <summary>
        /// end minus start.
        /// </summary>
        public static TimeSpan GetTimeDifference(DateTime start, DateTime end)
        {
            return end - start;
        }

        /// <summary>
        /// Angle of the hour on a 12-hour dial, clockwise from twelve o'clock: half a degree per
        /// minute, e.g. 3:30 gives 105. Hours past 12 wrap.
        /// </summary>
        public static double GetClockAngle(int hour, int minutes)
        {
            return ((hour % 12) * 60 + minutes) * 0.5;
        }

        public static string GetDeviceShortDateFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        public static string GetDeviceTimeFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        }

        /// <summary>
        /// The device's short time format, with its AM/PM designator ("tt") where it has one.
        /// </summary>
        public static string GetDisplayDeviceShortTimeFromatWithAMPM()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        }

        #endregion

        #region Countries

        /// <summary>
        /// The countries are those of arrays.xml (ArraysReader); every look-up ignores case and
        /// gives an empty text when nothing matches.
        /// </summary>
        private static CountriesListModel FindCountry(Func<CountriesListModel, bool> match)
        {
            return ArraysReader.GetCountriesList().FirstOrDefault(match);
        }

        public static string GetCountryHexByCountryName(string countryName)
        {
            return FindCountry(c => c.CountryName.EqualsIgnoreCase(countryName))?.CountryHex ?? string.Empty;
        }

        public static string GetCountryHexByCountryCode(string countryCode)
        {
            return FindCountry(c => c.CountryCode.EqualsIgnoreCase(countryCode))?.CountryHex ?? string.Empty;
        }

        public static string GetCountryNameByCountryHex(string countryHex)
        {
            return FindCountry(c => c.CountryHex.EqualsIgnoreCase(countryHex))?.CountryName ?? string.Empty;
        }

        public static string GetCountryFlagByCountryHex(string countryHex)
        {
            return FindCountry(c => c.CountryHex.EqualsIgnoreCase(countryHex))?.FlagSource ?? string.Empty;
        }

        public static string GetCountryFlagByCountryCode(string countryCode)
        {
            return FindCountry(c => c.CountryCode.EqualsIgnoreCase(countryCode))?.FlagSource ?? string.Empty;
        }

        /// <summary>
        /// Country name of a place record's country byte.
        /// </summary>
        public static string ReturnCountryName(string countryHex)
        {
            return GetCountryNameByCountryHex(countryHex);
        }

        /// <summary>
        /// Region name of a place record's region byte (Spain's regions).
        /// </summary>
        public static string ReturnRegionName(string regionHex)
        {
            return ArraysReader.GetSpainRegionList().FirstOrDefault(r => r.RegionHex.EqualsIgnoreCase(regionHex))?.RegionName ?? string.Empty;
        }

        /// <summary>
        /// The favourites are the driver's own countries: the home country, then the stored begin
        /// and end countries, each once, as items of the country list.
        /// </summary>
        public static Task<List<CountriesListModel>> GetFavoiriteCountriesAsync()
        {
            return Task.Run(() =>
            {
                List<CountriesListModel> countries = ArraysReader.GetCountriesList();
                return new[] { PreferencesUtil.CountryHex, PreferencesUtil.StartCountryHex, PreferencesUtil.EndCountryHex }
                    .Where(hex => !string.IsNullOrEmpty(hex))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(hex => countries.FirstOrDefault(c => c.CountryHex.EqualsIgnoreCase(hex)))
                    .Where(c => c != null)
                    .ToList();
            });
        }

        /// <summary>
        /// Stores the begin country the DTCO accepted. A region is kept only for Spain and only
        /// when one was chosen; otherwise the default region is stored.
        /// </summary>
        public static void SetStartCountryPreferencesUtil(CountriesListModel country)
        {
            if (country == null)
                return;
            PreferencesUtil.StartCountryName = country.CountryName;
            PreferencesUtil.StartCountryCode = country.CountryCode;
            PreferencesUtil.StartCountryHex = country.CountryHex;
            PreferencesUtil.StartCountryFlag = country.FlagSource;
            bool hasRegion = country.CountryHex.EqualsIgnoreCase(UIConstants.CountrySpainHex) && country.CurrentRegion != null;
            PreferencesUtil.StartCountryRegionHex = hasRegion ? country.CurrentRegion.RegionHex : UIConstants.DefaultRegion;
            PreferencesUtil.StartCountryRegion = hasRegion ? country.CurrentRegion.RegionName : string.Empty;
        }

        /// <summary>
        /// Stores the end country the DTCO accepted, with the same region rule as the begin
        /// country.
        /// </summary>
        public static void SetEndCountryPreferencesUtil(CountriesListModel country)
        {
            if (country == null)
                return;
            PreferencesUtil.EndCountryName = country.CountryName;
            PreferencesUtil.EndCountryCode = country.CountryCode;
            PreferencesUtil.EndCountryHex = country.CountryHex;
            PreferencesUtil.EndCountryFlag = country.FlagSource;
            bool hasRegion = country.CountryHex.EqualsIgnoreCase(UIConstants.CountrySpainHex) && country.CurrentRegion != null;
            PreferencesUtil.EndCountryRegionHex = hasRegion ? country.CurrentRegion.RegionHex : UIConstants.DefaultRegion;
            PreferencesUtil.EndCountryRegion = hasRegion ? country.CurrentRegion.RegionName : string.Empty;
        }

        #endregion

        #region Activities

        /// <summary>
        /// Activity codes: 0 rest, 1 available, 2 working, 3 driving, 4 unknown.
        /// </summary>
        public static ActivityType GetActivityTypeByActivity(byte activity)
        {
            switch (activity)
            {
                case 0:
                    return ActivityType.Rest;
                case 1:
                    return ActivityType.Available;
                case 2:
                    return ActivityType.Working;
                case 3:
                    return ActivityType.Driving;
                case 4:
                    return ActivityType.Unknown;
                default:
                    return ActivityType.NA;
            }
        }

        /// <summary>
        /// The image of the manual entry activity tiles; empty for a code with no tile.
        /// </summary>
        public static string GetManualEntryImageByActivity(byte activity)
        {
            switch (activity)
            {
                case 0:
                    return "ic_rest";
                case 1:
                    return "ic_available";
                case 2:
                    return "ic_working";
                case 4:
                    return "ic_unknown";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Bar colour of an activity in the manual entry graph; NA is time not covered by an entry.
        /// </summary>
        public static Color GetManualEntryColorByActivity(ActivityType activity)
        {
            switch (activity)
            {
                case ActivityType.Driving:
                    return UIConstants.Driving;
                case ActivityType.Rest:
                    return UIConstants.RestOrBreak;
                case ActivityType.Working:
                    return Color.Orange;
                case ActivityType.Available:
                    return Color.FromHex("#176ba6");
                case ActivityType.Unknown:
                    return Color.Gray;
                default:
                    return Color.LightGray;
            }
        }

        /// <summary>
        /// Driver status of a working state reply: 1 driving, 2 rest, 3 work, 4 available, 0 none.
        /// </summary>
        public static int ReturnDriverStatus(string replyData)
        {
            return DTCOHelper.ReturnDriverStatus(replyData);
        }

        /// <summary>
        /// A place record's entry type: even codes (0, 2, 4) begin a daily work period, odd codes
        /// end one.
        /// </summary>
        public static bool ReturnBeginOrEnd(int entryType)
        {
            return entryType % 2 == 0;
        }

        #endregion

        #region Alerts, toasts, loading

        /// <summary>
        /// An alert with an OK button, shown on the main thread; the call does not wait for it.
        /// </summary>
        public static void ShowMessage(string message, string title = null)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Application.Current.MainPage.DisplayAlert(title, message, TranslateExtension.ProvideValue("ok"));
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine($"{ex}");
                }
            });
        }

        /// <summary>
        /// An alert with an OK button; true once the driver has pressed OK.
        /// </summary>
        public static async Task<bool> ShowMessageOKResult(string message, string title = null)
        {
            await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, TranslateExtension.ProvideValue("ok")));
            return true;
        }

        /// <summary>
        /// A question with two buttons; true when the driver chose accept.
        /// </summary>
        public static Task<bool> UserAction(string title, string message, string accept, string cancel)
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, accept, cancel));
        }

        /// <summary>
        /// Shows a message of the tachograph in the DTCO message popup, on the main thread.
        /// </summary>
        public static void DTCOMessage(string message, string code, string action, string title = "")
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await PopupNavigation.Instance.PushAsync(new DTCOMessagePopup(message, code, action, title));
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine($"{ex}");
                }
            });
        }

        public static void ToastLong(string message)
        {
            Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToastMessage>()?.ToastLong(message));
        }

        public static void ToastShort(string message)
        {
            Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToastMessage>()?.ToastShort(message));
        }

        /// <summary>
        /// Shows the loading popup over the page, once: while one is shown another call does
        /// nothing.
        /// </summary>
        public static void ShowLoading(string loadingText = null, string loadingTitle = null)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (loadingPopup != null && PopupNavigation.Instance.PopupStack.Contains(loadingPopup))
                        return;
                    loadingPopup = new LoadingIndicatorPopup(loadingText, loadingTitle);
                    await PopupNavigation.Instance.PushAsync(loadingPopup);
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine($"{ex}");
                }
            });
        }

        public static void HideLoading()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    PopupPage popup = loadingPopup;
                    loadingPopup = null;
                    if (popup != null && PopupNavigation.Instance.PopupStack.Contains(popup))
                        await PopupNavigation.Instance.RemovePageAsync(popup);
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine($"{ex}");
                }
            });
        }

        public static void RemoveAllPopups()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        await PopupNavigation.Instance.PopAllAsync();
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine($"{ex}");
                }
            });
        }

        /// <summary>
        /// Hands the flag to the platform: true while a page must keep the screen on, false to
        /// let it time out again.
        /// </summary>
        public static void EnableDisableScreenTimeout(bool isEnable)
        {
            DependencyService.Get<IPlatformFeatures>()?.EnableDisableScreenTimeout(isEnable);
        }

        /// <summary>
        /// Opens the ZensaVio shop page for the driver's country (the stored home country code).
        /// </summary>
        public static void BuyNowZensavio()
        {
            string country = (PreferencesUtil.CountryCode ?? string.Empty).ToLowerInvariant();
            if (country == "gb")
                country = "uk";
            if (!BuyNowCountries.Contains(country))
                country = "de";
            string link = TranslateExtension.ProvideValue(country + "_buynow_link");
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri(link));
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine($"{ex}");
                }
            });
        }

        #endregion
    }
}
