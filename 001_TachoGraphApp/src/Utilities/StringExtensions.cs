// String extension methods used across the app: localised text by key, case-insensitive
// comparison, formatting and hex text to bytes. In the root namespace so every file sees them.
using TachoGraphApp.Localisation;
using TachoGraphApp.Utilities;

namespace TachoGraphApp
{
    public static class StringExtensions
    {
        /// <summary>
        /// The localised text for this resource key, e.g. "ok".ProvideValue().
        /// </summary>
        public static string ProvideValue(this string key)
        {
            return TranslateExtension.ProvideValue(key);
        }

        public static bool EqualsIgnoreCase(this string text, string other)
        {
            return StringHelper.EqualsIgnoreCase(text, other);
        }

        public static string Fmt(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static sbyte[] HexStringToSByteArray(this string hex)
        {
            return Utility.HexStringToSByteArray(hex);
        }
    }
}
