using System;
using TachoGraphApp.Enum;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities
{
    /// <summary>
    /// Contains all the saved app setting values.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class PreferencesUtil
    {
        #region Constants

        /// <summary>
        /// Every property below passes this name as the store name, so all of them share one store.
        /// Changing it points every getter at a store with no saved keys, and each would then
        /// return its default until set again.
        /// </summary>
        public const string SHARED_NAME = "TachoGraphApp";
        #endregion

        #region Global Constants

        /// <summary>
        /// It allows to enable or disable logs.
        /// It should only be set to <c>true</c> for development devices, not for production.
        /// </summary>
        public static bool IsLogsEnabled
        {
            // The default is false, so logging stays off until it is set.
            get => Preferences.Get(Constants.Logs_Enabled, false, SHARED_NAME);
            set => Preferences.Set(Constants.Logs_Enabled, value, SHARED_NAME);
        }

        /// <summary>
        /// The Application's current connection type.
        /// </summary>
        public static ConnectionType AppConnectionType
        {
            // The enum is stored as its int value, and a missing key reads as 0, the enum member
            // with value 0 if there is one. Any stored int is cast as is, so renumbering
            // ConnectionType members changes how values already saved are read.
            get => (ConnectionType)Preferences.Get(Constants.AppConnectionType, 0, SHARED_NAME);
            // The value is written as an int so the getter's cast can map it back. Keep both sides
            // on the same numeric type.
            set => Preferences.Set(Constants.AppConnectionType, (int)value, SHARED_NAME);
        }

        /// <summary>
        /// The iOS app version name.
        /// </summary>
        public static string iOSAppVersion
        {
            get => Preferences.Get(Constants.IOSAPPVERSION, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.IOSAPPVERSION, value, SHARED_NAME);
        }

        /// <summary>
        /// The iOS app updated date.
        /// </summary>
        public static DateTime iOSAppLastUpdatedOn
        {
            // A missing key yields DateTime.MinValue. Callers should treat MinValue as "never
            // set".
            get => Preferences.Get(Constants.IOSAPPLASTUPDATEDON, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(Constants.IOSAPPLASTUPDATEDON, value, SHARED_NAME);
        }

        /// <summary>
        /// The saved zensavio connection count.
        /// </summary>
        public static int ZensaVioConnectionCount
        {
            // The count starts at 0. Only the caller increments it.
            get => Preferences.Get(Constants.ZensaVio_Connection_Count, 0, SHARED_NAME);
            set => Preferences.Set(Constants.ZensaVio_Connection_Count, value, SHARED_NAME);
        }

        /// <summary>
        /// The bool value, which indicates that whether the rate app popup has been shown or not.
        /// </summary>
        public static bool RateApp
        {
            get => Preferences.Get(Constants.Rate_App, false, SHARED_NAME);
            set => Preferences.Set(Constants.Rate_App, value, SHARED_NAME);
        }

        /// <summary>
        /// The last selected vehicle load value.
        /// </summary>
        public static int VehicleLoadValue
        {
            get => Preferences.Get(Constants.Vehicle_Load_Value, 0, SHARED_NAME);
            set => Preferences.Set(Constants.Vehicle_Load_Value, value, SHARED_NAME);
        }

        /// <summary>
        /// It contains whether the VRN is changed by user or not
        /// </summary>
        public static bool IsVRNChanged
        {
            get => Preferences.Get(Constants.IS_VRN_CHANGED, false, SHARED_NAME);
            set => Preferences.Set(Constants.IS_VRN_CHANGED, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated (RDL) DTCO Version 1
        /// </summary>
        public static string DTCOVersionPart1
        {
            // This is one of three string parts, each under its own key. Writing one part leaves
            // the others and DTCOVersion unchanged.
            get => Preferences.Get(Constants.DTCOVERSION1, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.DTCOVERSION1, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated (RDL) DTCO Version 2
        /// </summary>
        public static string DTCOVersionPart2
        {
            get => Preferences.Get(Constants.DTCOVERSION2, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.DTCOVERSION2, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated (RDL) DTCO Version 3
        /// </summary>
        public static string DTCOVersionPart3
        {
            get => Preferences.Get(Constants.DTCOVERSION3, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.DTCOVERSION3, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated (RDL) DTCO Version
        /// </summary>
        public static float DTCOVersion
        {
            // The value is stored as a float with a default of 0.0. It is held under its own key,
            // independent of the three string parts and the full string, so nothing here keeps
            // them consistent.
            get => Preferences.Get(Constants.RDL_DTCO_VERSION, 0.0f, SHARED_NAME);
            set => Preferences.Set(Constants.RDL_DTCO_VERSION, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated (RDL) DTCO Version full
        /// </summary>
        public static string DTCOVersionFull
        {
            // This is a separate key from DTCOVersion and the three parts. Setting it does not
            // update them.
            get => Preferences.Get(Constants.RDL_DTCO_VERSION_FULL, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.RDL_DTCO_VERSION_FULL, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated vehicle registration number.
        /// </summary>
        public static string VRN
        {
            get => Preferences.Get(Constants.VEHICLE_REGISTRATION_NUMBER, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.VEHICLE_REGISTRATION_NUMBER, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated vehicle identification number.
        /// </summary>
        public static string VIN
        {
            // Unlike VRN, this key comes from ZensaVioConstatnts, yet it lives in the same shared
            // store.
            get => Preferences.Get(ZensaVioConstatnts.VIN_PREFERENCE, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.VIN_PREFERENCE, value, SHARED_NAME);
        }

        /// <summary>
        /// The ECU serial number.
        /// </summary>
        public static string ECUNumber
        {
            get => Preferences.Get(Constants.ECU_SERIAL_NUMBER, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.ECU_SERIAL_NUMBER, value, SHARED_NAME);
        }

        /// <summary>
        /// The last login driver first name.
        /// </summary>
        public static string DriverFirstName
        {
            // This key comes from DTCOConstants. DriverName is stored under a separate key, so
            // setting the first or last name does not change it.
            get => Preferences.Get(DTCOConstants.PREF_DRIVER_FIRST_NAME, string.Empty, SHARED_NAME);
            set => Preferences.Set(DTCOConstants.PREF_DRIVER_FIRST_NAME, value, SHARED_NAME);
        }

        /// <summary>
        /// The last login driver last name.
        /// </summary>
        public static string DriverLastName
        {
            get => Preferences.Get(DTCOConstants.PREF_DRIVER_LAST_NAME, string.Empty, SHARED_NAME);
            set => Preferences.Set(DTCOConstants.PREF_DRIVER_LAST_NAME, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated driver first and last name.
        /// </summary>
        public static string DriverName
        {
            // This is independent of DriverFirstName and DriverLastName. Nothing here composes it
            // from them.
            get => Preferences.Get(DTCOConstants.PREF_DRIVER_NAME, string.Empty, SHARED_NAME);
            set => Preferences.Set(DTCOConstants.PREF_DRIVER_NAME, value, SHARED_NAME);
        }

        /// <summary>
        /// The updated current driver card number.
        /// </summary>
        public static string DriverCardNumber
        {
            get => Preferences.Get(Constants.RDL_DRIVER_CARD_NUMBER, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.RDL_DRIVER_CARD_NUMBER, value, SHARED_NAME);
        }

        /// <summary>
        /// This is the co-driver's name, with an empty default when none is saved.
        /// </summary>
        public static string CoDriverName
        {
            get => Preferences.Get(Constants.RDL_CO_DRIVER_NAME, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.RDL_CO_DRIVER_NAME, value, SHARED_NAME);
        }

        /// <summary>
        /// This is the co-driver's card number, with an empty default when none is saved.
        /// </summary>
        public static string CoDriverCardNumber
        {
            get => Preferences.Get(Constants.RDL_CO_DRIVER_CARD_NUMBER, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.RDL_CO_DRIVER_CARD_NUMBER, value, SHARED_NAME);
        }

        /// <summary>
        /// To remember the last drivers current rest time on countdown while exit and reopen the app
        /// </summary>
        public static string DurationOfCurrentRest
        {
            // The rest duration is held as a string, so it survives the app exiting and reopening.
            // An empty string means no countdown is saved.
            get => Preferences.Get(ZensaVioConstatnts.DURATION_OF_CURRENT_REST, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.DURATION_OF_CURRENT_REST, value, SHARED_NAME);
        }

        /// <summary>
        /// The zensavio software version number.
        /// </summary>
        public static string ZensaVioVersionNumber
        {
            get => Preferences.Get(Constants.SL_VERSION_NUMBER, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.SL_VERSION_NUMBER, value, SHARED_NAME);
        }

        /// <summary>
        /// The zensavio tacho graph device serial number
        /// </summary>
        public static string ZensaVioSerialNumber
        {
            get => Preferences.Get(Constants.SERIAL_NUMBER, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.SERIAL_NUMBER, value, SHARED_NAME);
        }

        /// <summary>
        /// The last connected TachoGraph device name.
        /// </summary>
        public static string ZensaVioName
        {
            get => Preferences.Get(Constants.DeviceName, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.DeviceName, value, SHARED_NAME);
        }

        /// <summary>
        /// The last connected TachoGraph device address.
        /// </summary>
        public static string ZensaVioAddress
        {
            get => Preferences.Get(Constants.ADDRESS, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.ADDRESS, value, SHARED_NAME);
        }

        /// <summary>
        /// The zensavio tacho graph device pin.
        /// </summary>
        public static string ZensaVioPin
        {
            get => Preferences.Get(Constants.PIN, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.PIN, value, SHARED_NAME);
        }

        /// <summary>
        /// The date when the TachoGraph device was upgraded
        /// </summary>
        public static DateTime ZensaVioFirmwareUpgradeDate
        {
            // MinValue means no upgrade date has been saved. ZensaVioFirmwareUpgradeCheckDate is
            // kept in a separate key, so writing one never changes the other.
            get => Preferences.Get(ZensaVioConstatnts.FIRMWARE_UPGRADE_DATE, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.FIRMWARE_UPGRADE_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// To temporarily stores the firmware upgrade check date.
        /// Which will be retained in ZensaVioFirmwareUpgradeDate, after successful upgradation.
        /// </summary>
        public static DateTime ZensaVioFirmwareUpgradeCheckDate
        {
            // This is a separate key from ZensaVioFirmwareUpgradeDate. Nothing here copies it
            // across; that must be done by whoever completes the upgrade.
            get => Preferences.Get(ZensaVioConstatnts.FIRMWARE_UPGRADE_CHECK_DATE, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.FIRMWARE_UPGRADE_CHECK_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// For rememebering whether licence is agreed or not.
        /// </summary>
        public static bool IsLicenceAgreed
        {
            get => Preferences.Get(Constants.IS_LICENCE_AGREED, false, SHARED_NAME);
            set => Preferences.Set(Constants.IS_LICENCE_AGREED, value, SHARED_NAME);
        }

        /// <summary>
        /// For rememebering whether remote control is enabled or not.
        /// </summary>
        public static bool IsRemoteControlEnabled
        {
            get => Preferences.Get(Constants.isRemoteControlEnabled, false, SHARED_NAME);
            set => Preferences.Set(Constants.isRemoteControlEnabled, value, SHARED_NAME);
        }

        /// <summary>
        /// To check whether offline manual entry data needs to be uploaded.
        /// </summary>
        public static bool IsOfflineManualEntryData
        {
            get => Preferences.Get(ZensaVioConstatnts.OFFLINE_MANUALENTRY_DATA, false, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.OFFLINE_MANUALENTRY_DATA, value, SHARED_NAME);
        }

        /// <summary>
        /// To keep track of how many bitsp slots are used.
        /// </summary>
        public static string SlotKey
        {
            // The slot usage is kept as a string. An empty value means nothing is recorded.
            get => Preferences.Get(ZensaVioConstatnts.SLOT_KEY, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.SLOT_KEY, value, SHARED_NAME);
        }

        /// <summary>
        /// To check whether the card is withdrawn.
        /// </summary>
        public static DateTime LastCardWithdrawalTime
        {
            // MinValue is returned when no withdrawal has been recorded.
            get => Preferences.Get(ZensaVioConstatnts.TIME_LAST_CARD_WITHDRAWAL, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.TIME_LAST_CARD_WITHDRAWAL, value, SHARED_NAME);
        }

        /// <summary>
        /// To check whether the card is connected.
        /// </summary>
        public static DateTime LastConnectionTime
        {
            // MinValue is returned when no connection has been recorded.
            get => Preferences.Get(ZensaVioConstatnts.TIME_LAST_CONNECTION, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.TIME_LAST_CONNECTION, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official country name from the shared memory.
        /// </summary>
        public static string CountryName
        {
            get => Preferences.Get(ZensaVioConstatnts.COUNTRY, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.COUNTRY, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official country code from the shared memory.
        /// </summary>
        public static string CountryCode
        {
            get => Preferences.Get(ZensaVioConstatnts.COUNTRY_CODE, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.COUNTRY_CODE, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official country hex from the shared memory.
        /// </summary>
        public static string CountryHex
        {
            get => Preferences.Get(ZensaVioConstatnts.COUNTRY_HEX, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.COUNTRY_HEX, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official country flag from the shared memory.
        /// </summary>
        public static string CountryFlag
        {
            get => Preferences.Get(ZensaVioConstatnts.COUNTRY_FLAG, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.COUNTRY_FLAG, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official country region from the shared memory.
        /// </summary>
        public static string CountryRegion
        {
            get => Preferences.Get(ZensaVioConstatnts.REIGON, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.REIGON, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official country region hex from the shared memory.
        /// </summary>
        public static string CountryRegionHex
        {
            get => Preferences.Get(ZensaVioConstatnts.REIGON_HEX, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.REIGON_HEX, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official start country name from the shared memory.
        /// </summary>
        public static string StartCountryName
        {
            get => Preferences.Get(ZensaVioConstatnts.START_COUNTRY, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.START_COUNTRY, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official start country code from the shared memory.
        /// </summary>
        public static string StartCountryCode
        {
            get => Preferences.Get(ZensaVioConstatnts.START_COUNTRY_CODE, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.START_COUNTRY_CODE, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official start country hex from the shared memory.
        /// </summary>
        public static string StartCountryHex
        {
            get => Preferences.Get(ZensaVioConstatnts.START_COUNTRY_HEX, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.START_COUNTRY_HEX, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official start country flag from the shared memory.
        /// </summary>
        public static string StartCountryFlag
        {
            get => Preferences.Get(ZensaVioConstatnts.START_COUNTRY_FLAG, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.START_COUNTRY_FLAG, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official start country region from the shared memory.
        /// </summary>
        public static string StartCountryRegion
        {
            get => Preferences.Get(ZensaVioConstatnts.START_REIGON, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.START_REIGON, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official start country region hex from the shared memory.
        /// </summary>
        public static string StartCountryRegionHex
        {
            get => Preferences.Get(ZensaVioConstatnts.START_REIGON_HEX, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.START_REIGON_HEX, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official end country name from the shared memory.
        /// </summary>
        public static string EndCountryName
        {
            get => Preferences.Get(ZensaVioConstatnts.END_COUNTRY, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.END_COUNTRY, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official end country code from the shared memory.
        /// </summary>
        public static string EndCountryCode
        {
            get => Preferences.Get(ZensaVioConstatnts.END_COUNTRY_CODE, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.END_COUNTRY_CODE, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official end country hex from the shared memory.
        /// </summary>
        public static string EndCountryHex
        {
            get => Preferences.Get(ZensaVioConstatnts.END_COUNTRY_HEX, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.END_COUNTRY_HEX, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official end country flag from the shared memory.
        /// </summary>
        public static string EndCountryFlag
        {
            get => Preferences.Get(ZensaVioConstatnts.END_COUNTRY_FLAG, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.END_COUNTRY_FLAG, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official end country region from the shared memory.
        /// </summary>
        public static string EndCountryRegion
        {
            get => Preferences.Get(ZensaVioConstatnts.END_REIGON, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.END_REIGON, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the official end country region hex from the shared memory.
        /// </summary>
        public static string EndCountryRegionHex
        {
            get => Preferences.Get(ZensaVioConstatnts.END_REIGON_HEX, string.Empty, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.END_REIGON_HEX, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the default working time from the shared memory set in configuration.
        /// </summary>
        public static int ManualEntryDefaultWorkingTime
        {
            // The fallback is 5, not 0. Until a value is saved, manual entry sees a default
            // working time of 5 in whatever unit the configuration uses.
            get => Preferences.Get(ZensaVioConstatnts.CONFIGURABLE_WORK_PERIOD, 5, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.CONFIGURABLE_WORK_PERIOD, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the manual entry configure rest or unknown time from the shared memory set in configuration.
        /// </summary>
        public static int ManualEntryConfigureRestOrUnknown
        {
            get => Preferences.Get(ZensaVioConstatnts.MANUAL_ENTRY_CONFIG_REST_UNKNOWN, 0, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.MANUAL_ENTRY_CONFIG_REST_UNKNOWN, value, SHARED_NAME);
        }

        /// <summary>
        /// The last connected TachoGraph device model.
        /// In case of reconection there is change in pairing name.
        /// Had to fetch the exct model with the help of fw version number.
        /// </summary>
        public static string ReconnectModel
        {
            // This is kept apart from ZensaVioName, because the pairing name can differ on
            // reconnect.
            get => Preferences.Get(Constants.RECONNECT_MODEL, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.RECONNECT_MODEL, value, SHARED_NAME);
        }

        /// <summary>
        /// To get whether GPS data is enabled or disabled.
        /// </summary>
        public static bool IsGPSDataEnabled
        {
            get => Preferences.Get(ZensaVioConstatnts.IS_GPS_DATA_ENABLED, false, SHARED_NAME);
            set => Preferences.Set(ZensaVioConstatnts.IS_GPS_DATA_ENABLED, value, SHARED_NAME);
        }

        /// <summary>
        /// To store the collection calendar data.
        /// </summary>
        public static string CalendarData
        {
            // This holds serialized calendar data as a single string. An empty string means
            // nothing has been collected.
            get => Preferences.Get(Constants.CALENDAR_DATA, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.CALENDAR_DATA, value, SHARED_NAME);
        }

        /// <summary>
        /// To store last collected calendar data driver card number.
        /// </summary>
        public static string CalendarLastDriverCardNumber
        {
            // This is paired with CalendarData only by convention. Each value is written
            // independently.
            get => Preferences.Get(Constants.CALENDAR_LAST_DRIVER_CARD_NUMBER, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.CALENDAR_LAST_DRIVER_CARD_NUMBER, value, SHARED_NAME);
        }

        /// <summary>
        /// To store calendar data last download Date.
        /// </summary>
        public static string CalendarDownloadDate
        {
            // The date is kept as a string, not a DateTime, so its format is whatever the caller
            // writes. An empty string means no download has been recorded.
            get => Preferences.Get(Constants.CALENDAR_LAST_SYNCED_DATE, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.CALENDAR_LAST_SYNCED_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// To store Diagnostic data last download Date.
        /// </summary>
        public static DateTime DiagnosticLastDate
        {
            // Unlike the other dates here, a missing key returns the current time, not
            // DateTime.MinValue. That value is computed on each read, so two reads before the
            // first Set can differ. A caller cannot use MinValue to tell "never synced" apart from
            // a real date.
            get => Preferences.Get(Constants.DIAGNOSTIC_LAST_SYNCED_DATE, DateTime.Now, SHARED_NAME);
            set => Preferences.Set(Constants.DIAGNOSTIC_LAST_SYNCED_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// last upload date QUARIREX counter.
        /// </summary>
        public static DateTime QUARIREXCounterUploadDate
        {
            // MinValue means no upload has been recorded, so any real date compares as later.
            get => Preferences.Get(Constants.QUARIREX_COUNTER_UPLOAD_DATE, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(Constants.QUARIREX_COUNTER_UPLOAD_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// To store gps upload date.
        /// </summary>
        public static DateTime GPSUploadDate
        {
            // MinValue means no GPS upload has been recorded.
            get => Preferences.Get(Constants.GPS_UPLOAD_DATE, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(Constants.GPS_UPLOAD_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// last tpms upload date.
        /// </summary>
        public static DateTime TPMSUploadDate
        {
            // MinValue means no TPMS upload has been recorded.
            get => Preferences.Get(Constants.TPMS_UPLOAD_DATE, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(Constants.TPMS_UPLOAD_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// Fuel consumption counter
        /// </summary>
        public static string FUEL_CONSUMPTION_LAST
        {
            // Despite the constant-style name, this is a string property with an empty default.
            get => Preferences.Get(Constants.FUEL_CONSUMPTION_LAST, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.FUEL_CONSUMPTION_LAST, value, SHARED_NAME);
        }

        /// <summary>
        /// Odometer Last Driven Data in KM
        /// </summary>
        public static string ODOMETER_LAST
        {
            // This is a string property, so any numeric parsing is left to the caller. An empty
            // string means nothing has been saved.
            get => Preferences.Get(Constants.ODOMETER_LAST, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.ODOMETER_LAST, value, SHARED_NAME);
        }

        /// <summary>
        /// HMI Session related data.
        /// </summary>
        public static bool IsHMISessionEnabled
        {
            get => Preferences.Get(Constants.IsHMISessionEnabled, false, SHARED_NAME);
            set => Preferences.Set(Constants.IsHMISessionEnabled, value, SHARED_NAME);
        }

        /// <summary>
        /// QUARIREX counter Session related data.
        /// </summary>
        public static bool IsQUARIREXCounterEnabled
        {
            get => Preferences.Get(Constants.IsQUARIREXCounterEnabled, false, SHARED_NAME);
            set => Preferences.Set(Constants.IsQUARIREXCounterEnabled, value, SHARED_NAME);
        }

        /// <summary>
        /// DCD status value for firmware upgrade.
        /// </summary>
        public static DCDStatus DCDStatus
        {
            // This uses the same int round trip as the other enums. An unsaved status reads as 0,
            // and renumbering DCDStatus changes how a status saved earlier is read.
            get => (DCDStatus)Preferences.Get(Constants.DCD_STATUS, 0, SHARED_NAME);
            set => Preferences.Set(Constants.DCD_STATUS, (int)value, SHARED_NAME);
        }

        /// <summary>
        /// To get the Backend Login User Details
        /// </summary>
        public static string LoginAccount
        {
            get => Preferences.Get(Constants.LOGIN_ACCOUNT, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.LOGIN_ACCOUNT, value, SHARED_NAME);
        }

        /// <summary>
        /// This defaults to an empty string when nothing has been saved.
        /// </summary>
        public static string LoginUserName
        {
            get => Preferences.Get(Constants.LOGIN_USER_NAME, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.LOGIN_USER_NAME, value, SHARED_NAME);
        }

        /// <summary>
        /// This defaults to an empty string when nothing has been saved.
        /// </summary>
        public static string LoginPassword
        {
            get => Preferences.Get(Constants.LOGIN_PASSWORD, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.LOGIN_PASSWORD, value, SHARED_NAME);
        }

        /// <summary>
        /// To get the Backend Login User Details in Json format
        /// </summary>
        public static string OnlineUserJsonStr
        {
            // The user details are held as a JSON string. An empty string means no user is stored.
            get => Preferences.Get(Constants.ONLINE_USER_JSON_STR, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.ONLINE_USER_JSON_STR, value, SHARED_NAME);
        }

        /// <summary>
        /// To Assign the Privilege for login User (Manager, Administrator, Driver)
        /// </summary>
        public static int Privilege
        {
            // The privilege is stored as a plain int with a default of 0. The mapping to roles is
            // not defined here.
            get => Preferences.Get(Constants.LOGIN_PRIVILEGE, 0, SHARED_NAME);
            set => Preferences.Set(Constants.LOGIN_PRIVILEGE, value, SHARED_NAME);
        }

        /// <summary>
        /// To Get all the Privilege for login User (Manager, Administrator, Driver)
        /// </summary>
        public static string PrivilegeJsonStr
        {
            // The privileges are held as a JSON string. An empty string means none have been
            // saved.
            get => Preferences.Get(Constants.PRIVILEGE_JSON_STR, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.PRIVILEGE_JSON_STR, value, SHARED_NAME);
        }

        /// <summary>
        /// To Handle the Privilege Change Event
        /// </summary>
        public static bool IsPriviliegeChanged
        {
            // The default is false until a change is recorded.
            get => Preferences.Get(Constants.PRIVILEGE_CHANGE_BOOL, false, SHARED_NAME);
            set => Preferences.Set(Constants.PRIVILEGE_CHANGE_BOOL, value, SHARED_NAME);
        }

        /// <summary>
        /// To Get the login user's last message read date.
        /// </summary>
        public static DateTime MessageLastReadDate
        {
            // MinValue means nothing has been read yet, so every message date compares as newer.
            get => Preferences.Get(Constants.MESSAGE_LAST_READ_DATE, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(Constants.MESSAGE_LAST_READ_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// To Store app theme color model (Light, Dark).
        /// </summary>
        public static ThemeMode AppThemeMode
        {
            // The theme mode is stored as an int and read back by cast. With no saved value it is
            // 0, whichever ThemeMode member has value 0.
            get => (ThemeMode)Preferences.Get(Constants.THEME_MODE, 0, SHARED_NAME);
            set => Preferences.Set(Constants.THEME_MODE, (int)value, SHARED_NAME);
        }

        /// <summary>
        /// To Store app theme type (Blue, Green, Orange).
        /// </summary>
        public static ThemeType AppThemeType
        {
            // The theme type is stored as an int and read back by cast. With no saved value it is
            // 0, so reordering ThemeType members changes the theme users see after an update.
            get => (ThemeType)Preferences.Get(Constants.THEME_TYPE, 0, SHARED_NAME);
            set => Preferences.Set(Constants.THEME_TYPE, (int)value, SHARED_NAME);
        }

        /// <summary>
        /// To Store unsent vehicle check data in json format.
        /// </summary>
        public static string VehicleCheckData
        {
            // Unsent vehicle check data is held here as a JSON string. An empty string means
            // nothing is waiting.
            get => Preferences.Get(Constants.VEHICLE_CHECK_DATA, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.VEHICLE_CHECK_DATA, value, SHARED_NAME);
        }

        /// <summary>
        /// To Store unsent vehicle check image data in json format.
        /// </summary>
        public static string VehicleCheckImageData
        {
            // This is stored apart from VehicleCheckData. The two keys are written independently,
            // so one can be empty while the other holds data.
            get => Preferences.Get(Constants.VEHICLE_CHECK_IMAGE_DATA, string.Empty, SHARED_NAME);
            set => Preferences.Set(Constants.VEHICLE_CHECK_IMAGE_DATA, value, SHARED_NAME);
        }

        /// <summary>
        /// To Store last vehicle check uploaded date.
        /// </summary>
        public static DateTime VCLastSentDate
        {
            // MinValue means no vehicle check has been sent yet.
            get => Preferences.Get(Constants.VC_LAST_SENT_DATE, DateTime.MinValue, SHARED_NAME);
            set => Preferences.Set(Constants.VC_LAST_SENT_DATE, value, SHARED_NAME);
        }

        /// <summary>
        /// To Store the non Zensavio Odometer Driver Inputted data.
        /// </summary>
        public static long VCNonZensavioOdometer
        {
            // The odometer is stored as a long, and the default is 0L, so the getter's type
            // matches the stored value. An unsaved odometer reads as 0.
            get => Preferences.Get(Constants.VC_NON_ZENSAVIO_ODOMETER, 0L, SHARED_NAME);
            set => Preferences.Set(Constants.VC_NON_ZENSAVIO_ODOMETER, value, SHARED_NAME);
        }
        #endregion
    }
}
