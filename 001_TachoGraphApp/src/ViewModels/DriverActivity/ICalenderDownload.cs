/*
 * Receives the driver activity view model when a calendar download completes.
 */
namespace TachoGraphApp.ViewModels.DriverActivity
{
    public interface ICalenderDownload
    {
        void CalenderDownloadCompleted(DriverActivityViewModel viewModel);
    }
}
