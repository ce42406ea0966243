/*
 * Stores two boolean printout settings per printout sequence in Xamarin.Essentials Preferences:
 * whether to print in UTC and whether to print the current day. Only the driver 24-hour, driver
 * activities and vehicle diagram sequences have keys. For any other SequenceID, the readers return
 * false and the writers do nothing. The readers use different defaults for unset keys:
 * IsValidSettingsStored treats an unset flag as false, while IsUTCPrintoutTime and
 * PrintoutCurrentDay treat it as true. As a result, a sequence with nothing stored reports no
 * valid settings yet still reads as UTC and current day.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
	[Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	public static class SequencePersistentDataManager
	{
		/// <summary>
		/// These keys are shared by readers and writers, so renaming one loses any value already
		/// stored under it.
		/// </summary>
		public const string PRINTOUT_DRIVER_DAY_UTC_TIME = "isDriverDayUTCTime";
		public const string PRINTOUT_DRIVER_DAY_CURRENT_DAY = "isDriverDayCurrDay";

		public const string PRINTOUT_DRIVER_ACTIVITIES_UTC_TIME = "isDriverActUTCTime";
		public const string PRINTOUT_DRIVER_ACTIVITIES_CURRENT_DAY = "isDriverActCurrDay";

		public const string PRINTOUT_VEHICLE_VDIAGRAM_UTC_TIME = "isVehicleDiagActUTCTime";
		public const string PRINTOUT_VEHICLE_VDIAGRAM_CURRENT_DAY = "isVehicleDiagActCurrDay";

		/// <summary>
		/// True only if at least one of the two flags is stored as true. Storing both as false
		/// gives the same result as never storing them.
		/// </summary>
		public static bool IsValidSettingsStored(SequenceID sequenceID)
		{
			bool retval = false;
			switch (sequenceID)
			{
				case SequenceID.eSequenceID_Driver24HPrintout:
					retval = Preferences.Get(PRINTOUT_DRIVER_DAY_UTC_TIME, false) || Preferences.Get(PRINTOUT_DRIVER_DAY_CURRENT_DAY, false);
					break;
				case SequenceID.eSequenceID_DriverActivitiesPrintout:
					retval = Preferences.Get(PRINTOUT_DRIVER_ACTIVITIES_UTC_TIME, false) || Preferences.Get(PRINTOUT_DRIVER_ACTIVITIES_CURRENT_DAY, false);
					break;
				case SequenceID.eSequenceID_VehicleDiagramPrintout:
					retval = Preferences.Get(PRINTOUT_VEHICLE_VDIAGRAM_UTC_TIME, false) || Preferences.Get(PRINTOUT_VEHICLE_VDIAGRAM_CURRENT_DAY, false);
					break;
			}


			return retval;
		}
		public static bool IsUTCPrintoutTime(SequenceID sequenceID)
		{
			bool retval = false;
			switch (sequenceID)
			{
				case SequenceID.eSequenceID_Driver24HPrintout:
					// An unset key reads as true here, so UTC is assumed until a value is stored.
					retval = Preferences.Get(PRINTOUT_DRIVER_DAY_UTC_TIME, true);
					break;
				case SequenceID.eSequenceID_DriverActivitiesPrintout:
					retval = Preferences.Get(PRINTOUT_DRIVER_ACTIVITIES_UTC_TIME, true);
					break;
				case SequenceID.eSequenceID_VehicleDiagramPrintout:
					retval = Preferences.Get(PRINTOUT_VEHICLE_VDIAGRAM_UTC_TIME, true);
					break;
			}
			return retval;
		}
		public static bool PrintoutCurrentDay(SequenceID sequenceID)
		{
			bool retval = false;
			switch (sequenceID)
			{
				case SequenceID.eSequenceID_Driver24HPrintout:
					// An unset key reads as true, so the current day is assumed until a value is
					// stored.
					retval = Preferences.Get(PRINTOUT_DRIVER_DAY_CURRENT_DAY, true);
					break;
				case SequenceID.eSequenceID_DriverActivitiesPrintout:
					retval = Preferences.Get(PRINTOUT_DRIVER_ACTIVITIES_CURRENT_DAY, true);
					break;
				case SequenceID.eSequenceID_VehicleDiagramPrintout:
					retval = Preferences.Get(PRINTOUT_VEHICLE_VDIAGRAM_CURRENT_DAY, true);
					break;
			}

			return retval;
		}
		public static void StorePrintoutTimeUTC(SequenceID sequenceID, bool isUTC)
		{
			// Only the three printout sequences are written. Any other SequenceID leaves
			// Preferences unchanged.
			switch (sequenceID)
			{
				case SequenceID.eSequenceID_Driver24HPrintout:
					Preferences.Set(PRINTOUT_DRIVER_DAY_UTC_TIME, isUTC);
					break;
				case SequenceID.eSequenceID_DriverActivitiesPrintout:
					Preferences.Set(PRINTOUT_DRIVER_ACTIVITIES_UTC_TIME, isUTC);
					break;
				case SequenceID.eSequenceID_VehicleDiagramPrintout:
					Preferences.Set(PRINTOUT_VEHICLE_VDIAGRAM_UTC_TIME, isUTC);
					break;
			}
		}
		public static void StorePrintoutCurrentDay(SequenceID sequenceID, bool isCurrDay)
		{
			switch (sequenceID)
			{
				case SequenceID.eSequenceID_Driver24HPrintout:
					Preferences.Set(PRINTOUT_DRIVER_DAY_CURRENT_DAY, isCurrDay);
					break;
				case SequenceID.eSequenceID_DriverActivitiesPrintout:
					Preferences.Set(PRINTOUT_DRIVER_ACTIVITIES_CURRENT_DAY, isCurrDay);
					break;
				case SequenceID.eSequenceID_VehicleDiagramPrintout:
					Preferences.Set(PRINTOUT_VEHICLE_VDIAGRAM_CURRENT_DAY, isCurrDay);
					break;
			}
		}
	}
}
