/*
 * Backs the country picker. It fills the full country list from ArraysReader and keeps a second
 * reference to it so search results can be undone. Favorites are loaded asynchronously into their
 * own collection, and the chosen country is marked with an arrow icon in both lists.
 * IsBeginCountry decides whether the start or the end country stored in preferences is marked. As
 * a ZensaVio listener it only updates the connection icon, logs replies and passes errors on.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;

namespace TachoGraphApp.ViewModels.AppSupport
{
    public class SelectCountryPageViewModel : BaseViewModel, ZensaVioListener
    {
        public const string SelectedArrowSource = "ic_selected_arrow";
        public SelectCountryPageViewModel()
        {
            InitMe();
        }

        public void InitMe()
        {
            FavoriteCountriesList = new ObservableCollection<CountriesListModel>();
            CountriesList = ArraysReader.GetCountriesObservableCollection();
            // _tempCountriesList always holds the unfiltered list, so clearing or shortening the
            // search can restore it. Items are shared between the filtered and full collections,
            // so arrow marks carry over.
            _tempCountriesList = CountriesList;
            // FillFavoriteCountriesList is async void and is not awaited. UpdateSelectedCountry
            // runs on whatever favorites exist at that moment, and the favorites collection is
            // replaced again once the load completes.
            FillFavoriteCountriesList();
            UpdateSelectedCountry();
        }

        private ObservableCollection<CountriesListModel> _countriesList;
        private ObservableCollection<CountriesListModel> _tempCountriesList;
        private ObservableCollection<CountriesListModel> _favoriteCountriesList;
        private string _searchBarText;

        public ObservableCollection<CountriesListModel> CountriesList
        {
            get { return _countriesList; }
            set
            {
                _countriesList = value;
                OnPropertyChanged(nameof(CountriesList));
            }
        }

        public ObservableCollection<CountriesListModel> FavoriteCountriesList
        {
            get { return _favoriteCountriesList; }
            set
            {
                _favoriteCountriesList = value;
                OnPropertyChanged(nameof(FavoriteCountriesList));
            }
        }

        public string SearchBarText
        {
            get { return _searchBarText; }
            set
            {
                _searchBarText = value;
                try
                {
                    // Filtering starts at three characters. "ab" shows the full list, while "abc"
                    // keeps only names starting with "abc" in any case. If nothing matches, the
                    // full list is shown instead of an empty one.
                    if (!string.IsNullOrEmpty(_searchBarText))
                    {
                        if (_searchBarText.Length >= 3)
                        {
                            var tempResult = _tempCountriesList.Where(w => w.CountryName.ToLower().StartsWith(_searchBarText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                            var data = new ObservableCollection<CountriesListModel>(tempResult);
                            if (tempResult.Count > 0)
                            {
                                CountriesList = data;
                            }
                            else
                            {
                                CountriesList = _tempCountriesList;
                            }
                        }
                        else
                        {
                            CountriesList = _tempCountriesList;
                        }
                    }
                    else
                    {
                        CountriesList = _tempCountriesList;
                    }
                }
                catch (Exception)
                {

                }

                OnPropertyChanged(nameof(SearchBarText));
            }
        }

        private bool _isBeginCountry;

        public bool IsBeginCountry
        {
            get { return _isBeginCountry; }
            set
            {
                // Setting the flag re-applies the arrow marks for the start or end country against
                // the current lists.
                _isBeginCountry = value;
                UpdateSelectedCountry();
            }
        }

        public async void FillFavoriteCountriesList()
        {
            try
            {
                // The collection is replaced twice, first with an empty one and then with the
                // loaded data. Each replacement raises PropertyChanged, so the view is cleared
                // while loading; any failure leaves it empty.
                FavoriteCountriesList = new ObservableCollection<CountriesListModel>();
                var homeFavCountries = await Utility.GetFavoiriteCountriesAsync();

                FavoriteCountriesList = new ObservableCollection<CountriesListModel>(homeFavCountries);
            }
            catch (Exception)
            {
            }
        }

        private void UpdateSelectedCountry(CountriesListModel selectedItem = null)
        {
            try
            {
                // A passed item is marked in both lists and every other item is cleared, whether
                // or not it appears in both.
                if (selectedItem != null)
                {
                    foreach (var fetchItem in FavoriteCountriesList)
                    {
                        if (fetchItem == selectedItem)
                        {
                            fetchItem.SelectedArrow = SelectedArrowSource;
                        }
                        else
                        {
                            fetchItem.SelectedArrow = string.Empty;
                        }
                    }

                    foreach (var fetchItem in CountriesList)
                    {
                        if (fetchItem == selectedItem)
                        {
                            fetchItem.SelectedArrow = SelectedArrowSource;
                        }
                        else
                        {
                            fetchItem.SelectedArrow = string.Empty;
                        }
                    }
                }
                else
                {
                    // Without an item, the hex code stored for the start or end country is
                    // matched. If nothing is stored, marks are left untouched. If the code matches
                    // no item, FirstOrDefault yields null and every arrow is cleared.
                    var selectedCountry = IsBeginCountry ? PreferencesUtil.StartCountryHex : PreferencesUtil.EndCountryHex;
                    if (!string.IsNullOrEmpty(selectedCountry))
                    {
                        var selectedFavCountry = FavoriteCountriesList.FirstOrDefault(f => f.CountryHex == selectedCountry);
                        foreach (var fetchItem in FavoriteCountriesList)
                        {
                            if (fetchItem == selectedFavCountry)
                            {
                                fetchItem.SelectedArrow = SelectedArrowSource;
                            }
                            else
                            {
                                fetchItem.SelectedArrow = string.Empty;
                            }
                        }

                        var selectedCountryItem = CountriesList.FirstOrDefault(f => f.CountryHex == selectedCountry);
                        foreach (var fetchItem in CountriesList)
                        {
                            if (fetchItem == selectedCountryItem)
                            {
                                fetchItem.SelectedArrow = SelectedArrowSource;
                            }
                            else
                            {
                                fetchItem.SelectedArrow = string.Empty;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void ConnectionFailed(ZensaVioClient client)
        {
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
        }

        public void ConnectionLost(ZensaVioClient client)
        {
        }

        public void SessionOpened(ZensaVioClient client, int id)
        {
            UpdateZensavioIcon(true);
        }

        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                string data = msg.ToHexString();
                // Same framing as pairing replies: the first 10 and last 2 hex characters are
                // stripped. The payload is only logged here, and parse errors are swallowed.
                data = data.Substring(10, data.Length - 10 - 2);
                ConsoleManager.WriteLine("Reply Data: " + data);
            }
            catch (Exception) { }
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            // The loading indicator is hidden before OnBaseError handles the error.
            HideLoading();
            ConsoleManager.WriteLine($"Error - {ex.Code}");
            OnBaseError(client, ex);
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
        }

        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
