using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using TachoGraphApp.ViewModels;
using TachoGraphApp.Utilities;
using TachoGraphApp.CustomLayouts.TouchEffect;

namespace TachoGraphApp.Views
{
    public class StringToFlexBasisConverter : IValueConverter
    {
        private readonly FlexBasis.FlexBasisTypeConverter _converter = new FlexBasis.FlexBasisTypeConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string stringValue)
            {
                return _converter.ConvertFromInvariantString(stringValue);
            }
            return default(FlexBasis);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {
        private readonly LoginViewModel viewModel;

        private readonly string uncheckedImageSource = ImageResourceExtension.GetImageSource("ic_checkbox");
        private readonly string checkedImageSource = ImageResourceExtension.GetImageSource("ic_checkbox_checked");

        public LoginView()
        {
            InitializeComponent();

            if (App.SlClient != null)
                App.SlClient = null;

            App.IsDisconnectFromMenu = true;

            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = viewModel = new LoginViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.IsDCUploading = false;

            viewModel.Account = string.IsNullOrWhiteSpace(PreferencesUtil.LoginAccount) ? string.Empty : PreferencesUtil.LoginAccount;
            viewModel.UserName = string.IsNullOrWhiteSpace(PreferencesUtil.LoginUserName) ? string.Empty : PreferencesUtil.LoginUserName;

            var is_checked = (PreferencesUtil.LoginAccount != null && PreferencesUtil.LoginUserName != null &&
                              (!string.IsNullOrWhiteSpace(PreferencesUtil.LoginAccount) &&
                               !string.IsNullOrWhiteSpace(PreferencesUtil.LoginUserName)));
            UpdateCheckBox(is_checked);
        }

        private void UpdateCheckBox(bool is_checked)
        {
            viewModel.IsChecked = is_checked;
            chkBoxImg.Source = viewModel.IsChecked ? checkedImageSource : uncheckedImageSource;
        }

        public void OnImageNameTapped(object sender, EventArgs args)
        {
            viewModel.IsChecked = !viewModel.IsChecked;
            UpdateCheckBox(viewModel.IsChecked);
        }

        private void AccountEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.NewTextValue) && !string.IsNullOrWhiteSpace(PreferencesUtil.LoginAccount) && !string.IsNullOrWhiteSpace(PreferencesUtil.LoginUserName))
            {
                if (e.NewTextValue == PreferencesUtil.LoginAccount &&
                    viewModel.UserName == PreferencesUtil.LoginUserName)
                {
                    UpdateCheckBox(true);
                }
                else
                {
                    UpdateCheckBox(false);
                }
            }
        }

        private void UserNameEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.NewTextValue) && !string.IsNullOrWhiteSpace(PreferencesUtil.LoginAccount) && !string.IsNullOrWhiteSpace(PreferencesUtil.LoginUserName))
            {
                if (e.NewTextValue == PreferencesUtil.LoginUserName &&
                    viewModel.Account == PreferencesUtil.LoginAccount)
                {
                    UpdateCheckBox(true);
                }
                else
                {
                    UpdateCheckBox(false);
                }
            }
        }
    }
}
