using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// A group heading in the diagnostics screen, with its child rows.
    /// </summary>
    public class DiagnosticModel : INotifyPropertyChanged
    {
        public DiagnosticModel()
        {
            // The child list is created here so that it is never null when a new model is bound.
            DiagnosticChildList = new ObservableCollection<DiagnosticChildModel>();
        }

        public string HeaderLabel { get; set; }
        public string ArrowImage { get; set; }

        public string SubHeaderLabel { get; set; }

        public string SubHeaderValue { get; set; }

        public bool IsSubHeader { get; set; }

        public DiagnosisType DiagnosisType { get; set; }

        private bool isExpandable;
        public bool IsExpandable {
            get {
                return isExpandable;
            }
            set
            {
                // Only a real change raises the event, so the expand and collapse state does not
                // flicker.
                if (value != isExpandable)
                {
                    isExpandable = value;
                    OnPropertyChanged();
                }
            }
        }

        private ObservableCollection<DiagnosticChildModel> diagnosticChildList;
        public ObservableCollection<DiagnosticChildModel> DiagnosticChildList {
            get
            {
                return diagnosticChildList;
            }
            set
            {
                // This is a reference comparison. Assigning the same collection again raises
                // nothing, and changes inside the collection are signalled by the collection
                // itself.
                if(value != diagnosticChildList)
                {
                    diagnosticChildList = value;
                    OnPropertyChanged();
                }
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
        /// <param name="prop_name">Property name.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string prop_name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop_name));
        }
        #endregion
    }
}
