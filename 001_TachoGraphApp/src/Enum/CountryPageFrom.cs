/*
 * Records which page opened country selection: driver entry or country region.
 */
namespace TachoGraphApp.Enum
{
    public enum CountryPageFrom
    {
        FromEntryDriver,
        FromCountryRegion
    }
}
