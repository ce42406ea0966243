/*
 * Integer codes for diagnosis child entries, held as int constants so they compare directly with
 * plain ints; the numbering skips 4, 5, 7, 8 and 14.
 */
namespace TachoGraphApp.Models
{
    public static class DiagnosisChildType
    {
        /// <summary>
        /// NA is -1, outside the positive code range.
        /// </summary>
        public const int NA = -1;
        public const int REMOTE_CONTROL = 1;
        public const int SMART_LINK_INFO = 2;
        public const int VRN = 3;
        public const int VIN = 6;
        public const int SMART_LINK_PIN = 9;
        public const int DRIVER_NAME = 10;
        public const int DRIVER_CARD_NO = 11;
        public const int CO_DRIVER_NAME = 12;
        public const int CO_DRIVER_CARD_NO = 13;
        public const int QUARIREX_COUNTER = 15;
        public const int HMI = 16;
        public const int CALENDAR = 17;
    }
}
