/*
 * Shows the license agreement page without a navigation bar and opens an external link when the
 * terms label is tapped.
 */
using System;
using TachoGraphApp.CustomLayouts.TouchEffect;
using TachoGraphApp.Localisation;
using TachoGraphApp.ViewModels.AppSupport;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.AppSupport
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicenseAgreementView : ContentPage
    {
        public LicenseAgreementView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new LicenseAgreementViewModel();

            // A Label has no click event, so a tap recognizer sends taps to OnLabelClicked and
            // ignores the tapped view.
            lblTermsNServices.GestureRecognizers.Add(new TapGestureRecognizer(view =>
            {
                OnLabelClicked();
            }));
        }

        public void OnLabelClicked()
        {
            // The address comes from TranslateExtension.ProvideValue for this key, and the device
            // then opens it.
            Device.OpenUri(new Uri(TranslateExtension.ProvideValue("license_driver_url")));
        }
    }
}
