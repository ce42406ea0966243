/*
 * Horizontal pager built as a ScrollView whose content is a zero-spacing horizontal stack. Each
 * item of ItemsSource must itself be a ContentView. Each item goes into that stack and is
 * stretched to the viewport width on every layout, so one page fills the view. SelectedItem,
 * SelectedIndex and ItemsSource are linked through their change callbacks: a new item looks up its
 * index, a new index makes the shared PagerIndicatorDots delegate highlight that dot after a short
 * delay, and a list swap carries the old selection's position over. LayoutChildren scrolls to
 * SelectedIndex. Exceptions in these callbacks are caught and ignored.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Threading.Tasks;

namespace TachoGraphApp.CustomLayouts
{
    [Preserve(AllMembers = true)]
    public class CarouselContentViewLayout : ScrollView
    {
        /// <summary>
        /// Holds the pages in order; a page's position in its Children is its index.
        /// </summary>
        private readonly StackLayout _stackContentView;
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            propertyName: "SelectedIndex",
            returnType: typeof(int),
            declaringType: typeof(CarouselContentViewLayout),
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((CarouselContentViewLayout)bindable).UpdateSelectedItem();
            });
        /// <summary>
        /// The changing callback runs while GetValue still returns the old list, and the changed
        /// callback runs after the new one is stored.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            propertyName: "ItemsSource",
            returnType: typeof(IList),
            declaringType: typeof(CarouselContentViewLayout),
            defaultValue: null,
            propertyChanged: (bindableObject, oldValue, newValue) =>
            {
                ((CarouselContentViewLayout)bindableObject).ItemsSourceChanged();
            }, propertyChanging: (bindableObject, oldValue, newValue) =>
            {
                ((CarouselContentViewLayout)bindableObject).ItemsSourceChanging();
            });
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            propertyName: "SelectedItem",
            returnType: typeof(object),
            declaringType: typeof(CarouselContentViewLayout),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((CarouselContentViewLayout)bindable).UpdateSelectedIndex();
            });

        /// <summary>
        /// Position of the old SelectedItem in the old list, saved during a list swap and applied
        /// to SelectedIndex once the new pages are added; -1 when it was not found.
        /// </summary>
        private int _selectedIndex = 0;
        /// <summary>
        /// Re-entrancy guard: setting WidthRequest below invalidates layout, which would call
        /// LayoutChildren again.
        /// </summary>
        private bool _layingOutChildren;

        public CarouselContentViewLayout()
        {
            Orientation = ScrollOrientation.Horizontal;
            _stackContentView = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Content = _stackContentView;

        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            try
            {
                base.LayoutChildren(x, y, width, height);

                if (_layingOutChildren)
                {
                    return;
                }

                _layingOutChildren = true;

                // Each page is made exactly as wide as the viewport, so with zero spacing page n
                // starts at n times the width.
                ChildrenContentView.ForEach(f => { f.WidthRequest = width; });
                // Not awaited, so the guard is cleared as soon as the scroll starts. With no pages
                // or an index of -1 the indexer throws, and the catch below resets the guard.
                this.ScrollToAsync(ChildrenContentView[SelectedIndex], ScrollToPosition.End, false);
                _layingOutChildren = false;
            }
            catch (Exception)
            {
                _layingOutChildren = false;
            }
        }

        public IndicatorStyleEnum IndicatorStyle { get; set; }

        /// <summary>
        /// Builds a new list on each call, casting every stack child to ContentView, so changes to
        /// the returned list do not change the stack.
        /// </summary>
        public IList<ContentView> ChildrenContentView
        {
            get
            {
                var views = new List<ContentView>();
                foreach (var child in _stackContentView.Children)
                {
                    views.Add((ContentView)child);
                }
                return views;
            }
        }

        public enum IndicatorStyleEnum
        {
            None,
            Dots,
            Tabs
        }


        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        private async void UpdateSelectedItem()
        {
            try
            {
                // The 100 ms wait lets the indicator catch up before it is told which dot to
                // highlight; any exception is swallowed.
                await Task.Delay(100);
                PagerIndicatorDots.DelegateHighlightDot?.Invoke(this.SelectedIndex);
            }
            catch (Exception)
            {
            }
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        //Used to load content of _selectedIndex after update ItemsSource list
        private void ItemsSourceChanging()
        {
            try
            {
                if (ItemsSource == null) { return; }

                // IndexOf on the old list; for example, if SelectedItem was third, this is 2, and
                // -1 if it was absent.
                _selectedIndex = ItemsSource.IndexOf(SelectedItem);
                PagerIndicatorDots.DelegateHighlightDot?.Invoke(_selectedIndex);
            }
            catch (Exception)
            {
            }

        }

        private void ItemsSourceChanged()
        {
            try
            {
                // A null list makes the foreach throw after the clear, so the pager is left empty
                // and the exception is caught.
                _stackContentView.Children.Clear();
                foreach (var item in ItemsSource)
                {
                    _stackContentView.Children.Add((ContentView)item);
                }

                // Applies the old position to the new list, whatever item now sits there.
                // Assigning the value SelectedIndex already has raises no change callback.
                if (_selectedIndex >= 0) { SelectedIndex = _selectedIndex; }
            }
            catch (Exception)
            {
            }
        }

        public DataTemplate ItemTemplate { get; set; }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private void UpdateSelectedIndex()
        {
            try
            {
                // Reference comparison; a SelectedItem that is the pager's own binding context is
                // ignored.
                if (SelectedItem == BindingContext) return;
                // A SelectedItem that is not a View, or not in the stack, yields -1. Setting the
                // index also runs UpdateSelectedItem, so the dot is highlighted twice.
                SelectedIndex = _stackContentView.Children.IndexOf(SelectedItem as View);
                PagerIndicatorDots.DelegateHighlightDot?.Invoke(this.SelectedIndex);
            }
            catch (Exception)
            {
            }
        }
    }
}
