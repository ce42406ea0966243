/*
 * One check point inside a vehicle check, carried in VehicleCheckData's parameter list. It is not
 * stored in its own table, and that list is excluded from SQLite. Only Description and
 * VehcileCheckPointStatus notify bindings, and only on a real change. The remaining properties are
 * plain values set when the list is filled and not refreshed in the UI afterwards.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TachoGraphApp.OfflineDatabase
{
    public class VehicleCheckParameter : INotifyPropertyChanged
    {
        private string description;
        /// <summary>
        /// Starts at 1, so a new parameter reports status 1 until it is set otherwise.
        /// </summary>
        private int vehcileCheckPointStatus = 1;
        
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Typed as object, so any value fits, and a reader must cast it to the type it expects.
        /// </summary>
        public object ImageName { get; set; }
        public int IsFixed { get; set; }
        public int Mandatory { get; set; }
        public int PrevResult { get; set; }
        public string VehicleCheckPoint { get; set; }
        public string VehicleCheckType { get; set; }
        public int VehicleCheckTypeID { get; set; }
        public int VehicleChkPointID { get; set; }

        public int VehcileCheckPointStatus
        {
            get => vehcileCheckPointStatus;
            set
            {
                // The equality check skips the event when the same status is assigned again.
                if (vehcileCheckPointStatus != value)
                {
                    vehcileCheckPointStatus = value;
                    OnPropertyChanged(); // Notify UI about the change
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
