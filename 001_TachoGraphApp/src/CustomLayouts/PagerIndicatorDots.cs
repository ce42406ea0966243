// Row of page dots under the dashboard carousel: one dot per item of ItemsSource, the dot of the
// shown page at full opacity, the others dimmed. The carousel reaches the latest instance through
// the static DelegateHighlightDot.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class PagerIndicatorDots : StackLayout
    {
        /// <summary>
        /// Set by each new instance to its own HighlightDot, so the last one created is the one the
        /// carousel drives.
        /// </summary>
        public static Action<int> DelegateHighlightDot;

        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(PagerIndicatorDots), null,
            propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).CreateDots());

        public static BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PagerIndicatorDots), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).SelectedItemChanged());

        public static BindableProperty DotColorProperty = BindableProperty.Create(nameof(DotColor), typeof(Color), typeof(PagerIndicatorDots), Color.Gray);
        public static BindableProperty DotSizeProperty = BindableProperty.Create(nameof(DotSize), typeof(double), typeof(PagerIndicatorDots), 10.0);

        public PagerIndicatorDots()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.End;
            DelegateHighlightDot = HighlightDot;
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public Color DotColor
        {
            get => (Color)GetValue(DotColorProperty);
            set => SetValue(DotColorProperty, value);
        }

        public double DotSize
        {
            get => (double)GetValue(DotSizeProperty);
            set => SetValue(DotSizeProperty, value);
        }

        private void CreateDots()
        {
            Children.Clear();
            if (ItemsSource == null)
                return;
            for (int i = 0; i < ItemsSource.Count; i++)
            {
                Children.Add(new BoxView
                {
                    Color = DotColor,
                    WidthRequest = DotSize,
                    HeightRequest = DotSize,
                    CornerRadius = DotSize / 2,
                    VerticalOptions = LayoutOptions.Center
                });
            }
            HighlightDot(0);
        }

        /// <summary>
        /// SelectedItem is an item of ItemsSource, or a page index (the dashboard sets 0); anything
        /// else gives -1, which dims every dot.
        /// </summary>
        private void SelectedItemChanged()
        {
            if (ItemsSource == null)
                return;
            int index = ItemsSource.IndexOf(SelectedItem);
            if (index < 0 && SelectedItem is int position)
                index = position;
            HighlightDot(index);
        }

        private void HighlightDot(int index)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var dots = Children.OfType<BoxView>().ToList();
                for (int i = 0; i < dots.Count; i++)
                    dots[i].Opacity = i == index ? 1 : 0.4;
            });
        }
    }
}
