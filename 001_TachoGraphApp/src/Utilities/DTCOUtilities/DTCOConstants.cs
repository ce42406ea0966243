/*
 * Holds the fixed values shared by the rest of the app for talking to a DTCO unit: request and
 * reply identifiers, driver activity codes, CAN identifiers, stored-setting keys and unit version
 * numbers. Each request string is "22" followed by its reply string, so a reply can be matched to
 * its request by dropping the first two characters. The static readonly fields are read at run
 * time, while the const block near the end repeats some reply identifiers so they can serve as
 * switch case labels. Nothing links the two sets, so a changed identifier has to be edited in both
 * places.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.DTCOUtilities
{
    /// <summary>
    /// The Xamarin linker removes members it sees no use of; this attribute keeps every field,
    /// including those reached only by reflection or from other assemblies.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DTCOConstants
    {
        /// <summary>
        /// The private constructor stops instances from being created, so the members are reached
        /// only through the class name.
        /// </summary>
        private DTCOConstants()
        {
        }
/// <summary>
/// These check values are plain ints; as static readonly fields they can't be used as case labels,
/// unlike the const block below.
/// </summary>
public static readonly int QUARIREX_CHECK_VERSION_PART1_21 = 21;
public static readonly int QUARIREX_CHECK_VERSION_PART1 = 20;
public static readonly int QUARIREX_CHECK_VERSION_PART2 = 39;
        /// <summary>
        /// Activity codes 0 to 3 cover the four activities; any code in that range can be used
        /// directly as an index or switch value.
        /// </summary>
        public static readonly int DRIVER_ACTIVITY_REST_OR_BREAK = 0;
        public static readonly int DRIVER_ACTIVITY_AVAILABILITY = 1;
        public static readonly int DRIVER_ACTIVITY_WORK = 2;
        public static readonly int DRIVER_ACTIVITY_DRIVING = 3;
        /// <summary>
        /// -1 lies outside 0 to 3 on purpose, so a missing activity can't be mistaken for rest or
        /// break, which is 0.
        /// </summary>
        public static readonly int DRIVER_ACTIVITY_NOT_AVAILABLE = -1;
        /// <summary>
        /// Both card-type values start with "62", then the F930 reply identifier, and differ only
        /// in the last two characters, so only a comparison of the whole string tells them apart.
        /// </summary>
        public static readonly string CARD_TYPE_DRIVER_CARD = "62F93001";
        public static readonly string CARD_TYPE_DRIVER_CARD_NO = "62F93000";
        public static readonly string COMMAND_DRIVER_CARD_TYPE = "22F930";
        public static readonly string RESPONSE_DRIVER_CARD_TYPE = "F930";
        /// <summary>
        /// This request has the same value as COMMAND_DRIVER_1_IDENTIFICATION, and its reply
        /// matches RESPONSE_DRIVER_1_IDENTIFICATION, so replies to the two can't be told apart by
        /// identifier.
        /// </summary>
        public static readonly string COMMAND_DRIVER_CARD_NUMBER = "22F916";
        public static readonly string RESPONSE_DRIVER_CARD = "F916";
        /// <summary>
        /// Same value as COMMAND_DRIVER_1_WORKING_STATE; a handler keyed on "F903" receives replies
        /// to both requests.
        /// </summary>
        public static readonly string COMMAND_DRIVER_ACTIVITY = "22F903";
        public static readonly string RESPONSE_DRIVER_ACTIVITY = "F903";
        public static readonly string COMMAND_DRIVER_1_END_OF_LAST_DAILY_REST_PERIOD = "22F997";
        public static readonly string RESPONSE_DRIVER_1_END_OF_LAST_DAILY_REST_PERIOD = "F997";
        public static readonly string COMMAND_DRIVER_1_END_OF_LAST_WEEKLY_PERIOD = "22F998";
        public static readonly string RESPONSE_DRIVER_1_END_OF_LAST_WEEKLY_PERIOD = "F998";
        public static readonly string COMMAND_DRIVER_1_END_OF_SECOND_LAST_WEEKLY_REST_PERIOD = "22F999";
        public static readonly string RESPONSE_DRIVER_1_END_OF_SECOND_LAST_WEEKLY_REST_PERIOD = "F999";
        public static readonly string COMMAND_DRIVER_1_CURRENT_DAILY_DRIVING_TIME = "22F99A";
        public static readonly string RESPONSE_DRIVER_1_CURRENT_DAILY_DRIVING_TIME = "F99A";
        public static readonly string COMMAND_DRIVER_1_CURRENT_WEEKLY_DRIVING_TIME = "22F99B";
        public static readonly string RESPONSE_DRIVER_1_CURRENT_WEEKLY_DRIVING_TIME = "F99B";
        public static readonly string COMMAND_DRIVER_1_TIME_LEFT_UNTIL_NEW_REST_PERIOD = "22F99C";
        public static readonly string RESPONSE_DRIVER_1_TIME_LEFT_UNTIL_NEW_REST_PERIOD = "F99C";
        public static readonly string COMMAND_DRIVER_1_NUMBER_OF_TIMES_9H_DAILY_DRIVING_TIMES_EXCEEDED = "22F9A0";
        public static readonly string RESPONSE_DRIVER_1_NUMBER_OF_TIMES_9H_DAILY_DRIVING_TIMES_EXCEEDED = "F9A0";
        /// <summary>
        /// The driver 1 and driver 2 request pairs follow one pattern: the driver 2 identifier is
        /// usually the driver 1 value plus one (F923 and F924, F938 and F939), but working state
        /// and time-related states are spaced differently (F903 and F904, F906 and F909).
        /// </summary>
        public static readonly string COMMAND_DRIVER_1_CONTINIOUS_DRIVING_TIME = "22F923";
        public static readonly string RESPONSE_DRIVER_1_CONTINIOUS_DRIVING_TIME = "F923";
        public static readonly string COMMAND_DRIVER_1_CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK = "22F938";
        public static readonly string RESPONSE_DRIVER_1_CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK = "F938";
        public static readonly string COMMAND_DRIVER_1_CUMULATIVE_BREAK_TIME = "22F925";
        public static readonly string RESPONSE_DRIVER_1_CUMULATIVE_BREAK_TIME = "F925";
        public static readonly string COMMAND_DRIVER_1_CURRENT_DURATION_OF_ONGOING_ACTIVITY = "22F927";
        public static readonly string RESPONSE_DRIVER_1_CURRENT_DURATION_OF_ONGOING_ACTIVITY = "F927";
        public static readonly string COMMAND_DRIVER_1_IDENTIFICATION = "22F916";
        public static readonly string RESPONSE_DRIVER_1_IDENTIFICATION = "F916";
        public static readonly string COMMAND_DRIVER_1_NAME = "22F931";
        public static readonly string RESPONSE_DRIVER_1_NAME = "F931";
        public static readonly string COMMAND_DRIVER_1_TIME_RELATED_STATES = "22F906";
        public static readonly string RESPONSE_DRIVER_1_TIME_RELATED_STATES = "F906";
        public static readonly string COMMAND_DRIVER_1_WORKING_STATE = "22F903";
        public static readonly string RESPONSE_DRIVER_1_WORKING_STATE = "F903";
        public static readonly string COMMAND_DRIVER_2_CONTINIOUS_DRIVING_TIME = "22F924";
        public static readonly string RESPONSE_DRIVER_2_CONTINIOUS_DRIVING_TIME = "F924";
        public static readonly string COMMAND_DRIVER_2_CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK = "22F939";
        public static readonly string RESPONSE_DRIVER_2_CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK = "F939";
        public static readonly string COMMAND_DRIVER_2_CUMULATIVE_BREAK_TIME = "22F926";
        public static readonly string RESPONSE_DRIVER_2_CUMULATIVE_BREAK_TIME = "F926";
        public static readonly string COMMAND_DRIVER_2_CURRENT_DURATION_OF_SELECTED_ACTIVITY = "22F928";
        public static readonly string RESPONSE_DRIVER_2_CURRENT_DURATION_OF_SELECTED_ACTIVITY = "F928";
        public static readonly string COMMAND_DRIVER_2_IDENTIFICATION = "22F917";
        public static readonly string RESPONSE_DRIVER_2_IDENTIFICATION = "F917";
        public static readonly string COMMAND_DRIVER_2_NAME = "22F932";
        public static readonly string RESPONSE_DRIVER_2_NAME = "F932";
        public static readonly string COMMAND_DRIVER_2_TIME_RELATED_STATES = "22F909";
        public static readonly string RESPONSE_DRIVER_2_TIME_RELATED_STATES = "F909";
        public static readonly string COMMAND_DRIVER_2_WORKING_STATE = "22F904";
        public static readonly string RESPONSE_DRIVER_2_WORKING_STATE = "F904";
        public static readonly string COMMAND_DRIVER_CARD_DRIVER_1 = "22F907";
        public static readonly string RESPONSE_DRIVER_CARD_DRIVER_1 = "F907";
        public static readonly string COMMAND_DRIVER_CARD_DRIVER_2 = "22F90A";
        public static readonly string RESPONSE_DRIVER_CARD_DRIVER_2 = "F90A";
        public static readonly string COMMAND_DRIVER_RECOGNIZE = "22F905";
        public static readonly string RESPONSE_DRIVER_RECOGNIZE = "F905";
        /// <summary>
        /// The slot 1 and slot 2 card identification pairs differ only in their last digit, FE04
        /// and FE05.
        /// </summary>
        public static readonly string COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1 = "22FE04";
        public static readonly string RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_1 = "FE04";
        public static readonly string COMMAND_FULL_CARD_IDENTIFICATION_SLOT_2 = "22FE05";
        public static readonly string RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_2 = "FE05";
        public static readonly string COMMAND_INTERNAL_STATE_TEST_INFORMATION = "22FD02";
        public static readonly string RESPONSE_INTERNAL_STATE_TEST_INFORMATION = "FD02";
        public static readonly string COMMAND_OVERSPEED = "22F908";
        public static readonly string RESPONSE_OVERSPEED = "F908";
        public static readonly string COMMAND_PRE_OVERSPEED = "22FE03";
        public static readonly string RESPONSE_PRE_OVERSPEED = "FE03";
        /// <summary>
        /// Same value as COMMAND_DRIVER_CARD_TYPE, so a reply to either request carries the same
        /// identifier, F930.
        /// </summary>
        public static readonly string COMMAND_TACOGRAPH_CARD_SLOT_1 = "22F930";
        public static readonly string RESPONSE_TACOGRAPH_CARD_SLOT_1 = "F930";
        public static readonly string COMMAND_TACOGRAPH_CARD_SLOT_2 = "22F933";
        public static readonly string RESPONSE_TACOGRAPH_CARD_SLOT_2 = "F933";
        /// <summary>
        /// Same value as COMMAND_TACHOGRAPHVEHICLE_SPEED further down; the two names can be used
        /// interchangeably.
        /// </summary>
        public static readonly string COMMAND_TACOGRAPH_VEHICLE_SPEED = "22F902";
        public static readonly string RESPONSE_TACOGRAPH_VEHICLE_SPEED = "F902";
        public static readonly string COMMAND_QUARIREX_SIXTEEN_PARAMETERS = "22FD8D";
        public static readonly string RESPONSE_QUARIREX_SIXTEEN_PARAMETERS = "FD8D";
        public static readonly string COMMAND_WARN_BEFORE_EXPIRY_DATES = "22FD31";
        public static readonly string RESPONSE_WARN_BEFORE_EXPIRY_DATES = "FD31";
        public static readonly string COMMAND_NEXT_MANDATORY_DRIVER_CARD_DOWNLOAD_PREWARNING_TIME = "22FD36";
        public static readonly string RESPONSE_NEXT_MANDATORY_DRIVER_CARD_DOWNLOAD_PREWARNING_TIME = "FD36";
        /// <summary>
        /// Same value as COMMAND_DTCO_DATE_TIME; the const TIMEDATE_REQUEST repeats the reply
        /// identifier for use as a case label.
        /// </summary>
        public static readonly string COMMAND_TIMEDATE = "22F90B";
        public static readonly string RESPONSE_TIMEDATE = "F90B";
        public static readonly string COMMAND_DIGITAL_SENSOR_CALIS = "22FD00";
        public static readonly string RESPONSE_DIGITAL_SENSOR_CALIS = "FD00";
        /// <summary>
        /// Same value as COMMAND_HIGH_RES_VEH_DIS; the replies from both arrive under F912.
        /// </summary>
        public static readonly string COMMAND_HIGH_RESOLUTION_TOTAL_VEHICLE_DISTANCE = "22F912";
        public static readonly string RESPONSE_HIGH_RESOLUTION_TOTAL_VEHICLE_DISTANCE = "F912";
        public static readonly string COMMAND_VEHICLE_REGISTRATION_NUMBER = "22F97E";
        public static readonly string RESPONSE_VEHICLE_REGISTRATION_NUMBER = "F97E";
        /// <summary>
        /// Like the other requests, this one is "22" plus its reply identifier, here "22" + "F190".
        /// </summary>
        public static readonly string COMMAND_VEHICLE_IDENTIFICATION_NUMBER = "22F190" ;
        public static readonly string RESPONSE_VEHICLE_IDENTIFICATION_NUMBER = "F190" ;
        public static readonly string COMMAND_REMOTE_CONTROL_OF_THE_DTCO = "22BB01";
        public static readonly string RESPONSE_REMOTE_CONTROL_OF_THE_DTCO = "BB01";
        public static readonly string COMMAND_TACHOGRAPHVEHICLE_SPEED = "22F902";
        public static readonly string RESPONSE_TACHOGRAPHVEHICLE_SPEED = "F902";
        public static readonly string COMMAND_TACHOGRAPH_VOLTAGE = "22FD01";
        public static readonly string RESPONSE_TACHOGRAPH_VOLTAGE = "FD01";
        public static readonly string COMMAND_ECU_SERIAL_NUMBER = "22F18C";
        public static readonly string RESPONSE_ECU_SERIAL_NUMBER = "F18C";
        /// <summary>
        /// These two extended requests sit next to COMMAND_QUARIREX_SIXTEEN_PARAMETERS (FD8D), with
        /// consecutive identifiers FD8E and FD8F.
        /// </summary>
        public static readonly string COMMAND_QUARIREX1_EXTENDED = "22FD8E";
        public static readonly string RESPONSE_QUARIREX1_EXTENDED = "FD8E";
        public static readonly string COMMAND_QUARIREX2_EXTENDED = "22FD8F";
        public static readonly string RESPONSE_QUARIREX2_EXTENDED = "FD8F";
        /// <summary>
        /// The CAN config request and the four CAN data requests use the consecutive identifiers
        /// FD48 to FD4C; the const block repeats each reply identifier.
        /// </summary>
        public static readonly string COMMAND_VEHICLE_CAN_CONFIG = "22FD48";
        public static readonly string RESPONSE_VEHICLE_CAN_CONFIG = "FD48";
        public static readonly string COMMAND_VEHICLE_CAN_1 = "22FD49";
        public static readonly string RESPONSE_VEHICLE_CAN_1 = "FD49";
        public static readonly string COMMAND_VEHICLE_CAN_2 = "22FD4A";
        public static readonly string RESPONSE_VEHICLE_CAN_2 = "FD4A";
        public static readonly string COMMAND_VEHICLE_CAN_3 = "22FD4B";
        public static readonly string RESPONSE_VEHICLE_CAN_3 = "FD4B";
        public static readonly string COMMAND_VEHICLE_CAN_4 = "22FD4C";
        public static readonly string RESPONSE_VEHICLE_CAN_4 = "FD4C";
        /// <summary>
        /// The CAN identifiers below have no "22" request prefix and no reply partner, so they are
        /// compared against identifiers inside the data rather than sent as requests.
        /// </summary>
        public static readonly string CAN_PGN_FUEL_CONSUMPTION = "FD09";
        public static readonly string CAN_PGN_EEC = "F003";
        public static readonly string CAN_PGN_TTL = "FD7D";
        public static readonly string CAN_PGN_VEHICLE_WEIGHT = "FE70";
        public static readonly string CAN_PGN_VEHICLE_DISTANCE = "FEC1"; // PGN 65 217 - VEHICLE DISTANCE
        /// <summary>
        /// Duplicates COMMAND_TIMEDATE and RESPONSE_TIMEDATE.
        /// </summary>
        public static readonly string COMMAND_DTCO_DATE_TIME = "22F90B";
        public static readonly string RESPONSE_DTCO_DATE_TIME = "F90B";
        public static readonly string COMMAND_HIGH_RES_VEH_DIS = "22F912";
        /// <summary>
        /// The RESOPNSE_ spelling is part of the field name, so any code that uses these fields
        /// must spell it the same way.
        /// </summary>
        public static readonly string RESOPNSE_HIGH_RES_VEH_DIS = "F912" ;
        public static readonly string COMMAND_HIGH_RES_TRIP_DIS = "22F913";
        public static readonly string RESOPNSE_HIGH_RES_TRIP_DIS = "F913";
        public static readonly string COMMAND_ENGINE_SPEED = "22F95A";
        public static readonly string RESOPNSE_ENGINE_SPEED = "F95A";
        /// <summary>
        /// The reply identifier FDA0 is repeated as the const IMS_SPEED for use in the switch.
        /// </summary>
        public static readonly string COMMAND_IMS_SPEED = "22FDA0";
        public static readonly string RESOPNSE_IMS_SPEED = "FDA0";

        /// <summary>
        /// The reply identifiers above as constants, for the switch of the periodic counter read
        /// (a case label needs a constant).
        /// </summary>
        public const string DRIVER_WORKINGSTATE_REQUEST = "F903";
        /// <summary>
        /// Each const here must equal its RESPONSE_ field (for example DRIVER_1_NAME and
        /// RESPONSE_DRIVER_1_NAME, both "F931"). The compiler copies const values into the code
        /// that uses them, so a changed value takes effect in another assembly only after that
        /// assembly is rebuilt.
        /// </summary>
        public const string DRIVER_1_NAME = "F931";
        public const string DRIVER_CARD_NUMBER = "F916";
        /// <summary>
        /// SIXTEEN_PARAMETERS matches RESPONSE_QUARIREX_SIXTEEN_PARAMETERS even though the names
        /// differ.
        /// </summary>
        public const string SIXTEEN_PARAMETERS = "FD8D";
        public const string CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK = "F938";
        /// <summary>
        /// ELAPSED_DURATION_OF_CURRENT_ACTIVITY holds F927, the same value as
        /// RESPONSE_DRIVER_1_CURRENT_DURATION_OF_ONGOING_ACTIVITY.
        /// </summary>
        public const string ELAPSED_DURATION_OF_CURRENT_ACTIVITY = "F927";
        public const string TACHOGRAPHVEHICLE_SPEED = "F902";
        public const string TACHOGRAPH_VOLTAGE = "FD01";
        public const string QUARIREX1_EXTENDED = "FD8E";
        public const string QUARIREX2_EXTENDED = "FD8F";
        /// <summary>
        /// Unlike the other CAN consts, this one keeps a _RESPONSE suffix, but its value is FD48,
        /// the same as RESPONSE_VEHICLE_CAN_CONFIG.
        /// </summary>
        public const string VEHICLE_CAN_CONFIG_RESPONSE = "FD48";
        public const string VEHICLE_CAN_1 = "FD49";
        public const string VEHICLE_CAN_2 = "FD4A";
        public const string VEHICLE_CAN_3 = "FD4B";
        public const string VEHICLE_CAN_4 = "FD4C";
        public const string HIGH_RES_VEH_DIS = "F912";
        public const string HIGH_RES_TRIP_DIS = "F913";
        public const string ENGINE_SPEED = "F95A";
        public const string IMS_SPEED = "FDA0";
        /// <summary>
        /// TIMEDATE_REQUEST holds the reply form F90B, not the request form "22F90B", despite its
        /// name.
        /// </summary>
        public const string TIMEDATE_REQUEST = "F90B";

        /// <summary>
        /// The first two keys are stored in upper case and the later ones in lower case; a stored
        /// value can only be read back with exactly the same key string.
        /// </summary>
        public static readonly string PREF_DRIVER_FIRST_NAME = "PREF_DRIVER_FIRST_NAME";
        public static readonly string PREF_DRIVER_LAST_NAME = "PREF_DRIVER_LAST_NAME";
        public static readonly string PREF_DRIVER_NAME = "dtco_driver_name";
        /// <summary>
        /// Same string as PREF_DRIVER_NUMBER_COPY at the end, so writing through either name
        /// overwrites the value stored under the other.
        /// </summary>
        public static readonly string PREF_DRIVER_NUMBER = "dtco_driver_card_number";
        public static readonly string PREF_CODRIVER_NAME = "dtco_co_driver_name";
        public static readonly string PREF_CODRIVER_NUMBER = "dtco_co_driver_card_number";

        /// <summary>
        /// These keys only name where connection settings are stored; the values themselves come
        /// from the setting store at run time.
        /// </summary>
        public static readonly string CC_DTCO_USER_NAME = "cc_dtco_username";
        public static readonly string CC_DTCO_PASSWORD = "cc_dtco_password";
        public static readonly string CC_DTCO_SERVER = "cc_dtco_server";
        public static readonly string CC_DTCO_PORT = "cc_dtco_port";
        
        /// <summary>
        /// Short exchange names; any code that compares them must use exactly these strings.
        /// </summary>
        public static readonly string CC_EXCHANGE_HB = "hb";
        public static readonly string CC_EXCHANGE_DTCO = "dtco";

        /// <summary>
        /// Keys for the last stored fuel and odometer readings, so that a new reading can be
        /// compared with the previous one.
        /// </summary>
        public static readonly string FUEL_CONSUMPTION_LAST = "fuel_consumption_last";
        public static readonly string ODOMETER_LAST = "odometer_last";

        /// <summary>
        /// 1.3f and 2.2f can't be stored exactly as floats, so comparing them with a double literal
        /// fails: (double)1.3f == 1.3 is false. Compare against these float fields or use ordering
        /// comparisons.
        /// </summary>
        public static readonly float DTCO_1_3 = 1.3f;
        public static readonly float DTCO_2_0 = 2.0f;
        public static readonly float DTCO_2_2 = 2.2f;
        public static readonly float DTCO_3_0 = 3.0f;
        public static readonly float DTCO_4_0 = 4.0f;
        /// <summary>
        /// NAME_USER and VIN_CHECK use a different naming style; the key strings must stay exactly
        /// as they are for stored values to be found.
        /// </summary>
        public static readonly string NAME_USER = "nameOfUser";
        public static readonly string VIN_CHECK = "vin_check";
        /// <summary>
        /// Same key as PREF_DRIVER_NUMBER; both read and write one stored entry.
        /// </summary>
        public static readonly string PREF_DRIVER_NUMBER_COPY = "dtco_driver_card_number";
    }
}
