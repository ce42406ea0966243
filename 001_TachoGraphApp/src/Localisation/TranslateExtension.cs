/*
 * Looks up localised text, from XAML through the Key property or from code through the static
 * ProvideValue(key). Both read strings from the embedded AppResources resources for a culture held
 * in one shared static field: the device culture from the ILocalize service, replaced by the
 * signed-in user's language when the app is online and that language is set. Because the field is
 * shared, a culture set by one call is used by the next until something resets it.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Enum;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Localisation
{
    /// <summary>
    /// Translate extension.
    /// </summary>
    [Preserve (AllMembers = true)]
    [ContentProperty( "Key" )]
	public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "TachoGraphApp.Localisation.LocalisedFiles.AppResources";
        private const string NotFoundText = "Undefined";
        /// <summary>
        /// The ResourceManager is built on first lookup, from the assembly holding this class.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResMgr  = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TachoGraphApp.Localisation.TranslateExtension).GetTypeInfo().Assembly));
        private static CultureInfo cultureInfo = null;
        

	    public TranslateExtension()
	    {
            // Each XAML use resets the shared culture to the device culture; ProvideValue may then
            // replace it with the user's language.
            cultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
	    }

	    public string Key { get; set; }

	    public object ProvideValue( IServiceProvider serviceProvider )
	    {
            string text = string.Empty;
            try
            {
                if (cultureInfo == null)
                {
                    cultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                }
                // A null Key only sets the text here; GetString then throws on null, and the catch
                // logs it and returns the empty text.
                if ( Key == null )
                {
                    text = string.Empty;
                }
                if (ResMgr == null)
                {
                    text = NotFoundText;
                }
                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE &&
                    App.UserInfo != null && !string.IsNullOrWhiteSpace(App.UserInfo.language))
                {
                    // With useUserOverride false the standard culture data is used; a language
                    // name CultureInfo rejects throws, and the empty text is returned.
                    cultureInfo = new CultureInfo(App.UserInfo.language, false);
                }
                text = ResMgr.Value.GetString(Key, cultureInfo);
                // A key absent from the resources yields null, shown as "Undefined".
                if (string.IsNullOrEmpty(text))
                {
                    text = NotFoundText;
                }
            }
            catch(Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
            return text;
	    }
        public static string ProvideValue(string key)
        {
            string text = string.Empty;
            if (cultureInfo == null)
            {
                cultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
            // When the dependency service gives no culture, empty text is returned without any
            // lookup.
            if(cultureInfo == null) return text;
            try
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    text = string.Empty;
                }
                if (ResMgr == null)
                {
                    text = NotFoundText;
                }
                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE && 
                    App.UserInfo != null && !string.IsNullOrWhiteSpace(App.UserInfo.language))
                {
                    cultureInfo = new CultureInfo(App.UserInfo.language, false);
                }
                // Trimming lets keys with surrounding spaces still match; a null key throws here,
                // and the silent catch returns empty text.
                key = key.Trim();
                text = ResMgr.Value.GetString(key, cultureInfo);
                if (string.IsNullOrEmpty(text))
                {
                    text = NotFoundText;
                }
            }
            catch (Exception e)
            {
            }
            return text;
        }
	}
}
