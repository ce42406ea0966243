/*
 * Lets the user pick the app theme from radio options built in code, then saves the choice and
 * broadcasts it. Initialize fills the group once from the saved ThemeMode, so the current mode
 * appears checked. OK reads the first checked option back from the group's ItemsSource, stores it
 * in preferences and sends an "AppThemeSelection" message before closing. Cancel closes without
 * saving or sending anything.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TachoGraphApp.Messages;
using TachoGraphApp.UserControls;
using TachoGraphApp.Localisation;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Xamarin.Essentials;
using TachoGraphApp.Enum;
using RadioButton = TachoGraphApp.UserControls.RadioButton;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThemeSelectionPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The same collection is handed to themeGroup as its ItemsSource. OnOkTapped reads the
        /// options back through that source.
        /// </summary>
        ObservableCollection<RadioButton> radioButtonList;

        public ThemeSelectionPopup()
        {
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                radioButtonList = new ObservableCollection<RadioButton>();

                // Only Android 9+ or iOS 13+ gets the automatic option. Elsewhere just dark and
                // light are offered, and a saved AUTO mode leaves nothing checked.
                if (
                    (Device.RuntimePlatform == Device.Android && DeviceInfo.Version.Major >= 9) 
                    || 
                    (Device.RuntimePlatform == Device.iOS && DeviceInfo.Version.Major >= 13)
                    )
                {
                    // Each option's Tag carries its ThemeMode, which OnOkTapped casts back when
                    // saving.
                    radioButtonList.Add(new UserControls.RadioButton { Tag = ThemeMode.AUTO, TextTitle = TranslateExtension.ProvideValue("theme_automatic"), IsChecked = (PreferencesUtil.AppThemeMode == ThemeMode.AUTO) ? true : false });
                }

                radioButtonList.Add(new UserControls.RadioButton { Tag = ThemeMode.DARK, TextTitle = TranslateExtension.ProvideValue("theme_on"), IsChecked = (PreferencesUtil.AppThemeMode == ThemeMode.DARK) ? true : false });
                radioButtonList.Add(new UserControls.RadioButton { Tag = ThemeMode.LIGHT, TextTitle = TranslateExtension.ProvideValue("theme_off"), IsChecked = (PreferencesUtil.AppThemeMode == ThemeMode.LIGHT) ? true : false });

                // Any exception above is swallowed. The group may then show fewer options or none.
                themeGroup.ItemsSource = radioButtonList;
            }
            catch (Exception)
            {

            }
        }

        async void OnCancelTapped(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
        }

        async void OnOkTapped(object sender, EventArgs e)
        {
            try
            {
                // If several options are checked, the first one in list order wins.
                var selected = ((IEnumerable<RadioButton>)themeGroup.ItemsSource).FirstOrDefault(w => w.IsChecked == true);
                // With nothing checked, the popup stays open and no preference changes.
                if (selected == null)
                {
                    return;
                }
                PreferencesUtil.AppThemeMode = ((ThemeMode)selected.Tag);
                ThemeSelection messageObj = new ThemeSelection();

                // DARK and LIGHT also store a fixed ThemeType before broadcasting. AUTO leaves
                // ThemeType untouched, so the stored ThemeType for AUTO is set elsewhere, not
                // here.
                switch (PreferencesUtil.AppThemeMode)
                {
                    case ThemeMode.AUTO:
                        MessagingCenter.Send<ThemeSelection>(messageObj, "AppThemeSelection");
                        break;
                    case ThemeMode.DARK:
                        PreferencesUtil.AppThemeType = ThemeType.DARK;
                        MessagingCenter.Send<ThemeSelection>(messageObj, "AppThemeSelection");
                        break;
                    case ThemeMode.LIGHT:
                        PreferencesUtil.AppThemeType = ThemeType.LIGHT;
                        MessagingCenter.Send<ThemeSelection>(messageObj, "AppThemeSelection");
                        break;
                }

                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }
    }
}
