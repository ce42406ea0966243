/*
 * Holds one expandable group of vehicle checks for a bound view: a header text, its list of
 * VehicleCheckParameter entries and an expanded flag whose changes are reported through
 * INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TachoGraphApp.OfflineDatabase;

namespace TachoGraphApp.Models
{
    public class VehicleCheckModel : INotifyPropertyChanged
    {
        public VehicleCheckModel()
        {
            // Starts with an empty list, so callers can add entries without a null check.
            VehicleCheckParameterList = new List<VehicleCheckParameter>();
        }

        public string HeaderText { get; set; }

        private bool isExpanded;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // PropertyChanged fires only on a real change, so setting the same value again
                // causes no UI refresh.
                if (value != isExpanded)
                {
                    isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        public List<VehicleCheckParameter> VehicleCheckParameterList { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
