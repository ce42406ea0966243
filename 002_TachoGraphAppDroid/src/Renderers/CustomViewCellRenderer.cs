/*
 * Renders CustomViewCell rows in a ListView or RecyclerView. Taps and long presses on a native row
 * view are forwarded to whichever cell is currently bound to it. The list's selection highlight
 * and row backgrounds are made transparent, and a selected row is painted with the cell's own
 * color. Row views can be reused for other cells, so a static table maps each native view to its
 * current cell, and each view's handlers are attached only once.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TachoGraphApp.CustomLayouts.CustomViewCell), typeof(TachoGraphApp.Droid.Renderers.CustomViewCellRenderer))]
namespace TachoGraphApp.Droid.Renderers
{
    public class CustomViewCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Holds the row view returned by the most recent GetCellCore. OnCellPropertyChanged paints
        /// this view.
        /// </summary>
        private Android.Views.View _cellCore;
        /// <summary>
        /// Flipped on every IsSelected change rather than read from the cell, and starts as false.
        /// </summary>
        private bool _selected;
        /// <summary>
        /// Static, so it is shared by all renderer instances. It holds each key weakly, so an entry
        /// goes away with its native view.
        /// </summary>
        private static readonly ConditionalWeakTable<Android.Views.View, Cell> _boundItems = new ConditionalWeakTable<Android.Views.View, Cell>();

        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            _cellCore = base.GetCellCore(item, convertView, parent, context);

            // Handlers are attached once per view and act on the item currently bound to it, which
            // must be a CustomViewCell for the cast to succeed.
            var core = _cellCore;
            // An existing entry means handlers were already attached when this view served an
            // earlier cell. Remove comes before Add because ConditionalWeakTable.Add throws if the
            // key is already present.
            bool handlersAttached = _boundItems.TryGetValue(core, out _);
            _boundItems.Remove(core);
            _boundItems.Add(core, item);
            if (!handlersAttached)
            {
                // Both lambdas capture the view and look up its cell at event time, so a reused
                // view raises events on the cell bound now, not the one it was built for.
                core.LongClick += (s, e) =>
                {
                    if (_boundItems.TryGetValue(core, out var current))
                        ((CustomLayouts.CustomViewCell)current).InvokeLongPressedEvent();
                };

                core.Click += (s, e) =>
                {
                    if (_boundItems.TryGetValue(core, out var current))
                        ((CustomLayouts.CustomViewCell)current).InvokeCellTappedEvent();
                };
            }

            if (parent is Android.Widget.ListView)
            {
                Android.Widget.ListView listView = parent as Android.Widget.ListView;
                if (listView != null)
                {
                    // A transparent selector hides the default press highlight, since selection
                    // color is applied in OnCellPropertyChanged.
                    listView.SetSelector(Android.Resource.Color.Transparent);
                    listView.CacheColorHint = Color.Transparent;
                }
            }

            if (parent is RecyclerView)
            {
                var recyclerView = parent as RecyclerView;
                if (recyclerView != null)
                {
                    // Each time a cell is built, the backgrounds of all row views currently
                    // attached to the RecyclerView are cleared.
                    for (var i = 0; i < recyclerView.ChildCount; i++)
                    {
                        if (recyclerView.GetChildAt(i) != null)
                            recyclerView.GetChildAt(i).SetBackgroundColor(Color.Transparent);
                    }
                }
            }
            return _cellCore;
        }


        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnCellPropertyChanged(sender, args);

            if (args.PropertyName == "IsSelected")
            {
                // Example: the first IsSelected change sets the flag true and paints the selected
                // color. The next change sets it false and paints transparent, whatever value
                // IsSelected has.
                _selected = !_selected;

                if (_selected)
                {
                    var cell = sender as CustomLayouts.CustomViewCell;
                    _cellCore.SetBackgroundColor(cell.SelectedItemBackgroundColor.ToAndroid());
                }
                else
                {
                    _cellCore.SetBackgroundColor(Color.Transparent);
                }
            }
        }
    }
}
