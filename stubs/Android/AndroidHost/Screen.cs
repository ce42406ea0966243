// The text screen of AndroidHost: the top of what the phone shows (a dialog over popups, a popup over
// pages, else the page on screen), printed as a title line, one numbered line per element, and "===".
// It is printed after each command and whenever its text changes (checked every 200 ms).
// Commands act as a finger would: tap N, hold N (long press), type N text, answer N (dialog button),
// back, show, quit. "tap N text" taps line N only while it holds text (a screen printed again since
// it was read may number its lines anew).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using Application = Xamarin.Forms.Application;

namespace AndroidHost
{
    sealed class Screen
    {
        sealed class Item
        {
            public string Text;
            public bool Numbered = true;
            public Action Tap, Hold;
            public Action<string> Type;
            public bool Answer;
        }

        sealed class HostError : Exception { public HostError(string message) : base(message) { } }

        static readonly ConditionalWeakTable<VisualElement, object> failed = new ConditionalWeakTable<VisualElement, object>();
        static Type popupNavigation;
        static readonly ConditionalWeakTable<Cell, AView> cellViews = new ConditionalWeakTable<Cell, AView>();
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        List<Item> items = new List<Item>();
        string printed;

        public void Print(bool always)
        {
            var text = Build(out var built);
            if (!always && text == printed) return;
            items = built;
            printed = text;
            Console.Out.Write(text);
            Console.Out.Flush();
        }

        public void Command(string line)
        {
            Console.WriteLine("> " + line);
            var parts = line.Split(new[] { ' ' }, 3);
            try
            {
                Item Target()
                {
                    if (parts.Length < 2 || !int.TryParse(parts[1], out int n)) throw new HostError("expected a number");
                    var numbered = items.Where(i => i.Numbered).ToList();
                    if (n < 1 || n > numbered.Count) throw new HostError("no element " + n);
                    return numbered[n - 1];
                }
                switch (parts[0])
                {
                    case "show": break;
                    case "quit": Android.OS.Looper.MainLooper.Quit(); return;
                    case "back": Back(); break;
                    case "tap":
                        var tapped = Target();
                        if (parts.Length > 2 && !tapped.Text.Contains(parts[2])) throw new HostError("line " + parts[1] + " is not " + parts[2]);
                        (tapped.Tap ?? throw new HostError("nothing to tap"))();
                        break;
                    case "hold": (Target().Hold ?? throw new HostError("nothing to hold"))(); break;
                    case "answer":
                        var answer = Target();
                        if (!answer.Answer) throw new HostError("not a dialog button");
                        answer.Tap();
                        break;
                    case "type":
                        var target = Target();
                        (target.Type ?? throw new HostError("cannot type there"))(parts.Length > 2 ? parts[2] : "");
                        break;
                    default: throw new HostError("unknown command (tap N, hold N, type N text, answer N, back, show, quit)");
                }
            }
            catch (HostError e)
            {
                Console.WriteLine("! " + e.Message);
            }
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => Print(true));
        }

        static void Back()
        {
            Dialog dialog;
            lock (Dialog.Showing) dialog = Dialog.Showing.LastOrDefault();
            if (dialog != null) dialog.Cancel();
            else ActivityThread.Top?.OnBackPressed();
        }

        static IList PopupStack()
        {
            var type = popupNavigation = popupNavigation ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Rg.Plugins.Popup.Services.PopupNavigation")).FirstOrDefault(t => t != null);
            var instance = type?.GetProperty("Instance")?.GetValue(null);
            return (instance?.GetType().GetProperty("PopupStack")?.GetValue(instance) as IEnumerable)?.Cast<object>().ToList();
        }

