/*
 * Holds one favourite-country row: code, hex code, name and flag image. Only SelectedArrow raises
 * PropertyChanged, letting a bound row change its arrow image when the selection moves.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    [Preserve(AllMembers = true)]
    public class FavoriteCountriesListModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region property changed
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private string _selectedArrow;

        public string CountryCode { get; set; }

        public string CountryHex { get; set; }

        public string CountryName { get; set; }

        public string FlagSource { get; set; }

        public string SelectedArrow
        {
            get
            {
                return _selectedArrow;
            }
            set
            {
                _selectedArrow = value;
                // Notifies on every assignment, even when the value is unchanged.
                OnPropertyChanged("SelectedArrow");
            }
        }
    }
}
