/*
 * Holds one country row for a selectable list: code, hex code, name, flag image and an associated
 * region. Only SelectedArrow raises PropertyChanged, so a bound row can swap its arrow image when
 * the selection moves.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    [Preserve(AllMembers = true)]
    public class CountriesListModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region property changed
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler to a local before the null check means a handler removed between
            // the check and the call cannot cause a null reference.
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

        public RegionListModel CurrentRegion { get; set; }
    }
}
