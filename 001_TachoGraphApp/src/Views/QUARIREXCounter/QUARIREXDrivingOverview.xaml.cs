/*
 * Shows four driving-time rows held on a counter view model and keeps their times in step with
 * counter parameters. The constructor builds the rows on the view model and fills them from the
 * parameters passed in. After that, each UpdateQUARIREXCounterEvent raised while the page is
 * visible refills them. OnAppearing binds the page and subscribes to the event, and OnDisappearing
 * undoes both, so updates reach the page only while it is shown.
 */
using System.Collections.Generic;
using System.Linq;
using TachoGraphApp.Enum;
using TachoGraphApp.Models;
using TachoGraphApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.QUARIREXCounter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QUARIREXDrivingOverview : ContentPage
	{
		/// <summary>
		/// Held for the page's lifetime; InitMe replaces its UpdateDrivingList, so any list it held
		/// before is discarded.
		/// </summary>
		private readonly QUARIREXCounterViewModel viewModel;

		public QUARIREXDrivingOverview(QUARIREXCounterViewModel viewModel, QUARIREXCounterParameters objCounterParameters)
		{
			InitializeComponent();
			this.viewModel = viewModel;
			// InitMe must run first, because UpdateDrivingList only writes into rows that are
			// already in the list.
			InitMe();
			UpdateDrivingList(objCounterParameters);
		}

		private void InitMe()
		{
			// Each row pairs an icon, a translated label and a row type; the row type is the key
			// UpdateDrivingList uses to pick which parameter fills the row's Time.
			viewModel.UpdateDrivingList = new List<QUARIREXCounterListModel>
			{
				new QUARIREXCounterListModel(Utilities.ImageResourceExtension.GetImageSource("ic_rem_daily_driving"), Localisation.TranslateExtension.ProvideValue("remainingcurrentdailydrivingtime"),QUARIREXCounterListModelRowTypeEnum.RemainingCurrentDailyDrivingTime),
				new QUARIREXCounterListModel(Utilities.ImageResourceExtension.GetImageSource("ic_rem_week_driving"), Localisation.TranslateExtension.ProvideValue("remainingdrivingtimeofcurrentweek"),QUARIREXCounterListModelRowTypeEnum.RemainingDrivingTimeOfCurrentWeek),
				new QUARIREXCounterListModel(Utilities.ImageResourceExtension.GetImageSource("ic_cum_pre_week_driving"), Localisation.TranslateExtension.ProvideValue("cumulateddrivingtimepreviousandcurrentweek"),QUARIREXCounterListModelRowTypeEnum.CumulatedDrivingTimePreviousAndCurrentWeekHHMM),
				new QUARIREXCounterListModel(Utilities.ImageResourceExtension.GetImageSource("ic_rem_nxt_week_driving"), Localisation.TranslateExtension.ProvideValue("remainind_driving_time_till_next_weekly"),QUARIREXCounterListModelRowTypeEnum.RemainingDrivingTimeTillNextWeeklyRestPeriod)
			};
		}

		private void UpdateDrivingList(QUARIREXCounterParameters e)
		{
			// A null parameter set leaves every row's time as it was, whether set at construction
			// or by the last event.
			if(e == null)
            {
				return;
            }

			foreach (var item in viewModel.UpdateDrivingList)
			{
				// Each case looks up the first row of the same type; with one row per type, as
				// InitMe builds, that is the current item.
				switch (item.RowType)
				{
					case QUARIREXCounterListModelRowTypeEnum.RemainingCurrentDailyDrivingTime:
						var dailyTime = viewModel.UpdateDrivingList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.RemainingCurrentDailyDrivingTime);
                        if(dailyTime != null)
                        {
							// The first two rows read from SixteenParametersHHMM and the other two
							// read directly from the parameter set; each value passes through the
							// view model's ReturnDefaultZeroTime before it is stored.
							dailyTime.Time = viewModel.ReturnDefaultZeroTime(e.SixteenParametersHHMM.RemainingCurrentDailyDrivingTime);
						}
						break;
					case QUARIREXCounterListModelRowTypeEnum.RemainingDrivingTimeOfCurrentWeek:
						var weeklyTime = viewModel.UpdateDrivingList.FirstOrDefault(w=>w.RowType == QUARIREXCounterListModelRowTypeEnum.RemainingDrivingTimeOfCurrentWeek);
						if(weeklyTime != null)
                        {
							weeklyTime.Time = viewModel.ReturnDefaultZeroTime(e.SixteenParametersHHMM.RemainingDrivingTimeOfCurrentWeek);
						}
						break;
					case QUARIREXCounterListModelRowTypeEnum.CumulatedDrivingTimePreviousAndCurrentWeekHHMM:
						var drivingCurrentandPrevWeek = viewModel.UpdateDrivingList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.CumulatedDrivingTimePreviousAndCurrentWeekHHMM);
						if (drivingCurrentandPrevWeek != null)
						{
							drivingCurrentandPrevWeek.Time = viewModel.ReturnDefaultZeroTime(e.CumulatedDrivingTimePreviousAndCurrentWeekHHMM);
						}
						break;
					case QUARIREXCounterListModelRowTypeEnum.RemainingDrivingTimeTillNextWeeklyRestPeriod:
						var remainingTimeNextWeeklyRest = viewModel.UpdateDrivingList.FirstOrDefault(w => w.RowType == QUARIREXCounterListModelRowTypeEnum.RemainingDrivingTimeTillNextWeeklyRestPeriod);
						if (remainingTimeNextWeeklyRest != null)
						{
							remainingTimeNextWeeklyRest.Time = viewModel.ReturnDefaultZeroTime(e.RemainingDrivingTimeTillNextWeeklyRestPeriod);
						}
						break;
				}
			}
		}

		private void HandleDrivingRestEvent(object sender, DrivingParametersEventArgs e)
		{
			// Refills the rows from the parameters carried in the view model's event arguments.
			UpdateDrivingList(e.QUARIREXCounterParameters);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			BindingContext = viewModel;
			// This pairs with the removal in OnDisappearing, so while the page is hidden the view
			// model does not call into it.
			viewModel.UpdateQUARIREXCounterEvent += HandleDrivingRestEvent;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Clearing BindingContext detaches the bindings while the page is hidden; OnAppearing
			// sets it again.
			BindingContext = null;
			viewModel.UpdateQUARIREXCounterEvent -= HandleDrivingRestEvent;
		}
	}
}
