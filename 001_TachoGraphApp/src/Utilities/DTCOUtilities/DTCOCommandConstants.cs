/*
 * Holds the fixed byte sequences the app sends as DTCO commands. They are stored as sbyte arrays,
 * so each byte at or above 0x80 needs an unchecked cast: 0xF9, for example, is kept as -7. Most
 * entries share one three-byte layout, a leading 0x22 followed by a two-byte identifier.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.DTCOUtilities
{
    [Preserve(AllMembers = true)]
    public class DTCOCommandConstants
    {
        /// <summary>
        /// The constructor is public, but every member is static, so an instance carries nothing.
        /// </summary>
        public DTCOCommandConstants()
        {

        }

        /* firmware and diagnoistics */
        public static readonly sbyte[] StartSequenceIfFirmwareUpgradeChecked = { 0x22, unchecked((sbyte)0xF9), 0x7E };
        /// <summary>
        /// Four bytes, rather than the 0x22-plus-identifier form the other entries use.
        /// </summary>
        public static readonly sbyte[] FirmwareUpgrade = { 0x02, 0x00, 0x00, 0x00 };
        
        /* DTCO command*/
        public static readonly sbyte[] CheckDTCOIsEnabled = { 0x22, unchecked((sbyte)0xFE), 0x13 };
        public static readonly sbyte[] CheckVRN = { 0x22, unchecked((sbyte)0xF9), 0x7E };
        public static readonly sbyte[] CheckDTCOVersionFirstSecondPart = { 0x22, unchecked((sbyte)0xF1), unchecked((sbyte)0x94) };
        public static readonly sbyte[] CheckDTCOVersionThirdPart = { 0x22, unchecked((sbyte)0xF1), unchecked((sbyte)0x95) };
        public static readonly sbyte[] GetVIN = { 0x22, unchecked((sbyte)0xF1), unchecked((sbyte)0x90) };
        public static readonly sbyte[] GetECUSERIALNumber = { 0x22, unchecked((sbyte)0xF1), unchecked((sbyte)0x8C) };
        public static readonly sbyte[] ReadDriverName = { 0x22, unchecked((sbyte)0xF9), 0x31 };
        public static readonly sbyte[] ReadDriverNumber = { 0x22, unchecked((sbyte)0xF9), 0x16 };
        public static readonly sbyte[] ReadCODriverName = { 0x22, unchecked((sbyte)0xF9), 0x32 };
        public static readonly sbyte[] ReadCODriverNumber = { 0x22, unchecked((sbyte)0xF9), 0x17 };
        public static readonly sbyte[] DTCOTimeStamp = { 0x22, unchecked((sbyte)0xF9), 0x0B };
        public static readonly sbyte[] CardCheckDTCO3AndAbove = { 0x22, unchecked((sbyte)0xFE), 0x04 };

    }
}
