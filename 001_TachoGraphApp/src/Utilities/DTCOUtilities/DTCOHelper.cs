/*
 * Decodes hexadecimal reply strings from the tachograph link into readable values: card number,
 * driver names with their own code pages, activity status, sixteen driving-time parameters, speed,
 * voltages and timestamps. Most decoders address the reply by character offset, treat each two hex
 * characters as one byte, and start reading at offset 6. The version helpers read the three
 * version parts kept in PreferencesUtil and write derived values back there.
 * ReturnDriverNameWithEncoding also saves the driver's names there, so these static methods share
 * state through preferences rather than fields. GetDTCOTimeStamp builds on GetDTCODateTime and
 * reports its result to the HMIPerformance singleton.
 */
using System;
using System.Globalization;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities.ZensavioUtilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.DTCOUtilities
{
    /// <summary>
    /// Tells the Xamarin linker to keep every member of this class.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DTCOHelper
    {
        /// <summary>
        /// The result is parsed from numericVersion, which is captured before any letter is
        /// appended. So parts "1", "4" and "43" give 1.4 whatever the third part is.
        /// </summary>
        public static double GetDTCOVersion()
        {
            string VersionValue;
            string numericVersion = string.Empty;
            try
            {
                string versionPart1 = PreferencesUtil.DTCOVersionPart1;
                VersionValue = versionPart1 + "." + PreferencesUtil.DTCOVersionPart2;
                numericVersion = VersionValue;
                string versionPart3 = PreferencesUtil.DTCOVersionPart3;
                // The third part selects a letter suffix. For "43" the choice also depends on the
                // first part, and any third part not listed adds nothing.
                if (versionPart3.Equals("19") || versionPart3.Equals("13") || versionPart3.Equals("39"))
                {
                    VersionValue += "a";
                }
                else if (versionPart3.Equals("14") || versionPart3.Equals("46"))
                {
                    VersionValue += "u";
                }
                else if (versionPart3.Equals("21"))
                {
                    VersionValue += "s";
                }
                else if (versionPart3.Equals("25"))
                {
                    VersionValue += "b";
                }
                else if (versionPart3.Equals("43"))
                {
                    if (versionPart1.Equals("1"))
                    {
                        VersionValue += "a";
                    }
                    else if (versionPart1.Equals("2"))
                    {
                        VersionValue += "u1";
                    }
                }
            }
            catch (Exception E)
            {
                VersionValue = string.Empty;
            }
            // Invariant culture keeps the dot as decimal separator; if the text does not parse,
            // version stays 0.
            double.TryParse(numericVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out double version);
            return version;
        }
        public static bool IsDTCO3AndAbove()
        {
            try
            {
                // A null part converts to 0 and gives false; text that is not a number throws and
                // is caught, also giving false.
                if (Convert.ToInt32(PreferencesUtil.DTCOVersionPart1) >= 3)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the full version label from numeric parts and stores it as DTCOVersionFull. It
        /// then stores and returns the numeric major.minor value as DTCOVersion.
        /// </summary>
        public static float VersionCreator(int versionPart1, int versionPart2, int versionPart3)
        {
            string VersionValue = versionPart1.ToString() + "." + versionPart2.ToString();

            if (Convert.ToString(versionPart3).EqualsIgnoreCase("19") || Convert.ToString(versionPart3).EqualsIgnoreCase("13") || Convert.ToString(versionPart3).EqualsIgnoreCase("39"))
            {
                VersionValue += "a";
            }
            else if (Convert.ToString(versionPart3).EqualsIgnoreCase("14") || Convert.ToString(versionPart3).EqualsIgnoreCase("46"))
            {
                if (Convert.ToString(versionPart3).EqualsIgnoreCase("14"))
                {
                    // For third part 14, the "u" is added only when the first part is not 2 and
                    // the second is not 0: (1,4,14) gives "1.4u", while (2,0,14) and (1,0,14) stay
                    // plain.
                    if (!Convert.ToString(versionPart1).EqualsIgnoreCase("2") && !Convert.ToString(versionPart2).EqualsIgnoreCase("0"))
                    {
                        VersionValue += "u";
                    }
                }
                else
                {
                    VersionValue += "u";
                }
            }
            else if (Convert.ToString(versionPart3).EqualsIgnoreCase("21"))
            {
                VersionValue += "s";
            }
            else if (Convert.ToString(versionPart3).EqualsIgnoreCase("25"))
            {
                VersionValue += "b";
            }
            else if (Convert.ToString(versionPart3).EqualsIgnoreCase("43"))
            {
                if (Convert.ToString(versionPart1).EqualsIgnoreCase("1"))
                {
                    VersionValue += "a";
                }
                else if (Convert.ToString(versionPart1).EqualsIgnoreCase("2"))
                {
                    VersionValue += "u1";
                }
            }
            PreferencesUtil.DTCOVersionFull = VersionValue;
            // Keeps the first three characters, which is exactly major.minor when both parts are
            // single digits: "2.4u1" becomes "2.4" and then 2.4f.
            VersionValue = VersionValue.Substring(0, 3);
            float.TryParse(VersionValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float result);
            PreferencesUtil.DTCOVersion = result;
            return result;
        }

        /// <summary>
        /// Decodes the card number from the reply after its first six hex characters, turning each
        /// two-character pair into one character, and trims surrounding spaces; null gives an empty
        /// string.
        /// </summary>
        public static string ReturnCardNumber(string replyData)
        {
            string returnString = string.Empty;

            try
            {
                if (replyData == null)
                {
                    return returnString;
                }

                // The loop stops eight characters before the end and the last pair is read after
                // it. A 14-character reply reads pairs at 6, 8 and 10 in the loop and 12
                // afterwards, giving four characters.
                for (int i = 0; i < replyData.Length - 8; i += 2)
                {
                    if (i + 8 == replyData.Length)
                    {
                        returnString += ((char)(Utility.GetSubStringPart16Radix(replyData, i + 6, 0))).ToString();
                    }
                    else
                    {
                        returnString += ((char)(Utility.GetSubStringPart16Radix(replyData, i + 6, i + 8))).ToString();
                    }
                }
                returnString += ((char)(Utility.GetSubStringPart16Radix(replyData, replyData.Length - 2, 0))).ToString();
                returnString = returnString.Trim();

            }
            catch (Exception exp)
            {
                returnString = string.Empty;
                // Any exception while decoding discards the partial text and returns an empty
                // string.
                ConsoleManager.WriteLine("EXCEPTION : " + exp.StackTrace);
            }
            return returnString;
        }

        /// <summary>
        /// Decodes two 35-byte name fields, each preceded by its own code-page byte. In a
        /// 150-character reply the code pages sit at offsets 6 and 78, the first field at 8 to 77
        /// and the second at 80 to 149.
        /// </summary>
        public static string ReturnDriverNameWithEncoding(string replyData, bool is_co_driver = false)
        {

            try
            {
                sbyte[] firstnamesbyte = new sbyte[35];
                sbyte[] lastnamesbyte = new sbyte[35];

                // The code page is parsed as a hex byte, so "0A" means 10.
                int firstnamecodepage = int.Parse(replyData.Substring(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                int lastnamecodepage = int.Parse(replyData.Substring(78, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

                string firstnameEncoding;
                string lastnameEncoding;
                // Code-page numbers not listed here, including 1, fall back to ISO-8859-1. The
                // chosen encoding name is passed to StringHelper.NewString as it stands.
                switch (firstnamecodepage)
                {
                    case 2:
                        firstnameEncoding = "ISO-8859-2";
                        break;

                    // Latin alphabets for South European languages
                    case 3:
                        firstnameEncoding = "ISO-8859-3";
                        break;

                    // Latin/Cyrillic alphabet for Bulgarian, Byelorussian, Macedonian, Russian, Serbian and Ukrainian
                    case 5:
                        firstnameEncoding = "ISO-8859-5";
                        break;

                    // Latin/Greek alphabet
                    case 7:
                        firstnameEncoding = "ISO-8859-7";
                        break;

                    // Latin alphabet for Turkish
                    case 9:
                        firstnameEncoding = "ISO-8859-9";
                        break;

                    // Latin alphabet for Baltic Rim languages
                    case 13:
                        firstnameEncoding = "ISO-8859-13";
                        break;

                    // Westernised Latin alphabet
                    case 15:
                        firstnameEncoding = "ISO-8859-15";
                        break;

                    case 16:
                        firstnameEncoding = "Windows-1250";
                        break;

                    case 80:
                        firstnameEncoding = "Cyrillic";
                        break;

                    case 85:
                        firstnameEncoding = "Cyrillic";
                        break;

                    default:
                        firstnameEncoding = "ISO-8859-1";
                        break;
                }
                switch (lastnamecodepage)
                {
                    case 2:
                        lastnameEncoding = "ISO-8859-2";
                        break;

                    // Latin alphabets for South European languages
                    case 3:
                        lastnameEncoding = "ISO-8859-3";
                        break;

                    // Latin/Cyrillic alphabet for Bulgarian, Byelorussian, Macedonian, Russian, Serbian and Ukrainian
                    case 5:
                        lastnameEncoding = "ISO-8859-5";
                        break;

                    // Latin/Greek alphabet
                    case 7:
                        lastnameEncoding = "ISO-8859-7";
                        break;

                    // Latin alphabet for Turkish
                    case 9:
                        lastnameEncoding = "ISO-8859-9";
                        break;

                    // Latin alphabet for Baltic Rim languages
                    case 13:
                        lastnameEncoding = "ISO-8859-13";
                        break;

                    // Westernised Latin alphabet
                    case 15:
                        lastnameEncoding = "ISO-8859-15";
                        break;

                    case 16:
                        lastnameEncoding = "Windows-1250";
                        break;

                    case 80:
                        lastnameEncoding = "Cyrillic";
                        break;

                    case 85:
                        lastnameEncoding = "Cyrillic";
                        break;

                    default:
                        lastnameEncoding = "ISO-8859-1";
                        break;
                }
                if (replyData != null)
                {
                    // Offset i+6 walks the reply one byte at a time. Values 0 and 72 of i point at
                    // the two code-page bytes already read above, so they are skipped.
                    for (int i = 0; i < replyData.Length - 6; i += 2)
                    {
                        switch (i)
                        {
                            //skard
                            case 0:
                                continue;
                            //skard
                            case 72:
                                continue;
                        }

                        // Reads the final pair up to the end of the string. For a 150-character
                        // reply this is i = 142, stored at index 142/2 - 37 = 34.
                        if (i + 8 == replyData.Length)
                        {
                            lastnamesbyte[(i / 2) - 1 - 36] = (sbyte)Convert.ToInt32(replyData.Substring(i + 6), 16);
                        }
                        else if (i > 0 && i < 72)
                        {
                            // i = 2 maps to index 0 (offset 8) and i = 70 to index 34 (offset 76),
                            // filling the first array.
                            firstnamesbyte[(i / 2) - 1] = (sbyte)Convert.ToInt32(replyData.Substring(i + 6, i + 8 - (i + 6)), 16);
                        }
                        else if (i >= 74)
                        {
                            // i = 74 maps to index 0 of the second array (offset 80). A reply
                            // longer than 150 characters runs past index 34, and the catch then
                            // makes the whole call return an empty string.
                            lastnamesbyte[(i / 2) - 1 - 36] = (sbyte)Convert.ToInt32(replyData.Substring(i + 6, i + 8 - (i + 6)), 16);
                        }
                    }
                }

                // FirstName is decoded from the second field and LastName from the first. The
                // returned text puts the first field, a space, then the second field.
                string FirstName = StringHelper.NewString(lastnamesbyte, lastnameEncoding);
                string LastName = StringHelper.NewString(firstnamesbyte, firstnameEncoding);
                // Only the main driver's names are saved to preferences; a co-driver call just
                // returns the text.
                if (!is_co_driver)
                {
                    PreferencesUtil.DriverFirstName = FirstName.Trim();
                    PreferencesUtil.DriverLastName = LastName.Trim();
                }
                return LastName.Trim() + Constants.SPACE + FirstName.Trim();
            }
            catch (Exception exp)
            {
                ConsoleManager.WriteLine(String.Format("{0}", exp));
                return string.Empty;
            }

        }

        /// <summary>
        /// Maps the status byte at offset 6 to the codes ReturnDriverState reads: "00" gives 2,
        /// "01" gives 4, "02" gives 3 and "03" gives 1. Any other byte, a short reply or null gives
        /// 0.
        /// </summary>
        public static int ReturnDriverStatus(string replyData)
        {
            int driverStatus = 0;
            try
            {
                if (replyData.Substring(6, 2).Equals("00"))
                {
                    driverStatus = 2;
                }
                else if (replyData.Substring(6, 2).Equals("01"))
                {
                    driverStatus = 4;
                }
                else if (replyData.Substring(6, 2).Equals("02"))
                {
                    driverStatus = 3;
                }
                else if (replyData.Substring(6, 2).Equals("03"))
                {
                    driverStatus = 1;
                }
            }
            catch (Exception ex)
            {
            }
            return driverStatus;

        }

        /// <summary>
        /// Status 0 or anything outside 1 to 4 gives an empty string. So a reply byte of "00" ends
        /// up as "break/rest" through ReturnDriverStatus.
        /// </summary>
        public static string ReturnDriverState(int driverStatus)
        {
            string DriverState = string.Empty;
            try
            {
                if (driverStatus == 1)
                {
                    DriverState = "driving";
                }
                else if (driverStatus == 2)
                {
                    DriverState = "break/rest";
                }
                else if (driverStatus == 3)
                {
                    DriverState = "work";
                }
                else if (driverStatus == 4)
                {
                    DriverState = "availability";
                }
                else
                {
                    DriverState = "";
                }
            }
            catch (Exception ex)
            {
            }
            return DriverState;
        }

        /// <summary>
        /// Reads fifteen minute counts of 4 hex digits each, back to back from offset 6 to 66. The
        /// rest of the reply from offset 66 supplies extended days and reduced rests. An unreadable
        /// field becomes 0 instead of failing the whole result.
        /// </summary>
        public static SixteenDrivingParameters GetSixteenParameters(string replyData)
        {
            return new SixteenDrivingParameters()
            {
                RemainingCurrentDrivingTime = GetMinutes(replyData, 6, 10),
                RemainingTimeTillNextRestBreak = GetMinutes(replyData, 10, 14),
                DurationOfNextRestBreak = GetMinutes(replyData, 14, 18),
                RemainingDurationOfCurrentBreakRest = GetMinutes(replyData, 18, 22),
                TimeBeforeStartOfNextDrivingPeriod = GetMinutes(replyData, 22, 26),
                DurationOfNextDrivingPeriod = GetMinutes(replyData, 26, 30),
                RemainingCurrentDailyDrivingTime = GetMinutes(replyData, 30, 34),
                RemainingTimeTillNextDailyRestPeriod = GetMinutes(replyData, 34, 38),
                DurationOfNextDailyRestPeriod = GetMinutes(replyData, 38, 42),
                RemainingDrivingTimeOfCurrentWeek = GetMinutes(replyData, 42, 46),
                RemainingTimeTillNextWeeklyRestPeriod = GetMinutes(replyData, 46, 50),
                DurationOfNextWeeklyRestPeriod = GetMinutes(replyData, 50, 54),
                OpenCompensationInTheLastWeek = GetMinutes(replyData, 54, 58),
                OpenCompensationInTheWeekBeforeLast = GetMinutes(replyData, 58, 62),
                OpenCompensationInTheSecondWeekBeforeLast = GetMinutes(replyData, 62, 66),
                ExtendedAndReducedParameters = GetExtendedAndReducedParameters(replyData)
            };
        }

        /// <summary>
        /// Uses the same fields and offsets as GetSixteenParameters, with each minute count turned
        /// into hours-and-minutes text by CalcTime.
        /// </summary>
        public static SixteenDrivingParametersHHMM GetSixteenParametersHHMM(string replyData)
        {
            return new SixteenDrivingParametersHHMM()
            {
                RemainingCurrentDrivingTime = CalcTime(GetMinutes(replyData, 6, 10)),
                RemainingTimeTillNextRestBreak = CalcTime(GetMinutes(replyData, 10, 14)),
                DurationOfNextRestBreak = CalcTime(GetMinutes(replyData, 14, 18)),
                RemainingDurationOfCurrentBreakRest = CalcTime(GetMinutes(replyData, 18, 22)),
                TimeBeforeStartOfNextDrivingPeriod = CalcTime(GetMinutes(replyData, 22, 26)),
                DurationOfNextDrivingPeriod = CalcTime(GetMinutes(replyData, 26, 30)),
                RemainingCurrentDailyDrivingTime = CalcTime(GetMinutes(replyData, 30, 34)),
                RemainingTimeTillNextDailyRestPeriod = CalcTime(GetMinutes(replyData, 34, 38)),
                DurationOfNextDailyRestPeriod = CalcTime(GetMinutes(replyData, 38, 42)),
                RemainingDrivingTimeOfCurrentWeek = CalcTime(GetMinutes(replyData, 42, 46)),
                RemainingTimeTillNextWeeklyRestPeriod = CalcTime(GetMinutes(replyData, 46, 50)),
                DurationOfNextWeeklyRestPeriod = CalcTime(GetMinutes(replyData, 50, 54)),
                OpenCompensationInTheLastWeek = CalcTime(GetMinutes(replyData, 54, 58)),
                OpenCompensationInTheWeekBeforeLast = CalcTime(GetMinutes(replyData, 58, 62)),
                OpenCompensationInTheSecondWeekBeforeLast = CalcTime(GetMinutes(replyData, 62, 66)),
                ExtendedAndReducedParameters = GetExtendedAndReducedParameters(replyData)
            };
        }

        /// <summary>
        /// Both this and GetElapsedDurationOfCurrentActivity read the first 16-bit field after the
        /// header as minutes.
        /// </summary>
        public static long GetCumulatedDrivingTimePreviousAndCurrentWeek(string replyData)
        {
            return GetMinutes(replyData, 6, 10);
        }

        public static long GetElapsedDurationOfCurrentActivity(string replyData)
        {
            return GetMinutes(replyData, 6, 10);
        }

        public static string GetElapsedDurationOfCurrentActivityHHMM(string replyData)
        {
            return CalcTime(GetMinutes(replyData, 6, 10));
        }

        public static string ReturnSpeed(string data)
        {
            // The single byte at offset 6 gives 0 to 255; a short reply or non-hex text throws to
            // the caller.
            int Speed = Convert.ToInt32(data.Substring(6, 2), 16);
            return Speed.ToString();
        }

        public static string ReturnA1Voltage(string data)
        {

            int Voltage = 0;
            // Four hex digits at offset 6 are tenths: "0078" is 120 and shows as 12.00, with the
            // current culture's decimal separator. Unparsable digits show 0.00, but a reply too
            // short for this substring throws before the try.
            string HexVoltage = data.Substring(6, 4);
            try
            {
                Voltage = Convert.ToInt32(HexVoltage, 16);
            }
            catch (Exception exp)
            {
            }
            double RoundedVoltage = (Voltage / 10.0);
            return string.Format("{0:0.00}", RoundedVoltage);
        }

        /// <summary>
        /// Same scaling as ReturnA1Voltage, taken from the four hex digits at offset 10.
        /// </summary>
        public static string ReturnA2Voltage(string data)
        {

            int Voltage = 0;
            string HexVoltage = data.Substring(10, 4);
            try
            {
                Voltage = Convert.ToInt32(HexVoltage, 16);
            }
            catch (Exception exp)
            {
            }
            double RoundedVoltage = (Voltage / 10.0);
            return string.Format("{0:0.00}", RoundedVoltage);
        }

        public static long GetMinutes(string fullString, int start, int end)
        {
            try
            {
                // Parses characters from start up to end as hexadecimal, so "00F0" gives 240.
                // Non-hex text leaves 0, and a range past the end is caught and also gives 0.
                long.TryParse(fullString.Substring(start, end - start), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long returnValue);
                return returnValue;
            }
            catch (Exception exp)
            {
                ConsoleManager.WriteLine(String.Format("{0}", exp));
                return 0;
            }
        }
        /// <summary>
        /// Splits minutes into hours and minutes and pads single-digit hours to two digits. So 240
        /// gives 04 and 00, and 6000 gives 100 and 00, joined by Constants.COLON.
        /// </summary>
        public static string CalcTime(long minute)
        {
            long hour = minute / 60;
            long min = minute % 60;
            string timeStamp = string.Empty;
            timeStamp = ((hour.ToString().Length == 1 ? hour.ToString("00") : hour.ToString()) + Constants.COLON + min.ToString("00"));

            // A result equal to Constants.ZERO_DTCO_PARAM_VALUE is returned as an empty string.
            if (timeStamp.Equals(Constants.ZERO_DTCO_PARAM_VALUE))
            {
                return string.Empty;
            }
            else
            {
                return timeStamp;
            }
        }

        static ExtendedAndReducedParameters GetExtendedAndReducedParameters(string replyData)
        {
            return new ExtendedAndReducedParameters()
            {
                ExtendedDrivingDays = GetExtendedDrivingDays(replyData),
                ReducedRests = GetReducedRests(replyData)
            };
        }

        /// <summary>
        /// Takes bits 10 to 12 of the binary text for the reply from offset 66 and writes their
        /// value in octal, a single digit 0 to 7 ("101" gives "5"). Any failure yields an empty
        /// string.
        /// </summary>
        static string GetReducedRests(string replyData)
        {
            string Value = string.Empty;

            try
            {
                Value = Convert.ToString(Convert.ToInt32(Util.HexToBin(replyData.Substring(66)).Substring(10, 3), 2), 8);
            }
            catch (Exception ex)
            {
            }
            return Value;
        }

        /// <summary>
        /// Uses every bit from 13 onward of the same binary text. Because the value is written in
        /// octal, 9 comes out as "11".
        /// </summary>
        static string GetExtendedDrivingDays(string replyData)
        {
            string Value = string.Empty;
            try
            {
                Value = Convert.ToString(Convert.ToInt32(Util.HexToBin(replyData.Substring(66)).Substring(13), 2), 8);
            }
            catch (Exception ex)
            {
            }
            return Value;

        }

        /// <summary>
        /// Converts the reply's timestamp into whole seconds since 1970 written in uppercase hex,
        /// so 1600000000 becomes "5F5E1000", and records it with HMIPerformance. Blank input
        /// returns an empty string without recording anything.
        /// </summary>
        public static string GetDTCOTimeStamp(string replyData)
        {

            if (string.IsNullOrWhiteSpace(replyData))
            {
                return string.Empty;
            }

            long TimeStamp = GetDTCODateTime(replyData);
            // GetDTCODateTime returns milliseconds, so dividing by 1000 gives seconds; its 0 for
            // an impossible date becomes "0".
            TimeStamp = TimeStamp / 1000;
            string DTCOTimeStamp = TimeStamp.ToString("x").ToUpper();
            HMIPerformance.GetInstance().SetTimeStamp(DTCOTimeStamp);
            return DTCOTimeStamp;
        }

        public static bool DoesDTCOVersionQualify()
        {
            bool retValue = false;
            string versionPart1 = PreferencesUtil.DTCOVersionPart1;
            string versionPart2 = PreferencesUtil.DTCOVersionPart2;
            string versionPart3 = PreferencesUtil.DTCOVersionPart3;
            try
            {
                // The first two parts are joined as text before parsing, so "4" and "1" compare as
                // 41; any part that is not a number leaves the result false.
                int vp1vp2 = int.Parse(versionPart1 + versionPart2);
                int vp3 = int.Parse(versionPart3);
                // Once the combined number reaches PART1, the version qualifies when the third
                // part reaches PART2 or when the combined number also reaches PART1_21.
                if (vp1vp2 >= DTCOConstants.QUARIREX_CHECK_VERSION_PART1)
                {
                    if (vp3 >= DTCOConstants.QUARIREX_CHECK_VERSION_PART2)
                    {
                        retValue = true;
                    }
                    else if (vp1vp2 >= DTCOConstants.QUARIREX_CHECK_VERSION_PART1_21)
                    {
                        retValue = true;
                    }
                }
            }
            catch (Exception exp)
            {
            }

            return retValue;
        }

        //Added Weekly Rest Clculator to add weeklyrests from LastWeekWeeklyRests and WeekWeekWeeklyRests.
        public static string WeeklyRestsCalculator(string data)
        {
            // Adds the low and high four-bit halves of the lowest byte: "23" gives 2 + 3 = 5 and
            // "FF" gives 30. Bits above that byte are ignored, and text that is not hex throws to
            // the caller.
            string bindata = Convert.ToString(Convert.ToInt32(data, 16), 2);
            int lastValue = Convert.ToInt32(bindata, 2) & 0b0000_1111;
            int firstValue = ((Convert.ToInt32(bindata, 2) >> 4) & 0b0000_1111);
            return (firstValue + lastValue).ToString() ?? "";
        }
        /// <summary>
        /// Formats the reply's date and time as year, month, day, an underscore, then hours and
        /// minutes. Every part is two digits except the four-digit year, and any parse failure
        /// gives an empty string.
        /// </summary>
        public static string GetDTCODateTimeString(string rData)
        {
            try
            {
                string dateString, timeString;
                // The year byte at 16 counts from 1985 and the month is the byte at 12 as is. The
                // byte at 14 holds the day in quarters rounded up, so 0x3C (60) gives day 15 and
                // 61 gives 16.
                int year = 1985 + Convert.ToInt32(rData.Substring(16, 2), 16);
                dateString = year.ToString()
                        + String.Format("{0:D2}", Convert.ToInt32(rData.Substring(12, 2), 16))
                        + String.Format("{0:D2}", (int)Math.Ceiling((double)(Convert.ToInt32(rData.Substring(14, 2), 16) / 4f)));
                // Hours come from the pair at 10 and minutes from the pair at 8, so the output
                // reverses their order in the reply.
                timeString = String.Format("{0:D2}", Convert.ToInt32(rData.Substring(10, 2), 16))
                    + String.Format("{0:D2}", Convert.ToInt32(rData.Substring(8, 2), 16));

                return (dateString + "_" + timeString);
            }
            catch (Exception exp)
            {
                return "";
            }
        }
        /// <summary>
        /// Decodes the same fields as GetDTCODateTimeString, adds seconds from the pair at 6, and
        /// returns milliseconds from DateTimeToUnixTimestamp. Malformed hex throws to the caller,
        /// while an impossible date returns 0; for example, a day byte of 0 gives day 0.
        /// </summary>
        public static long GetDTCODateTime(string rData)
        {
            string dateString, timeString;
            int year = 1985 + Convert.ToInt32(rData.Substring(16, 2), 16);
            dateString = year.ToString()
                    + String.Format("{0:D2}", Convert.ToInt32(rData.Substring(12, 2), 16))
                    + String.Format("{0:D2}", (int)Math.Ceiling((double)(Convert.ToInt32(rData.Substring(14, 2), 16) / 4f)));
            timeString = String.Format("{0:D2}", Convert.ToInt32(rData.Substring(10, 2), 16))
                + String.Format("{0:D2}", Convert.ToInt32(rData.Substring(8, 2), 16));

            // Integer division happens before Floor, so a byte of 0xEF (239) gives 59 seconds.
            int sec = (int)Math.Floor(Convert.ToDecimal(Convert.ToInt32(rData.Substring(6, 2), 16) / 4));
            int hr = int.Parse(timeString.Substring(0, 2));
            int min = int.Parse(timeString.Substring(2, 2));
            int yr = int.Parse(dateString.Substring(0, 4));
            int month = int.Parse(dateString.Substring(4, 2));
            int day = int.Parse(dateString.Substring(6, 2));
            try
            {
                return (long)DateTimeToUnixTimestamp(new DateTime(yr, month, day, hr, min, sec));
            }
            catch (Exception exp)
            { }
            return 0;
        }

        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            // DateTime subtraction ignores Kind, so a local or unspecified time is counted as if
            // it were UTC.
            return (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        /// <summary>
        /// This should be called when it is not required to consider seconds in DateTime comaparison
        /// </summary>
        /// <param name="rData"></param>
        /// <returns></returns>
        public static long GetDTCODateTimeExcludeSecsActual(string rData)
        {
            // Returns .NET ticks (100-nanosecond units since year 1), unlike the Unix milliseconds
            // of GetDTCODateTime, so the two results must not be compared. Seconds are fixed at
            // zero, and any failure returns 0.
            try
            {
                string dateString, timeString;
                int year = 1985 + Convert.ToInt32(rData.Substring(16, 2), 16);
                dateString = year.ToString()
                        + String.Format("{0:D2}", Convert.ToInt32(rData.Substring(12, 2), 16))
                        + String.Format("{0:D2}", (int)Math.Ceiling((double)(Convert.ToInt32(rData.Substring(14, 2), 16) / 4f)));
                timeString = String.Format("{0:D2}", Convert.ToInt32(rData.Substring(10, 2), 16))
                    + String.Format("{0:D2}", Convert.ToInt32(rData.Substring(8, 2), 16));
                int hr = int.Parse(timeString.Substring(0, 2));
                int min = int.Parse(timeString.Substring(2, 2));
                string timeString1 = hr.ToString() + ":" + min.ToString();
                int yr = int.Parse(dateString.Substring(0, 4));
                int month = int.Parse(dateString.Substring(4, 2));
                int day = int.Parse(dateString.Substring(6, 2));
                var res = new DateTime(yr, month, day, hr, min, 00);
                return res.Ticks;
            }
            catch (Exception exp)
            { }
            return 0;

        }
    }
}
