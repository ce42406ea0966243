using System.ComponentModel;
using System.Runtime.CompilerServices;
using TachoGraphApp.Enum;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// A key and value row in the card download view. It can show a divider line.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DriverCardDownloadModel : INotifyPropertyChanged
    {
        #region Parameters
        /// <summary>
        /// The value starts as an empty string rather than null.
        /// </summary>
        private string _value = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// Sets DataKey Contents
        /// </summary>
        public string DataKey { get; set; }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get => _value; set
            {
                // The event is raised only when the text actually changes.
                if (value != _value)
                {
                    _value = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the box view visibility.
        /// </summary>
        /// <value>The box view visibility.</value>
        public bool BoxViewVisibility { get; set; }

        /// <summary>
        /// Sets CurrentModelType Contents
        /// </summary>
        public DriverCardDownloadModelEnum CurrentModelType { get; set; }        

        #endregion

        #region Private Methods

        private void OnPropertyChanged([CallerMemberName]string property_name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }


        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
