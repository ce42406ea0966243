// Stand-in for the DLToolkit.Forms.Controls.FlowListView package (not served here): a ListView whose
// rows each hold FlowColumnCount items of FlowItemsSource, every item drawn from FlowColumnTemplate.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// Tapping a single item raises no event in this stub, unlike the package's FlowListView, which
    /// offers FlowItemTapped and FlowItemTappedCommand.
    /// </summary>
    public class FlowListView : ListView
    {
        public static void Init() { }

        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(
            nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).Watch(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(
            nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1, propertyChanged: (b, o, n) => ((FlowListView)b).Rebuild());

        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(
            nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null, propertyChanged: (b, o, n) => ((FlowListView)b).Rebuild());

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new RowCell(this));
        }

        public IList FlowItemsSource { get => (IList)GetValue(FlowItemsSourceProperty); set => SetValue(FlowItemsSourceProperty, value); }

        public int FlowColumnCount { get => (int)GetValue(FlowColumnCountProperty); set => SetValue(FlowColumnCountProperty, value); }

        public DataTemplate FlowColumnTemplate { get => (DataTemplate)GetValue(FlowColumnTemplateProperty); set => SetValue(FlowColumnTemplateProperty, value); }

        /// <summary>Layout hint of the package; a grid is used either way.</summary>
        public bool FlowUseAbsoluteLayoutInternally { get; set; }

        void Watch(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null) oldSource.CollectionChanged -= OnSourceChanged;
            if (newSource != null) newSource.CollectionChanged += OnSourceChanged;
            Rebuild();
        }

        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Device.BeginInvokeOnMainThread(Rebuild);

        void Rebuild()
        {
            var items = FlowItemsSource?.Cast<object>().ToList();
            if (items == null || FlowColumnTemplate == null)
            {
                ItemsSource = null;
                return;
            }
            int columns = System.Math.Max(1, FlowColumnCount);
            var rows = new List<List<object>>();
            for (int i = 0; i < items.Count; i += columns)
                rows.Add(items.Skip(i).Take(columns).ToList());
            ItemsSource = rows;
        }

        class RowCell : ViewCell
        {
            readonly FlowListView owner;

            public RowCell(FlowListView owner) => this.owner = owner;

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                int columns = System.Math.Max(1, owner.FlowColumnCount);
                for (int c = 0; c < columns; c++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                int column = 0;
                foreach (var item in (BindingContext as IEnumerable) ?? new object[0])
                {
                    var template = owner.FlowColumnTemplate is DataTemplateSelector selector
                        ? selector.SelectTemplate(item, owner) : owner.FlowColumnTemplate;
                    var content = template.CreateContent();
                    var view = content as View ?? (content as ViewCell)?.View;
                    if (view == null) continue;
                    view.BindingContext = item;
                    Grid.SetColumn(view, column++);
                    grid.Children.Add(view);
                }
                View = grid;
            }
        }
    }
}
