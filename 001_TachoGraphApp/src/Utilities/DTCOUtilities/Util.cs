// Util: decodes the vehicle values in DTCO replies (the CAN blocks FD49-FD4C, high resolution
// distance, engine speed) and turns hex text into bit strings.
using System;
using System.Collections.Generic;
using System.Text;
using TachoGraphApp.Models;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.DTCOUtilities
{
    /// <summary>
    /// Every reply is the hex text "62" + identifier (4 hex chars) + data, so the data starts at
    /// character 6. The CAN blocks carry the 8 data bytes of their bus message as they are on the
    /// bus (SAE J1939: a value of several bytes comes lowest byte first); the DTCO's own values
    /// (distance, engine speed) come highest byte first, as every other DTCO value does.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class Util
    {
        private const int DATA_START = 6;

        /// <summary>
        /// Each hex digit becomes 4 bits, leading zeros kept, so "0A" gives "00001010".
        /// </summary>
        public static string HexToBin(string hex)
        {
            StringBuilder bits = new StringBuilder();
            foreach (char c in hex)
            {
                bits.Append(Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0'));
            }
            return bits.ToString();
        }

        /// <summary>
        /// Fuel consumption (PGN FD09): total fuel used, bytes 5-8, 0.001 l per bit, in litres.
        /// An absent value (FF FF FF FF) gives 4294967.295.
        /// </summary>
        public static string Can1Cal(string replyData)
        {
            return (CanValue(replyData, 4, 4) / 1000.0).ToString();
        }

        /// <summary>
        /// Electronic engine controller 2 (PGN F003): accelerator pedal position 1 (byte 2, 0.4 %
        /// per bit) and engine percent load at current speed (byte 3, 1 % per bit). A raw value
        /// above 250 means error or not available and gives an empty string.
        /// </summary>
        public static List<string> Can2Cal(string replyData)
        {
            long pedal = CanValue(replyData, 1, 1);
            long load = CanValue(replyData, 2, 1);
            return new List<string>
            {
                pedal > 250 ? string.Empty : (pedal * 4 / 10.0).ToString(),
                load > 250 ? string.Empty : load.ToString()
            };
        }

        /// <summary>
        /// Tell-tale status (PGN FD7D), one reply per block. The low nibble of byte 1 is the block
        /// id; the other 15 nibbles hold tell-tales 1 to 15 in order (low nibble before high
        /// nibble), each a 3-bit status.
        /// </summary>
        public static List<TTLData> Can3Cal(List<string> ttlReplies)
        {
            List<TTLData> result = new List<TTLData>();
            foreach (string reply in ttlReplies)
            {
                string blockId = (CanValue(reply, 0, 1) & 0x0F).ToString();
                for (int number = 1; number < 16; number++)
                {
                    long data = CanValue(reply, number / 2, 1);
                    long status = ((number % 2 == 0) ? data : (data >> 4)) & 0x07;
                    result.Add(new TTLData
                    {
                        BlockId = blockId,
                        TtlNumber = number.ToString(),
                        TtlStatus = TellTaleStatus(status)
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Combination vehicle weight (PGN FE70): gross combination vehicle weight, bytes 3-4,
        /// 10 kg per bit, in tonnes with one decimal. An absent value (FF FF) gives "655.4".
        /// </summary>
        public static string Can4Cal(string replyData)
        {
            return (CanValue(replyData, 2, 2) / 100.0).ToString("0.0");
        }

        /// <summary>
        /// High resolution total or trip distance (F912, F913): 4 bytes, 5 m per bit, in km.
        /// </summary>
        public static string GetHighResDistance(string replyData)
        {
            return (Convert.ToInt64(replyData.Substring(DATA_START, 8), 16) * 5 / 1000.0).ToString();
        }

        /// <summary>
        /// Engine speed (F95A) and IMS speed (FDA0): 2 bytes, 0.125 per bit.
        /// </summary>
        public static string GetEngineSpeed(string replyData)
        {
            return (Convert.ToInt64(replyData.Substring(DATA_START, 4), 16) * 0.125).ToString();
        }

        /// <summary>
        /// Reads count bytes of the bus message from byte index first (0-based), lowest byte first.
        /// </summary>
        private static long CanValue(string replyData, int first, int count)
        {
            long value = 0;
            for (int i = count - 1; i >= 0; i--)
            {
                value = (value << 8) | Convert.ToInt64(replyData.Substring(DATA_START + (first + i) * 2, 2), 16);
            }
            return value;
        }

        /// <summary>
        /// The texts are the ones VehicleDataItem colours by.
        /// </summary>
        private static string TellTaleStatus(long status)
        {
            switch (status)
            {
                case 0:
                    return "OFF";
                case 1:
                    return "RED";
                case 2:
                    return "YELLOW";
                case 3:
                    return "INFO";
                case 7:
                    return "NA";
                default:
                    return "RESERVED";
            }
        }
    }
}
