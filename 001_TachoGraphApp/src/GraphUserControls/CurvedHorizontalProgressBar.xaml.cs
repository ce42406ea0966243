/*
 * Draws a pill-shaped horizontal bar, one colored segment for each entry in DataSource with a
 * positive Value. Setting DataSource, directly or through a binding, runs the property-changed
 * callback, which clears the grid and, for a non-empty list, calls DrawGraph to add one
 * fixed-width column and BoxView per segment. OnSizeAllocated rounds the outer container's corners
 * to half its height and turns on clipping for both containers, which gives the segments the pill
 * shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TachoGraphApp.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.GraphUserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class CurvedHorizontalProgressBar : ContentView
    {
        /// <summary>
        /// Sum of every Value in the current list, including zero and negative ones. DrawGraph
        /// recomputes it on each draw and uses it to scale every segment width.
        /// </summary>
        double SumofElements;

        public CurvedHorizontalProgressBar()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Removes both the children and the column definitions, so the next draw starts again at
        /// column 0.
        /// </summary>
        void ClearGraph()
        {
            try
            {
                gridRoot.Children.Clear();
                gridRoot.ColumnDefinitions.Clear();
            }
            catch (Exception ex)
            {
            }
        }
        void DrawGraph()
        {
            try
            {
           
                int i = 0;
                if (DataSource == null) return;

                // The sum includes entries that the loop below skips, so zero or negative values
                // still change the widths of the others.
                SumofElements = DataSource.Sum(s => s.Value);
                // Entries with Value zero or below get no column. Segments keep their list order
                // from left to right.
                foreach (var element in DataSource.Where(w=>w.Value >0))
                {
                    // Width is Value times the total, divided by 100 when Value is below 999 and
                    // by 1000 otherwise. For values 20 and 30 the total is 50, so the widths are
                    // 20*50/100 = 10 and 30*50/100 = 15.
                    double width = element.Value < 999
                        ? (element.Value * SumofElements) / 100
                        : (element.Value * SumofElements) / 1000;
                    var box_view = new BoxView
                    {
                        Color = element.ActivityColor,
                       WidthRequest= width,
                         HorizontalOptions=LayoutOptions.FillAndExpand,
                  };
                    var c1 = new ColumnDefinition();
                    // An absolute column matching WidthRequest makes the grid use the computed
                    // width rather than sharing the space evenly.
                    c1.Width = new GridLength(width, GridUnitType.Absolute);
                    gridRoot.ColumnDefinitions.Add(c1);
                    var column = gridRoot.ColumnDefinitions.Count - 1;
                    gridRoot.Children.Add(box_view, column, 0);
                    i++;

                }
                // Makes gridRoot span, in its own parent grid, as many columns as it now holds.
                Grid.SetColumnSpan(gridRoot, gridRoot.ColumnDefinitions.Count);



            }
            catch (Exception ex)
            {
                
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A height of zero or less means layout has not run yet, so the radius is set on a
            // later allocation. Half the height rounds the ends fully.
            if (gridRootParent.Height > 0)
                gridRootParent.CornerRadius = (float)(gridRootParent.Height / 2);

            // Clipping on both containers keeps the square segment ends inside the rounded
            // outline.
            gridRootParent.IsClippedToBounds = gridRoot.IsClippedToBounds = true;


        }
        public List<ManualEntryGraphDataSourceModel> DataSource
        {
            get
            {
                return (List<ManualEntryGraphDataSourceModel>)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        private static readonly BindableProperty DataSourceProperty = BindableProperty.Create(
       propertyName: "DataSource",
       returnType: typeof(List<ManualEntryGraphDataSourceModel>),
       declaringType: typeof(CurvedHorizontalProgressBar),
       defaultValue: null,
       defaultBindingMode: BindingMode.TwoWay,
       // Each new list rebuilds the grid at once, set here or through a binding; a null or empty
       // list leaves it blank.
       propertyChanged: (bindable, oldValue, newValue) =>
       {
           var bar = (CurvedHorizontalProgressBar)bindable;
           // A value that is not this list type becomes null, so the grid is cleared and stays
           // empty.
           var list = newValue as List<ManualEntryGraphDataSourceModel>;
           bar.ClearGraph();
           if (list != null && list.Count > 0)
               bar.DrawGraph();
       });


      
    }
}