        string Build(out List<Item> built)
        {
            var list = built = new List<Item>();
            string title;
            Dialog dialog;
            lock (Dialog.Showing) dialog = Dialog.Showing.LastOrDefault();
            var popup = PopupStack()?.OfType<Page>().LastOrDefault();
            var app = Application.Current;
            if (dialog != null)
            {
                title = "dialog" + (string.IsNullOrEmpty(dialog.Title) ? "" : ": " + dialog.Title);
                if (!string.IsNullOrEmpty(dialog.Message)) list.Add(new Item { Text = "message: " + Clean(dialog.Message), Numbered = false });
                if (dialog.Input != null) list.Add(new Item { Text = "entry: " + dialog.Input.Text, Type = s => dialog.Input.Text = s });
                for (int i = 0; i < dialog.Buttons.Count; i++)
                {
                    int index = i;
                    list.Add(new Item { Text = "button: " + dialog.Buttons[i].Text, Tap = () => dialog.Click(index), Answer = true });
                }
            }
            else if (popup != null)
            {
                FormsPlatform.Prepare(popup);
                title = "popup " + Name(popup);
                WalkPage(popup, new List<Page>(), list);
            }
            else if (app?.MainPage != null)
            {
                var root = FormsPlatform.RootPage(app);
                FormsPlatform.Prepare(root);
                var chain = new List<Page>();
                var content = new List<Item>();
                WalkPage(root, chain, content);
                var top = chain.Last();
                title = Name(top);
                var navigation = chain.OfType<NavigationPage>().LastOrDefault(n => n.StackDepth > 1);
                if (navigation != null && NavigationPage.GetHasBackButton(navigation.CurrentPage))
                    list.Add(new Item { Text = "toolbar: up", Tap = Home });
                else if (chain.OfType<FlyoutPage>().Any(f => !f.IsPresented))
                    list.Add(new Item { Text = "toolbar: menu", Tap = Home });
                // The title view of the navigation bar's page sits in the toolbar, after up/menu.
                var bar = chain.OfType<NavigationPage>().LastOrDefault()?.CurrentPage;
                if (bar != null && NavigationPage.GetHasNavigationBar(bar) && NavigationPage.GetTitleView(bar) is View titleView)
                    Walk(titleView, false, list);
                foreach (var tool in chain.SelectMany(p => p.ToolbarItems))
                {
                    var t = tool;
                    list.Add(new Item { Text = "toolbar" + Disabled(t.IsEnabled) + ": " + (t.Text ?? Source(t.IconImageSource)), Tap = () => { if (!t.IsEnabled) throw new HostError("disabled"); ((IMenuItemController)t).Activate(); } });
                }
                list.AddRange(content);
            }
            else title = "(no page)";
            var text = new StringBuilder("=== " + title + " ===\n");
            int number = 0;
            foreach (var item in list)
                text.Append(item.Numbered ? "[" + ++number + "] " : "").Append(item.Text).Append('\n');
            return text.Append("===\n").ToString();
        }

        static void Home() => ActivityThread.Top?.OnOptionsItemSelected(new Android.Views.MenuItem(Android.Resource.Id.Home));

