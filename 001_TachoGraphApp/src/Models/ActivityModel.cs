/*
 * Holds the display state of one activity tile: its image, label text, command, the activity it
 * stands for, and label and frame colours that a bound view can restyle at run time. Only the two
 * colour properties raise PropertyChanged, so changing the other auto-properties after binding
 * does not refresh the view.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace TachoGraphApp.Models
{
    public class ActivityModel : INotifyPropertyChanged
    {
        public string activityImageSource { get; set; }

        public string activityLabel { get; set; }

        public ICommand ActivityCommand { get; set; }

        public ActivityType frameSelected { get; set; }

        #region Propertychange events 

        private Color _labelColor;
        public Color labelColor
        {
            get
            {
                return _labelColor;
            }
            set
            {
                // The equality check skips the notification when the same colour is assigned
                // again, so bound views redraw only on a real change.
                if (value != _labelColor)
                {
                    _labelColor = value;
                    OnPropertyChanged();
                }
            }
        }

        private Color _frameColor;
        public Color frameColor
        {
            get
            {
                return _frameColor;
            }
            set
            {
                if (value != _frameColor)
                {
                    _frameColor = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        #region property changed

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the setters call this with no
        /// argument.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
