using System;
using TachoGraphApp.Enum;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Utilities
{
    /// <summary>
    /// Resolver for Image source uri based on current theme.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension<string>
    {
        public string Source { get; set; }
        /// <summary>
        /// Both interface overloads return the same string.
        /// </summary>
        public string ProvideValue(IServiceProvider serviceProvider) => GetImageSource(Source);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => GetImageSource(Source);

        /// <summary>
        /// Transform image source in accordance with current theme.
        /// </summary>
        /// <param name="image_key">Image name</param>
        /// <returns>Source uri</returns>
        public static string GetImageSource(string image_key)
        {
            // Null or blank keys give an empty source.
            if (string.IsNullOrWhiteSpace(image_key)) return string.Empty;

            try
            {
                // Dark theme appends "_dark", e.g. "logo" becomes "logo_dark". An exception while
                // reading the preference yields an empty string.
                if (TachoGraphApp.Utilities.PreferencesUtil.AppThemeType == ThemeType.DARK)
                {
                    return image_key + "_dark";
                }
                else
                {
                    return image_key;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
