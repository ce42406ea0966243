/*
 * Extends Entry with bindable placeholder text and color, a rounded-corner flag and an expandable
 * flag. The constructor hooks TextChanged, and after each text change the entry asks Xamarin.Forms
 * to measure it again, but only while IsExpandable is true. The other three values are only stored
 * here.
 */
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    public class ExtendedEditor : Entry
    {
        /// <summary>
        /// Defaults: NewPlaceholder null, NewPlaceholderColor LightGray, both flags false, so an
        /// editor with nothing set never re-measures while typing.
        /// </summary>
        public static BindableProperty NewPlaceholderProperty = BindableProperty.Create(nameof(NewPlaceholder),typeof(string),typeof(ExtendedEditor),default(string));
        public static BindableProperty NewPlaceholderColorProperty = BindableProperty.Create(nameof(NewPlaceholderColor), typeof(Color), typeof(ExtendedEditor), Color.LightGray);
        public static BindableProperty HasRoundedCornerProperty = BindableProperty.Create(nameof(HasRoundedCorner), typeof(bool), typeof(ExtendedEditor), false);
        public static BindableProperty IsExpandableProperty = BindableProperty.Create(nameof(IsExpandable), typeof(bool), typeof(ExtendedEditor), false);

        public ExtendedEditor()
        {
            TextChanged += OnTextChanged;
        }

        public bool IsExpandable
        {
            get => (bool)GetValue(IsExpandableProperty);
            set => SetValue(IsExpandableProperty, value);
        }

        public bool HasRoundedCorner
        {
            get => (bool)GetValue(HasRoundedCornerProperty);
            set => SetValue(HasRoundedCornerProperty, value);
        }

        public string NewPlaceholder
        {
            get => (string)GetValue(NewPlaceholderProperty);
            set => SetValue(NewPlaceholderProperty, value);
        }

        public Color NewPlaceholderColor
        {
            get => (Color)GetValue(NewPlaceholderColorProperty);
            set => SetValue(NewPlaceholderColorProperty, value);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsExpandable)
            {
                // Marks the cached size as stale, so the parent layout measures this control again
                // for the new text.
                InvalidateMeasure();
            }
        }
    }
}
