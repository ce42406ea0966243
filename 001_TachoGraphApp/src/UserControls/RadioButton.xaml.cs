/*
 * A custom radio-button view whose look comes from properties on the control itself. Each setter
 * stores its value and raises PropertyChanged under the property's name, so the view's bindings
 * refresh. Setting IsChecked switches the color between two application resources and toggles
 * IsVisibleButton. Sizes are not left to callers: every layout pass rewrites them to fixed values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButton : ContentView
    {
        private object tag;
        private string textTitle;
        private bool isVisibleButton;
        private int outerHeightRequest;
        private int outerWidthRequest;
        private int outerCornerRadius;
        private int innerHeightRequest;
        private int innerWidthRequest;
        private int innerCornerRadius;
        private bool isChecked;
        private int radioButtonId;
        /// <summary>
        /// This is read from the application resources when the control is constructed, so
        /// Application.Current must already hold the UnCheckedRadioButton entry. The control starts
        /// in its unchecked color.
        /// </summary>
        private Color isCheckedStyles = (Color)Application.Current.Resources["UnCheckedRadioButton"];
        public RadioButton()
        {
            InitializeComponent();
            // Binding to itself lets bindings in this view's XAML that name no source resolve
            // against the properties below.
            BindingContext = this;
        }

        public Color IsCheckedStyles
        {
            get => isCheckedStyles;
            set { isCheckedStyles = value; OnPropertyChanged("IsCheckedStyles"); }
        }

        public object Tag
        {
            get => tag;
            set { tag = value; OnPropertyChanged("Tag"); }
        }

        public string TextTitle
        {
            get => textTitle;
            set { textTitle = value; OnPropertyChanged("TextTitle"); }
        }

        public bool IsVisibleButton
        {
            get => isVisibleButton;
            set { isVisibleButton = value; OnPropertyChanged("IsVisibleButton"); }
        }

        public int OuterHeightRequest
        {
            get => outerHeightRequest;
            set { outerHeightRequest = value; OnPropertyChanged("OuterHeightRequest"); }
        }

        public int OuterWidthRequest
        {
            get => outerWidthRequest;
            set { outerWidthRequest = value; OnPropertyChanged("OuterWidthRequest"); }
        }

        public int OuterCornerRadius
        {
            get => outerCornerRadius;
            set { outerCornerRadius = value; OnPropertyChanged("OuterCornerRadius"); }
        }

        public int InnerHeightRequest
        {
            get => innerHeightRequest;
            set { innerHeightRequest = value; OnPropertyChanged("InnerHeightRequest"); }
        }

        public int InnerWidthRequest
        {
            get => innerWidthRequest;
            set { innerWidthRequest = value; OnPropertyChanged("InnerWidthRequest"); }
        }

        public int InnerCornerRadius
        {
            get => innerCornerRadius;
            set { innerCornerRadius = value; OnPropertyChanged("InnerCornerRadius"); }
        }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;

                // The color and IsVisibleButton change before IsChecked is announced. Every
                // assignment raises all three notifications, even when the value is unchanged.
                if (value)
                {
                    IsCheckedStyles = (Color)Application.Current.Resources["CheckedRadioButton"];
                }
                else
                {
                    IsCheckedStyles = (Color)Application.Current.Resources["UnCheckedRadioButton"];
                }

                IsVisibleButton = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public int RadioButtonId
        {
            get => radioButtonId;
            set { radioButtonId = value; OnPropertyChanged("RadioButtonId"); }
        }

        /// <summary>
        /// The outer shape is 20 by 20 with radius 10 and the inner is 16 by 16 with radius 8. This
        /// gives two circles, each radius being half its side.
        /// </summary>
        public void HeightWidthRequest()
        {
            OuterCornerRadius = 10;
            OuterHeightRequest = OuterWidthRequest = 20;
            InnerHeightRequest = InnerWidthRequest = 16;
            InnerCornerRadius = 8;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // This runs after each size allocation, so any sizes a caller set are overwritten with
            // the fixed values on every layout.
            HeightWidthRequest();
        }
    }
}
