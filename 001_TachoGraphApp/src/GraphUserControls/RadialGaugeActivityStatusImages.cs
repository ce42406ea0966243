/*
 * Picks the radial gauge's driving or break image name from a true/false activity flag, with each
 * active and inactive name pair kept together in static fields.
 */
namespace TachoGraphApp.GraphUserControls
{
    public class RadialGaugeActivityStatusImages
    {

        private static string DrivingActive = "ic_ext_driving_active";
        private static string DrivingInActive = "ic_ext_driving_inactive";

        private static string BreakActive = "ic_reduce_rest_active";
        private static string BreakInActive = "ic_reduce_rest_inactive";

        /// <summary>
        /// Only true gives the active driving name; false gives the inactive one.
        /// </summary>
        public static string GetRadialGaugeDrivingActivityImage(bool status)
        {
            if (status)
            {
                return DrivingActive;
            }

            return DrivingInActive;
        }

        /// <summary>
        /// Uses the same true/false choice as the driving method, but between the break pair.
        /// </summary>
        public static string GetRadialGaugeBreakActivityImage(bool status)
        {
            if (status)
            {
                return BreakActive;
            }

            return BreakInActive;
        }
    }
}
