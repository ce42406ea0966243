/*
 * Lets the user pick a working time from a list supplied by WorkingTimeViewModel. Tapping a row
 * saves that row's Key as the default manual-entry working time in PreferencesUtil, then closes
 * the page.
 */
using System;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.AppSupport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectWorkingTimePage : ContentPage
    {
        public SelectWorkingTimePage()
        {
            InitializeComponent();
            BindingContext = new WorkingTimeViewModel();
        }

        /// <summary>
        /// Taps on anything other than a StackLayout, or on rows without a binding context, do
        /// nothing.
        /// </summary>
        public async void OnWorkingTimeTapped(object sender, EventArgs args)
        {
            try
            {
                if (sender is StackLayout)
                {
                    if ((sender as StackLayout).BindingContext == null)
                    {
                        return;
                    }

                    // A binding context that is not a WorkingTimeCountModel throws here and is
                    // swallowed by the catch, so nothing is saved and the page stays open.
                    var workingTimeItem = (WorkingTimeCountModel)(sender as StackLayout).BindingContext;

                    if (workingTimeItem == null)
                    {
                        return;
                    }

                    PreferencesUtil.ManualEntryDefaultWorkingTime = workingTimeItem.Key;

                    // The preference is written before the pop.
                    await Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
