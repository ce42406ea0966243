using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TachoGraphApp.OfflineDatabase;

namespace TachoGraphApp.Views.DriverCardDownload
{
    /// <summary>
    /// Values shared by the card pages: the progress of the driver card download (bound by the
    /// download page) and the stored calendar data.
    /// </summary>
    public class GlobalResource : INotifyPropertyChanged
    {
        public static GlobalResource Current { get; } = new GlobalResource();

        private double progressValue;

        public double ProgressValue
        {
            get => progressValue;
            set
            {
                progressValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The calendar data of the last card read, as stored; null when none is stored.
        /// </summary>
        public string GetCalendarDataString()
        {
            return CalenedarDB.GetRecordListAsync().Result?.LastOrDefault()?.Data;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
