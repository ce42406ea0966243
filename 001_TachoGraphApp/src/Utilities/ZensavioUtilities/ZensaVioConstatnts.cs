/*
 * Gathers fixed values used around device sessions: numeric session types, one-byte response codes
 * written as two-character hex strings, storage keys for settings and trip data, and a few status
 * defaults. The private constructor blocks instances, so every value is read through the static
 * fields. Because they are static readonly rather than const, the values are read at run time
 * instead of being copied into callers when those compile.
 */
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    [Preserve(AllMembers = true)]
    public class ZensaVioConstatnts
    {
        private ZensaVioConstatnts()
        {

        }

        /// <summary>
        /// Lowercase text, so a name check against it needs a matching case rule.
        /// </summary>
        public static readonly string ZensavioBluetoothDeviceNameContains = "zensavio";

        public static readonly string UNKNOWN_TRUE = "unknown_true";

        /*
         * Session types
         */
        public static readonly int KLINE = 0;
        /// <summary>
        /// Session types run from 0 to 5 in steps of one. KLINE shares the value 0 with OkClicked
        /// and FEATURE_TOP, so an int alone does not tell which one is meant.
        /// </summary>
        public static readonly int DOWNLOAD = 1;
        public static readonly int CONFIGURATION = 2;
        public static readonly int UPGRADE = 3;
        public static readonly int SESSION_HANDLING = 4;
        public static readonly int ERROR = 5;


        /*
         * Session responses
         */
        public static readonly string TIMEOUT = "FF";
        /// <summary>
        /// Codes are uppercase two-character strings. A received code must be formatted the same
        /// way ("FE", not "fe" or "0xFE") for string equality to match.
        /// </summary>
        public static readonly string BUSY = "FE";
        public static readonly string NO_DATA = "FD";
        public static readonly string BUFFER_OVERFLOW = "FC";
        public static readonly string TRANSMISSION_ERROR = "FB";
        public static readonly string INVALID_TOKEN_ID = "FA";
        public static readonly string TOKEN_ERROR = "F9";
        public static readonly string OTHER_SESSION_ACTIVE = "F8";
        public static readonly string RESEND_BLOCK = "F7";
        public static readonly string WRONG_ID = "F6";
        public static readonly string NAK = "F5";
        public static readonly string ZENSAVIO_IN_UPDATE_MODE = "F4";
        /// <summary>
        /// "00" is also the value of SMARTCARD_SLOT_1, so the two cannot be told apart by value.
        /// </summary>
        public static readonly string RESERVED_FOR_FUTURE_USE = "00";
        public static readonly string SERVICE_ID = "31";
        public static readonly string ROUTINE_CONTROL_TYPE = "01";
        /// <summary>
        /// Four characters, that is two bytes, unlike the one-byte codes above.
        /// </summary>
        public static readonly string ROUTINE_IDENTIFIER = "F000";


        public static readonly string SMARTCARD_SLOT_1 = "00";
        public static readonly string SMARTCARD_SLOT_2 = "01";
        /// <summary>
        /// From here on the strings are keys. Their exact text, including case, decides where a
        /// value is saved and found, so changing one detaches any data stored under the old text.
        /// </summary>
        public static readonly string SLOT_KEY = "card_slot";
        public static readonly string MANUAL_ENTRY_STATE = "manual_entry_state";
        public static readonly string DRIVER_NAME = "driver_name";
        public static readonly string TIME_PREFERENCE = "time_preference";
        public static readonly string CONFIGURABLE_WORK_PERIOD = "configurable_work_period";
        /// <summary>
        /// The value is the same as the field name, unlike the lowercase keys around it.
        /// </summary>
        public static readonly string MANUAL_ENTRY_CONFIG_REST_UNKNOWN = "MANUAL_ENTRY_CONFIG_REST_UNKNOWN";
        public static readonly string CONFIGURABLE_WORK_PERIOD_DISPLAY = "configurable_work_period_display";
        public static readonly string DURATION_OF_CURRENT_REST = "duration_current_rest";
        public static readonly string COUNTRY = "COUNTRY";
        public static readonly string COUNTRY_CODE = "COUNTRY_CODE";
        public static readonly string COUNTRY_HEX = "COUNTRY_HEX";
        public static readonly string COUNTRY_FLAG = "COUNTRY_FLAG";
        public static readonly string REIGON = "REIGON";
        public static readonly string REIGON_HEX = "REIGON_HEX";
        public static readonly string START_COUNTRY = "start_country";
        public static readonly string START_COUNTRY_CODE = "start_country_code";
        public static readonly string START_COUNTRY_HEX = "start_country_hex";
        public static readonly string START_COUNTRY_FLAG = "start_country_flag";
        public static readonly string START_REIGON = "start_region";
        public static readonly string START_REIGON_HEX = "start_region_hex";
        public static readonly string END_COUNTRY = "end_country";
        /// <summary>
        /// Uppercase text, while the other END_ keys are lowercase.
        /// </summary>
        public static readonly string END_COUNTRY_CODE = "END_COUNTRY_CODE";
        public static readonly string END_COUNTRY_HEX = "end_country_hex";
        public static readonly string END_REIGON = "end_region";
        public static readonly string END_REIGON_HEX = "end_region_hex";
        public static readonly string END_COUNTRY_FLAG = "end_country_flag";
        public static readonly string OFFLINE_MANUALENTRY_DATA = "offline_data";
        public static readonly string IS_GPS_DATA_ENABLED = "IS_GPS_DATA_ENABLED";
        public static readonly string TIME_LAST_COMMAND_SENT = "time_last_command_sent";
        public static readonly string TIME_LAST_CARD_WITHDRAWAL = "time_last_card_withdrawal";
        public static readonly string TIME_LAST_CONNECTION = "time_last_connection";
        public static readonly string TIME_ZONE_UTC = "UTC";
        public static readonly string TIME_ZONE_LOCAL = "GMT";
        public static readonly string VIN_PREFERENCE = "vin_dtco";
        public static readonly string SETTING_REIGON_HEX = "setting_region_hex";
        
        /*
         * General status codes
         */
        public static readonly string REMINDER_MILLIS = "reminder_millis";
        public static readonly int OkClicked = 0;
        public static readonly int FEATURE_TOP = 0;
        /// <summary>
        /// Being static readonly, this stays false for the whole run and cannot be switched at run
        /// time.
        /// </summary>
        public static readonly bool downloadInProgress = false;
        public static readonly string FIRMWARE_UPGRADE_DATE = "FIRMWARE_UPGRADE_DATE";
        public static readonly string FIRMWARE_UPGRADE_CHECK_DATE = "FIRMWARE_UPGRADE_CHECK_DATE";

    }
}
