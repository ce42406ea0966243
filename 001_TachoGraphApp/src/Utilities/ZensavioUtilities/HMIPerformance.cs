/*
 * Keeps one shared timestamp string together with the wall-clock time, in milliseconds since 1970
 * UTC, at which it was stored. It then reports whether that value is still recent enough to reuse.
 * The single instance is created lazily by GetInstance.
 */
using System;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    [Preserve(AllMembers = true)]
    public class HMIPerformance
    {
        public static HMIPerformance performance;
        private string timeStampSaved = "0";
        private long savedAtMillis;

        public static HMIPerformance GetInstance()
        {
            if (performance == null)
            {
                performance = new HMIPerformance();
                return performance;
            }
            else
            {
                return performance;
            }
        }

        private HMIPerformance()
        {

        }

        public void SetTimeStamp(String timeStampSaved)
        {
            this.timeStampSaved = timeStampSaved;
            DateTime currenttDate = DateTime.UtcNow;
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            savedAtMillis = (long)(currenttDate - epoch).TotalMilliseconds;
        }

        public String GetTimeStamp()
        {

            return timeStampSaved;
        }

        /// <summary>
        /// currentMillis must use the same epoch-millisecond unit. Returns true when no more than
        /// 1,260,000 ms (21 minutes) have passed since SetTimeStamp, so a gap of exactly 1,260,000
        /// still counts. Before any SetTimeStamp, savedAtMillis is 0, so a current clock value
        /// gives false.
        /// </summary>
        public Boolean IsTimeStampUsable(long currentMillis)
        {
            Boolean status = false;

            if ((currentMillis - (long)savedAtMillis) > (long)1260000)
            {
                status = false;
            }

            else
            {

                status = true;

            }

            return status;
        }
    }


}
