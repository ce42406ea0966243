/*
 * Shows a driver's daily and weekly counter rows on a page backed by a shared
 * QUARIREXCounterViewModel. The constructor picks global button styles from the view model's
 * visibility flags, builds the two row lists on the view model, and then fills each row's Time
 * from the parameters it was given. While the page is visible it listens for
 * UpdateQUARIREXCounterEvent and refills both lists from each event's parameters. When the page is
 * hidden it detaches that handler and clears its binding context. The lists must be built before
 * either fill method runs, because both methods only update rows that already exist.
 */
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.QUARIREXCounter
{
    [XamlCompilation(XamlCompilationOptions.Compile), Preserve(AllMembers = true)]
    public partial class DriverHistoryView : ContentPage
    {
        /// <summary>
        /// The row lists live on this view model rather than on the page, so any other holder of
        /// the same view model sees the rows this page builds and fills.
        /// </summary>
        QUARIREXCounterViewModel viewModel;
        public DriverHistoryView(QUARIREXCounterViewModel viewModel, QUARIREXCounterParameters objCounterParameters)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            // This writes into Application.Current.Resources, which is app-wide, so every element
            // that uses DailyButtonStyle or WeeklyButtonStyle picks up the choice. It is made
            // once, at construction, so later changes to IsDailyVisible or IsWeeklyVisible do not
            // change it here.
            Application.Current.Resources["DailyButtonStyle"] = viewModel.IsDailyVisible ? Application.Current.Resources["QUARIREXCounterSelectedButton"]
                : Application.Current.Resources["QUARIREXCounterDeselectedButton"];

            Application.Current.Resources["WeeklyButtonStyle"] = viewModel.IsWeeklyVisible ? Application.Current.Resources["QUARIREXCounterSelectedButton"]
                : Application.Current.Resources["QUARIREXCounterDeselectedButton"];

            // InitMe must come first. Otherwise the fill methods would iterate whatever lists the
            // view model already held, and a null list would throw inside their try block, leaving
            // the page with no values and no sign of the error.
            InitMe();
            DailyCollection(objCounterParameters);
            WeeklyCollection(objCounterParameters);
        }
        void InitMe()
        {

            // Each new page replaces both lists, so their rows start with no Time until the fill
            // methods run. Each row takes an icon by resource name, a translated label, and the
            // row type that the fill methods switch on.
            viewModel.UpdateDailyList = new System.Collections.Generic.List<QUARIREXCounterListModel>
                {
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_daily_cont_driving"),TranslateExtension.ProvideValue("continuousdrivingtime"),QUARIREXCounterListModelRowTypeEnum.ContinuousDrivingTime),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_daily_current_driving"),TranslateExtension.ProvideValue("currentdailydrivingtime"),QUARIREXCounterListModelRowTypeEnum.DailyDrivingTime),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_daily_cum_break"),TranslateExtension.ProvideValue("commulativebreaktime"),QUARIREXCounterListModelRowTypeEnum.CumulativeBreakTime),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_daily_current_rest"),TranslateExtension.ProvideValue("currentrest"),QUARIREXCounterListModelRowTypeEnum.DurationOfCurrentRest),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_daily_current_rest_period"),TranslateExtension.ProvideValue("currentrestperiod"),QUARIREXCounterListModelRowTypeEnum.DurationOfCurrentRestPeriod),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_daily_working"),TranslateExtension.ProvideValue("dailyworkingtime"),QUARIREXCounterListModelRowTypeEnum.CurrentDailyWorkingTime)
            };
            viewModel.UpdateWeeklyList = new System.Collections.Generic.List<QUARIREXCounterListModel>
                {
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_wkly_driving"),TranslateExtension.ProvideValue("weeklydrivingtime"),QUARIREXCounterListModelRowTypeEnum.WeeklyDrivingTime),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_2wkly_driving"),TranslateExtension.ProvideValue("twoweeksdrivingtime"),QUARIREXCounterListModelRowTypeEnum.TwoWeeksDrivingTime),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_wkly_current_rest"),TranslateExtension.ProvideValue("restsforcurrentweek"),QUARIREXCounterListModelRowTypeEnum.DetectedWeeklyRestsForCurrentWeek),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_wkly_last_rest"),TranslateExtension.ProvideValue("restsforlastweek"), QUARIREXCounterListModelRowTypeEnum.DetectedWeeklyRestsForLastWeek),
                new QUARIREXCounterListModel(ImageResourceExtension.GetImageSource("ic_dh_wkly_working"),TranslateExtension.ProvideValue("weekworkingtime"),QUARIREXCounterListModelRowTypeEnum.CurrentWeekWorkingTime)
            };
        }

        /// <summary>
        /// For each daily row, this looks up the row of the same type and sets its Time from the
        /// matching parameter, passed through ReturnDefaultZeroTime. For example, the
        /// ContinuousDrivingTime row receives e.ContinuousDrivingTime. If two rows shared a type,
        /// FirstOrDefault would return the first one both times, so only that row would be set.
        /// </summary>
        void DailyCollection(QUARIREXCounterParameters e)
        {
            // Any exception is swallowed. Rows set before the failure keep their new Time, and the
            // remaining rows keep their old values.
            try
            {
                // A null parameter set returns at once and leaves every row's current Time as it
                // was.
                if (e == null)
                    return;

                foreach (QUARIREXCounterListModel model in viewModel.UpdateDailyList)
                {
                    // A row whose type has no case here is skipped, so a weekly type placed in the
                    // daily list would not be filled.
                    switch (model.RowType)
                    {
                        case QUARIREXCounterListModelRowTypeEnum.ContinuousDrivingTime:
                            var objectContinuousDriving = viewModel.UpdateDailyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.ContinuousDrivingTime);
                            if (objectContinuousDriving != null)
                                objectContinuousDriving.Time = viewModel.ReturnDefaultZeroTime(e.ContinuousDrivingTime);

                            break;
                        case QUARIREXCounterListModelRowTypeEnum.DailyDrivingTime:
                            var objectDailyDriving = viewModel.UpdateDailyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.DailyDrivingTime);
                            if (objectDailyDriving != null)
                                objectDailyDriving.Time = viewModel.ReturnDefaultZeroTime(e.DailyDrivingTime);
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.CumulativeBreakTime:
                            var objectCumulativeBreak = viewModel.UpdateDailyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.CumulativeBreakTime);
                            if (objectCumulativeBreak != null)
                                objectCumulativeBreak.Time = viewModel.ReturnDefaultZeroTime(e.CumulativeBreakTime);
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.DurationOfCurrentRest:
                            var objectDurationofCurrentResst = viewModel.UpdateDailyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.DurationOfCurrentRest);
                            if (objectDurationofCurrentResst != null)
                                objectDurationofCurrentResst.Time = viewModel.ReturnDefaultZeroTime(e.DurationOfCurrentRest);
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.DurationOfCurrentRestPeriod:
                            var objectDurationCurrentRestPeriod = viewModel.UpdateDailyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.DurationOfCurrentRestPeriod);
                            if (objectDurationCurrentRestPeriod != null)
                                objectDurationCurrentRestPeriod.Time = viewModel.ReturnDefaultZeroTime(e.DurationOfCurrentRestPeriod);
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.CurrentDailyWorkingTime:
                            var objectDailyWorking = viewModel.UpdateDailyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.CurrentDailyWorkingTime);
                            if (objectDailyWorking != null)
                                objectDailyWorking.Time = viewModel.ReturnDefaultZeroTime(e.CurrentDailyWorkingTime);
                            break;
                    }

                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Follows the same lookup-and-assign pattern as DailyCollection, but covers the five
        /// weekly row types on UpdateWeeklyList.
        /// </summary>
        void WeeklyCollection(QUARIREXCounterParameters e)
        {
            try
            {
                if (e == null)
                    return;

                foreach (QUARIREXCounterListModel model in viewModel.UpdateWeeklyList)
                {
                    switch (model.RowType)
                    {
                        case QUARIREXCounterListModelRowTypeEnum.WeeklyDrivingTime:
                            var objectWeeklyDriving = viewModel.UpdateWeeklyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.WeeklyDrivingTime);
                            if (objectWeeklyDriving != null)
                                objectWeeklyDriving.Time = viewModel.ReturnDefaultZeroTime(e.WeeklyDrivingTime);
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.TwoWeeksDrivingTime:
                            var objectTwoWeeksDriving = viewModel.UpdateWeeklyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.TwoWeeksDrivingTime);
                            if (objectTwoWeeksDriving != null)
                                objectTwoWeeksDriving.Time = viewModel.ReturnDefaultZeroTime(e.TwoWeeksDrivingTime);
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.DetectedWeeklyRestsForCurrentWeek:
                            var objectDeductedCurrent = viewModel.UpdateWeeklyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.DetectedWeeklyRestsForCurrentWeek);
                            if (objectDeductedCurrent != null)
                                objectDeductedCurrent.Time = viewModel.ReturnDefaultZeroTime(e.DetectedWeeklyRestsForCurrentWeek);
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.DetectedWeeklyRestsForLastWeek:
                            var objectDeductedForLast = viewModel.UpdateWeeklyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.DetectedWeeklyRestsForLastWeek);
                            if (objectDeductedForLast != null)
                                objectDeductedForLast.Time = viewModel.ReturnDefaultZeroTime(e.DetectedWeeklyRestsForLastWeek);
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.CurrentWeekWorkingTime:
                            var objectCurrentWeekWorking = viewModel.UpdateWeeklyList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.CurrentWeekWorkingTime);
                            if (objectCurrentWeekWorking != null)
                                objectCurrentWeekWorking.Time = viewModel.ReturnDefaultZeroTime(e.CurrentWeekWorkingTime);
                            break;
                    }

                }

            }
            catch (Exception) { }

        }
        /// <summary>
        /// Each counter update from the view model refreshes both lists from the same parameter
        /// object. The null check in each fill method covers an event raised without parameters.
        /// </summary>
        void HandleDrivingHistoryEvent(object sender, DrivingParametersEventArgs e)
        {
            DailyCollection(e.QUARIREXCounterParameters);
            WeeklyCollection(e.QUARIREXCounterParameters);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The binding context is attached only while the page is shown, and OnDisappearing
            // removes it again.
            this.BindingContext = viewModel;
            // Subscribing here is paired with the removal in OnDisappearing, so repeated
            // appearances do not stack handlers and each update refreshes the rows once.
            viewModel.UpdateQUARIREXCounterEvent += HandleDrivingHistoryEvent;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the binding context detaches the page's bindings from the view model while
            // the page is hidden.
            this.BindingContext = null;
            // Without this removal, the view model's event would keep a reference to the hidden
            // page and keep running its handler on every update.
            viewModel.UpdateQUARIREXCounterEvent -= HandleDrivingHistoryEvent;
        }
    }

}
