// Month calendar control of the driver activity page: a month title with previous/next buttons,
// the weekday names from StartDay on, and six weeks of day buttons. Days in FilledButtonDates get
// the filled style, days in BorderedButtonDates the bordered one; a tap on a day of the shown month
// runs DateCommand with that date.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace TachoGraphApp.Calendar
{
    /// <summary>
    /// The month title sits in row 0 and the weekday names in row 1. Rows 2–7 hold the 42 day
    /// buttons, with column 0 kept for week numbers.
    /// </summary>
    public class Calendar : ContentView
    {
        /// <summary>
        /// The default start day is Sunday. Changing it renames the weekday columns and lays the
        /// month out again.
        /// </summary>
        public static readonly BindableProperty StartDayProperty = BindableProperty.Create(nameof(StartDay), typeof(DayOfWeek), typeof(Calendar), DayOfWeek.Sunday,
            propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar(CalandarChanges.StartDay));

        /// <summary>
        /// This uses All, so the weekday names are also refreshed.
        /// </summary>
        public static readonly BindableProperty ShowNumberOfWeekProperty = BindableProperty.Create(nameof(ShowNumberOfWeek), typeof(bool), typeof(Calendar), false,
            propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar(CalandarChanges.All));

        public static readonly BindableProperty DateCommandProperty = BindableProperty.Create(nameof(DateCommand), typeof(ICommand), typeof(Calendar), null);

        /// <summary>
        /// Only assigning a new collection triggers a redraw here. A date found in both collections
        /// gets the filled style, because that test runs first.
        /// </summary>
        public static readonly BindableProperty FilledButtonDatesProperty = BindableProperty.Create(nameof(FilledButtonDates), typeof(ObservableCollection<CalendarButtonModel>), typeof(Calendar), null,
            propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar(CalandarChanges.StartDate));

        public static readonly BindableProperty BorderedButtonDatesProperty = BindableProperty.Create(nameof(BorderedButtonDates), typeof(ObservableCollection<CalendarButtonModel>), typeof(Calendar), null,
            propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar(CalandarChanges.StartDate));

        public DayOfWeek StartDay
        {
            get => (DayOfWeek)GetValue(StartDayProperty);
            set => SetValue(StartDayProperty, value);
        }

        public bool ShowNumberOfWeek
        {
            get => (bool)GetValue(ShowNumberOfWeekProperty);
            set => SetValue(ShowNumberOfWeekProperty, value);
        }

        public ICommand DateCommand
        {
            get => (ICommand)GetValue(DateCommandProperty);
            set => SetValue(DateCommandProperty, value);
        }

        public ObservableCollection<CalendarButtonModel> FilledButtonDates
        {
            get => (ObservableCollection<CalendarButtonModel>)GetValue(FilledButtonDatesProperty);
            set => SetValue(FilledButtonDatesProperty, value);
        }

        public ObservableCollection<CalendarButtonModel> BorderedButtonDates
        {
            get => (ObservableCollection<CalendarButtonModel>)GetValue(BorderedButtonDatesProperty);
            set => SetValue(BorderedButtonDatesProperty, value);
        }

        /// <summary>
        /// First day of the month shown; the previous and next buttons move it by one month.
        /// </summary>
        private DateTime startDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private readonly Label titleLabel = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        private readonly List<Label> dayNameLabels = new List<Label>();
        private readonly List<Label> weekNumberLabels = new List<Label>();
        private readonly List<Button> dayButtons = new List<Button>();
        /// <summary>
        /// Parallel to dayButtons by index: entry i is the date shown on button i. It holds
        /// MinValue until the first layout fills it.
        /// </summary>
        private readonly List<DateTime> buttonDates = new List<DateTime>();

        public Calendar()
        {
            var previous = new Button { Text = "<", HorizontalOptions = LayoutOptions.Start };
            // startDate is always a first of the month, so AddMonths keeps it on day 1.
            previous.Clicked += (s, e) => { startDate = startDate.AddMonths(-1); ChangeCalendar(CalandarChanges.StartDate); };
            var next = new Button { Text = ">", HorizontalOptions = LayoutOptions.End };
            next.Clicked += (s, e) => { startDate = startDate.AddMonths(1); ChangeCalendar(CalandarChanges.StartDate); };

            var grid = new Grid { ColumnSpacing = 2, RowSpacing = 2 };
            // Column 0 holds the week numbers and is hidden unless ShowNumberOfWeek is set.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int c = 1; c < 8; c++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The title spans columns 2–6, between the two arrow buttons in columns 1 and 7.
            grid.Children.Add(previous, 1, 0);
            grid.Children.Add(titleLabel, 2, 0);
            Grid.SetColumnSpan(titleLabel, 5);
            grid.Children.Add(next, 7, 0);

            for (int d = 0; d < 7; d++)
            {
                var dayName = new Label { HorizontalTextAlignment = TextAlignment.Center };
                dayNameLabels.Add(dayName);
                grid.Children.Add(dayName, d + 1, 1);
            }

            // Six rows are needed because a 31-day month that starts on the last column occupies
            // parts of six weeks (6 leading cells + 31 days = 37 > 35).
            for (int w = 0; w < 6; w++)
            {
                var weekNumber = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                weekNumberLabels.Add(weekNumber);
                grid.Children.Add(weekNumber, 0, w + 2);
                for (int d = 0; d < 7; d++)
                {
                    var button = new Button { Padding = 0 };
                    button.Clicked += DayClicked;
                    dayButtons.Add(button);
                    buttonDates.Add(DateTime.MinValue);
                    grid.Children.Add(button, d + 1, w + 2);
                }
            }

            Content = grid;
            // Lays out the current month once, so names, dates and styles are set before the first
            // display.
            ChangeCalendar(CalandarChanges.All);
        }

        private void DayClicked(object sender, EventArgs e)
        {
            // The position of the tapped button in dayButtons is also its index into buttonDates.
            var date = buttonDates[dayButtons.IndexOf((Button)sender)];
            // Disabled buttons (days outside the shown month) raise no click. The command
            // therefore only sees dates of the month, and only when CanExecute allows it.
            if (DateCommand != null && DateCommand.CanExecute(date))
            {
                DateCommand.Execute(date);
            }
        }

        /// <summary>
        /// StartDay renames the weekday columns; every change then lays the shown month out again
        /// and restyles its days from the filled and bordered dates.
        /// </summary>
        private void ChangeCalendar(CalandarChanges changes)
        {
            var culture = CultureInfo.CurrentCulture;
            if (changes.HasFlag(CalandarChanges.StartDay))
            {
                for (int d = 0; d < 7; d++)
                    dayNameLabels[d].Text = culture.DateTimeFormat.AbbreviatedDayNames[((int)StartDay + d) % 7];
            }

            titleLabel.Text = startDate.ToString("MMMM yyyy", culture);
            // The first cell is the StartDay on or before the first of the month.
            var first = startDate.AddDays(-(((int)startDate.DayOfWeek - (int)StartDay + 7) % 7));
            // A null collection counts as empty, so no day gets that style.
            var filled = FilledButtonDates ?? Enumerable.Empty<CalendarButtonModel>();
            var bordered = BorderedButtonDates ?? Enumerable.Empty<CalendarButtonModel>();

            for (int i = 0; i < dayButtons.Count; i++)
            {
                var date = first.AddDays(i);
                var type = ButtonType.NORMAL;
                if (date.Month != startDate.Month)
                    type = ButtonType.DISABLED;
                else if (filled.Any(m => m.BM_Date.Date == date))
                    type = ButtonType.FILLED;
                else if (bordered.Any(m => m.BM_Date.Date == date))
                    type = ButtonType.BORDERED;

                buttonDates[i] = date;
                dayButtons[i].Text = date.Day.ToString();
                dayButtons[i].IsEnabled = type != ButtonType.DISABLED;
                dayButtons[i].Style = CalendarButtonModel.GetButtonStyle(type);
            }

            weekNumberLabels.ForEach(l => l.IsVisible = ShowNumberOfWeek);
            for (int w = 0; w < weekNumberLabels.Count; w++)
                weekNumberLabels[w].Text = culture.Calendar.GetWeekOfYear(first.AddDays(w * 7), CalendarWeekRule.FirstFourDayWeek, StartDay).ToString();
        }
    }
}
