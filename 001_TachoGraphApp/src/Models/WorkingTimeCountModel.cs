/*
 * Represents one selectable minutes option in a list: an integer key, a display text with a
 * localized minutes unit appended, a box-view visibility flag, and an arrow value that notifies
 * bound views when it is set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TachoGraphApp.Localisation;


//WorkingTimeCountModel 
namespace TachoGraphApp.Models
{
    public class WorkingTimeCountModel:INotifyPropertyChanged
    {
        /// <summary>
        /// Builds DisplayValue by appending a space and the localized "minutetime" text, so "15"
        /// becomes "15 " followed by that text.
        /// </summary>
        public WorkingTimeCountModel(int _key, string _displayValue, bool _boxViewVisibility)
        {
            Key = (_key);
            // Minuten
            DisplayValue = _displayValue + " " + TranslateExtension.ProvideValue("minutetime");
            BoxViewVisibility = _boxViewVisibility;
        }
        public int Key { get; set; }
        public string DisplayValue { get; set; }

        public bool BoxViewVisibility { get; set; }

        private string _timeSelectedArrow;

        public string TimeSelectedArrow
        {
            set
            {
                // Unlike the setters in the other models, this one raises PropertyChanged on every
                // assignment, even when the value has not changed.
                _timeSelectedArrow = value;
                OnPropertyChanged();
            }
            get
            {
                return _timeSelectedArrow;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
