/*
 * Receives the country model chosen on a country selection page.
 */
using TachoGraphApp.Models;

namespace TachoGraphApp.Interfaces
{
    public interface ICountrySelectionPage
    {
        void GetSelectedCountry(CountriesListModel country);
    }
}
