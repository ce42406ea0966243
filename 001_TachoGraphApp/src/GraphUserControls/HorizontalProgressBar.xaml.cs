/*
 * Renders a timeline bar from a linked list of chart entries. Each entry becomes a colored segment
 * in row 0 of a grid, with a start-time label beneath it in row 1. DataSource changes, whether
 * they come from the setter or from a binding, go through CallDrawBar. CallDrawBar clears the grid
 * when the list is null or empty and otherwise calls DrawBar. DrawBar computes label times on the
 * calling thread and queues all grid changes to the main thread in order. LayoutWidth sets the
 * grid's requested width and also triggers a redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SkiaSharp.Views.Forms;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.GraphUserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class HorizontalProgressBar : ContentView
    {
        /// <summary>
        /// double.MinValue is the "not set" default. The LayoutWidth setter replaces it with a
        /// fixed width of 360.
        /// </summary>
        static readonly BindableProperty LayoutWidthProperty = BindableProperty.Create(
                    propertyName: "LayoutWidth",
                    returnType: typeof(double),
                    declaringType: typeof(HorizontalProgressBar),
                    defaultValue: double.MinValue,
                    defaultBindingMode: BindingMode.TwoWay);
        static readonly BindableProperty BarHeightProperty = BindableProperty.Create(
        propertyName: "BarHeight",
        returnType: typeof(double),
        declaringType: typeof(HorizontalProgressBar),
        defaultValue: double.MinValue,
        defaultBindingMode: BindingMode.TwoWay);

        public HorizontalProgressBar()
        {
            InitializeComponent();
        }
        void DrawBar()
        {
            try
            {
                BoxView boxView;
               
                // Every label time is an offset from the moment of the draw, so redrawing the same
                // data shows new times.
                var PreviousDate = DateTime.Now;
                int i = 0;
                // The clear is queued before any column work, and main-thread invocations run in
                // the order they are queued, so the old columns are always gone before the new
                // ones are added.
                Device.BeginInvokeOnMainThread(() =>
                {
                    gridRoot.Children.Clear();
                    gridRoot.ColumnDefinitions.Clear();
                    gridRoot.ColumnSpacing = 0;
                });
                foreach (var element in DataSource)
                {
                    // i holds the minutes reached before this entry. The first label shows the
                    // current time, and each later label adds the previous End values.
                    var addMinutes = new TimeSpan(0, 0, i, 0);
                    var updatedTime = PreviousDate.Add(addMinutes);
                    // The clock format follows the platform's 24-hour setting through the
                    // ILocalize dependency service.
                    var updatedTimeText = DependencyService.Get<ILocalize>().Is24HourFormat()
                       ? updatedTime.ToString(AppDateFormat.Time24HoursUTCDisplay)
                        : updatedTime.ToString(AppDateFormat.Time12HoursUTCDisplay);

                    // Each queued block uses its own element and its own label text. Both were
                    // fixed before i advances, so later iterations do not change what an earlier
                    // block draws.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Width is End times the screen width in device-independent units. Zero or
                        // negative End still gets a 0.5 sliver so its column keeps its place. End
                        // 0.25 on a 1080-pixel screen at density 3 gives 90.
                        var width = element.End <= 0
                            ? 0.5
                            : element.End * DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                          boxView = new BoxView
                        {
                            Color = element.Color.ToFormsColor(),
                            WidthRequest = width, 
                            HeightRequest=BarHeight

                        };
                        ColumnDefinition c1 = new ColumnDefinition();
                        c1.Width = new GridLength(width, GridUnitType.Absolute);
                        gridRoot.ColumnDefinitions.Add(c1);

                        var column = gridRoot.ColumnDefinitions.Count - 1;
                        // The negative margin lets each segment run 5 units into its neighbours,
                        // so adjacent columns show no gap.
                        var Thickness = new Thickness((-5), 0, (-5), 0);

                        boxView.Margin = Thickness; 
                         
                        gridRoot.Children.Add(boxView, column, 0);
                        // The label sits in row 1 under its own segment. It is shifted 5 units
                        // left to line up with the segment's start and cut to one truncated line
                        // so it cannot wrap into the next column.
                        var footerLabel = new Label
                        {
                            FontSize = 10,
                            Text =updatedTimeText , VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Start,
                            Style = (Style)Application.Current.Resources["HorizontalProgressBarFooterLabel"]
                        };
                        var addMargin = new Thickness((-5), 0, 0, 0);
                        footerLabel.Margin = addMargin;
                        footerLabel.Padding=new Thickness(0,0,0,0);
                        footerLabel.MaxLines = 1;
                        footerLabel.LineBreakMode = LineBreakMode.TailTruncation;
                        gridRoot.Children.Add(footerLabel, column, 1);

                    });

                    // The cast drops the fraction, so an End of 2.7 moves the next label 2 minutes
                    // on, and an End below 1 leaves it unchanged.
                    i += (int)element.End;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The columns and the children added by DrawBar are removed from the grid.
        /// </summary>
        void ClearControl()
        {
            try
            {
                // ToList takes a snapshot, so removing definitions does not change the collection
                // being looped over.
                foreach (var element in gridRoot.ColumnDefinitions.ToList())
                {
                    gridRoot.ColumnDefinitions.Remove(element);
                }
                gridRoot.Children.Clear();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// This is the single path from property changes to drawing. A null or empty list leaves an
        /// empty grid rather than the last drawn bar.
        /// </summary>
        void CallDrawBar()
        {
            try
            {
                if (DataSource != null)
                {
                    if (DataSource.Count > 0)
                    {
                        DrawBar();
                    }
                    else
                    {
                        ClearControl();
                    }
                }
                else
                {
                    ClearControl();
                }
            }
            catch (Exception ex)
            {
            }
        }
        public LinkedList<ChartData> DataSource
        {
            get
            {
                return (LinkedList<ChartData>) GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
                // When the list is a different object, SetValue has already redrawn through
                // propertyChanged, so that assignment draws twice.
                CallDrawBar();
            }
        }
       
        public double LayoutWidth
        {
            set
            {
                SetValue(LayoutWidthProperty, value);
                // Any value other than the sentinel is used as given. The default falls back to
                // 360 units. In both cases the bar is redrawn with the current data.
                if (value != double.MinValue)
                {
                    gridRoot.WidthRequest = value;
                }
                else
                {
                    gridRoot.WidthRequest = 360;
                }
                CallDrawBar();
            }
            get
            {
                return (double)GetValue(LayoutWidthProperty);
            }
        }
        public double BarHeight
        {
            set
            {
                SetValue(BarHeightProperty, value);
            }
            get
            {
                return (double)GetValue(BarHeightProperty);
            }
        }
       

        #region Properties Declaration
        private static readonly BindableProperty DataSourceProperty = BindableProperty.Create(
          propertyName: "DataSource",
          returnType: typeof(LinkedList<ChartData>),
          declaringType: typeof(HorizontalProgressBar),
          defaultValue: null,
          defaultBindingMode: BindingMode.TwoWay,
          // A binding sets the value without the setter, so a new list redraws here too. The
          // setter still redraws, because the dashboard assigns the same refilled list again.
          propertyChanged: (bindable, oldValue, newValue) => ((HorizontalProgressBar)bindable).CallDrawBar());
        #endregion
    }
}
