/*
 * Builds a row of tab indicators for a pager inside a grid, one star-width column per item of
 * ItemsSource, and keeps the colour of the selected tab in step with SelectedItem. When
 * ItemsSource is replaced, ItemsSourceChanging first records where the selected item sat in the
 * old list. ItemsSourceChanged then adds or trims tabs to match the new count and highlights that
 * index again, or the first tab. TabStyle chooses between dot tabs (buttons, or image-and-caption
 * stacks when TabHasImage) and underline tabs, where a BoxView below each button is lit. Taps do
 * not set SelectedItem here; they pass the tab's position to the static
 * TabLayoutView.ChangePageOnTabTapped delegate. Each handler has an empty catch, so a failing step
 * ends that handler silently and keeps whatever it had already changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class TabTextImage
    {
        /// <summary>
        /// Caption for the tab in the matching column; both button and image tabs use it.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Image source, read only by image tabs; button tabs ignore it.
        /// </summary>
        public string Source { get; set; }
    }

    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class PagerIndicatorTabs : Grid
    {
        /// <summary>
        /// Replacing the list fires ItemsSourceChanging before the new value is stored and
        /// ItemsSourceChanged after it, which is how the old selection position survives the swap.
        /// </summary>
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(PagerIndicatorTabs), null, BindingMode.OneWay,
           propertyChanged: (bindable, oldValue, newValue) =>
           {
               ((PagerIndicatorTabs)bindable).ItemsSourceChanged();
           }, propertyChanging: (bindable, oldValue, newValue) =>
           {
               ((PagerIndicatorTabs)bindable).ItemsSourceChanging();
           });

        /// <summary>
        /// TwoWay; each change re-colours the tabs from the item's index in ItemsSource, so
        /// SelectedItem must be an element of that list to light a tab.
        /// </summary>
        public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(PagerIndicatorTabs), null, BindingMode.TwoWay,
           propertyChanged: (bindable, oldValue, newValue) =>
           {
               ((PagerIndicatorTabs)bindable).SelectedItemChanged();
           });

        /// <summary>
        /// Read when tabs are created and on each highlight; changing it after tabs exist does not
        /// rebuild them.
        /// </summary>
        public static BindableProperty TabStyleProperty = BindableProperty.Create("TabStyle", typeof(TabIndicatorStyle), typeof(PagerIndicatorTabs), TabIndicatorStyle.Traditional, BindingMode.OneWay);
        public static BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(PagerIndicatorTabs), 0, BindingMode.OneWay);

        /// <summary>
        /// All colours default to Transparent, so if the selected colours are left unset a selected
        /// tab looks the same as the others.
        /// </summary>
        public static BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(PagerIndicatorTabs), Color.Transparent, BindingMode.OneWay);
        public static BindableProperty SelectedTabTextColorProperty = BindableProperty.Create("SelectedTabTextColor", typeof(Color), typeof(PagerIndicatorTabs), Color.Transparent, BindingMode.OneWay);
        public static BindableProperty TabBorderColorProperty = BindableProperty.Create("TabBorderColor", typeof(Color), typeof(PagerIndicatorTabs), Color.Transparent, BindingMode.OneWay);
        public static BindableProperty TabBackgroundColorProperty = BindableProperty.Create("TabBackgroundColor", typeof(Color), typeof(PagerIndicatorTabs), Color.Transparent, BindingMode.OneWay);
        public static BindableProperty SelectedTabBackgroundColorProperty = BindableProperty.Create("SelectedTabBackgroundColor", typeof(Color), typeof(PagerIndicatorTabs), Color.Transparent, BindingMode.OneWay);
        /// <summary>
        /// Looked up by column number when a tab is created; a missing or too short list gives that
        /// tab no text or image.
        /// </summary>
        public static BindableProperty TabImageTextListProperty = BindableProperty.Create("TabImageTextList", typeof(List<TabTextImage>), typeof(PagerIndicatorTabs), null, BindingMode.OneWay);
        public static BindableProperty TabIconHorizontalAlignmentProperty = BindableProperty.Create("TabIconHorizontalAlignment", typeof(LayoutOptions), typeof(PagerIndicatorTabs), LayoutOptions.Start, BindingMode.OneWay);
        public static BindableProperty TabButtonMarginProperty = BindableProperty.Create("TabButtonMargin", typeof(Thickness), typeof(PagerIndicatorTabs), new Thickness(0), BindingMode.OneWay);

        /// <summary>
        /// Position of SelectedItem in the list being replaced, written by ItemsSourceChanging and
        /// read by ItemsSourceChanged; -1 when the item was not in it.
        /// </summary>
        private int _selectedIndex;
        private BoxView TabUnderlineHighlight;
        public PagerIndicatorTabs()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            // Zero spacing lets the star columns and the underline row sit edge to edge.
            ColumnSpacing = 0;
            RowSpacing = 0;
        }

        /// <summary>
        /// Handler for button tabs: the position that CreateTabButton stored as CommandParameter is
        /// unboxed and handed to the static delegate installed by the most recently constructed
        /// TabLayoutView. A sender that is not a Button is ignored; an unset delegate throws and is
        /// swallowed, so the tap does nothing.
        /// </summary>
        private void TabClicked(object sender, EventArgs e)
        {
            try
            {
                // Get desired page
                Button tappedButton = sender as Button;
                if (tappedButton != null)
                {
                    var tappedPosition = (int)tappedButton.CommandParameter;
                    // Asking tabLayout to change its current page
                    TabLayoutView.ChangePageOnTabTapped(tappedPosition);
                }
            }
            catch { }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public TabIndicatorStyle TabStyle
        {
            get { return (TabIndicatorStyle)GetValue(TabStyleProperty); }
            set { SetValue(TabStyleProperty, value); }
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color SelectedTabTextColor
        {
            get { return (Color)GetValue(SelectedTabTextColorProperty); }
            set { SetValue(SelectedTabTextColorProperty, value); }
        }

        public Color TabBorderColor
        {
            get { return (Color)GetValue(TabBorderColorProperty); }
            set { SetValue(TabBorderColorProperty, value); }
        }

        public Color TabBackgroundColor
        {
            get { return (Color)GetValue(TabBackgroundColorProperty); }
            set { SetValue(TabBackgroundColorProperty, value); }
        }

        public Color SelectedTabBackgroundColor
        {
            get { return (Color)GetValue(SelectedTabBackgroundColorProperty); }
            set { SetValue(SelectedTabBackgroundColorProperty, value); }
        }

        public List<TabTextImage> TabImageTextList
        {
            get { return (List<TabTextImage>)GetValue(TabImageTextListProperty); }
            set { SetValue(TabImageTextListProperty, value); }
        }

        public LayoutOptions TabIconHorizontalAlignment
        {
            get { return (LayoutOptions)GetValue(TabIconHorizontalAlignmentProperty); }
            set { SetValue(TabIconHorizontalAlignmentProperty, value); }
        }

        public Thickness TabButtonMargin
        {
            get { return (Thickness)GetValue(TabButtonMarginProperty); }
            set { SetValue(TabButtonMarginProperty, value); }
        }

        /// <summary>
        /// Plain property, not bindable: set it before ItemsSource so tabs are created as image
        /// stacks, because the highlight methods cast the children to the matching kind and fail
        /// silently if it disagrees.
        /// </summary>
        public bool TabHasImage
        {
            get; set;
        }

        /// <summary>
        /// Runs before ItemsSource takes its new value, so IndexOf searches the old list; for
        /// example, a SelectedItem third in the old list records 2.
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

        private void ItemsSourceChanged()
        {
            try
            {
                if (ItemsSource != null)
                {
                    // Compares list items with grid children: positive means tabs must be added,
                    // negative means some must go.
                    int itemsToBeCreated = ItemsSource.Count - Children.Count;
                    if (itemsToBeCreated > 0)
                    {
                        // Example: 2 existing dot tabs and a new 5-item list give itemsToBeCreated
                        // 3, creating positions 2, 3 and 4.
                        if (TabStyle == TabIndicatorStyle.Traditional)
                        {
                            for (int j = 0; j < itemsToBeCreated; j++)
                            {
                                // New tabs are numbered after the existing ones, so each gets its
                                // final position.
                                CreateTraditionalDot(ItemsSource.Count - itemsToBeCreated + j);
                            }
                        }
                        else
                        {
                            for (int k = 0; k < itemsToBeCreated; k++)
                            {
                                CreateUnderlineTab(ItemsSource.Count - itemsToBeCreated + k);
                            }
                        }
                    }
                    else if (itemsToBeCreated < 0)
                    {
                        // Removal always takes from the end, so the survivors are the first
                        // children.
                        for (int k = 0; k < -itemsToBeCreated; k++)
                        {
                            Children.RemoveAt(Children.Count - 1);
                        }
                    }

                    // A new list restores the recorded index when it fits, otherwise the first
                    // tab is highlighted.
                    if (_selectedIndex > -1 && _selectedIndex < ItemsSource.Count)
                        HighlightSelectedDots(_selectedIndex);
                    else
                        HighlightFirstDot();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Recomputes the index from the current list into a local that shadows the field, so the
        /// value recorded for list swaps is left unchanged. A -1 index un-highlights every dot; for
        /// underline tabs, SelectInderlineTab(-1) throws after all underlines were cleared, and the
        /// catch ends the call. A null ItemsSource throws at once and changes nothing.
        /// </summary>
        private void SelectedItemChanged()
        {
            try
            {
                var _selectedIndex = ItemsSource.IndexOf(SelectedItem);
                if (TabHasImage)
                {
                    if (TabStyle == TabIndicatorStyle.Underline)
                    {
                        UnselectInderlineTab(0);
                        SelectInderlineTab(_selectedIndex);
                    }
                    else
                    {
                        // Cast throws if any child is not a StackLayout, for example when
                        // TabHasImage changed after the tabs were built; the catch then leaves the
                        // colours unchanged.
                        var childrenTabs = Children.Cast<StackLayout>().ToList();
                        foreach (StackLayout tab in childrenTabs)
                        {
                            UnselectDot(tab);
                        }

                        if (_selectedIndex > -1)
                        {
                            SelectDot(childrenTabs[_selectedIndex]);
                        }
                    }
                }
                else
                {
                    if (TabStyle == TabIndicatorStyle.Underline)
                    {
                        UnselectInderlineTab(0);
                        SelectInderlineTab(_selectedIndex);
                    }
                    else
                    {
                        // The index lines up with child order because tabs are added one per
                        // column in position order.
                        var childrenTabs = Children.Cast<Button>().ToList();
                        foreach (Button tab in childrenTabs)
                        {
                            UnselectDot(tab);
                        }

                        if (_selectedIndex > -1)
                        {
                            SelectDot(childrenTabs[_selectedIndex]);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Same colouring as SelectedItemChanged, driven by the index restored after a list swap;
        /// ItemsSourceChanged calls it only with an index inside the new list.
        /// </summary>
        private void HighlightSelectedDots(int selectedIndex)
        {
            try
            {
                if (TabHasImage)
                {
                    if (TabStyle == TabIndicatorStyle.Underline)
                    {
                        UnselectInderlineTab(0);
                        SelectInderlineTab(selectedIndex);
                    }
                    else
                    {
                        var childrenTabs = Children.Cast<StackLayout>().ToList();
                        foreach (StackLayout tab in childrenTabs)
                        {
                            UnselectDot(tab);
                        }

                        if (selectedIndex > -1)
                        {
                            SelectDot(childrenTabs[selectedIndex]);
                        }
                    }
                }
                else
                {
                    if (TabStyle == TabIndicatorStyle.Underline)
                    {
                        UnselectInderlineTab(0);
                        SelectInderlineTab(selectedIndex);
                    }
                    else
                    {
                        var childrenTabs = Children.Cast<Button>().ToList();
                        foreach (Button tab in childrenTabs)
                        {
                            UnselectDot(tab);
                        }

                        if (selectedIndex > -1)
                        {
                            SelectDot(childrenTabs[selectedIndex]);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Fallback after a list swap: selects tab 0 first, then unselects every other tab. An
        /// empty grid makes childrenTabs[0] throw, and the catch absorbs it.
        /// </summary>
        private void HighlightFirstDot()
        {
            try
            {
                if (TabHasImage)
                {
                    if (TabStyle == TabIndicatorStyle.Underline)
                    {
                        UnselectInderlineTab(0);
                        SelectInderlineTab(0);
                    }
                    else
                    {
                        var childrenTabs = Children.Cast<StackLayout>().ToList();
                        SelectDot(childrenTabs[0]);
                        int index = 0;
                        foreach (StackLayout tab in childrenTabs)
                        {
                            if (index != 0)
                            {
                                UnselectDot(tab);
                            }
                            index = index + 1;
                        }
                    }
                }
                else
                {
                    if (TabStyle == TabIndicatorStyle.Underline)
                    {
                        UnselectInderlineTab(0);
                        SelectInderlineTab(0);
                    }
                    else
                    {
                        var childrenTabs = Children.Cast<Button>().ToList();
                        SelectDot(childrenTabs[0]);
                        int index = 0;
                        foreach (Button tab in childrenTabs)
                        {
                            if (index != 0)
                            {
                                UnselectDot(tab);
                            }
                            index = index + 1;
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        private void UnselectDot(Button tab)
        {
            tab.TextColor = TextColor;
            tab.BackgroundColor = TabBackgroundColor;
        }

        private void SelectDot(Button tab)
        {
            tab.TextColor = SelectedTabTextColor;
            tab.BackgroundColor = SelectedTabBackgroundColor;
        }

        /// <summary>
        /// Image tabs change only their background; the caption label keeps the TextColor it was
        /// created with, so SelectedTabTextColor has no effect on them.
        /// </summary>
        private void UnselectDot(StackLayout tab)
        {
            tab.BackgroundColor = TabBackgroundColor;
        }

        private void SelectDot(StackLayout tab)
        {
            tab.BackgroundColor = SelectedTabBackgroundColor;
        }

        /// <summary>
        /// Adds one dot tab in the next column: an image with its caption when TabHasImage, else a
        /// button; a tap asks the tab layout for the page at position.
        /// </summary>
        private void CreateTraditionalDot(int position)
        {
            // The next free column equals the number of columns defined, so tabs fill left to
            // right; the same number, not position, picks the entry from TabImageTextList.
            int column = ColumnDefinitions.Count;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var item = TabImageTextList != null && column < TabImageTextList.Count ? TabImageTextList[column] : null;
            if (TabHasImage)
            {
                var tab = new StackLayout { BackgroundColor = TabBackgroundColor, Margin = TabButtonMargin };
                tab.Children.Add(new Image { Source = item?.Source, HorizontalOptions = TabIconHorizontalAlignment });
                tab.Children.Add(new Label { Text = item?.Text, TextColor = TextColor, HorizontalTextAlignment = TextAlignment.Center });
                // The lambda captures position, so image tabs report their page directly rather
                // than through TabClicked.
                tab.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => TabLayoutView.ChangePageOnTabTapped(position)) });
                Children.Add(tab, column, 0);
            }
            else
            {
                Children.Add(CreateTabButton(position, item), column, 0);
            }
        }

        /// <summary>
        /// Adds one text tab in the next column with an underline below it, lit for the selected
        /// tab.
        /// </summary>
        private void CreateUnderlineTab(int position)
        {
            int column = ColumnDefinitions.Count;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Both rows are added once, with the first underline tab: a star row for the buttons
            // and a 3-unit row for the underlines.
            if (RowDefinitions.Count == 0)
            {
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                RowDefinitions.Add(new RowDefinition { Height = 3 });
            }
            var item = TabImageTextList != null && column < TabImageTextList.Count ? TabImageTextList[column] : null;
            Children.Add(CreateTabButton(position, item), column, 0);
            // Each tab adds its button and then its BoxView, so the n-th BoxView among Children
            // belongs to column n, which SelectInderlineTab relies on.
            Children.Add(new BoxView { BackgroundColor = Color.Transparent }, column, 1);
        }

        /// <summary>
        /// CommandParameter carries the position as a boxed int so TabClicked can cast it back; a
        /// null item gives an empty caption.
        /// </summary>
        private Button CreateTabButton(int position, TabTextImage item)
        {
            var button = new Button
            {
                Text = item?.Text,
                CommandParameter = position,
                CornerRadius = CornerRadius,
                BorderColor = TabBorderColor,
                TextColor = TextColor,
                BackgroundColor = TabBackgroundColor,
                Margin = TabButtonMargin
            };
            button.Clicked += TabClicked;
            return button;
        }

        /// <summary>
        /// The argument is not read: every BoxView in the grid turns transparent, so callers clear
        /// all underlines before lighting one.
        /// </summary>
        private void UnselectInderlineTab(int tab = 0)
        {
            foreach (var _childItem in Children)
            {
                if (_childItem is BoxView)
                {
                    (_childItem as BoxView).BackgroundColor = Color.Transparent;
                }
            }
        }

        /// <summary>
        /// Collects BoxViews in child order and lights the one at tab; a value outside 0 to count-1
        /// throws ArgumentOutOfRangeException, which the caller's catch swallows.
        /// </summary>
        private void SelectInderlineTab(int tab)
        {
            var _tabs = new List<BoxView>();
            foreach (var _childItem in Children)
            {
                if (_childItem is BoxView)
                {
                    _tabs.Add(_childItem as BoxView);
                }
            }

            _tabs[tab].BackgroundColor = SelectedTabBackgroundColor;
        }
    }
}
