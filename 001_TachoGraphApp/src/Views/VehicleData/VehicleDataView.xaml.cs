using System;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.VehicleData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.VehicleData
{
    /// <summary>
    /// Vehicle Data - List Page
    /// Bu sayfa en üstte çalışan aracın bilgilerini listeler.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleDataView : ContentPage
    {
        /// <summary>
        /// Öteki sayfaların CODE-BEHIND dosyalarından erişilebilmesi için PUBLIC tanımlanmıştır.
        /// </summary>
        public VehicleDataViewModel viewModel;

        public VehicleDataView()
        {
            // The view model has to be assigned before the XAML bindings resolve, because the
            // title bar icon and the list read ZensaVioIconSource and VehicleDataList from the
            // BindingContext.
            InitializeComponent();

            // Sayfa binding için ViewModel' i alır
            BindingContext = viewModel = new VehicleDataViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindAndSubscribeMe();
        }

        public void BindAndSubscribeMe()
        {
            // This runs on every appearance, so the icon is reset to connected and the listener is
            // added again each time. It does not check whether the link is actually up.
            if (viewModel != null)
            {
                // SL sembol düzenlemesi
                viewModel.UpdateZensavioIcon(true);

                // ZensaVio listener ek.
                if (App.SlClient != null) App.SlClient.AddZensaVioListener(viewModel);
            }

            // ZensaVio Bağlantı Başarılı olduğunda ViewModel sembol düzenleme için
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            // Subscribe is always preceded by Unsubscribe, so repeated appearances keep a single
            // handler per message instead of stacking duplicates.
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messageRep) =>
            {
                if (viewModel != null)
                {
                    // SL sembol düzenlemesi
                    viewModel.UpdateZensavioIcon(true);

                    // ZensaVio listener ek.
                    if (App.SlClient != null) App.SlClient.AddZensaVioListener(viewModel);
                }
            });

            // ZensaVio Kapatma olduğunda ViewModel sembol düzenleme için
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messageStop) =>
            {
                // SL sembol düzenlemesi
                if (viewModel != null)
                {
                    // The loading indicator is hidden before the icon switches to disconnected, so
                    // a stopped link never leaves the spinner showing.
                    viewModel.HideLoading();
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Bu sayfanın bırakılacağı için son sayfa seçiminde son sayfa yapılmıyor.
            App.LastMode = ReplyMode.NULL;

            // Mesajlaşma kapatılıyor.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            // The subscriptions end here so a hidden page no longer reacts to link messages. They
            // are restored on the next OnAppearing.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }
    }
}
