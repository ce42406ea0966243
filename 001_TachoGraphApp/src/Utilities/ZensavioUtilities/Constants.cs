/*
 * Central table of fixed values that the app reads by field name: keys for stored settings, local
 * database table and column names with SQL fragments, message tags, date formats, service
 * endpoints, numeric status codes and module ids, and string pieces that are concatenated into an
 * XML parameter document. No method runs here, and callers read the fields straight off the type.
 * Const fields are copied into each calling assembly at compile time. Static readonly fields are
 * set once, in declaration order, when the type is first touched. The plain static fields can be
 * reassigned by any code, and every later reader sees the change. Several fields share the same
 * string or number, so such a value on its own does not show which field produced it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    /// <summary>
    /// AllMembers = true tells the Xamarin linker to keep every member of this type, even fields
    /// that no code reaches at compile time.
    /// </summary>
    [PreserveAttribute(AllMembers = true)]
    public class Constants
    {
        /// <summary>
        /// Being const, this value is compiled into each assembly that reads it, so changing it
        /// means rebuilding those callers; the static readonly fields below are read at run time
        /// instead.
        /// </summary>
        public const int FILETYPE = 129;
        /// <summary>
        /// The extension has no leading dot, so a file name needs the dot added, e.g. "card" + "."
        /// + FILE_EXTENSION gives "card.DDD".
        /// </summary>
        public const string FILE_EXTENSION = "DDD";

        /// <summary>
        /// Private, so no instance can be created and no class can derive from this one; members
        /// are reached only through the type name.
        /// </summary>
        private Constants()
        {
        }

        /// <summary>
        /// These keys are plain static fields, not readonly, so any code can reassign them at run
        /// time; a key changed that way no longer matches entries saved under the old string.
        /// </summary>
        public static string AppConnectionType = "AppConnectionType";
        public static string CommunicateData = "CommunicateData";
        public static string InfoDialogMessage = "showInfoDialogMessage";
        public static string StatusMessage = "StatusMessage";
        public static string ZensaVio_Connection_Count = "zensavioConnectionCount";
        public static string Rate_App = "rateApp";
        public static string Logs_Enabled = "logsenabled";
        public static string Vehicle_Load_Value = "vehicleLoadValue";
        /// <summary>
        /// These three are mutable static longs that start at 1, 0 and 0; they act as process-wide
        /// shared state rather than constants, and nothing in this class resets them.
        /// </summary>
        public static long vrnDate = 1;
        public static long coDriverdate = 0;
        public static long driverDate = 0;

        /// <summary>
        /// Also writable at run time, so every reader of the login preference name depends on
        /// nobody reassigning it.
        /// </summary>
        public static string LOGIN_PREFERENCE = "LoginUser";

        /// <summary>
        /// A writable int starting at 0; code that passes it on reads whatever value was last
        /// assigned.
        /// </summary>
        public static int PREFERENCE_MODE = 0;

        /// <summary>
        /// A single space character, for joining strings.
        /// </summary>
        public static string SPACE = " ";

        //iktiInfo Constatnts
        public static string QUARIREX_COUNTER_SYNC_TIME = "quarirex counter last updated on";
        /// <summary>
        /// Keys that contain spaces must be matched character for character, spaces and case
        /// included, against whatever was stored earlier.
        /// </summary>
        public static string PRIVILEGE_READ_TIME = "last privelege read";

        //Driver Calendar Constatnts
        public static string CALENDAR_DATA_FOR_SELECTED_DATE = "data";
        /// <summary>
        /// CALENDAR_DATA_FOR_SELECTED_DATE above has the value "data", the same as DATA further
        /// down, so within one store the two fields address the same entry.
        /// </summary>
        public static string CALENDAR_DATA_LAST_UPDATED_DATE = "lastUpdatedDate";
        public static string DRIVER_ACTIVITY_ICON_ID = "driverActivityIconId";
        public static string CALENDAR_VRN = "calendarVrn";
        public static string ODOMETER_START = "odometer start";
        public static string ODOMETER_STOP = "odometer stop";
        public static string COUNTRY_BEGIN = "country begin";
        public static string COUNTRY_END = "country end";
        /// <summary>
        /// A readonly int, so it can be compared with == but cannot serve as a switch case label.
        /// </summary>
        public static readonly int RESTARTRABBITMQSERVICE = 1;
        /// <summary>
        /// An action-style name matched as an exact string by whatever listens for it; a change
        /// here must be matched on the receiving side.
        /// </summary>
        public static readonly string RABBITMQ_START_SERVICE = "com.brirenia.rabbitmq.START_SERVICE";

        //Driver Type Constatnts
        public static readonly string FLEET_APPLICATION = "1";
        /// <summary>
        /// A string, not an int, so comparisons must be against "0" and "1" as text.
        /// </summary>
        public static readonly string DRIVER_APPLICATION = "0";
        /// <summary>
        /// Static readonly fields initialise in textual order, so this reads DRIVER_APPLICATION's
        /// "0" only because that field is declared above it; moved below, it would read null.
        /// </summary>
        public static readonly string APPLICATION_TYPE = DRIVER_APPLICATION;

        public static readonly string VERSIONCODE = "VersionCode";

        /** Messaging Screen  */
        public static readonly string INBOXSCREEN = "1";

        /// <summary>
        /// INBOXSCREEN/SENTITEMSCREEN and NORMALSCREEN/CHECKSCREEN use the same "1"/"2" strings, so
        /// a stored "1" does not reveal which pair it came from.
        /// </summary>
        public static readonly string SENTITEMSCREEN = "2";

        public static readonly string NORMALSCREEN = "1";

        public static readonly string CHECKSCREEN = "2";

        /// <summary>
        /// NORMALHTTP and FILEDOWNLOADHTTP reuse the same "1"/"2" strings as the screen values
        /// above.
        /// </summary>
        public static readonly string NORMALHTTP = "1";

        public static readonly string FILEDOWNLOADHTTP = "2";

        /// <summary>
        /// Key names for the screen and check markers; they are looked up as exact strings.
        /// </summary>
        public static readonly string MESSAGESCREENCHECK = "screen_check";

        public static readonly string MESSAGECHECKCHECK = "check_check";

        /// <summary>
        /// Name of the Sent table; the column names below follow it.
        /// </summary>
        public static readonly string TABLE_NAME1 = "Sent";
        public static readonly string SENTMESSAGEID = "sentID";
        public static readonly string SENTMESSAGE = "sentMessage";
        public static readonly string SENTTIME = "sentTime";
        public static readonly string SENTDATE = "sentDate";
        /// <summary>
        /// SENDER, SFLAG and SENTUSER hold "sender", "flag" and "userId", the same strings the
        /// Inbox columns ISENDER, IFLAG and IUSER use, so both tables carry identically named
        /// columns for these three.
        /// </summary>
        public static readonly string SENDER = "sender";
        public static readonly string SFLAG = "flag";
        public static readonly string SENTUSER = "userId";
        public static readonly string SENTTYPE = "sentType";
        public static readonly string SENTPRIORITY = "sentPriority";

        /*messaging inbox database constants */

        public static readonly string TABLE_NAME2 = "Inbox";
        /// <summary>
        /// Columns of the Inbox table named by TABLE_NAME2; they mirror the Sent columns with an
        /// "i" prefix except for the three shared names.
        /// </summary>
        public static readonly string IMESSAGEID = "iID";
        public static readonly string IMESSAGE = "iMessage";
        public static readonly string ITIME = "iTime";
        public static readonly string IDATE = "iDate";
        public static readonly string ISENDER = "sender";
        public static readonly string IFLAG = "flag";
        public static readonly string IUSER = "userId";
        public static readonly string ITYPE = "iType";
        public static readonly string IPRIORITY = "iPriority";

        /* bluetooth database constants */
        public static readonly string BTTABLE = "BluetoothTable";
        /// <summary>
        /// With the Bluetooth table, SELECT_PIN_FROM + BTTABLE + WHERE_CLAUSE_FOR_BT concatenates
        /// to "Select pin from BluetoothTable where pinId = 1", so that query always reads the row
        /// whose pinId is 1.
        /// </summary>
        public static readonly string PIN_ID = "pinId";
        public static readonly string PIN = "pin";

        /// <summary>
        /// A key containing spaces, matched exactly.
        /// </summary>
        public static readonly string DeviceName = "zensavio device name";
        /// <summary>
        /// The trailing space is required: without it the table name appended next would run into
        /// "from".
        /// </summary>
        public static readonly string SELECT_PIN_FROM = "Select pin from ";

        /* setting database constants */
        public static readonly string TABLE_NAME_S = "Setting";
        /// <summary>
        /// Columns of the Setting table; rows are picked with WHERE_CLAUSE_SID, which leaves the
        /// closing quote for the caller.
        /// </summary>
        public static readonly string SID = "sID";
        public static readonly string SSENT = "sSent";
        public static readonly string SINBOX = "sInbox";

        /* setting database constants */
        public static readonly string TABLE_NAME_S2 = "UserParameter";
        /// <summary>
        /// Columns of the UserParameter table; SELECT_VALUE + TABLE_NAME_S2 + WHERE_CLAUSE gives
        /// "Select value from UserParameter where uId = 6", which always reads the row with uId 6.
        /// </summary>
        public static readonly string UID = "uId";
        public static readonly string GROUP = "groups";
        public static readonly string KEY = "key";
        public static readonly string VALUE = "value";

        /* setting database constants */
        public static readonly string TABLE_NAME_POS = "SelectedPosition";
        /// <summary>
        /// Columns of the SelectedPosition table; e.g. SELECT_VALUE_SPOS + TABLE_NAME_POS +
        /// WHERE_CLAUSE_POSITION + "3" + "'" gives "Select sPos from SelectedPosition where spId =
        /// '3'".
        /// </summary>
        public static readonly string SPID = "spId";
        public static readonly string IPOS = "iPos";
        public static readonly string SPOS = "sPos";

        /*Default language */

        public static readonly string LANGUAGE_DEFAULT = "lan_d";

        /* User Parameter Keys */

        public static readonly string LANGUAGE = "lang";
        public static readonly string TOKEN = "token";
        public static readonly string COUNTRY = "country";
        public static readonly string COUNTRY_DEFAULT_VAULE = "uk";
        public static readonly string SERVER = "server";
        public static readonly string USERID = "userid";
        /// <summary>
        /// This is only the name of a stored key; it holds no credential itself.
        /// </summary>
        public static readonly string PASSWORD = "pwd";

        public static readonly string RABBITMQ_DEFAULT_VALUE = "guest";

        public static readonly string PORT = "port";

        /* Email Count */
        public static readonly string COUNT = "count";

        /// <summary>
        /// The count default is the string "0", not a number, so code doing arithmetic on it has to
        /// parse it first.
        /// </summary>
        public static readonly string COUNT_VALUE = "0";

        /// <summary>
        /// Stored as text "1", so it compares against strings rather than ints.
        /// </summary>
        public static readonly string LEGAL_FLAG_VALUE = "1";

        /// <summary>
        /// Default language is the lowercase code "en"; ordinal string comparison would not match
        /// "EN".
        /// </summary>
        public static readonly string LANGUAGE_VALUE_DEFAULT = "en";

        public static readonly string LICENCE = "licence";

        public static readonly string LOGIN = "login";
        /// <summary>
        /// LOGIN and NOT_LOGIN are two distinct string states; TO_LOGIN below is a separate value
        /// with a space in it.
        /// </summary>
        public static readonly string NOT_LOGIN = "notlogin";

        public static readonly string TO_LOGIN = "to login";

        public static readonly string MESSAGESENDER = "from";

        /* Connect_To_TIS_web option */
        public static readonly string CONNECT_TO_TIS_WEB = "connectToTisWeb";
        /// <summary>
        /// The enabled/disabled pair is 1/0 as ints, unlike the string-valued flags elsewhere in
        /// this class.
        /// </summary>
        public static readonly int CONNECT_TO_TIS_WEB_ENABLED = 1;
        public static readonly int CONNECT_TO_TIS_WEB_DISABLED = 0;
        public static readonly string NEVER_RATE_APPLICATION = "dontshowagain";
        public static readonly string IS_VRN_CHANGED = "IS_VRN_CHANGED";
        /// <summary>
        /// These authentication results are const, so they can be used as switch case labels; the
        /// VC_* result codes further down are static readonly and cannot.
        /// </summary>
        public const int AUTHENTICATE_POSITIVE_RESPONSE = 1011;
        public const int AUTHENTICATE_NEGATIVE_ACCOUNT_NOT_FOUND = 1006;
        public const int AUTHENTICATE_NEGATIVE_GRACE_OVER = 1008;
        public const int AUTHENTICATE_NEGATIVE_INCORRECT_USER_PWD = 1007;
        public const int AUTHENTICATE_NEGATIVE_NO_PERMISSION_FLEET_APP = 1009;
        public const int AUTHENTICATE_NEGATIVE_NO_PERMISSION_DC_DOWNLOAD = 1010;
        public const int AUTHENTICATE_NEGATIVE_NO_PERMISSION_DRIVER_CARD_SERVICE = 1015;

        /* xml for sending quarirex file */
        public static readonly string DTCOVERSION1 = "DTCOVersion1";
        /// <summary>
        /// Tag names for the version values; they are matched as exact, case-sensitive strings.
        /// </summary>
        public static readonly string DTCOVERSION2 = "DTCOVersion2";
        public static readonly string DTCOVERSION3 = "DTCOVersion3";
        public static readonly string VEHICLELOAD = "VehicleLoad";

        public static readonly string DRIVER_NAME = "DriverName";
        /// <summary>
        /// Three distinct keys, so a driver name held under one of them is not visible under the
        /// others.
        /// </summary>
        public static readonly string DRIVER_NAME_SERVER = "DriverNameServer";
        public static readonly string DRIVER_NAME_DTCO = "DriverNameDTCO";

        /// <summary>
        /// Vehicle Registration Number Constant.
        /// </summary>
        public static readonly string VEHICLE_REGISTRATION_NUMBER = "vrn";
        /// <summary>
        /// Separate from "vrn", so a value kept under this key does not overwrite the main
        /// registration number entry.
        /// </summary>
        public static readonly string VEHICLE_REGISTRATION_NUMBER_TEMP_LAST = "vrnTemp";

        //GPS
        public static readonly string IOSAPPVERSION = "iOSAPPVERSION";
        /// <summary>
        /// Key names only; their string case differs from one another, which matters for exact
        /// lookups.
        /// </summary>
        public static readonly string IOSAPPLASTUPDATEDON = "IOSAPPLASTUPDATEDON";

        /// <summary>
        /// FLEET_APP is the int 1 while FLEET_APPLICATION is the string "1"; the two are not
        /// interchangeable in comparisons.
        /// </summary>
        public static readonly int FLEET_APP = 1;
        public static readonly int VDS_APP = 2;
        public static readonly string PRIVELEGE = "Privelege";
        /// <summary>
        /// Privilege level strings run "1" to "4" but are not declared in numeric order:
        /// NOVEHICLECHECK is "1" and NOMESSAGEING is "2".
        /// </summary>
        public static readonly string NOMESSAGEING = "2";
        public static readonly string NOVEHICLECHECK = "1";
        public static readonly string ALLFUCTIONALITY = "3";
        public static readonly string NOFUNCTIONALITY = "4";
        /// <summary>
        /// Vrn has the same value "vrn" as VEHICLE_REGISTRATION_NUMBER, so both fields address one
        /// stored entry.
        /// </summary>
        public static readonly string Vrn = "vrn";
        public static readonly string RECONNECT_MODEL = "RECONNECT_MODEL";

        public static readonly string LAST_PERFORMED_DRIVING_ACTIVITY = "lastPerformedDriverActivity";
        public static readonly string DRIVER_CARD_NUMBER = "driverCardNumber";
        public static readonly string DRIVER_CARD_NAME = "driverName";
        /// <summary>
        /// Calendar sync keys; LAST_SYNCED_DATE and the last driver card number are stored as
        /// separate entries.
        /// </summary>
        public static readonly string CALENDAR_LAST_SYNCED_DATE = "CALENDAR_LAST_SYNCED_DATE";
        public static readonly string CALENDAR_DATA = "CALENDAR_DATA";
        public static readonly string CALENDAR_LAST_DRIVER_CARD_NUMBER = "CALENDAR_LAST_DRIVER_CARD_NUMBER";

        public static readonly string FUEL_CONSUMPTION_LAST = "FUEL_CONSUMPTION_LAST";
        public static readonly string ODOMETER_LAST = "ODOMETER_LAST";

        /// <summary>
        /// Key under which the online user is held as a JSON string.
        /// </summary>
        public static readonly string ONLINE_USER_JSON_STR = "ONLINE_USER";

        public static readonly string LOGIN_ACCOUNT = "LOGIN_ACCOUNT";
        public static readonly string LOGIN_USER_NAME = "LOGIN_USER_NAME";
        public static readonly string LOGIN_PASSWORD = "LOGIN_PASSWORD";
        /// <summary>
        /// Login details are kept under four separate keys, one per field.
        /// </summary>
        public static readonly string LOGIN_PRIVILEGE = "LOGIN_PRIVILEGE";

        public static readonly string PRIVILEGE_JSON_STR = "PRIVILEGE_JSON_STR";
        /// <summary>
        /// PRIVILEGE_JSON_STR holds text while PRIVILEGE_CHANGE_BOOL names a flag entry.
        /// </summary>
        public static readonly string PRIVILEGE_CHANGE_BOOL = "PRIVILEGE_CHANGE_BOOL";

        public static readonly string DCD_STATUS = "DCD_STATUS";
        /// <summary>
        /// Quarirex counter keys; the sync date and the data sit under separate entries.
        /// </summary>
        public static readonly string LAST_SYNCED_DATE_OF_QUARIREX_COUNTER_DATA = "lastSyncedDateOfQuarirexCounterData";
        public static readonly string QUARIREX_COUNTER_DATA = "quarirexCounter";

        /// <summary>
        /// Driver Diagnostic Codes
        /// </summary>
        public static readonly string DIAGNOSTIC_LAST_SYNCED_DATE = "DIAGNOSTIC_LAST_SYNCED_DATE";

        /// <summary>
        /// Upload date keys, one per kind of data, so each upload is tracked on its own.
        /// </summary>
        public static readonly string QUARIREX_COUNTER_UPLOAD_DATE = "QUARIREX_COUNTER_UPLOAD_DATE";
        public static readonly string GPS_UPLOAD_DATE = "GPS_UPLOAD_DATE";
        public static readonly string TPMS_UPLOAD_DATE = "TPMS_UPLOAD_DATE";

        public static readonly string MESSAGE_LAST_READ_DATE = "MESSAGE_LAST_READ_DATE";

        public static readonly string THEME_TYPE = "THEME_TYPE";
        /// <summary>
        /// THEME_TYPE and THEME_MODE are distinct keys.
        /// </summary>
        public static readonly string THEME_MODE = "THEME_MODE";

        public static readonly string VEHICLE_CHECK_DATA = "VEHICLE_CHECK_DATA";
        /// <summary>
        /// Check data and check images are stored under separate keys.
        /// </summary>
        public static readonly string VEHICLE_CHECK_IMAGE_DATA = "VEHICLE_CHECK_IMAGE_DATA";
        /// <summary>
        /// SQL fragments meant for concatenation: the SELECT pieces end with a space before the
        /// table name and the WHERE pieces begin with one, so the joined text keeps its spacing.
        /// </summary>
        public static readonly string SELECT_VALUE = "Select value from ";
        /// <summary>
        /// The row id 6 is part of the text itself, so this clause always selects that single row.
        /// </summary>
        public static readonly string WHERE_CLAUSE = " where uId = 6";
        public static readonly string WHERE_CLAUSE_FOR_BT = " where pinId = 1";
        public static readonly string SELECT_VALUE1 = "Select groups from ";
        public static readonly string SELECT_VALUE_ALL = "Select * from ";
        /// <summary>
        /// WHERE_CLAUSE_USERID, WHERE_CLAUSE_SID and WHERE_CLAUSE_POSITION end with an opening
        /// quote; the caller appends the value and a closing "'", and values go into the SQL text
        /// as written.
        /// </summary>
        public static readonly string WHERE_CLAUSE_USERID = " where userId = '";
        public static readonly string WHERE_CLAUSE_SID = " where sID = '";
        public static readonly string SELECT_VALUE_SPOS = "Select sPos from ";
        public static readonly string SELECT_VALUE_IPOS = "Select iPos from ";
        public static readonly string WHERE_CLAUSE_POSITION = " where spId = '";
        /// <summary>
        /// A receiver name matched as an exact string.
        /// </summary>
        public static readonly string RECEVIER = "com.brirenia.main.MyRecevier";

        /* Message types */
        public static readonly string TO = "[TO]";
        /// <summary>
        /// Bracketed message field tags; TO, FROM, ACCOUNT_ID, TYPE, PRIORITY and BODY each mark
        /// one field of a message.
        /// </summary>
        public static readonly string FROM = "[FROM]";
        public static readonly string ACCOUNT_ID = "[AccountID]";
        public static readonly string TYPE = "[TYPE]";
        public static readonly string PRIORITY = "[PRIORITY]";
        public static readonly string BODY = "[BODY]";
        /// <summary>
        /// The body prefixes end with a hyphen, so the caller's text follows directly, e.g.
        /// BODY_ALIVE + "42" gives "Alive-42".
        /// </summary>
        public static readonly string BODY_ALIVE = "Alive-";
        public static readonly string BODY_LOGOFF = "Logoff-";
        /// <summary>
        /// Message type values are single letters "S" and "U".
        /// </summary>
        public static readonly string TYPE_VALUE_S = "S";
        public static readonly string TYPE_VALUE_U = "U";
        public static readonly string PRIORITY_VALUE = "1";
        /// <summary>
        /// Short field keys; FLAG here is "flag", the same as SFLAG and IFLAG.
        /// </summary>
        public static readonly string ID = "id";
        public static readonly string MESSAGE = "msg";
        public static readonly string DATE = "date";
        public static readonly string TIME = "time";
        public static readonly string FLAG = "flag";
        public static readonly string NAME = "name";

        public static readonly string EXCEPTION_TAG = "exception";
        /// <summary>
        /// "hh" is the 12-hour clock with no AM/PM marker, so 14:30 formats as "02:30" and the
        /// afternoon is lost, whereas the _24 variants use "HH" and give "14:30"; in .NET the "/"
        /// in these patterns is the culture's date separator, not always a slash.
        /// </summary>
        public static readonly string DATE_FORMAT_FOR_QUARIREX = "dd/MM/yyyy hh:mm";
        public static readonly string DATE_FORMAT_FOR_QUARIREX_MM = "MM/dd/yyyy hh:mm";
        public static readonly string DATE_FORMAT_FOR_QUARIREX_YYYY = "yyyy/MM/dd hh:mm";
        public static readonly string DATE_FORMAT_FOR_QUARIREX_24 = "dd/MM/yyyy HH:mm";
        /// <summary>
        /// The dots in this pattern are literal, so this format does not depend on the culture's
        /// date separator.
        /// </summary>
        public static readonly string DATE_FORMAT_FOR_SETTING = "dd.MM.yyyy hh:mm";
        public static readonly string DATE_FORMAT_FOR_QUARIREX_MM_24 = "MM/dd/yyyy HH:mm";
        public static readonly string DATE_FORMAT_FOR_QUARIREX_YYYY_24 = "yyyy/MM/dd HH:mm";
        /// <summary>
        /// Queue names are matched exactly by the message broker; the second adds a "_vds" suffix
        /// and names a separate queue.
        /// </summary>
        public static readonly string QUARIREX_TO_TIS_QUEUE = "TISWeb_DTCO_Queue";
        public static readonly string VDS_QUARIREX_TO_TIS_QUEUE = "TISWeb_DTCO_Queue_vds";
        public static readonly string TIS = "TIS";
        /// <summary>
        /// Log labels with surrounding spaces so that values appended to them stay readable.
        /// </summary>
        public static readonly string HEARTBEAT = "Heart beat : ";
        public static readonly string HEARTBEAT_OPEN_STATUS = " Open status : ";
        /// <summary>
        /// Lowercase text; bool.ToString() in .NET yields "True"/"False", so an ordinal comparison
        /// with these fails unless one side is lowercased.
        /// </summary>
        public static readonly string TRUE = "true";
        public static readonly string FALSE = "false";
        public static readonly string MOBILE_SERVICE = "mService";
        /// <summary>
        /// A method name kept as a string, so renaming the target method would not be caught at
        /// compile time.
        /// </summary>
        public static readonly string SET_MOBILE_DATA_ENABLED_METHOD_NAME = "setMobileDataEnabled";
        public static readonly string COLON = ":";
        public static readonly string ZERO_DTCO_PARAM_VALUE = "1092:15";
        /// <summary>
        /// The two-character hex prefix; removing it leaves only the hex digits for conversion.
        /// </summary>
        public static readonly string HEX_TO_BIN_UNWANTED = "0x";
        /// <summary>
        /// An Android intent extra name, matched exactly.
        /// </summary>
        public static readonly string BUNDLE_INTENT = "android.intent.extra.INTENT";
        public static readonly string QUARIREX_BUNDLE_MESSAGE_TAG = "message";
        public static readonly string QUARIREX_BUNDLE_TAG = "from main home";
        /// <summary>
        /// Bundle tags and values looked up as exact strings.
        /// </summary>
        public static readonly string QUARIREX_BUNDLE_TAG_VALUE = "second";

        /* Gps from hmi */

        public static readonly string ID1START = "<dtcoparameters><dtcoparameter><ID>ID1</ID><dtcovalue>";
        /// <summary>
        /// The IDn pieces build one XML document by alternation: ID1START + v1 + ID1TO2 + v2 + ...
        /// + ID32TO33 + v33 + ID33END; each piece closes the previous dtcovalue, names that entry
        /// in sortname, and opens the next ID, so 33 values must be supplied in this order.
        /// </summary>
        public static readonly string ID1TO2 = "</dtcovalue><sortname>Card Number</sortname></dtcoparameter><dtcoparameter><ID>ID2</ID><dtcovalue>";
        public static readonly string ID2TO3 = "</dtcovalue><sortname>Driver Name</sortname></dtcoparameter><dtcoparameter><ID>ID3</ID><dtcovalue>";
        public static readonly string ID3TO4 = "</dtcovalue><sortname>Driver Status</sortname></dtcoparameter><dtcoparameter><ID>ID4</ID><dtcovalue>";
        public static readonly string ID4TO5 = "</dtcovalue><sortname>Remaining current driving time</sortname></dtcoparameter><dtcoparameter><ID>ID5</ID><dtcovalue>";
        public static readonly string ID5TO6 = "</dtcovalue><sortname>Remaining time till next rest break</sortname></dtcoparameter><dtcoparameter><ID>ID6</ID><dtcovalue>";
        public static readonly string ID6TO7 = "</dtcovalue><sortname>Duration of next rest break</sortname></dtcoparameter><dtcoparameter><ID>ID7</ID><dtcovalue>";
        public static readonly string ID7TO8 = "</dtcovalue><sortname>Remaining duration of current break rest</sortname></dtcoparameter><dtcoparameter><ID>ID8</ID><dtcovalue>";
        public static readonly string ID8TO9 = "</dtcovalue><sortname>Time before start of next driving period</sortname></dtcoparameter><dtcoparameter><ID>ID9</ID><dtcovalue>";
        public static readonly string ID9TO10 = "</dtcovalue><sortname>Duration of next driving period</sortname></dtcoparameter><dtcoparameter><ID>ID10</ID><dtcovalue>";
        public static readonly string ID10TO11 = "</dtcovalue><sortname>Remaining current daily driving time</sortname></dtcoparameter><dtcoparameter><ID>ID11</ID><dtcovalue>";
        public static readonly string ID11TO12 = "</dtcovalue><sortname>Remaining time till next daily rest period</sortname></dtcoparameter><dtcoparameter><ID>ID12</ID><dtcovalue>";
        public static readonly string ID12TO13 = "</dtcovalue><sortname>Duration of next daily rest period</sortname></dtcoparameter><dtcoparameter><ID>ID13</ID><dtcovalue>";
        public static readonly string ID13TO14 = "</dtcovalue><sortname>Remaining driving time of current week</sortname></dtcoparameter><dtcoparameter><ID>ID14</ID><dtcovalue>";
        public static readonly string ID14TO15 = "</dtcovalue><sortname>Remaining time till next weekly rest period</sortname></dtcoparameter><dtcoparameter><ID>ID15</ID><dtcovalue>";
        public static readonly string ID15TO16 = "</dtcovalue><sortname>Duration of next weekly rest period</sortname></dtcoparameter><dtcoparameter><ID>ID16</ID><dtcovalue>";
        public static readonly string ID16TO17 = "</dtcovalue><sortname>Open compensation in the last week</sortname></dtcoparameter><dtcoparameter><ID>ID17</ID><dtcovalue>";
        public static readonly string ID17TO18 = "</dtcovalue><sortname>Open compensation in the week before last</sortname></dtcoparameter><dtcoparameter><ID>ID18</ID><dtcovalue>";
        public static readonly string ID18TO19 = "</dtcovalue><sortname>Open compensation in the second week before last</sortname></dtcoparameter><dtcoparameter><ID>ID19</ID><dtcovalue>";
        public static readonly string ID19TO20 = "</dtcovalue><sortname>Cumulated driving time previous and current week</sortname></dtcoparameter><dtcoparameter><ID>ID20</ID><dtcovalue>";
        /// <summary>
        /// ID20 is labelled simply "Time"; entries are identified by their ID tags as well as by
        /// sortname.
        /// </summary>
        public static readonly string ID20TO21 = "</dtcovalue><sortname>Time</sortname></dtcoparameter><dtcoparameter><ID>ID21</ID><dtcovalue>";
        public static readonly string ID21TO22 = "</dtcovalue><sortname>Reduced Rest Days</sortname></dtcoparameter><dtcoparameter><ID>ID22</ID><dtcovalue>";
        public static readonly string ID22TO23 = "</dtcovalue><sortname>Extended Driving Time</sortname></dtcoparameter><dtcoparameter><ID>ID23</ID><dtcovalue>";
        public static readonly string ID23TO24 = "</dtcovalue><sortname>VRN</sortname></dtcoparameter><dtcoparameter><ID>ID24</ID><dtcovalue>";
        public static readonly string ID24TO25 = "</dtcovalue><sortname>ZensaVioSerialNumber</sortname></dtcoparameter><dtcoparameter><ID>ID25</ID><dtcovalue>";
        public static readonly string ID25TO26 = "</dtcovalue><sortname>Latitude</sortname></dtcoparameter><dtcoparameter><ID>ID26</ID><dtcovalue>";
        public static readonly string ID26TO27 = "</dtcovalue><sortname>Longitude</sortname></dtcoparameter><dtcoparameter><ID>ID27</ID><dtcovalue>";
        public static readonly string ID27TO28 = "</dtcovalue><sortname>GPSAccuracy</sortname></dtcoparameter><dtcoparameter><ID>ID28</ID><dtcovalue>";
        public static readonly string ID28TO29 = "</dtcovalue><sortname>Timestamp</sortname></dtcoparameter><dtcoparameter><ID>ID29</ID><dtcovalue>";
        public static readonly string ID29TO30 = "</dtcovalue><sortname>Speed</sortname></dtcoparameter><dtcoparameter><ID>ID30</ID><dtcovalue>";
        public static readonly string ID30TO31 = "</dtcovalue><sortname>VehicleLoad</sortname></dtcoparameter><dtcoparameter><ID>ID31</ID><dtcovalue>";
        public static readonly string ID31TO32 = "</dtcovalue><sortname>iQUARIREXCounter</sortname></dtcoparameter><dtcoparameter><ID>ID32</ID><dtcovalue>";
        public static readonly string ID32TO33 = "</dtcovalue><sortname>A1Voltage</sortname></dtcoparameter><dtcoparameter><ID>ID33</ID><dtcovalue>";
        /// <summary>
        /// Closes value 33 (A2Voltage) and the root element; values are inserted as raw text, so a
        /// value containing markup characters changes the document structure.
        /// </summary>
        public static readonly string ID33END = "</dtcovalue><sortname>A2Voltage</sortname></dtcoparameter></dtcoparameters>";


        /* debuglogs for reminder */
        public static readonly string REMINDER_TIME = "remindertime";
        public static readonly string PARSING_DATE = "Parsing Date Exception Log";
        /// <summary>
        /// Fixed log message texts, not keys.
        /// </summary>
        public static readonly string REMINDER = "Inside Reminder Class for string to date";

        public static readonly string STATE = "state";
        /// <summary>
        /// STATE and INFORMATION are plain strings used as names.
        /// </summary>
        public static readonly string INFORMATION = "Information";

        /* communication mode */

        public static readonly string FROM_QUARIREX_COUNTER = "from quarirex counter";

        /// <summary>
        /// Communication mode markers; the two are distinct strings.
        /// </summary>
        public static readonly string FROM_HOME = "from home";

        public static readonly string DTCO_PASSWORD = "dtcopswd";
        /// <summary>
        /// Key names for the stored password and network name; the defaults follow.
        /// </summary>
        public static readonly string DTCO_SSID = "ssid";
        public static readonly string DEFAULT_DTCO_PASSWORD = "1234567890";
        public static readonly string DEFAULT_DTCO_SSID = "QUARIREX_DTCO";
        /// <summary>
        /// The key name and the value differ in spelling ("CTRL" versus "CONTROL"); lookups use the
        /// value.
        /// </summary>
        public static readonly string REMOTECTRLENABLEDKEY = "REMOTECONTROLENABLEDKEY";

        /** is remote control  start, send gps and HMI session enable? **/
        public static readonly string GPS_DATA_ENABLED = "sendGpsData";
        /// <summary>
        /// These keys mix spaced lower case and camel case, and each must be matched exactly as
        /// written.
        /// </summary>
        public static readonly string isRemoteControlEnabled = "is remote control enabled";
        public static readonly string IsHMISessionEnabled = "IsHMISessionEnabled";
        public static readonly string IsQUARIREXCounterEnabled = "IsQUARIREXCounterEnabled";

        /** GPS Constants **/
        public static readonly string GPS_LATITIUDE = "latitude";

        /// <summary>
        /// GPS field keys in lower case.
        /// </summary>
        public static readonly string GPS_LONGITUDE = "longitude";

        public static readonly string GPS_ACCURACY = "accuracy";

        
        /// <summary>
        /// Contains a space; SL_VERSION_NUMBER below is a separate key.
        /// </summary>
        public static readonly string SERIAL_NUMBER = "serial number";
		public static readonly string SL_VERSION_NUMBER = "SL_VERSION_NUMBER";

        /// <summary>
        /// Differs from ZensaVio_Connection_Count's "zensavioConnectionCount", so the two fields
        /// name two separate stored counts.
        /// </summary>
        public static readonly string ZENSAVIO_CONNECTIVITY_COUNT = "ZensaVioConnectivityNo";

        public static readonly string DATE_OF_FIRST_LAUNCH = "appDateOfFirstLaunch";

        /// <summary>
        /// Kept as strings so the leading zero survives; parsing them to an int would drop it.
        /// </summary>
        public static readonly string PLACES_BLOCK_ID = "050600";
        public static readonly string VEHICLES_USED = "050500";

        public static readonly string SENT_TO_TIS_WEB_DATE = "sent to tisweb date";

        /// <summary>
        /// These sent-date keys are separate entries, each with its own spaced name.
        /// </summary>
        public static readonly string QUARIREX_DATA_GPS_SENT_TO_TIS_WEB_DATE = "quarirex-gps sent to tisweb date";

        public static readonly string SEND_DATE_GPS_AVAILABLE = "data sent to tisweb date with gps availability";

        public static readonly string GPS_SENT_TO_TIS_WEB_DATE = "gps sent to tisweb date";

        /// <summary>
        /// Key names with spaces and underscores, matched exactly.
        /// </summary>
        public static readonly string IS_CONNECTED = "is dtco connected";

        public static readonly string IS_LICENCE_AGREED = "is_licence_agreed";

        public static readonly string GPS_LOCATION_UPDATE_TIMESTAMP = "gpsLocationTimestamp";

        //DMS

        public static readonly string ADDRESS = "device address";
        public static readonly string DISCONNECTED = "disconnected";
        public static readonly string WRONGDEVICE = "wrong device";
        /// <summary>
        /// GPS_RESULT is the int 1.
        /// </summary>
        public static readonly int GPS_RESULT = 1;
        public static readonly string COVER_FLOW_POSITION = "cover flow position";
        /// <summary>
        /// Screen indices run 0 to 4 contiguously, from MENU to DCD_SCREEN.
        /// </summary>
        public static readonly int MENU = 0;
        public static readonly int REMOTE_CONTROL_SCREEN = 1;
        public static readonly int CALENDAR_SCREEN = 2;
        public static readonly int SETTING_SCREEN = 3;
        public static readonly int DCD_SCREEN = 4;

        //DFU //

        public static readonly string SERIAL_NUMBER_FOR_FIRMWARE_UPGRADE = "serial number for firmware upgrade";

        /* Types Of Files to be written on to SD card as LOGS */
        public static readonly string SENDDATAFILE = "QUARIREXDataSend.txt";
        /// <summary>
        /// Log file names, each with a ".txt" extension except EXCEPTIONLOGFILE further down.
        /// </summary>
        public static readonly string CALENDARFILENAME = "CalendarLogFile.txt";
        public static readonly string ERRORCALENDARFILENAME = "ErrorCalendarLogFile.txt";
        public static readonly string HOMEFILENAME = "HomeLogFile.txt";
        public static readonly string SETTINGFILENAME = "SettingLogFile.txt";
        public static readonly string VDOFILENAME = "QUARIREXLogFile.txt";
        public static readonly string DOWNLOADDCUPLOAD = "dcUpload.txt";

        //QUARIREX
        public static readonly int VC_DRIVER_VRN = 1;

        /// <summary>
        /// A key name string.
        /// </summary>
        public static readonly string CONSUMERHIGHESTPRIORITY = "consumerHighestPriority";

        /// <summary>
        /// Ends with a query parameter name and "=", so callers append the request value directly
        /// to form the full address.
        /// </summary>
        public static readonly string RDM_STATUS_SERVICE = "https://203.0.113.17/RTmDownload/GetDownloadStatus?reqStr=";


        /// <summary>
        /// These check endpoints end with "=", so a value is appended; VC_UPDATE_URL and
        /// VC_IMAGE_UPLOAD_URL end without one and name only the action.
        /// </summary>
        public static readonly string VC_NEW_VRN_URL = "https://fleet.example/fleetservices/Mobility/account?NewVRN=";
        public static readonly string VC_SEARCH_URL = "https://fleet.example/fleetservices/Mobility/account?CheckVRN=";
        public static readonly string VC_DOWNLOAD_URL = "https://fleet.example/fleetservices/Mobility/account?GetVehicleCheckList=";
        public static readonly string VC_UPDATE_URL = "https://fleet.example/fleetservices/Mobility/account?UpdateCheckPointData";
        public static readonly string VC_IMAGE_UPLOAD_URL = "https://fleet.example/fleetservices/Mobility/account?UploadVehicleCheckImage";
        /// <summary>
        /// These endpoints end with "?wsdl", the query that returns a SOAP service description.
        /// </summary>
        public static readonly string DRIVERCARDDOWNLOADURL = "https://fleet.example/fleetservices/webservices/techopoint/techo.asmx?wsdl";
        public static readonly string VC_VIN_VRN_ENTRY_CHECK = "https://fleet.example/fleetservices/Mobility/account?VehicleADD=";

        public static readonly string RTMWEBSERVICEURL = "https://fleet.example/Fleetservices/WebServices/TISRTMWebService/RTMWservice.asmx?wsdl";
        /// <summary>
        /// The host here is a separate literal; the URLs above do not build on it, so a host change
        /// has to be made in each of them.
        /// </summary>
        public static readonly string HOSTNAME = "fleet.example";

        public static readonly string CHECKLIST_UPDATE_RESPONSE = "CheckListUpdateResponse";
        /// <summary>
        /// Checklist update results are 1 for success and 2 for failure.
        /// </summary>
        public static readonly int CHECKLIST_UPDATE_SUCCESS = 1;
        public static readonly int CHECKLIST_UPDATE_FAILED = 2;
        public static readonly string CHECKLIST_UPDATE_INTENT = "CheckListUpdateIntent";

        /// <summary>
        /// Key under which the last performed check date is stored.
        /// </summary>
        public static readonly string VC_LAST_PERFORMED_DATE = "vcLastPerformedOn";

        /// <summary>
        /// Checklist item states: 0 default, 1 pass, 2 fail, 3 fixed, 4 not set; PASS and FAIL are
        /// declared out of numeric order.
        /// </summary>
        public static readonly int VC_PARAM_DEFAULT = 0;
        public static readonly int VC_PARAM_FAIL = 2;
        public static readonly int VC_PARAM_PASS = 1;
        public static readonly int VC_PARAM_FIXED = 3;
        public static readonly int VC_PARAM_NOT_SET = 4;

        /// <summary>
        /// Mandatory is 0 and not mandatory is 1.
        /// </summary>
        public static readonly int VC_PARAM_MANDATORY = 0;
        public static readonly int VC_PARAM_NOT_MANDATORY = 1;

        /// <summary>
        /// VC result codes run 1001 to 1005 and do not overlap the AUTHENTICATE codes, which start
        /// at 1006.
        /// </summary>
        public static readonly int VC_CHECK_LIST_NOT_SAVED = 1001;
        public static readonly int VC_CHECK_LIST_BUT_IMAGE_NOT_SAVED = 1002;
        public static readonly int VC_VRN_NOT_FOUND = 1003;
        public static readonly int VC_CONNECTION_FAILED = 1004;
        public static readonly int VC_OTHER_ERROR = 1005;
        /// <summary>
        /// Names for the checklist data and its parameters.
        /// </summary>
        public static readonly string VC_LIST_DATA = "CheckList";
        public static readonly string VC_LIST_PARAMETERS = "CheckListParameters";

        public static readonly string FROM_RECEIVER = "from my receiver";
        public static readonly string CUBICMETER = "m";
        /// <summary>
        /// HTML superscript markup, so CUBICMETER + CUBE renders as a cubic metre sign only where
        /// HTML is interpreted.
        /// </summary>
        public static readonly string CUBE = "<sup><small>3</small></sup>";
        public static readonly string CAPACITY = "capacity";
        public static readonly string CLOSEBRACE = ")";
        public static readonly string OPENBRACE = "(";
        /// <summary>
        /// ZERO is the string "0", not the number 0.
        /// </summary>
        public static readonly string ZERO = "0";

        /// <summary>
        /// Request parameter names sent as written, case included.
        /// </summary>
        public static readonly string FIRST_REQ_PARAM_CAPACITY = "Key";
        public static readonly string SECOND_REQ_PARAM_CAPACITY = "VRN";

        public static readonly string HOURGLASS_TAG = "HOURGLASS LOG";
        /// <summary>
        /// A hex RGB colour string.
        /// </summary>
        public static readonly string HOURGLASSGREEN = "#07a30e";

        public static readonly string RCSCREEN = "messgae from rc screen";
        public static readonly string VDOSCREEN = "messgae from quarirex screen";
        /// <summary>
        /// Screen source markers, each a distinct string.
        /// </summary>
        public static readonly string OTHERSCREEN = "messgae from other screen";

        public static readonly string VDODATAINTENT = "QUARIREX intent";
        /// <summary>
        /// Intent name and data key used as a pair.
        /// </summary>
        public static readonly string VDODATA = "QUARIREX data";

        /* driver card download check */
        public static readonly string CARDNUMBER = "cardnumber";

        public static readonly string PATH = "path";

        /// <summary>
        /// Key for the last performed date.
        /// </summary>
        public static readonly string LASTPERFORMENTDATE = "lastperformed";

        /// <summary>
        /// DTCODATA carries ".txt" while EXCEPTIONLOGFILE below has no extension.
        /// </summary>
        public static readonly string DTCODATA = "dtcodatafile.txt";

        public static readonly string EXCEPTIONLOGFILE = "ExceptionLogFile";

        /// <summary>
        /// A line feed only, not Environment.NewLine, so text joined with it has no carriage
        /// return.
        /// </summary>
        public static readonly string NEXT_LINE = "\n";

        public static readonly string REMORTECONTROLDATA = "rcdata";

        public static readonly string TACHOGRAPHSPEED = "speed";

        public static readonly string ANDROID = "Android";

        /// <summary>
        /// The current and previous privilege strings are stored under separate keys.
        /// </summary>
        public static readonly string BINARYPRIVILEGE = "privilegeForWholeApplication";

        public static readonly string BINARYPREVIOUSPRIVILEGE = "privilegeForWholeApplicationPrevious";

        /// <summary>
        /// PRIVILEGE_GIVEN and PRIVILEGE_NOT_GIVEN are chars, so they compare against single
        /// characters of a string, not against whole strings.
        /// </summary>
        public static readonly char PRIVILEGE_GIVEN = '1';

        public static readonly char PRIVILEGE_NOT_GIVEN = '0';

        /// <summary>
        /// Module ids for the app's features.
        /// </summary>
        public static readonly int MESSAGING = 1;

        public static readonly int VDOCOUNTER = 2;
        public static readonly int REMOTECONTROL = 3;
        public static readonly int CALENDAR = 4;
        public static readonly int VEHICLECHECK = 5;
        public static readonly int SETTING = 6;
        public static readonly int TPMS = 7;
        public static readonly int DCD = 8;
        /// <summary>
        /// Reminder is 12, the same value as MAPPING below.
        /// </summary>
        public static readonly int Reminder = 12;
        public static readonly int History = 9;
        /// <summary>
        /// MPPDR equals DMM (10) and VehicleLoad equals COMM (11), so these ids are not unique
        /// across the list.
        /// </summary>
        public static readonly int MPPDR = 10;
        public static readonly int VehicleLoad = 11;

        public static readonly int DMM = 10;

        public static readonly int COMM = 11;

        public static readonly int MAPPING = 12;

        /// <summary>
        /// GAMING is 13, the same value as MMD further down.
        /// </summary>
        public static readonly int GAMING = 13;

        /// <summary>
        /// Writable static strings, so reassigning one changes it for every later reader.
        /// </summary>
        public static string CLEARNOTIFICATION = "clearNotification";

        public static string CLEARONGOINGNOTIFICATION = "clear";

        public static string RECONNECT = "reConnect";

        public static string CLOSECONNECTION = "closeConnection";

        /// <summary>
        /// DRIVER_CARD_DOWNLOAD_TYPE is readonly while DRIVER_CARD_DOWNLOAD_MESSAGE below it is
        /// writable.
        /// </summary>
        public static readonly string DRIVER_CARD_DOWNLOAD_TYPE = "DC-REM";

        public static string DRIVER_CARD_DOWNLOAD_MESSAGE = "transfer message";

        /// <summary>
        /// A three-character separator; splitting on it needs the whole ":::", since one colon
        /// alone would also split the parts.
        /// </summary>
        public static readonly string CARD_NUMBER_SEPERATOR = ":::";

        /// <summary>
        /// Heartbeat broadcast and log-off names, matched exactly.
        /// </summary>
        public static readonly string HEARTBEATBROADCAST = "heartBeatBroadCast";

        public static readonly string HEARTBEATLOGOFFMESSAGE = "heartBeatLogOff";

        /// <summary>
        /// Keys for data and its date/time in the local database; DATA below is "data".
        /// </summary>
        public static readonly string DATA_FOR_LOCAL_DB = "data_for_local_db";

        public static readonly string DATE_TIME_FOR_LOCAL_DB = "date_time_for_local_db";

        public static readonly string DATA = "data";       

        /// <summary>
        /// Evaluated once when the type initialises: 31 when Device.RuntimePlatform is "Android",
        /// otherwise 32; the comparison is case-sensitive.
        /// </summary>
        public static readonly int TACHOIDVALUE = Device.RuntimePlatform == "Android" ? 31 : 32;

        /// <summary>
        /// The server signals a positive response with 0 here, unlike the 1011
        /// AUTHENTICATE_POSITIVE_RESPONSE code.
        /// </summary>
        public static readonly int POSITIVE_RESPONSE_SERVER = 0;

        /// <summary>
        /// A 1024-byte size.
        /// </summary>
        public static readonly int DATA_BYTE_SIZE = 1024;

        /// <summary>
        /// Each result key has a separate "_temp" twin, so the two values are stored independently.
        /// </summary>
        public static readonly string DCMESSAGE = "dcResultMessage";
        public static readonly string DCMESSAGE_TEMP = "dcResultMessage_temp";
        public static readonly string DC_ID = "dcResultId";
        public static readonly string DC_ID_TEMP = "dcResultId_temp";

        /// <summary>
        /// Upload outcome strings, each distinct.
        /// </summary>
        public static readonly string DC_SUCCESS = "uploadedSuccessfully";

        public static readonly string DC_FAIL = "uploadedFail";

        public static readonly string DC_SERVER_FAIL = "uploadedServerFail";
        public static readonly string DC_AUTHENTICATION_FAIL = "authenticationFail";

        /// <summary>
        /// Names for intent data, account, user and driver password keys.
        /// </summary>
        public static readonly string INTENT_DATA = "intent_data";

        public static readonly string ACCOUNT = "account";

        public static readonly string USER_NAME = "user";

        public static readonly string DRIVER_PASSWORD = "dcPassword";
        public static readonly string DRIVER_CARD_UPLOAD = "driveCardDownload";

        /// <summary>
        /// Pending is 1 and completed is 0, the same pair of values as
        /// DRIVER_CARD_UPLOAD_STATUS_PENDING and _COMPLETED below.
        /// </summary>
        public static readonly int DRIVER_CARD_UPLOAD_PENDING = 1;

        public static readonly int DRIVER_CARD_UPLOAD_COMPLETED = 0;

        /// <summary>
        /// Calendar data source: 1 online, 2 offline.
        /// </summary>
        public static readonly int CALENDAR_DATA_ONLINE = 1;

        public static readonly int CALENDAR_DATA_OFFLINE = 2;
        /*
         * Driver card download check
         */
        public static readonly string CALENDAR_DATA_SAVED = "calendarDataSaved";

        /// <summary>
        /// The card number and the upload status are held under separate keys.
        /// </summary>
        public static readonly string DRIVER_UPLOAD_CARD_NUMBER = "driverUploadCardNumber";

        public static readonly string DRIVER_CARD_UPLOAD_STATUS = "driverCardUploadStatus";

        public static readonly int DRIVER_CARD_UPLOAD_STATUS_COMPLETED = 0;

        public static readonly int DRIVER_CARD_UPLOAD_STATUS_PENDING = 1;

        /// <summary>
        /// Refresh message names; MMDSCREENREFERESH is a distinct string from SCREENREFERESH.
        /// </summary>
        public static readonly string SCREENREFERESH = "screenRefersh";

        /*MMD screen refresh Implementation*/

        public static readonly string MMDSCREENREFERESH = "mmdscreenRefersh";

        /// <summary>
        /// Names matched as exact strings.
        /// </summary>
        public static readonly string CALL_FROM_CALENDAR_UPLOAD = "callFromCalendarUpload";

        public static readonly string SCREENREFERESHMESSAGE = "screenRefershMessage";

        public static readonly string START_CHECKING_GPS = "startCheckingGps";

        /// <summary>
        /// SCREEN is the key; HOME_SCREEN and VEHICLE_CHECK_SCREEN are int values.
        /// </summary>
        public static readonly string SCREEN = "screen";

        public static readonly int HOME_SCREEN = 111;

        public static readonly int VEHICLE_CHECK_SCREEN = 555;

        /// <summary>
        /// Connection and VRN check keys.
        /// </summary>
        public static readonly string IS_ZENSAVIO_CONNECTED = "zensavio_connected";

        public static readonly string DIRECT_VRN_CHECK = "directVrnCheck";

        /// <summary>
        /// Download date keys, each its own entry.
        /// </summary>
        public static readonly string PLANNED_DOWNLOAD_DATE = "PlannedDownloadDate";

        public static readonly string LAST_DOWNLOAD_DATE = "LastDownloadDate";
        public static readonly string IS_PLANNED_DOWNLOAD_DUE = "IsPlannedDownloadDue";
        public static readonly string NEXT_DOWNLOAD_DATE = "NextDownloadDate";

        /// <summary>
        /// A key separate from "vrn".
        /// </summary>
        public static readonly string TPMS_VRN = "tpms_vrn";

        /// <summary>
        /// Close the RabbitMQ Service
        /// </summary>
        public static readonly string SHUTDOWN = "shutdown";

        /* MMD and Communication Module Constants */

        public static readonly int MMD = 13;

        /// <summary>
        /// Includes a trailing space so that appended text is separated from it.
        /// </summary>
        public static readonly string MASS_MEMORY_DOWNLOAD_TIME = "mass memory download ";


        /// <summary>
        /// DTCO driver and co-driver number keys.
        /// </summary>
        public static readonly string DRIVER1_NUMBER_DTCO = "DriverNumberDTCO";

        public static readonly string DRIVER2_NUMBER_DTCO = "CoDriverNumberDTCO";

        /// <summary>
        /// These four are writable and have no initial value, so they are null until some code
        /// assigns them.
        /// </summary>
        public static string CO_DRIVER_MEMBER_STATE;

        public static string DRIVER_MEMBER_STATE;

        public static string DRIVER_NUMBER;

        public static string CO_DRIVER_NUMBER;

        /// <summary>
        /// The error string is a single word, while the no-error string contains spaces.
        /// </summary>
        public static readonly string AUTHENTIFICATIONERROR = "AuthentificationError";

        public static readonly string NOAUTHENTIFICATIONERROR = "No Authentification Error";

        /* RDL Constants */
        public static readonly string RDSIP = "rdsip";
        /// <summary>
        /// The RDL_* strings below are writable, unlike RDSIP and RDSPORT.
        /// </summary>
        public static readonly string RDSPORT = "rdsport";
        public static string RDL_DTCO_VERSION = "rdl_dtco_version";
        public static string RDL_DTCO_VERSION_FULL = "rdl_dtco_version_full";
        public static string RDL_VRN = "rdl_vrn";
        public static string RDL_DRIVER_NAME = "rdl_driver_name";
        public static string RDL_DRIVER_CARD_NUMBER = "rdl_driver_card_number";
        public static string RDL_CO_DRIVER_NAME = "rdl_co_driver_name";
        public static string RDL_CO_DRIVER_CARD_NUMBER = "rdl_co_driver_card_number";
        public static string RDL_ZENSAVIO_PIN = "rdl_zensavio_pin";
        public static string RDL_ZENSAVIO_SERIAL_NO = "rdl_zensavio_serial_no";
        public static string RDL_ACCOUNT_NAME = "rdl_account_name";

        /// <summary>
        /// A writable int, so its value can differ from the starting one at any point.
        /// </summary>
        public static int INIT_DOWNLOAD = 631;

        /* reminder constants */
        public static string ALARM_TIME = "alarm_time";
        /// <summary>
        /// Reminder keys; Hour/Min and Hour_saved/Min_saved are separate entries.
        /// </summary>
        public static string MANUAL_ALARM = "manual_alarm_set";
        public static string ALARM_STATUS = "alarm_status";
        public static string Hour = "hour";
        public static string Min = "min";
        public static readonly string Work_Time = "work_time";
        public static readonly string IS_TPMS_CONNECTED = "is_tpms_connected";
        /// <summary>
        /// A placeholder in hh:mm shape.
        /// </summary>
        public static readonly string DASH = "--:--";
        public static readonly string TITLE_MESSAGE = "title_message";
        /// <summary>
        /// SAVING_TIME holds "alarm_time", the same string as ALARM_TIME, so both address one
        /// entry.
        /// </summary>
        public static string SAVING_TIME = "alarm_time";
        public static readonly string LAUNCHED_FROM = "launched_from";
        public static readonly string REPLY_ADDRESS = "reply_address";
        public static string Hour_saved = "hoursaved";
        public static string Min_saved = "minsaved";
        public static readonly string SHOWN_ONCE = "shownonce";
        public static readonly string REMINDERICONREFRESH = "reminderfinished";
        public static readonly string DATA_RECEIVED = "datareceived";
        public static readonly string CONNECTION_ESTABLISHED_TIME = "connectionestablished";
        /// <summary>
        /// Keys for received data, connection time and ECU serial number.
        /// </summary>
        public static readonly string ECU_SERIAL_NUMBER = "ecuserialnumber";

        /// <summary>
        /// Tag name string.
        /// </summary>
        public static readonly string encryptdataTag = "EncryptData";

        /// <summary>
        /// Three distinct DCD date keys.
        /// </summary>
        public static readonly string LAST_DOWNLOAD_DATE_OF_DCD = "lastDownloadDateOfDCD";
        public static readonly string NEXT_DOWNLOAD_DATE_OF_DCD = "nextDownloadDateOfDCD";
        public static readonly string NEXT_PLANNED_DOWNLOAD_DATE_OF_DCD = "nextPlannedDownloadDateOfDCD";

        /// <summary>
        /// Vehicle check sent date and odometer keys.
        /// </summary>
        public static readonly string VC_LAST_SENT_DATE = "VC_LAST_SENT_DATE";
        public static readonly string VC_NON_ZENSAVIO_ODOMETER = "VC_NON_ZENSAVIO_ODOMETER";

        /// <summary>
        /// Keys of the map a back-office call returns.
        /// </summary>
        public static readonly string ERROR = "ERROR";
        public static readonly string MODEL = "MODEL";

        /// <summary>
        /// Keys of the add activity page's colours and button styles in the theme resources.
        /// </summary>
        public static readonly string AddActivityFrameColor = "AddActivityFrameColor";
        /// <summary>
        /// Resource lookups are by exact key, so these strings must match the theme resource keys
        /// character for character.
        /// </summary>
        public static readonly string AddActivityLabelColor = "AddActivityLabelColor";
        public static readonly string AddActivitySelectedFrameColor = "AddActivitySelectedFrameColor";
        public static readonly string AddActivitySelectedLabelColor = "AddActivitySelectedLabelColor";
        public static readonly string AddActivitySaveEnableButton = "AddActivitySaveEnableButton";
        public static readonly string AddActivitySaveDisableButton = "AddActivitySaveDisableButton";

        /// <summary>
        /// Manual entries reach at most this many days after the last card withdrawal.
        /// </summary>
        public const int LAST_MANUAL_ENTRY_AVAILABLE_UPTO_DAY = 7;
    }
}
