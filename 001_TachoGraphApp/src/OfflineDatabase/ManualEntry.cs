/*
 * SQLite row type for manually entered activity periods, which also works as a bindable list item.
 * The start and end times are DateTime values, while the UTC time and the country and region codes
 * are kept as strings. ActivityImage and DeleteButtonVisibility raise PropertyChanged only when
 * their value changes, so the UI can refresh just those two. WorkPeriodEntryType and CardNumber
 * are not held per record at all; both read the current preferences on every access.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;
using TachoGraphApp.Utilities;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.OfflineDatabase
{
    [Table("ManualEntry")]
    public class ManualEntry: INotifyPropertyChanged
    {
        [PrimaryKey, AutoIncrement]
        public long ID { get; set; }
        
        public byte ActivityType { get; set; }
        public string StartCountryHex { get; set; }
        public string EndCountryHex { get; set; }
        public string RegionHex { get; set; }
        public string DateTimeUTC { get; set; }

        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }

        private string _activityImage;

        private bool _deleteButtonVisibility;

        public string TimeDiffDisplay { get; set; }
        
        public bool IsDefaultSplitRecord { get; set; }

        /// <summary>
        /// The getter returns PreferencesUtil.ManualEntryDefaultWorkingTime each time it is read.
        /// The private setter only reads that preference into a discard, so any value assigned to
        /// this property is dropped. Two entries read at the same moment therefore report the same
        /// value.
        /// </summary>
        public int WorkPeriodEntryType { get => PreferencesUtil.ManualEntryDefaultWorkingTime; private set => _ = PreferencesUtil.ManualEntryDefaultWorkingTime; }

        /// <summary>
        /// Works like WorkPeriodEntryType: it always returns the current
        /// PreferencesUtil.DriverCardNumber and ignores assignments.
        /// </summary>
        public string CardNumber { get => PreferencesUtil.DriverCardNumber; private set => _ = PreferencesUtil.DriverCardNumber; }

        public string ActivityImage
        {
            get
            {
                return _activityImage;
            }
            set
            {
                if (_activityImage != value)
                {
                    _activityImage = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Changes are notified so a bound delete button can appear or hide per row without
        /// reloading the list.
        /// </summary>
        public bool DeleteButtonVisibility
        {
            get
            {
                return _deleteButtonVisibility;
            }
            set
            {
                if (_deleteButtonVisibility != value)
                {
                    _deleteButtonVisibility = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
