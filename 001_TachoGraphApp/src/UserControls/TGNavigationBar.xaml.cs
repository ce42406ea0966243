/*
 * Navigation bar view whose title text and icon image are driven by two bindable string
 * properties. Their change callbacks write straight into the bar_title label and the bar_icon
 * image from the view's markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.UserControls
{
    public partial class TGNavigationBar : ContentView
    {
        /// <summary>
        /// Registered under the name BarTitle, matching the CLR property below, so XAML and
        /// bindings can target BarTitle.
        /// </summary>
        public static readonly BindableProperty NavBarTitleBindableProperty =
            BindableProperty.Create(
                propertyName: "BarTitle",
                returnType: typeof(string),
                declaringType: typeof(TGNavigationBar),
                defaultValue: "TachoGraph",
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: NavBarTitleChanged);

        /// <summary>
        /// A null title is shown as empty text.
        /// </summary>
        private static void NavBarTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as TGNavigationBar).bar_title.Text = (newValue == null ? "" : newValue.ToString());
        }

        public string BarTitle
        {
            get => (string)GetValue(NavBarTitleBindableProperty);
            set => SetValue(NavBarTitleBindableProperty, value);
        }

        public static readonly BindableProperty NavBarIconBindableProperty =
           BindableProperty.Create(
               propertyName: "BarIcon",
               returnType: typeof(string),
               declaringType: typeof(TGNavigationBar),
               defaultValue: "head_zensavio_inactive",
               defaultBindingMode: BindingMode.OneWay,
               propertyChanged: NavBarIconChanged);

        /// <summary>
        /// Both branches pass the value to ImageSource.FromFile, so it is treated as an image file
        /// name.
        /// </summary>
        private static void NavBarIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null, empty or whitespace-only value falls back to head_zensavio_inactive, the
            // same name as the property's default, so clearing the binding restores the inactive
            // icon rather than leaving a blank image.
            if (string.IsNullOrWhiteSpace(newValue?.ToString()))
            {
                (bindable as TGNavigationBar).bar_icon.Source = ImageSource.FromFile("head_zensavio_inactive");
            }
            else
            {
                (bindable as TGNavigationBar).bar_icon.Source = ImageSource.FromFile(newValue.ToString());

            }
        }

        /// <summary>
        /// Reads and writes go through NavBarIconBindableProperty, so setting BarIcon from code
        /// triggers NavBarIconChanged just as a binding does.
        /// </summary>
        public string BarIcon
        {
            get => (string)GetValue(NavBarIconBindableProperty);
            set => SetValue(NavBarIconBindableProperty, value);
        }


        public TGNavigationBar()
        {
            InitializeComponent();
        }
    }
}
