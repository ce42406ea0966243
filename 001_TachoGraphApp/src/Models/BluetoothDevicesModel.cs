using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// A wireless device entry in a device list. The PIN is optional and stays null when it is not
    /// given.
    /// </summary>
    public class BluetoothDevicesModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TachoGraphApp.Models.BluetoothDevicesModel"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="address">Address.</param>
        /// <param name="pin">Pin.</param>
        public BluetoothDevicesModel(string name, string address, string pin = null)
        {
            DeviceName = name;
            DeviceAddress = address;
            DevicePIN = pin;

        }

        /// <summary>
        /// Gets or sets the device address.
        /// </summary>
        /// <value>The device address.</value>
        public string DeviceAddress { get; set; }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the device pin.
        /// </summary>
        /// <value>The device pin.</value>
        public string DevicePIN { get; set; }

        /// <summary>
        /// Setting the toggle always raises a change event, even when the value is the same as
        /// before.
        /// </summary>
        private bool _isSwitchedToggled;

        public bool IsSwitchedToggled
        {
            get
            {
                return _isSwitchedToggled;
            }
            set
            {
                _isSwitchedToggled = value;
                OnPropertyChanged("IsSwitchedToggled");
            }
        }

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// on property changed event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invocation list of handlers is empty and not immediately
        /// taking care of property changed.
        /// Use this function by passing required property as string.
        /// This method will invoke specified property changed
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The delegate is copied to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null reference.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
