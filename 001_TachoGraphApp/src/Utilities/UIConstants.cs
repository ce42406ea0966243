using Xamarin.Forms;

namespace TachoGraphApp.Utilities
{
    /// <summary>
    /// Values the pages share: activity colours, the Spain nation code with its default region,
    /// and the stored choices of the manual entry filler activity.
    /// </summary>
    public static class UIConstants
    {
        public static readonly Color Driving = Color.FromHex("#176BA6");
        public static readonly Color RestOrBreak = Color.FromHex("#4CAF50");
        public static readonly Color DashbaordStatusBarColor = Color.FromHex("#176BA6");

        /// <summary>
        /// Spain is the one nation whose entries carry a region; Madrid (0E) is used until the
        /// driver picks one.
        /// </summary>
        public const string CountrySpainHex = "0F";
        public const string DefaultRegion = "0E";

        /// <summary>
        /// Values of PreferencesUtil.ManualEntryConfigureRestOrUnknown: a gap in the manual entry
        /// is filled as rest (1) or left unknown.
        /// </summary>
        public const int RestActivityUnknownTrue = 1;
        public const int UnknownActivityUnknownTrue = 2;
    }
}