        static string Name(Page page) => page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + Clean(page.Title));
        static string Disabled(bool enabled) => enabled ? "" : " (disabled)";
        static string Clean(string s) => string.Join(" ", (s ?? "").Split(new[] { '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Trim();
        static string Source(ImageSource source) => source is FileImageSource f ? "(" + f.File + ")" : "";
        static string LabelText(Label label) => Clean(label.FormattedText?.ToString() ?? label.Text);

        static void WalkPage(Page page, List<Page> chain, List<Item> list)
        {
            if (page == null) return;
            chain.Add(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    WalkPage(flyout.IsPresented ? flyout.Flyout : flyout.Detail, chain, list);
                    break;
                case NavigationPage navigation:
                    WalkPage(navigation.CurrentPage, chain, list);
                    break;
                case IPageContainer<Page> container:
                    foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                    {
                        var tab = child;
                        list.Add(new Item { Text = "tab: " + Clean(tab.Title) + (tab == container.CurrentPage ? " *" : ""), Tap = () => SelectTab(page, tab) });
                    }
                    WalkPage(container.CurrentPage, chain, list);
                    break;
                default:
                    foreach (var child in ((IElementController)page).LogicalChildren)
                        Walk(child, false, list);
                    break;
            }
        }

        static void SelectTab(Page container, Page tab)
        {
            if (container is TabbedPage tabbed) tabbed.CurrentPage = tab;
            else if (container is CarouselPage carousel) carousel.CurrentPage = (ContentPage)tab;
        }

        /// <summary>The native view of the element's registered renderer, created once as the platform would; null without one.</summary>
        static AView NativeView(VisualElement element)
        {
            var renderer = Platform.GetRenderer(element);
            if (renderer == null && !failed.TryGetValue(element, out _) && Registrar.Registered.GetHandlerType(element.GetType()) != null)
            {
                try
                {
                    renderer = Platform.CreateRendererWithContext(element, ActivityThread.Top);
                    Platform.SetRenderer(element, renderer);
                }
                catch (Exception e)
                {
                    failed.Add(element, null);
                    Console.Error.WriteLine("renderer of " + element.GetType().Name + " failed: " + e);
                }
            }
            return renderer?.View;
        }

        static AView CellView(ListView list, Cell cell)
        {
            if (cellViews.TryGetValue(cell, out var view)) return view;
            if (Registrar.Registered.GetHandlerType(cell.GetType()) != null)
            {
                try
                {
                    var renderer = Registrar.Registered.GetHandlerForObject<CellRenderer>(cell);
                    view = renderer?.GetCell(cell, null, new Android.Widget.ListView(ActivityThread.Top), ActivityThread.Top);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("renderer of " + cell.GetType().Name + " failed: " + e);
                }
            }
            cellViews.Add(cell, view);
            return view;
        }

        static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement v && !v.IsVisible) yield break;
            switch (element)
            {
                case Label label: yield return LabelText(label); break;
                case Button button: yield return Clean(button.Text); break;
                case InputView input: yield return Clean(input.Text); break;
                case Image image: yield return Source(image.Source); break;
                case ListView _:
                case ItemsView _: break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        foreach (var t in Texts(child)) yield return t;
                    break;
            }
        }

        static string Joined(Element element)
        {
            var all = Texts(element).Where(t => !string.IsNullOrEmpty(t)).ToList();
            var words = all.Where(t => !t.StartsWith("(")).ToList();
            return string.Join(" | ", words.Count > 0 ? words : all);
        }

        static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(r => r.NumberOfTapsRequired == 1);

        static void TapView(View view)
        {
            if (!view.IsEnabled) throw new HostError("disabled");
            var native = NativeView(view);
            if (native != null && native.HasClickListener) native.PerformClick();
            foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(r => r.NumberOfTapsRequired == 1).ToList())
                recognizer.SendTapped(view);
        }

        static Action HoldOf(Func<AView> native) => () =>
        {
            var view = native();
            if (view == null || !view.HasLongClickListener) throw new HostError("nothing to hold");
            view.PerformLongClick();
        };

        static void Walk(Element element, bool merged, List<Item> list)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            if (element is View view && !(element is Button) && !(element is InputView) && !(element is ItemsView) && !(element is ListView))
            {
                var native = NativeView(view);
                bool listens = native != null && (native.HasClickListener || native.HasLongClickListener);
                if (HasTap(view) || listens)
                {
                    list.Add(new Item
                    {
                        Text = "tap" + Disabled(view.IsEnabled) + ": " + Joined(view),
                        Tap = () => TapView(view),
                        Hold = native != null && native.HasLongClickListener ? HoldOf(() => native) : null
                    });
                    if (!(element is Label))
                        foreach (var child in ((IElementController)element).LogicalChildren)
                            Walk(child, true, list);
                    return;
                }
            }
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!merged && text != "") list.Add(new Item { Text = "label: " + text, Numbered = true });
                    break;
                case Button button:
                    list.Add(new Item
                    {
                        Text = "button" + Disabled(button.IsEnabled) + ": " + (string.IsNullOrEmpty(button.Text) ? Source(button.ImageSource) : Clean(button.Text)),
                        Tap = () => { if (!button.IsEnabled) throw new HostError("disabled"); ((IButtonController)button).SendClicked(); }
                    });
                    break;
                case ImageButton imageButton:
                    list.Add(new Item
                    {
                        Text = "button" + Disabled(imageButton.IsEnabled) + ": " + Source(imageButton.Source),
                        Tap = () => { if (!imageButton.IsEnabled) throw new HostError("disabled"); ((IButtonController)imageButton).SendClicked(); }
                    });
                    break;
                case SearchBar search:
                    list.Add(new Item
                    {
                        Text = "search" + Hint(search.Placeholder) + ": " + Clean(search.Text),
                        Type = s => Typed(search, s),
                        Tap = () => ((ISearchBarController)search).OnSearchButtonPressed()
                    });
                    break;
                case Entry entry:
                    list.Add(new Item
                    {
                        Text = "entry" + Disabled(entry.IsEnabled) + Hint(entry.Placeholder) + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : Clean(entry.Text)),
                        Type = s => Typed(entry, s)
                    });
                    break;
                case Editor editor:
                    list.Add(new Item { Text = "editor" + Disabled(editor.IsEnabled) + Hint(editor.Placeholder) + ": " + Clean(editor.Text), Type = s => Typed(editor, s) });
                    break;
                case Switch toggle:
                    list.Add(new Item
                    {
                        Text = "switch" + Disabled(toggle.IsEnabled) + ": " + (toggle.IsToggled ? "on" : "off"),
                        Tap = () => { if (!toggle.IsEnabled) throw new HostError("disabled"); toggle.IsToggled = !toggle.IsToggled; }
                    });
                    break;
                // A tap flips the box even while it is disabled, unlike a device, where a disabled
                // CheckBox takes no taps; the radio, picker, date, time, slider and stepper items
                // below likewise never check IsEnabled.
                case CheckBox check:
                    list.Add(new Item { Text = "checkbox: " + (check.IsChecked ? "on" : "off"), Tap = () => check.IsChecked = !check.IsChecked });
                    break;
                case RadioButton radio:
                    list.Add(new Item { Text = "radio: " + Clean(radio.Content?.ToString()) + (radio.IsChecked ? " *" : ""), Tap = () => radio.IsChecked = true });
                    break;
                case Picker picker:
                    list.Add(new Item
                    {
                        Text = "picker" + Hint(picker.Title) + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? Clean(picker.Items[picker.SelectedIndex]) : ""),
                        Tap = () => picker.Focus(),
                        Type = s =>
                        {
                            int index = picker.Items.ToList().FindIndex(i => string.Equals(Clean(i), s.Trim(), StringComparison.OrdinalIgnoreCase));
                            if (index < 0) throw new HostError("no item " + s);
                            picker.SelectedIndex = index;
                        }
                    });
                    break;
                case DatePicker date:
                    list.Add(new Item
                    {
                        Text = "date: " + date.Date.ToString("yyyy-MM-dd"),
                        Tap = () => date.Focus(),
                        Type = s => date.Date = DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d.Date : throw new HostError("not a date (yyyy-MM-dd)")
                    });
                    break;
                case TimePicker time:
                    list.Add(new Item
                    {
                        Text = "time: " + time.Time.ToString(@"hh\:mm"),
                        Tap = () => time.Focus(),
                        Type = s => time.Time = TimeSpan.TryParse(s, out var t) ? new TimeSpan(t.Hours, t.Minutes, 0) : throw new HostError("not a time (HH:mm)")
                    });
                    break;
                case Slider slider:
                    list.Add(new Item { Text = "slider: " + slider.Value.ToString("0.##", CultureInfo.InvariantCulture), Type = s => slider.Value = Number(s) });
                    break;
                case Stepper stepper:
                    list.Add(new Item { Text = "stepper: " + stepper.Value.ToString("0.##", CultureInfo.InvariantCulture), Type = s => stepper.Value = Number(s) });
                    break;
                case ProgressBar progress:
                    if (!merged) list.Add(new Item { Text = "progress: " + (progress.Progress * 100).ToString("0", CultureInfo.InvariantCulture) + "%" });
                    break;
                case ActivityIndicator busy:
                    if (busy.IsRunning && !merged) list.Add(new Item { Text = "busy" });
                    break;
                case ListView listView:
                    WalkList(listView, list);
                    break;
                case ItemsView itemsView:
                    WalkItems(itemsView, merged, list);
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        Walk(child, merged, list);
                    break;
            }
        }

        static string Hint(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : " [" + Clean(placeholder) + "]";

        static double Number(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : throw new HostError("not a number");

        /// <summary>Typing into a field: it takes focus, gets the text, and loses focus when the keyboard closes.</summary>
        static void Typed(InputView input, string text)
        {
            if (!input.IsEnabled || input.IsReadOnly) throw new HostError("disabled");
            input.Focus();
            // The whole text arrives in one assignment, so TextChanged is raised once, unlike a
            // device keyboard, which changes the text a step at a time.
            input.Text = text;
            input.Unfocus();
        }

        static void WalkList(ListView listView, List<Item> list)
        {
            if (listView.Header is View header) Walk(header, false, list);
            var templated = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            if (listView.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    if (group.HeaderContent != null) list.Add(new Item { Text = "header: " + CellText(group.HeaderContent), Numbered = false });
                    for (int i = 0; i < group.Count; i++) Row(listView, group[i], g, i, list);
                }
            }
            else
                for (int i = 0; i < templated.Count; i++) Row(listView, templated[i], -1, i, list);
            if (listView.Footer is View footer) Walk(footer, false, list);
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell text: return string.Join(" | ", new[] { Clean(text.Text), Clean(text.Detail) }.Where(t => t != ""));
                case SwitchCell toggle: return Clean(toggle.Text) + " (" + (toggle.On ? "on" : "off") + ")";
                case EntryCell entry: return Clean(entry.Label) + ": " + Clean(entry.Text);
                case ViewCell view: return view.View == null ? "" : Joined(view.View);
                default: return "";
            }
        }

        /// <summary>A row: a tap clicks the cell's native view when its renderer listens, else the list reports the row tapped.</summary>
        static void Row(ListView listView, Cell cell, int group, int index, List<Item> list)
        {
            if (cell is ViewCell vc && vc.View != null && !vc.View.IsVisible) return;
            list.Add(new Item
            {
                Text = "row" + (Equals(listView.SelectedItem, cell.BindingContext) && cell.BindingContext != null ? " *" : "") + ": " + CellText(cell),
                Tap = () =>
                {
                    var native = CellView(listView, cell);
                    if (native != null && native.HasClickListener) native.PerformClick();
                    else if (group >= 0) listView.NotifyRowTapped(group, index, cell);
                    else listView.NotifyRowTapped(index, cell);
                },
                Hold = HoldOf(() => CellView(listView, cell)),
                Type = cell is EntryCell entryCell ? s => entryCell.Text = s : (Action<string>)null
            });
            if (cell is SwitchCell switchCell) list.Last().Tap = () => switchCell.On = !switchCell.On;
            if (cell is ViewCell viewCell && viewCell.View != null) Walk(viewCell.View, true, list);
        }

        /// <summary>CollectionView and the other items views: each item's view made from the ItemTemplate, as the renderer makes it.</summary>
        static void WalkItems(ItemsView itemsView, bool merged, List<Item> list)
        {
            var views = itemViews.GetOrCreateValue(itemsView);
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var stale in views.Keys.Where(k => !source.Contains(k)).ToList())
            {
                itemsView.RemoveLogicalChild(views[stale]);
                views.Remove(stale);
            }
            if (source.Count == 0)
            {
                if (itemsView.EmptyView is string empty) list.Add(new Item { Text = "label: " + Clean(empty) });
                else if (itemsView.EmptyView is View emptyView) Walk(emptyView, merged, list);
                return;
            }
            var selectable = itemsView as SelectableItemsView;
            // Every item of ItemsSource gets a view and a line here, however long the list, unlike
            // a CollectionView on a device, which makes views only for the items in sight.
            foreach (var item in source)
            {
                if (item == null) continue;
                if (!views.TryGetValue(item, out var view))
                {
                    var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                    var content = template?.CreateContent();
                    view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    itemsView.AddLogicalChild(view);
                    views[item] = view;
                }
                if (selectable != null && selectable.SelectionMode != SelectionMode.None)
                {
                    bool selected = selectable.SelectionMode == SelectionMode.Single ? Equals(selectable.SelectedItem, item) : selectable.SelectedItems?.Contains(item) == true;
                    var target = item;
                    list.Add(new Item
                    {
                        Text = "item" + (selected ? " *" : "") + ": " + Joined(view),
                        Tap = () =>
                        {
                            if (selectable.SelectionMode == SelectionMode.Single) selectable.SelectedItem = target;
                            else if (selectable.SelectedItems.Contains(target)) selectable.SelectedItems.Remove(target);
                            else selectable.SelectedItems.Add(target);
                        }
                    });
                    Walk(view, true, list);
                }
                else Walk(view, merged, list);
            }
        }
    }
}
