/*
 * Holds string constants whose values equal their own names. They serve as fixed lookup keys
 * instead of retyped string literals.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Localisation
{
    
    /// <summary>
    /// The Preserve attribute with AllMembers keeps every constant from being stripped by the
    /// Xamarin linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ArraysNamedConstants
    {
        public const string region_names = "region_names";
        public const string region_codes = "region_codes";
        public const string region_hex = "region_hex";
        public const string countries = "countries";
        public const string countries_hex = "countries_hex";
        public const string country_code = "country_code";
        public const string WorkingTimeCount = "WorkingTimeCount";
        public const string fault_data = "fault_data";
    }
    
}
