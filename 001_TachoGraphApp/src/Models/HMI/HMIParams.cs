/*
 * Plain data holder for one HMI record, with public fields and no logic: card slot, country and
 * region codes as hex strings, start and end times as strings, DateTime values and millisecond
 * counts, activity and entry types, and durations.
 */
using System;
using TachoGraphApp.Localisation;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models.HMI
{
    [Preserve(AllMembers = true)]
    public class HMIParams
    {
        public string SmartCardSlot, StartCountryHex, EndCountryHex, StartTime, EndTime;
        public DateTime StartDateTime, EndDateTime;
        public string ActivityType, WorkPeriodEntryType;
        public string DateTimeUTC, DateTimeUTCStart, DateTimeUTCEnd;
        public string Duration;
        public int DurationValue;
        public long LastEntryEndTime, DriverPlaceEntryTime;
        public string CardNumber;
        public long StartTimeMillis, EndTimeMillis;
        public string RegionHex;
    }
}
