using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// One row of an app settings section: a caption with its value, switch or time picker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SettingsChildClass : INotifyPropertyChanged
    {
        private string _value = string.Empty;

        public string Data { get; set; }

        /// <summary>
        /// The value can change while the row is shown (e.g. a reconnect delay), so it notifies.
        /// </summary>
        public string Value
        {
            get => _value;
            set
            {
                if (value != _value)
                {
                    _value = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool SwitchVisibility { get; set; }

        public bool BoxViewVisibility { get; set; }

        public bool TimePickerVisibility { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
