/*
 * Shows one past vehicle check read-only, filling labels from the history record and using the
 * given view model as the page's binding context. The constructor fills the fields once. After
 * that, the two tap handlers only change view model state: one toggles comment expansion, the
 * other passes the tapped frame's bound item to ResetHistorical.
 */
using System;
using Plugin.Media.Abstractions;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels.VehicleCheck;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.VehicleCheck
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleCheckHistoryDetailsPage : ContentPage
    {
        private readonly VehicleCheckViewModel viewModel;

        public VehicleCheckHistoryDetailsPage(VehicleCheckViewModel _viewModel, VehicleCheckHistoryData details)
        {
            InitializeComponent();
            this.BindingContext = viewModel = _viewModel;
            if (details != null) 
            {
                lblHistoryTime.Text = details.UpdatedOn.ToString("dd.MM.yyyy HH:mm:ss");
                // A blank or whitespace-only stored VRN falls back to the view model's VRNText.
                txt_vrn.Text = string.IsNullOrWhiteSpace(details.VehicleCheckData.VRN) ? viewModel.VRNText : details.VehicleCheckData.VRN;
                // A check with no odometer reading shows an empty odometer field.
                txt_odometer.Text = details.VehicleCheckData.OdometerValue?.ToString() ?? "";

                if (details.VehicleCheckData.UploadTime != null)
                {
                    // UploadTime is read as seconds, so 3725 becomes 01:02:05.
                    var uploadTime = TimeSpan.FromSeconds((double)details.VehicleCheckData.UploadTime);
                    // The zero-padded time is inserted into the localised "time taken" template.
                    lblTimeTaken.Text = string.Format(TranslateExtension.ProvideValue("vc_details_time_taken_title"), uploadTime.Hours.ToString("00") + ":" + uploadTime.Minutes.ToString("00") + ":" + uploadTime.Seconds.ToString("00"));
                }
            }
        }

        private void Comment_Photo_Tapped(object sender, EventArgs e)
        {
            viewModel.IsCommentExpandable = !viewModel.IsCommentExpandable;
        }

        private void AccordianClickHandler(object sender, EventArgs e)
        {
            try
            {
                // Only Frame senders are handled, and a frame with no binding context ends the
                // handler.
                if (sender is Frame)
                {
                    if ((sender as Frame).BindingContext == null)
                    {
                        return;
                    }

                    // A binding context of another type makes this cast throw, and the empty catch
                    // below ignores it, so the tap does nothing.
                    VehicleCheckModel vehicleCheckModel = (VehicleCheckModel)(sender as Frame).BindingContext;
                    if (vehicleCheckModel != null)
                    {
                        viewModel.ResetHistorical(vehicleCheckModel);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
