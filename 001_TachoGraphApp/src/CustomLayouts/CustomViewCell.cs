/*
 * Provides a ViewCell with two custom events, LongPressed and CellTapped, which fire only when a
 * caller invokes the matching public Invoke method, plus a bindable SelectedItemBackgroundColor.
 */
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    public class CustomViewCell : ViewCell
    {
        public delegate void LongPress(object sender);
        public delegate void CellTapping(object sender);

        //custom event handlers
        public event LongPress LongPressed;
        public event CellTapping CellTapped;
      
        /// <summary>
        /// Raises LongPressed with this cell as sender; with no subscribers the null-conditional
        /// call does nothing.
        /// </summary>
        public void InvokeLongPressedEvent()
        {           
            LongPressed?.Invoke(this);
        }
        public void InvokeCellTappedEvent()
        {            
            CellTapped?.Invoke(this);
        }
        // background color highlight Select Color       
        public Color SelectedItemBackgroundColor
        {
            get => (Color)GetValue(SelectedItemBackgroundColorProperty);
            set => SetValue(SelectedItemBackgroundColorProperty, value);
        }

        /// <summary>
        /// Private to this class; the default is Color.Transparent.
        /// </summary>
        static readonly BindableProperty SelectedItemBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedItemBackgroundColor), typeof(Color), typeof(CustomViewCell), Color.Transparent);
    }
}
