/*
 * Shows pages side by side in a horizontal scroll view, stretches each page to the view's width
 * and tracks which page is selected. The constructor points the static ChangePageOnTabTapped
 * delegate at this instance, which is how PagerIndicatorTabs reports taps. UpdateSelectedPage sets
 * SelectedIndex and SelectedItem and records the page's position, and ItemsSourceChanged reuses
 * that position when the page list is replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class TabLayoutView : ScrollView
    {
        public delegate void PagerIndicatorTabLayoutHighlightDelegate(int selectedIndex);
        /// <summary>
        /// Static and shared by all instances; each constructor call replaces the earlier view's
        /// handler.
        /// </summary>
        public static PagerIndicatorTabLayoutHighlightDelegate ChangePageOnTabTapped;

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(TabLayoutView), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((TabLayoutView)bindable).UpdateSelectedItem();
            });

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(TabLayoutView), null, BindingMode.OneWay,
            propertyChanged: (bindableObject, oldValue, newValue) =>
            {
                ((TabLayoutView)bindableObject).ItemsSourceChanged();
            }, propertyChanging: (bindableObject, oldValue, newValue) =>
            {
                ((TabLayoutView)bindableObject).ItemsSourceChanging();
            });

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(TabLayoutView), null, BindingMode.TwoWay);

        private readonly StackLayout _stackContentView;
        private int _selectedIndex;
        /// <summary>
        /// Guards LayoutChildren against re-entry, since setting WidthRequest on a page can trigger
        /// another layout pass.
        /// </summary>
        private bool _layingOutChildren;
        public TabLayoutView()
        {
            ChangePageOnTabTapped = UpdateSelectedPage;
            Orientation = ScrollOrientation.Horizontal;
            _stackContentView = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Content = _stackContentView;
        }

        /// <summary>
        /// Builds a new list on every read; a child that is not a ContentView makes the loop throw
        /// InvalidCastException.
        /// </summary>
        public IList<ContentView> ChildrenContentView
        {
            get
            {
                var result = new List<ContentView>();
                foreach (ContentView child in _stackContentView.Children)
                {
                    result.Add(child);
                }

                return result;
            }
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

                // Each page takes the full viewport width; for example, a 360-wide view with three
                // pages gets content 1080 wide, one page per screen.
                foreach (ContentView child in ChildrenContentView)
                {
                    child.WidthRequest = width;
                }

                _layingOutChildren = false;
            }
            catch (Exception ex) { }
        }

        public int SelectedIndex
        {
            get
            {
                return (int)GetValue(SelectedIndexProperty);
            }
            set => SetValue(SelectedIndexProperty, value);
        }

        public void UpdateSelectedItem()
        {
        }

        /// <summary>
        /// Example: a tap on position 2 sets SelectedIndex 2, SelectedItem to the third page, then
        /// _selectedIndex to that page's index in ItemsSource. An index past the last page throws
        /// after SelectedIndex is already set, and the error is swallowed.
        /// </summary>
        public void UpdateSelectedPage(int index)
        {
            try
            {
                SelectedIndex = index;
                if (ItemsSource != null)
                {
                    SelectedItem = SelectedIndex > -1 ? ChildrenContentView[SelectedIndex] : null;
                    ItemsSourceChanging();
                }
            }
            catch (Exception ex) { }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Called before the list is replaced, so the recorded index refers to the old list.
        /// </summary>
        private void ItemsSourceChanging()
        {
            try
            {
                if (ItemsSource != null)
                {
                    _selectedIndex = ItemsSource.IndexOf(SelectedItem);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Clears the row and re-adds every item as a page; a null list throws in the loop and
        /// leaves the row empty. The recorded index is restored without being checked against the
        /// new list's length.
        /// </summary>
        private void ItemsSourceChanged()
        {
            try
            {
                _stackContentView.Children.Clear();
                foreach (var _item in ItemsSource)
                {
                    _stackContentView.Children.Add((ContentView)_item);
                }

                if (_selectedIndex >= 0)
                {
                    SelectedIndex = _selectedIndex;
                }
            }
            catch (Exception ex) { }
        }

        public DataTemplate ItemTemplate { get; set; }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
    }
}
