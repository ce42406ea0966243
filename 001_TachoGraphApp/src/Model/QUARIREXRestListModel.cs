/*
 * Bindable row model for a list. The constructor fixes image, icon, title and row type, and those
 * four stay plain auto-properties that raise no change events. Date, Time and LblDate are the
 * fields meant to be updated after creation. Their setters compare against the stored value and
 * raise PropertyChanged, named by CallerMemberName, only on a real change, so reassigning the same
 * string causes no UI refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TachoGraphApp.Enum;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Model
{
    [Preserve(AllMembers = true)]
    public class QUARIREXRestListModel : INotifyPropertyChanged
    {
        private string _date;

        private string _time;

        private string _lblDate;

        /// <summary>
        /// Assigns through the auto-properties, so no PropertyChanged events are raised at
        /// construction.
        /// </summary>
        public QUARIREXRestListModel(string image, string icon, string title, QUARIREXCounterListModelRowTypeEnum rowType)
        {
            Image = image; ImageIcon = icon; Title = title; RowType = rowType;
        }

        public QUARIREXCounterListModelRowTypeEnum RowType { get; set; }
        public string Title { get; set; }
        public string Date { get => _date; set
            {
                if (_date != value)
                {
                    _date = value;
                    OnPropertyChanged();
                }
            }  }
        public string Time { get => _time; set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged();
                }
            }  }
        public string Image { get; set; }
        public string ImageIcon { get; set; }
        public string LblDate
        {
            get
            {
                return _lblDate;
            }
            set
            {
                if (_lblDate != value)
                {
                    _lblDate = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// An empty propertyName would tell listeners that all properties may have changed;
        /// CallerMemberName fills in the caller's name instead.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
