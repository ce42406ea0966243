/*
 * A flag set whose All value of 7 equals MaxMin, StartDate and StartDay combined.
 */
namespace TachoGraphApp.Calendar
{
    using System;

    [Flags]
    public enum CalandarChanges
    {
        MaxMin = 1,
        StartDate = 2,
        StartDay = 4,
        All = 7
    }

}
