/*
 * Row kinds for the QUARIREX counter list, numbered from 0 in declared order, so
 * OpenCompensationInTheSecondWeekBeforeLast is 20.
 */
using System;

namespace TachoGraphApp.Enum
{
    public enum QUARIREXCounterListModelRowTypeEnum
    {
        /// <summary>
        /// Only this member is given a value; each later one counts up by one, so WeeklyDrivingTime
        /// is 10, and reordering changes those numbers.
        /// </summary>
        RemainingCurrentDailyDrivingTime = 0,
        RemainingDrivingTimeOfCurrentWeek,
        CumulatedDrivingTimePreviousAndCurrentWeekHHMM,
        RemainingDrivingTimeTillNextWeeklyRestPeriod,
        RemainingTimeTillNextDailyRestPeriod,
        ContinuousDrivingTime,
        DailyDrivingTime,
        DurationOfCurrentRest,
        DurationOfCurrentRestPeriod,
        CurrentDailyWorkingTime,
        WeeklyDrivingTime,
        TwoWeeksDrivingTime,
        DetectedWeeklyRestsForCurrentWeek,
        DetectedWeeklyRestsForLastWeek,
        CurrentWeekWorkingTime,
        CumulativeBreakTime,
        DurationOfNextDailyRestPeriod,
        DurationOfNextWeeklyRestPeriod,
        OpenCompensationInTheLastWeek,
        OpenCompensationInTheWeekBeforeLast,
        OpenCompensationInTheSecondWeekBeforeLast
    }
}
