/*
 * Shows a list of rest-time counter rows for a driver and keeps it current while the page is
 * visible. The constructor stores the view model passed in and replaces its UpdateRestList with
 * six fixed rows. It then fills their times from the given parameters. While visible, the page
 * binds to the view model and refills the same rows each time UpdateQUARIREXCounterEvent fires.
 * Row times come from SixteenParametersHHMM through ReturnDefaultZeroTime, and two date labels are
 * computed by adding minute counts from SixteenParameters to the current local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using TachoGraphApp.Models;
using TachoGraphApp.Enum;
using TachoGraphApp.Utilities;
using TachoGraphApp.Localisation;
using TachoGraphApp.ViewModels;
using TachoGraphApp.Model;

namespace TachoGraphApp.Views.QUARIREXCounter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QUARIREXRestOverview : ContentPage
	{
        /// <summary>
        /// Supplied by the caller; the page writes its rows into this object's UpdateRestList
        /// rather than holding its own list.
        /// </summary>
        QUARIREXCounterViewModel viewModel;

        /// <summary>
        /// InitMe must run before UpdateRestList, because the update only fills rows that already
        /// exist in viewModel.UpdateRestList.
        /// </summary>
        public QUARIREXRestOverview(QUARIREXCounterViewModel viewModel, QUARIREXCounterParameters objCounterParameters)
        {
            this.viewModel = viewModel;
            InitializeComponent ();
            InitMe();

            UpdateRestList(objCounterParameters);
        }

        /// <summary>
        /// Replaces whatever list the view model held, so each new page starts from six rows with
        /// no times set. Only the next-daily-rest row gets a second image name; the others pass an
        /// empty string.
        /// </summary>
        void InitMe()
        {
            viewModel.UpdateRestList = new List<QUARIREXRestListModel>
            {
                new QUARIREXRestListModel(ImageResourceExtension.GetImageSource("ic_rem_daily_rest"), string.Empty, TranslateExtension.ProvideValue("remainingtimetillnextdailyrestperiod"), QUARIREXCounterListModelRowTypeEnum.RemainingTimeTillNextDailyRestPeriod),
                new QUARIREXRestListModel(ImageResourceExtension.GetImageSource("ic_dur_next_daily_rest"), "ic_sm_clock", TranslateExtension.ProvideValue("durationofnextdailyrestperiod"), QUARIREXCounterListModelRowTypeEnum.DurationOfNextDailyRestPeriod),
                new QUARIREXRestListModel(ImageResourceExtension.GetImageSource("ic_dur_next_week_rest"), string.Empty, TranslateExtension.ProvideValue("durationofnextweeklyrestperiod"), QUARIREXCounterListModelRowTypeEnum.DurationOfNextWeeklyRestPeriod),
                new QUARIREXRestListModel(ImageResourceExtension.GetImageSource("ic_com_last_week"), string.Empty, TranslateExtension.ProvideValue("opencompensationinthelastweek"), QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheLastWeek),
                new QUARIREXRestListModel(ImageResourceExtension.GetImageSource("ic_com_2week_before_last"), string.Empty, TranslateExtension.ProvideValue("opencompensationintheweekbeforelast"), QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheWeekBeforeLast),
                new QUARIREXRestListModel(ImageResourceExtension.GetImageSource("ic_com_before_last_week"), string.Empty, TranslateExtension.ProvideValue("opencompenstationinthesecondweekbeforelast"), QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheSecondWeekBeforeLast)
            };
        }

        /// <summary>
        /// Fills each row's Time and, for two rows, a date label. A null argument returns at once
        /// and leaves every row as it was.
        /// </summary>
        void UpdateRestList(QUARIREXCounterParameters e)
        {
            if (e == null)
            {
                return;
            }

            DateTime now = DateTime.Now;
            // The third TimeSpan argument is minutes, and the cast to int drops any fraction; for
            // example, 90.7 becomes 90 minutes.
            TimeSpan d = new TimeSpan(0, 0, (int)e.SixteenParameters.RemainingTimeTillNextDailyRestPeriod, 0);
            TimeSpan weekly = new TimeSpan(0, 0, (int)e.SixteenParameters.RemainingTimeTillNextWeeklyRestPeriod, 0);
            // Uses local time: with now at 14:00 and 90 minutes remaining, dailyEnd is 15:30,
            // shown as "15:30".
            DateTime dailyEnd = now.Add(d);
            DateTime weeklyEnd = now.Add(weekly);

            // An exception inside the loop is swallowed and ends the update. Rows already set keep
            // their new values, and later rows keep their old ones.
            try
            {
                // Each case looks up the first row with that row type rather than using item
                // directly. If two rows shared a type, only the first would ever be updated.
                foreach (var item in viewModel.UpdateRestList)
                {
                    switch (item.RowType)
                    {
                        case QUARIREXCounterListModelRowTypeEnum.RemainingTimeTillNextDailyRestPeriod:
                            QUARIREXRestListModel romDaily = viewModel.UpdateRestList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.RemainingTimeTillNextDailyRestPeriod);
                            if (romDaily != null)
                            {
                                romDaily.Time = viewModel.ReturnDefaultZeroTime(e.SixteenParametersHHMM.RemainingTimeTillNextDailyRestPeriod);
                            }
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.DurationOfNextDailyRestPeriod:
                            QUARIREXRestListModel durationNextDaily = viewModel.UpdateRestList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.DurationOfNextDailyRestPeriod);
                            if (durationNextDaily != null)
                            {
                                // This row stores the clock time in LblDate, while the weekly row
                                // below stores its date in Date.
                                durationNextDaily.LblDate = dailyEnd.ToString("HH:mm");
                                durationNextDaily.Time = viewModel.ReturnDefaultZeroTime(e.SixteenParametersHHMM.DurationOfNextDailyRestPeriod);
                            }
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.DurationOfNextWeeklyRestPeriod:
                            QUARIREXRestListModel durationNextWeekly = viewModel.UpdateRestList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.DurationOfNextWeeklyRestPeriod);
                            if (durationNextWeekly != null)
                            {
                                durationNextWeekly.Date = weeklyEnd.ToString("ddd dd.MM");
                                durationNextWeekly.Time = viewModel.ReturnDefaultZeroTime(e.SixteenParametersHHMM.DurationOfNextWeeklyRestPeriod);
                            }
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheLastWeek:
                            QUARIREXRestListModel openComWeek = viewModel.UpdateRestList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheLastWeek);
                            if (openComWeek != null)
                            {
                                openComWeek.Time = viewModel.ReturnDefaultZeroTime(e.SixteenParametersHHMM.OpenCompensationInTheLastWeek);
                            }
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheWeekBeforeLast:
                            QUARIREXRestListModel openComWeekBeforeLast = viewModel.UpdateRestList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheWeekBeforeLast);
                            if (openComWeekBeforeLast != null)
                            {
                                openComWeekBeforeLast.Time = viewModel.ReturnDefaultZeroTime(e.SixteenParametersHHMM.OpenCompensationInTheWeekBeforeLast);
                            }
                            break;
                        case QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheSecondWeekBeforeLast:
                            QUARIREXRestListModel openComSecondWeekBeforeLast = viewModel.UpdateRestList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.OpenCompensationInTheSecondWeekBeforeLast);
                            if (openComSecondWeekBeforeLast != null)
                            {
                                openComSecondWeekBeforeLast.Time = viewModel.ReturnDefaultZeroTime(e.SixteenParametersHHMM.OpenCompensationInTheSecondWeekBeforeLast);
                            }
                            break;
                        // Any row type outside these six is left untouched.
                        default:
                            break;
                    }
                }

            }
            catch (Exception)
            {
                
            }
            
        }

        /// <summary>
        /// Called by the view model for each counter update while the page is subscribed; a null
        /// parameter object leaves the rows unchanged.
        /// </summary>
        void HandleDrivingRestEvent(object sender, DrivingParametersEventArgs e)
        {
            UpdateRestList(e.QUARIREXCounterParameters);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Bindings are attached only while the page is on screen and are cleared again in
            // OnDisappearing.
            BindingContext = viewModel;

            // Subscribes on each appearance; the matching removal in OnDisappearing keeps at most
            // one handler attached across show/hide cycles.
            viewModel.UpdateQUARIREXCounterEvent += HandleDrivingRestEvent;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            BindingContext = null;

            // Without this removal, the view model would keep calling into the hidden page and
            // keep it referenced.
            viewModel.UpdateQUARIREXCounterEvent -= HandleDrivingRestEvent;
        }
    }
}
