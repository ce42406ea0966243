/*
 * Represents one value row in a diagnostics list and derives how it is drawn from three inputs:
 * DiagnosisChildType, error and the negative flag. The type code decides whether a text label and
 * a coloured indicator appear; an error with a positive code hides the label and forces the
 * indicator red. Only ChildValue raises PropertyChanged; the derived properties are recomputed on
 * every read but announce no change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TachoGraphApp.Models
{
    public class DiagnosticChildModel : INotifyPropertyChanged
    {
        public DiagnosticChildModel()
        {
            // Starts with error code 0 and type -1, so a new row counts as error-free, shows its
            // label and has no indicator.
            error = new TGError(0);
            DiagnosisChildType = -1;
        }

        public string ChildLabel { get; set; }
        object childValue = new object();
        public object ChildValue
        {
            get { return childValue; }
            set
            {
                childValue = value;
                OnPropertyChanged();
            }
        }

        public Color ButtonColor
        {
            get
            {
                // Transparent unless the type shows an indicator; then red when negative or in
                // error, otherwise green. Example: type 3 with error code 5 gives red.
                if (IsIndicator)
                {
                    if (IsNagative)
                        return Color.Red;
                    else
                        return Color.Green;
                }
                return Color.Transparent;
            }
            private set { }
        }

        public TGError error { get; set; }

        public int DiagnosisChildType { get; set; }

        private bool isNagative;

        public bool IsIndicator
        {
            get { return IsIndicatorVisible(); }
        }

        public bool IsError
        {
            get {
                var ret_value = error != null;
                // An error code of zero or below counts as no error.
                if (ret_value && error.code <= 0)
                    ret_value = false;

                return ret_value;
            }
        }

        public bool IsLabel
        {
            get
            {
                // An error hides the label even for types that normally show one.
                return !IsError && IsLabelVisible();
            }
        }

        public bool IsNagative
        {
            get
            {
                // An error makes the row negative even when isNagative is false.
                return isNagative || IsError;
            }
            set
            {
                isNagative = value;
            }
        }

        public bool IsLabelVisible()
        {
            bool ret_value = true;

            // Types 1, 15, 16 and 17 show no label; every other type, including the default -1,
            // shows one.
            switch (DiagnosisChildType)
            {
                case 1:
                case 15:
                case 16:
                case 17:
                    ret_value = false;
                    break;
            }
            return ret_value;
        }

        public bool IsIndicatorVisible()
        {
            bool ret_value = false;
            // Types 3 and 6 show an indicator alongside the label; types 1, 15, 16 and 17 show
            // only the indicator.
            switch (DiagnosisChildType)
            {
                case 1:
                case 3:
                case 6:
                case 15:
                case 16:
                case 17:
                    ret_value = true;
                    break;    
            
            }
            return ret_value;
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
