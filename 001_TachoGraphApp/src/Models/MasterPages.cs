/*
 * Master page identifiers from Home 0 to ThemePopup 5, preserved from linker stripping.
 */
using Xamarin.Forms.Internals;


namespace TachoGraphApp.Models
{
    [Preserve(AllMembers = true)]
    public enum MasterPages
    {

        Home,
        ConnectZensavioView,
        ConnectTPMSView,
        LicenseAgreementview,
        AppSettingsView,
        ThemePopup
    };
}
