/*
 * Each time the page appears, it takes its BindingContext as ConnectZensavioViewModel and calls
 * InitMe, which reconnects or rescans. If the context is not that type, the call throws and the
 * exception is caught.
 */
using System;
using TachoGraphApp.ViewModels.AppSupport;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.AppSupport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectZensavioView : ContentPage
    {
        public ConnectZensavioView()
        {
            InitializeComponent();

        }

        ConnectZensavioViewModel viewmodel;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                viewmodel = BindingContext as ConnectZensavioViewModel;
                viewmodel.InitMe();
            }
            catch (Exception ex) { }
        }
    }
}
