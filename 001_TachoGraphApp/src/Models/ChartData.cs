/*
 * Describes one coloured segment of an activity chart, running between two positions.
 */
using Xamarin.Forms.Internals;
using SkiaSharp;

namespace TachoGraphApp.Models
{
    [Preserve(AllMembers = true)]
    public class ChartData
    {
        public ChartData(double start, double end, SKColor activityColor, ActivityType activity)
        {
            this.Start = start;
            this.End = end;
            // Value is the segment length whatever order the ends come in: start 30 and end 10
            // give 20. Value is set only here, so it does not follow later changes to Start or
            // End.
            Value = System.Math.Max(end, start) - System.Math.Min(end, start);
            this.Color = activityColor;
            CurrentActivity = activity;
        }

        public ActivityType CurrentActivity { get; set; }
        public double Value { get; private set; }
        public double Start { get; set; }
        public double End { get; set; }
        public SKColor Color { get; private set; }
    }
}
