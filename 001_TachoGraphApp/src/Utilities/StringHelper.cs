// StringHelper: string comparison, substring and byte/text conversions for sbyte[] device data.
using System;
using System.Text;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities
{
    [Preserve(AllMembers = true)]
    public static class StringHelper
    {
        /// <summary>
        /// Case-insensitive equality; two nulls are equal, null and a text are not.
        /// </summary>
        public static bool EqualsIgnoreCase(string first, string second)
        {
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The text's UTF-8 bytes.
        /// </summary>
        public static sbyte[] GetBytes(string text)
        {
            return (sbyte[])(Array)Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// The part from start up to end (exclusive); an end of 0 means up to the end of the text.
        /// </summary>
        public static string GetSubString(string text, int start, int end)
        {
            return end == 0 ? text.Substring(start) : text.Substring(start, end - start);
        }

        /// <summary>
        /// UTF-8 text of count bytes from index.
        /// </summary>
        public static string NewString(sbyte[] bytes, int index, int count)
        {
            return Encoding.UTF8.GetString((byte[])(Array)bytes, index, count);
        }

        /// <summary>
        /// Text of the bytes in the named encoding; one the runtime lacks is read as ISO-8859-1.
        /// </summary>
        public static string NewString(sbyte[] bytes, string encodingName)
        {
            Encoding encoding;
            try
            {
                encoding = Encoding.GetEncoding(encodingName);
            }
            catch (Exception)
            {
                encoding = Encoding.GetEncoding("ISO-8859-1");
            }
            return encoding.GetString((byte[])(Array)bytes);
        }
    }
}
