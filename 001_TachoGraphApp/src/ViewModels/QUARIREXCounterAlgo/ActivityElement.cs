/*
 * One predicted segment for RadialArcUtil: activity is DRIVING (true), REST (false) or null for
 * leftover filler, plus its duration.
 */
namespace TachoGraphApp.ViewModels.QUARIREXCounterAlgo
{
    public class ActivityElement
    {
        public static bool REST = false;
        public static bool DRIVING = true;
        public bool? activity;
        public long duration;

        public ActivityElement(bool? activity, long duration)
        {
            this.activity = activity;
            this.duration = duration;
        }

    }
}
