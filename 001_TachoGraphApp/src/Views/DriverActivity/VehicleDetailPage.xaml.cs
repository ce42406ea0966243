/*
 * Shows one vehicle's details by binding the page to the given VehicleDetail, and reveals the list
 * label only when that vehicle has driver activity entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TachoGraphApp.Models;
using TachoGraphApp.Utilities.Converter;

namespace TachoGraphApp.Views.DriverActivity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleDetailPage : ContentPage
    {
        VehicleDetail vehicle;

        public VehicleDetailPage(VehicleDetail _vehicle)
        {
            InitializeComponent();
            vehicle = _vehicle;
            // With a null vehicle the BindingContext stays unset, so the page's bindings show
            // nothing.
            if (vehicle != null)
            {
                BindingContext = vehicle;
            }
            // The checks short-circuit left to right, so a missing vehicle or list hides the label
            // instead of throwing.
            if (vehicle != null && vehicle.DriverActivityDetailList != null && vehicle.DriverActivityDetailList.Count > 0)
            {
                lbl_list_view.IsVisible = true;
            }
            else {
                lbl_list_view.IsVisible = false; 
            }
            vh_scroll_view.HorizontalOptions = LayoutOptions.FillAndExpand;
            Content.HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
