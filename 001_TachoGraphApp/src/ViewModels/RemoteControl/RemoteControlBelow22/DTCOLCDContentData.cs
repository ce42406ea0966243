/*
 * Turns the LCD section of a hex-encoded reply into readable text. The constructor fills a sorted
 * table that maps 16-bit display symbol codes to one-character Unicode strings. GetLCDContent
 * later cuts a fixed window out of the reply, reads it four hex digits at a time and looks each
 * code up in that table. The table is the only state the two share, so an instance must be fully
 * constructed before any decoding. The reply is handled as a string of hex digit pairs, one pair
 * per byte, which is why every byte length below is doubled into a character count.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
    /// <summary>
    /// Each instance owns one lookup table. Every new instance rebuilds the full table and logs
    /// every entry, so reusing one instance for many decodes avoids repeating that work.
    /// GetLCDContent only reads the table, so repeated calls on one instance leave it unchanged.
    /// Because the table is a public field, outside code can add or remove entries, and later calls
    /// on that instance will see those changes.
    /// </summary>
    public class DTCOLCDContentData
    {
        #region Constants
        /// <summary>
        /// Kept as hex text: three bytes written as six digits, in the same digit-pair form used
        /// for the reply strings handled here, rather than as a byte array.
        /// </summary>
        public const string DTCO_INTERNAL_STATE_INFORMATION = "22FD02";
        /// <summary>
        /// Length in bytes. As hex text that is 250 × 2 = 500 characters, the same figure
        /// GetLCDContent uses as its minimum reply length. That method writes 500 directly rather
        /// than deriving it from this constant, so changing one does not change the other.
        /// </summary>
        public const int DTCO_INTERNAL_STATE_INFORMATION_DATA_LENGTH = 250;
        /// <summary>
        /// Used as a character offset into the hex string, not as a byte offset. Substring starts
        /// at character 246, which is byte offset 123 of the reply when each byte takes two
        /// characters. Changing it moves the 128-character window that GetLCDContent decodes. The
        /// window must still end inside the 500-character minimum that GetLCDContent checks for.
        /// </summary>
        public const int DTCO_LCDCONTENT_DATA_MARKER = 246;
        /// <summary>
        /// Size of the LCD window in bytes. Doubled, it gives 128 hex characters. Read in
        /// 4-character steps, that yields 64 / 2 = 32 symbol codes of two bytes each, so the
        /// decoded text has at most 32 characters.
        /// </summary>
        public const int DTCO_LCDCONTENT_DATA_LENGTH = 64;
        #endregion

        #region Fields
        /// <summary>
        /// Maps a display symbol code, the integer value of four hex digits from the reply, to a
        /// string holding one Unicode character. A SortedDictionary keeps keys in ascending order,
        /// so enumeration follows code order whatever order the entries were added in. Lookups by
        /// key work the same either way. Several keys may map to the same character; only keys must
        /// be unique.
        /// </summary>
        public SortedDictionary<int, string> m_LCDSymols;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the whole table eagerly in one pass. After it returns, the table holds 496
        /// entries covering every code from 0x0010 through 0x01FF with no gaps. Codes below 0x0010
        /// or above 0x01FF have no entry, so GetLCDContent drops them from its output.
        /// </summary>
        public DTCOLCDContentData()
        {
            // Assigned before any Add call, because the field must be non-null when the first
            // entry is added. Creating a new dictionary here means no two instances share a table.
            m_LCDSymols = new SortedDictionary<int, string>();

            // add all values in each key
            m_LCDSymols.Add(System.Convert.ToInt32("0010", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0100", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0011", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0101", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0012", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0102", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0013", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0103", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0014", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0104", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0015", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0105", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0016", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0106", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0017", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0107", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0018", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0108", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0019", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0109", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("001A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("010A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("001B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("010B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("001C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("010C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("001D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("010D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("001E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("010E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("001F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("010F", 16)));
            // Code 0x0020 maps straight to U+0020, a plain space. GetLCDContent already turns this
            // code into a space before any lookup, so the two paths agree.
            m_LCDSymols.Add(System.Convert.ToInt32("0020", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0020", 16)));
            // From 0x0021 on, keys keep rising by one while the code points skip some values. For
            // example, 0x0024 gives U+0113 but 0x0025 gives U+0116. No arithmetic rule links these
            // keys to their characters, so each pair has to be listed on its own.
            m_LCDSymols.Add(System.Convert.ToInt32("0021", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0110", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0022", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0111", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0023", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0112", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0024", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0113", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0025", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0116", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0026", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0117", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0027", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0118", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0028", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0119", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0029", 16), char.ConvertFromUtf32(System.Convert.ToInt32("011A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("002A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("011B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("002B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("011C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("002C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("011D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("002D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("011E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("002E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("011F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("002F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0120", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0030", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0121", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0031", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0122", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0032", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0123", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0033", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0126", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0034", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0127", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0035", 16), char.ConvertFromUtf32(System.Convert.ToInt32("012A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0036", 16), char.ConvertFromUtf32(System.Convert.ToInt32("012B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0037", 16), char.ConvertFromUtf32(System.Convert.ToInt32("012E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0038", 16), char.ConvertFromUtf32(System.Convert.ToInt32("012F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0039", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0130", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("003A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0131", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("003B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0136", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("003C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0137", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("003D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0139", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("003E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("013A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("003F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("013B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0040", 16), char.ConvertFromUtf32(System.Convert.ToInt32("013C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0041", 16), char.ConvertFromUtf32(System.Convert.ToInt32("013D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0042", 16), char.ConvertFromUtf32(System.Convert.ToInt32("013E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0043", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0141", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0044", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0142", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0045", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0143", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0046", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0144", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0047", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0145", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0048", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0146", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0049", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0147", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("004A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0148", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("004B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("014C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("004C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("014D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("004D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0150", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("004E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0151", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("004F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0152", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0050", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0153", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0051", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0154", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0052", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0155", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0053", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0156", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0054", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0157", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0055", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0158", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0056", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0159", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0057", 16), char.ConvertFromUtf32(System.Convert.ToInt32("015A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0058", 16), char.ConvertFromUtf32(System.Convert.ToInt32("015B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0059", 16), char.ConvertFromUtf32(System.Convert.ToInt32("015C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("005A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("015D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("005B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("015E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("005C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("015F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("005D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0160", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("005E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0161", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("005F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0162", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0060", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0163", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0061", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0164", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0062", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0165", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0063", 16), char.ConvertFromUtf32(System.Convert.ToInt32("016A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0064", 16), char.ConvertFromUtf32(System.Convert.ToInt32("016B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0065", 16), char.ConvertFromUtf32(System.Convert.ToInt32("016C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0066", 16), char.ConvertFromUtf32(System.Convert.ToInt32("016D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0067", 16), char.ConvertFromUtf32(System.Convert.ToInt32("016E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0068", 16), char.ConvertFromUtf32(System.Convert.ToInt32("016F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0069", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0170", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("006A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0171", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("006B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0172", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("006C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0173", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("006D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0178", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("006E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0179", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("006F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("017A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0070", 16), char.ConvertFromUtf32(System.Convert.ToInt32("017B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0071", 16), char.ConvertFromUtf32(System.Convert.ToInt32("017C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0072", 16), char.ConvertFromUtf32(System.Convert.ToInt32("017D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0073", 16), char.ConvertFromUtf32(System.Convert.ToInt32("017E", 16)));
            // Keys 0x0074 and 0x0075 map to U+0218 and U+0219 in Latin Extended-B. Before them,
            // keys 0x0010 to 0x0073 stay inside Latin Extended-A, ending at U+017E.
            m_LCDSymols.Add(System.Convert.ToInt32("0074", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0218", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0075", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0219", 16)));
            // Keys 0x0076 to 0x00A0 map into the Unicode Greek and Coptic block, U+0386 to U+03CE,
            // again with gaps in the code points. Traced example: key 0x0083 (decimal 131) gives
            // U+03B1.
            m_LCDSymols.Add(System.Convert.ToInt32("0076", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0386", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0077", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0388", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0078", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0389", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0079", 16), char.ConvertFromUtf32(System.Convert.ToInt32("038A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("007A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("038C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("007B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("038E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("007C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("038F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("007D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0390", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("007E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03AC", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("007F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03AD", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0080", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03AE", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0081", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03AF", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0082", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B0", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0083", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B1", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0084", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B2", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0085", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B3", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0086", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B4", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0087", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B5", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0088", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B6", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0089", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B7", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("008A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B8", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("008B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03B9", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("008C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03BA", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("008D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03BB", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("008E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03BC", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("008F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03BD", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0090", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03BE", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0091", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03BF", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0092", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C0", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0093", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C1", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0094", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C2", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0095", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C3", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0096", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C4", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0097", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C5", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0098", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C6", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0099", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C7", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("009A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C8", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("009B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03C9", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("009C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03CA", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("009D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03CB", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("009E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03CC", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("009F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03CD", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03CE", 16)));
            // Keys 0x00A1 to 0x00FE map into the Cyrillic block, U+0401 to U+0491. For instance,
            // key 0x00AF gives U+0410 and key 0x00CF gives U+0430, and the run skips some code
            // points along the way, such as U+040D and U+0450.
            m_LCDSymols.Add(System.Convert.ToInt32("00A1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0401", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0402", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0403", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0404", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0405", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0406", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0407", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0408", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00A9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0409", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00AA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("040A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00AB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("040B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00AC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("040C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00AD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("040E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00AE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("040F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00AF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0410", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0411", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0412", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0413", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0414", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0415", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0416", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0417", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0418", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0419", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00B9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("041A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00BA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("041B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00BB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("041C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00BC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("041D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00BD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("041E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00BE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("041F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00BF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0420", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0421", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0422", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0423", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0424", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0425", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0426", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0427", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0428", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0429", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00C9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("042A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00CA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("042B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00CB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("042C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00CC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("042D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00CD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("042E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00CE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("042F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00CF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0430", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0431", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0432", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0433", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0434", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0435", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0436", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0437", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0438", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0439", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00D9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("043A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00DA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("043B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00DB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("043C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00DC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("043D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00DD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("043E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00DE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("043F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00DF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0440", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0441", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0442", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0443", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0444", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0445", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0446", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0447", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0448", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0449", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00E9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("044A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00EA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("044B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00EB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("044C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00EC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("044D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00ED", 16), char.ConvertFromUtf32(System.Convert.ToInt32("044E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00EE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("044F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00EF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0451", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0452", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0453", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0454", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0455", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0456", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0457", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0458", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0459", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("045A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00F9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("045B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00FA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("045C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00FB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("045E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00FC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("045F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00FD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0490", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("00FE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0491", 16)));
            // Key 0x00FF is the last single-byte code. It maps back into Latin-1 at U+00A4,
            // outside the Cyrillic run that precedes it.
            m_LCDSymols.Add(System.Convert.ToInt32("00FF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00A4", 16)));
            // Keys 0x0110 to 0x011B map to Greek code points from U+0393 to U+03AB. They sit
            // between the Thai-mapped keys 0x0100 to 0x010F and 0x011C to 0x011F that are added
            // near the end. Together those three groups fill 0x0100 to 0x011F without overlap.
            m_LCDSymols.Add(System.Convert.ToInt32("0110", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0393", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0111", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0394", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0112", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0398", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0113", 16), char.ConvertFromUtf32(System.Convert.ToInt32("039B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0114", 16), char.ConvertFromUtf32(System.Convert.ToInt32("039E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0115", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03A0", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0116", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03A3", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0117", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03A6", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0118", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03A8", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0119", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03A9", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("011A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03AA", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("011B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("03AB", 16)));
            // Keys 0x0120 to 0x017E follow one fixed rule: code point = key − 0x0100. So 0x0141 −
            // 0x0100 = 0x0041, the letter A, and 0x0130 gives the digit 0. GetLCDContent turns
            // 0x0120 into a space before lookup, which gives the same result as this entry.
            m_LCDSymols.Add(System.Convert.ToInt32("0120", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0020", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0121", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0021", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0122", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0022", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0123", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0023", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0124", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0024", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0125", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0025", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0126", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0026", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0127", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0027", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0128", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0028", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0129", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0029", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("012A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("002A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("012B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("002B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("012C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("002C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("012D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("002D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("012E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("002E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("012F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("002F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0130", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0030", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0131", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0031", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0132", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0032", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0133", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0033", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0134", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0034", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0135", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0035", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0136", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0036", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0137", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0037", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0138", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0038", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0139", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0039", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("013A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("003A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("013B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("003B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("013C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("003C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("013D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("003D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("013E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("003E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("013F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("003F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0140", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0040", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0141", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0041", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0142", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0042", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0143", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0043", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0144", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0044", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0145", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0045", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0146", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0046", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0147", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0047", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0148", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0048", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0149", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0049", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("014A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("004A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("014B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("004B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("014C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("004C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("014D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("004D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("014E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("004E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("014F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("004F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0150", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0050", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0151", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0051", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0152", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0052", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0153", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0053", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0154", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0054", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0155", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0055", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0156", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0056", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0157", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0057", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0158", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0058", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0159", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0059", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("015A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("005A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("015B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("005B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("015C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("005C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("015D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("005D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("015E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("005E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("015F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("005F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0160", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0060", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0161", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0061", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0162", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0062", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0163", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0063", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0164", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0064", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0165", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0065", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0166", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0066", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0167", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0067", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0168", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0068", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0169", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0069", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("016A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("006A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("016B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("006B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("016C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("006C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("016D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("006D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("016E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("006E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("016F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("006F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0170", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0070", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0171", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0071", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0172", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0072", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0173", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0073", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0174", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0074", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0175", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0075", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0176", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0076", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0177", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0077", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0178", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0078", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0179", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0079", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("017A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("007A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("017B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("007B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("017C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("007C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("017D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("007D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("017E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("007E", 16)));
            // Key 0x017F breaks the minus-0x0100 rule and maps to U+00A0, the no-break space.
            // GetLCDContent does not single this code out, so it appears in the output as U+00A0
            // rather than as an ordinary space.
            m_LCDSymols.Add(System.Convert.ToInt32("017F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00A0", 16)));

            // Keys 0x01C0 to 0x01FF again use code point = key − 0x0100, giving U+00C0 to U+00FF.
            // For example, 0x01E9 − 0x0100 = 0x00E9.
            m_LCDSymols.Add(System.Convert.ToInt32("01C0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C0", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C1", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C2", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C3", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C4", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C5", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C6", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C7", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C8", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01C9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00C9", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01CA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00CA", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01CB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00CB", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01CC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00CC", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01CD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00CD", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01CE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00CE", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01CF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00CF", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D0", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D1", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D2", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D3", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D4", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D5", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D6", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D7", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D8", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01D9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00D9", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01DA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00DA", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01DB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00DB", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01DC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00DC", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01DD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00DD", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01DE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00DE", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01DF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00DF", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E0", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E1", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E2", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E3", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E4", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E5", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E6", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E7", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E8", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01E9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00E9", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01EA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00EA", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01EB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00EB", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01EC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00EC", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01ED", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00ED", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01EE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00EE", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01EF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00EF", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F0", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F1", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F2", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F3", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F4", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F5", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F6", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F7", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F8", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01F9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00F9", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01FA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00FA", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01FB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00FB", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01FC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00FC", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01FD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00FD", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01FE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00FE", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01FF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("00FF", 16)));
            // Keys 0x0180 to 0x01BF map into the Thai block with code point = key + 0x0C80, so
            // 0x0180 + 0x0C80 = 0x0E00 and 0x01BF + 0x0C80 = 0x0E3F. They are added after the
            // 0x01C0 group. That order is harmless because the SortedDictionary orders entries by
            // key, not by insertion.
            m_LCDSymols.Add(System.Convert.ToInt32("0180", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E00", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0181", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E01", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0182", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E02", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0183", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E03", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0184", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E04", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0185", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E05", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0186", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E06", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0187", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E07", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0188", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E08", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0189", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E09", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("018A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E0A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("018B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E0B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("018C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E0C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("018D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E0D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("018E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E0E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("018F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E0F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0190", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E10", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0191", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E11", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0192", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E12", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0193", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E13", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0194", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E14", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0195", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E15", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0196", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E16", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0197", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E17", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0198", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E18", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0199", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E19", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("019A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E1A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("019B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E1B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("019C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E1C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("019D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E1D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("019E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E1E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("019F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E1F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E20", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E21", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E22", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E23", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E24", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E25", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E26", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E27", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E28", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01A9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E29", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01AA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E2A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01AB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E2B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01AC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E2C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01AD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E2D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01AE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E2E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01AF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E2F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B0", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E30", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B1", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E31", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B2", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E32", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B3", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E33", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B4", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E34", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B5", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E35", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B6", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E36", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B7", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E37", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B8", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E38", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01B9", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E39", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01BA", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E3A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01BB", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E3B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01BC", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E3C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01BD", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E3D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01BE", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E3E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("01BF", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E3F", 16)));

            // Thai continues from U+0E40, but on keys outside the 0x0180 group. Keys 0x011C to
            // 0x011F give U+0E40 to U+0E43, and keys 0x0100 to 0x010F give U+0E44 to U+0E53. These
            // keys are not taken by the Greek group 0x0110 to 0x011B or by the group starting at
            // 0x0120, so Add meets no duplicates.
            m_LCDSymols.Add(System.Convert.ToInt32("011C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E40", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("011D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E41", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("011E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E42", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("011F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E43", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0100", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E44", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0101", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E45", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0102", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E46", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0103", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E47", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0104", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E48", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0105", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E49", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0106", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E4A", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0107", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E4B", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0108", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E4C", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("0109", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E4D", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("010A", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E4E", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("010B", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E4F", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("010C", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E50", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("010D", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E51", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("010E", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E52", 16)));
            m_LCDSymols.Add(System.Convert.ToInt32("010F", 16), char.ConvertFromUtf32(System.Convert.ToInt32("0E53", 16)));

            // Runs after every Add, so it logs the finished table. SortedDictionary enumeration
            // yields keys in ascending order, starting with 0x0010. The loop body only reads the
            // dictionary, so enumeration is not disturbed.
            foreach (int key in m_LCDSymols.Keys)
            {
                // {0} formats the int key in decimal, so code 0x0010 is logged as 16, not in hex.
                // One line is written per entry: 496 lines for each new instance.
                ConsoleManager.WriteLine(String.Format("m_LCDSymols Key: {0}-{1}", key, m_LCDSymols[key]));
            }
        }

        /// <summary>
        /// Converts a string of hex digit pairs into text by treating each pair as one byte and
        /// decoding the bytes as UTF-16 big-endian, two bytes per character. Worked example:
        /// "00410042" gives bytes 00 41 00 42, which decode to "AB". A non-hex digit makes
        /// Convert.ToByte throw FormatException, and this method does not catch it.
        /// </summary>
        private static String GetHexToString(string hexString)
        {
            // Starts as the input length. An odd length is raised to the next even number so that
            // the division below gives a whole byte count.
            int realLength = hexString.Length;
            if (hexString.Length % 2 != 0)
            {
                realLength = hexString.Length + 1;
            }
            // One byte per two hex characters: an 8-character input gives a 4-byte array.
            byte[] raw = new byte[realLength / 2];
            // Loops once per byte. The pair offset i × 2 walks the input two characters at a time,
            // so byte i always comes from characters i × 2 and i × 2 + 1.
            for (int i = 0; i < raw.Length; i++)
            {
                // Reads the pair starting at character i × 2 and parses it as base 16, so the pair
                // "41" becomes byte 0x41 (65). Upper- and lower-case hex digits both parse.
                raw[i] = System.Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            // BigEndianUnicode reads each pair of bytes high byte first, so bytes 00 41 become
            // U+0041. Every four hex digits of input thus become one UTF-16 code unit in the
            // returned string.
            return Encoding.BigEndianUnicode.GetString(raw);
        }

        /// <summary>
        /// Returns true whatever the argument is and touches no field. The lookup table is already
        /// complete when the constructor returns, so GetLCDContent does not depend on this call.
        /// </summary>
        public bool Init(string file)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Returns the LCD content of the VU.
        /// </summary>
        /// <param name="rawData">containing the raw data of the VU while replying to the readings request</param>
        /// <returns>the text shown on the LCD in plain text</returns>
        public string GetLCDContent(string rawData)
        {
            // Starts empty rather than null. A reply whose window holds no known codes, or an
            // exception before the first character is added, therefore returns the empty string.
            // Only a too-short reply returns null, through the else branch below.
            string text = "";
            string actualFormat;
            // Character position inside the 128-character LCD window, not inside rawData. It moves
            // 4 characters (2 bytes) per symbol.
            int index = 0;
            // Computed once, while index is still 0, giving 0 + 64 × 2 = 128. The loop stops when
            // index reaches this value, after exactly 32 steps.
            int count = index + DTCO_LCDCONTENT_DATA_LENGTH * 2;
            // Any exception inside is absorbed, and the method returns whatever text holds at that
            // moment. A null rawData fails at the Length check and yields "". A group with a
            // non-hex character fails in Convert.ToInt32 and yields the characters decoded before
            // it.
            try
            {
                // 500 characters is 250 hex bytes. The window read next ends at character 246 +
                // 128 = 374, so any string that passes this check is long enough for the Substring
                // call. Strings from 374 to 499 characters would also hold the window, but they
                // still take the null branch.
                if (rawData.Length >= 500)
                {
                    // Cuts out characters 246 to 373, the 64-byte LCD block. The rest of the reply
                    // plays no part in the result.
                    string lcdContent = rawData.Substring(DTCO_LCDCONTENT_DATA_MARKER,
                                                DTCO_LCDCONTENT_DATA_LENGTH * 2);
                    // Each step takes one 4-character group, so the window is read as 32
                    // big-endian 16-bit codes in order. The output keeps that order, left to
                    // right.
                    for (; index < count; index = index + 4)
                    {
                        // A group of four hex digits such as "0141" is one symbol code. It is kept
                        // as text so the space test below can compare strings before any parsing.
                        actualFormat = lcdContent.Substring(index, 4).ToString();
                        // Both codes become a plain space without a table lookup. The comparison
                        // is exact and case-sensitive, but both strings hold only digits, so
                        // letter case in the reply cannot affect it.
                        if (actualFormat.Equals("0120") || actualFormat.Equals("0020"))
                        {
                            // Appends an ordinary U+0020 for either space code, so both spaces
                            // look the same in the output even though the reply can carry two
                            // different codes for them.
                            text += " ";
                        }
                        else
                        {
                            // Parses the group as base 16, so "0141" becomes 0x0141 (321).
                            // Convert.ToInt32 accepts upper- or lower-case hex digits. It throws
                            // FormatException on any other character, and the catch below absorbs
                            // that exception.
                            int key = System.Convert.ToInt32(actualFormat, 16);
                            // Codes with no entry, such as 0x0000 or anything above 0x01FF, add
                            // nothing. The result can therefore be shorter than 32 characters, and
                            // it gives no sign of where a code was dropped.
                            if (m_LCDSymols.ContainsKey(key))
                            {
                                // Logged only for codes found in the table. The key is printed in
                                // decimal, as in the constructor's log.
                                ConsoleManager.WriteLine(String.Format("Key: {0} LCD char: {1}", key, m_LCDSymols[key]));
                                // Appends the mapped character. Worked example: a window starting
                                // "0141016201630120" yields 0x0141 → "A", 0x0162 → "b", 0x0163 →
                                // "c", then "0120" → " ", giving "Abc ".
                                text += m_LCDSymols[key];
                            }
                        }
                    }
                }
                else
                {
                    // Null is returned only for replies shorter than 500 characters. This keeps it
                    // distinct from "", which means the window was read but produced nothing, or
                    // an exception came first.
                    text = null;
                }
            }
            catch (Exception)
            {
                // Catch any other exception types.
            }
            // The result is null for a short reply. Otherwise it is a string of 0 to 32
            // characters, since each of the 32 steps adds at most one character, and an exception
            // part way through the window can cut it short.
            return text;
        }
    }
}
