/*
 * Backs a country picker for the tachograph remote-control screen and turns the chosen country
 * into a hex command string. InitMe loads the full country list and the favorites, then marks the
 * row saved in PreferencesUtil for the begin or end entry chosen by IsBeginCountry. SearchBarText
 * narrows the visible list. Setting CountriesListSelectedItem builds the command in shared static
 * fields, then does one of three things: sends it through App.SlClient, leaves it in
 * App.lastCommand when App.IsBglistner is set, or, for Spain, opens CountryRegionView and finishes
 * in CountryRegionDisappearing. InitMe must run before the lists are used, since the selection
 * code reads both collections.
 */
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.Views.RemoteControl;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    public class ChangeCountryViewAbstract : BaseViewModel
    {
        public string replyData;
        /// <summary>
        /// Entry-type byte appended to begin-country commands; ENTRY_TYPE_END ("01") is the one
        /// appended to end-country commands.
        /// </summary>
        public const string ENTRY_TYPE = "00";
        public const string ENTRY_TYPE_END = "01";
        /// <summary>
        /// Image source name put on SelectedArrow of the one marked row; every other row gets an
        /// empty string.
        /// </summary>
        public const string SelectedArrowSource = "ic_selected_arrow";
        /// <summary>
        /// Static, so it is shared by all instances; it is set to FromCountryRegion just before the
        /// region page is pushed.
        /// </summary>
        public static CountryPageFrom OpenCountryPageFrom;
        /// <summary>
        /// Card slot hex inserted after the command prefix; when it is empty, a selection shows the
        /// hmi_unmapped message, sets RMode to NULL and builds nothing.
        /// </summary>
        public string CARD_SLOT = "00";
        /// <summary>
        /// These statics are reset to the prefix and rebuilt on each selection, so they hold the
        /// last composed command and are shared across instances.
        /// </summary>
        public static string COMMAND_BEGIN_COUNTRY = "3101F003";
        public static string COMMAND_END_COUNTRY = "3101F003";
        /// <summary>
        /// PLACE_COUNTRY is overwritten with the chosen country's hex on every selection;
        /// PLACE_REGION stays "00" and is used whenever no region page is involved.
        /// </summary>
        public static string PLACE_COUNTRY = "0D";
        public static string PLACE_REGION = "00";
        /// <summary>
        /// _tempCountriesList keeps the unfiltered list from InitMe so search can restore it, while
        /// CountriesList is what the view shows.
        /// </summary>
        private ObservableCollection<CountriesListModel> _countriesList;
        private ObservableCollection<CountriesListModel> _tempCountriesList;
        private ObservableCollection<CountriesListModel> _favoriteCountriesList;
        private string _searchBarText;
        private CountriesListModel _countriesListSelectedItem;

        /// <summary>
        /// FillFavoriteCountriesList is async void and is not awaited, so the favorites may not be
        /// loaded yet when UpdateSelectedCountry(null) runs.
        /// </summary>
        public void InitMe()
        {
            FavoriteCountriesList = new ObservableCollection<CountriesListModel>();
            metaData = SessionMetaData.GetInstance();
            CountriesList = ArraysReader.GetCountriesObservableCollection();
            // This is the same collection instance as CountriesList at this point; later search
            // results replace CountriesList but never this field.
            _tempCountriesList = CountriesList;
            FillFavoriteCountriesList();
            UpdateSelectedCountry(null);
        }

        /// <summary>
        /// The collection is replaced rather than edited, and this setter raises the change so the
        /// view rebinds; InitMe and every search result go through it.
        /// </summary>
        public ObservableCollection<CountriesListModel> CountriesList
        {
            get => _countriesList;
            set
            {
                _countriesList = value;
                OnPropertyChanged(nameof(CountriesList));
            }
        }

        public ObservableCollection<CountriesListModel> FavoriteCountriesList
        {
            get => _favoriteCountriesList;
            set
            {
                _favoriteCountriesList = value;
                OnPropertyChanged(nameof(FavoriteCountriesList));
            }
        }

        public string SearchBarText
        {
            get => _searchBarText;
            set
            {
                _searchBarText = value;
                try
                {
                    if (!string.IsNullOrEmpty(_searchBarText))
                    {
                        // Fewer than three characters shows the full list, so "ge" filters nothing
                        // while "ger" keeps only names that start with "ger" after both sides are
                        // lowercased.
                        if (_searchBarText.Length >= 3)
                        {
                            // This filters the full list kept in _tempCountriesList. After a
                            // search with no match the full list comes back from
                            // _tempCountriesList.
                            var lst = _tempCountriesList.Where(w => w.CountryName.ToLower().StartsWith(_searchBarText.ToLower(), StringComparison.Ordinal)).ToList();
                            var countriesDis = new ObservableCollection<CountriesListModel>(lst);
                            if (lst.Count > 0)
                            {
                                CountriesList = countriesDis;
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
                catch
                {
                    // ignored
                }
                // Raised even when filtering threw, because the catch drops the exception and the
                // text is already stored.
                OnPropertyChanged(nameof(SearchBarText));
            }
        }

        /// <summary>
        /// Chooses begin or end: which saved preference UpdateSelectedCountry reads, which command
        /// and entry type are built, and which region preferences are cleared.
        /// </summary>
        public bool IsBeginCountry { get; set; }

        /// <summary>
        /// Starts with an empty collection so no earlier favorites stay visible while
        /// Utility.GetFavoiriteCountriesAsync runs; the result then replaces it. On any failure the
        /// empty list remains.
        /// </summary>
        public async void FillFavoriteCountriesList()
        {
            try
            {
                FavoriteCountriesList = new ObservableCollection<CountriesListModel>();
                var lstFavoriteCountriesLst = await Utility.GetFavoiriteCountriesAsync();
                FavoriteCountriesList = new ObservableCollection<CountriesListModel>(lstFavoriteCountriesLst);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Marks the matching row in each list with SelectedArrowSource and clears every other row.
        /// With an item, rows are matched to it with ==; without one, the row is found by the
        /// CountryHex saved for the begin or end entry.
        /// </summary>
        public void UpdateSelectedCountry(CountriesListModel selectedItem = null)
        {
            try
            {
                if (selectedItem != null)
                {
                    foreach (var obj in FavoriteCountriesList)
                    {
                        if (obj == selectedItem)
                        {
                            obj.SelectedArrow = SelectedArrowSource;
                        }
                        else
                        {
                            obj.SelectedArrow = string.Empty;
                        }
                    }

                    foreach (var obj in CountriesList)
                    {
                        if (obj == selectedItem)
                        {
                            obj.SelectedArrow = SelectedArrowSource;
                        }
                        else
                        {
                            obj.SelectedArrow = string.Empty;
                        }
                    }
                }
                else
                {
                    // Nothing is changed when no country is saved. If the saved hex matches no
                    // row, FirstOrDefault gives null and the loops clear the arrows.
                    var selectedCountry = IsBeginCountry ? PreferencesUtil.StartCountryHex : PreferencesUtil.EndCountryHex;
                    if (!string.IsNullOrEmpty(selectedCountry))
                    {
                        var selectedCountryObj = FavoriteCountriesList.FirstOrDefault(f => f.CountryHex == selectedCountry);
                        foreach (var obj in FavoriteCountriesList)
                        {
                            if (obj == selectedCountryObj)
                            {
                                obj.SelectedArrow = SelectedArrowSource;
                            }
                            else
                            {
                                obj.SelectedArrow = string.Empty;
                            }
                        }

                        // The full list is searched separately with the same hex, so each list
                        // marks its own matching row.
                        var selectedCountryObj2 = CountriesList.FirstOrDefault(f => f.CountryHex == selectedCountry);
                        foreach (var obj in CountriesList)
                        {
                            if (obj == selectedCountryObj2)
                            {
                                obj.SelectedArrow = SelectedArrowSource;
                            }
                            else
                            {
                                obj.SelectedArrow = string.Empty;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        /// <summary>
        /// Setting a country drives the whole command flow, while null only stores the value. Three
        /// cases follow: Spain needs a region first, DTCO3 and above gets a card check first, and
        /// other devices get the composed command at once. Any exception is caught and dropped.
        /// </summary>
        public CountriesListModel CountriesListSelectedItem
        {
            get => _countriesListSelectedItem;
            set
            {
                _countriesListSelectedItem = value;
                try
                {
                    if (_countriesListSelectedItem != null)
                    {
                        // Written to the static field so CountryRegionDisappearing, which runs
                        // later, builds its command with this country.
                        PLACE_COUNTRY = _countriesListSelectedItem.CountryHex;
                        ConsoleManager.WriteLine("PLACE_COUNTRY " + PLACE_COUNTRY);
                        // Spain is tested before the device type, so it always goes through the
                        // region page, whatever the device.
                        if (_countriesListSelectedItem.CountryHex.EqualsIgnoreCase(UIConstants.CountrySpainHex))
                        {
                            if (string.IsNullOrEmpty(CARD_SLOT))
                            {
                                App.RMode = ReplyMode.NULL;
                                Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_unmapped"));
                            }
                            else
                            {
                                OpenCountryPageFrom = CountryPageFrom.FromCountryRegion;

                                // PushAsync is not awaited; the Disappearing handler subscribed
                                // next finishes the command once a region has been chosen on that
                                // page.
                                var countryRegionView = new Views.RemoteControl.CountryRegionView(IsBeginCountry);
                                Application.Current.MainPage.Navigation.PushAsync(countryRegionView);
                                countryRegionView.Disappearing += CountryRegionDisappearing;
                            }
                        }
                        else if (DTCOHelper.IsDTCO3AndAbove())
                        {
                            if (string.IsNullOrEmpty(CARD_SLOT))
                            {
                                App.RMode = ReplyMode.NULL;
                                Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_unmapped"));
                            }
                            else
                            {
                                if (IsBeginCountry)
                                {
                                    // A country without a region page drops any region saved
                                    // earlier for this entry.
                                    PreferencesUtil.StartCountryRegion = PreferencesUtil.StartCountryRegionHex = string.Empty;
                                    COMMAND_BEGIN_COUNTRY = "3101F003";
                                    // Example for a country hex "0D": "3101F003" + "00" + "00" +
                                    // "0D" + "00" gives "3101F00300000D00".
                                    COMMAND_BEGIN_COUNTRY = COMMAND_BEGIN_COUNTRY + CARD_SLOT + ENTRY_TYPE + PLACE_COUNTRY + PLACE_REGION;
                                    ConsoleManager.WriteLine("COMMAND_BEGIN_COUNTRY " + COMMAND_BEGIN_COUNTRY);
                                }
                                else
                                {
                                    PreferencesUtil.EndCountryRegion = PreferencesUtil.EndCountryRegionHex = string.Empty;
                                    COMMAND_END_COUNTRY = "3101F003";
                                    // End entries use ENTRY_TYPE_END, so the same country "0D"
                                    // gives "3101F00300010D00".
                                    COMMAND_END_COUNTRY = COMMAND_END_COUNTRY + CARD_SLOT + ENTRY_TYPE_END + PLACE_COUNTRY + PLACE_REGION;
                                    ConsoleManager.WriteLine("COMMAND_END_COUNTRY " + COMMAND_END_COUNTRY);
                                }

                                // The composed command is not sent here. With the background
                                // listener the pending command becomes the slot-1 card
                                // identification; otherwise the DTCO3 card check request goes out.
                                // The composed string stays in the static field.
                                if (App.IsBglistner)
                                {
                                    ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                    App.lastCommand = DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1;
                                }
                                else
                                {
                                    // lastCommand is cleared because the request goes out directly
                                    // instead of waiting as pending.
                                    App.RMode = ReplyMode.GENERALMODE;
                                    App.lastCommand = string.Empty;
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CardCheckDTCO3AndAbove));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Older devices: the composed command itself is either left in
                            // lastCommand for the background listener or converted from hex and
                            // sent right away.
                            if (string.IsNullOrEmpty(CARD_SLOT))
                            {
                                App.RMode = ReplyMode.NULL;
                                Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_unmapped"));
                            }
                            else if (IsBeginCountry)
                            {
                                PreferencesUtil.StartCountryRegion = PreferencesUtil.StartCountryRegionHex = string.Empty;
                                COMMAND_BEGIN_COUNTRY = "3101F003";
                                COMMAND_BEGIN_COUNTRY = COMMAND_BEGIN_COUNTRY + CARD_SLOT + ENTRY_TYPE + PLACE_COUNTRY + PLACE_REGION;
                                ConsoleManager.WriteLine("COMMAND_BEGIN_COUNTRY " + COMMAND_BEGIN_COUNTRY);
                                if (App.IsBglistner)
                                {
                                    ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                    App.lastCommand = COMMAND_BEGIN_COUNTRY;
                                }
                                else
                                {
                                    App.RMode = ReplyMode.GENERALMODE;
                                    App.lastCommand = string.Empty;
                                    if (App.SlClient != null)
                                    {
                                        // Nothing is sent and no message is shown when
                                        // App.SlClient is null.
                                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(COMMAND_BEGIN_COUNTRY)));
                                    }
                                }
                            }
                            else
                            {
                                PreferencesUtil.EndCountryRegion = PreferencesUtil.EndCountryRegionHex = string.Empty;
                                COMMAND_END_COUNTRY = "3101F003";
                                COMMAND_END_COUNTRY = COMMAND_END_COUNTRY + CARD_SLOT + ENTRY_TYPE_END + PLACE_COUNTRY + PLACE_REGION;
                                ConsoleManager.WriteLine("COMMAND_END_COUNTRY " + COMMAND_END_COUNTRY);
                                if (App.IsBglistner)
                                {
                                    ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                    App.lastCommand = COMMAND_END_COUNTRY;
                                }
                                else
                                {
                                    App.RMode = ReplyMode.GENERALMODE;
                                    App.lastCommand = string.Empty;
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(COMMAND_END_COUNTRY)));
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Runs when the region page disappears. It returns early when the page has no
        /// SelectedRegion, for example when the user went back without choosing, so no command is
        /// built. Otherwise the chosen region hex takes the place of PLACE_REGION in the command.
        /// </summary>
        private void CountryRegionDisappearing(object sender, EventArgs e)
        {
            try
            {
                var pageView = (CountryRegionView)sender;
                if (pageView == null || pageView.SelectedRegion == null)
                {
                    return;
                }

                if (DTCOHelper.IsDTCO3AndAbove())
                {
                    if (IsBeginCountry)
                    {
                        COMMAND_BEGIN_COUNTRY = "3101F003";
                        if (CountriesListSelectedItem != null)
                        {
                            // Stores a new RegionListModel on the chosen country, copying the
                            // region's name and hex.
                            CountriesListSelectedItem.CurrentRegion = new RegionListModel
                            {
                                RegionName = pageView.SelectedRegion.RegionName,
                                RegionHex = pageView.SelectedRegion.RegionHex
                            };
                        }

                        // Example: country "0D" with region hex "01" gives "3101F00300000D01"; the
                        // end version gives "3101F00300010D01".
                        COMMAND_BEGIN_COUNTRY = COMMAND_BEGIN_COUNTRY + CARD_SLOT + ENTRY_TYPE + PLACE_COUNTRY + pageView.SelectedRegion.RegionHex;
                        ConsoleManager.WriteLine("COMMAND_BEGIN_COUNTRY " + COMMAND_BEGIN_COUNTRY);
                    }
                    else
                    {
                        COMMAND_END_COUNTRY = "3101F003";
                        if (CountriesListSelectedItem != null)
                        {
                            CountriesListSelectedItem.CurrentRegion = new RegionListModel
                            {
                                RegionName = pageView.SelectedRegion.RegionName,
                                RegionHex = pageView.SelectedRegion.RegionHex
                            };
                        }

                        COMMAND_END_COUNTRY = COMMAND_END_COUNTRY + CARD_SLOT + ENTRY_TYPE_END + PLACE_COUNTRY + pageView.SelectedRegion.RegionHex;
                        ConsoleManager.WriteLine("COMMAND_END_COUNTRY " + COMMAND_END_COUNTRY);
                    }

                    // Same handoff as in the selection setter: the card identification is left
                    // pending or the card check request is sent, not the composed command.
                    if (App.IsBglistner)
                    {
                        ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                        App.lastCommand = DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1;
                    }
                    else
                    {
                        App.RMode = ReplyMode.GENERALMODE;
                        App.lastCommand = string.Empty;
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CardCheckDTCO3AndAbove));
                        }
                    }
                }
                else
                {
                    if (IsBeginCountry)
                    {
                        COMMAND_BEGIN_COUNTRY = "3101F003";
                        if (CountriesListSelectedItem != null)
                        {
                            CountriesListSelectedItem.CurrentRegion = new RegionListModel
                            {
                                RegionName = pageView.SelectedRegion.RegionName,
                                RegionHex = pageView.SelectedRegion.RegionHex
                            };
                        }

                        COMMAND_BEGIN_COUNTRY = COMMAND_BEGIN_COUNTRY + CARD_SLOT + ENTRY_TYPE + PLACE_COUNTRY + pageView.SelectedRegion.RegionHex;
                        ConsoleManager.WriteLine("COMMAND_BEGIN_COUNTRY " + COMMAND_BEGIN_COUNTRY);
                        // Unlike the selection setter, the whole send step sits inside this null
                        // check, so with no client even lastCommand is left unchanged and only the
                        // command string is kept.
                        if (App.SlClient != null)
                        {
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                App.lastCommand = COMMAND_BEGIN_COUNTRY;
                            }
                            else
                            {
                                App.RMode = ReplyMode.GENERALMODE;
                                App.lastCommand = string.Empty;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(COMMAND_BEGIN_COUNTRY)));
                                }
                            }
                        }
                    }
                    else
                    {
                        COMMAND_END_COUNTRY = "3101F003";
                        if (CountriesListSelectedItem != null)
                        {
                            CountriesListSelectedItem.CurrentRegion = new RegionListModel
                            {
                                RegionName = pageView.SelectedRegion.RegionName,
                                RegionHex = pageView.SelectedRegion.RegionHex
                            };
                        }

                        COMMAND_END_COUNTRY = COMMAND_END_COUNTRY + CARD_SLOT + ENTRY_TYPE_END + PLACE_COUNTRY + pageView.SelectedRegion.RegionHex;
                        ConsoleManager.WriteLine("COMMAND_END_COUNTRY " + COMMAND_END_COUNTRY);
                        if (App.SlClient != null)
                        {
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                App.lastCommand = COMMAND_END_COUNTRY;
                            }
                            else
                            {
                                App.RMode = ReplyMode.GENERALMODE;
                                App.lastCommand = string.Empty;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(COMMAND_END_COUNTRY)));
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Sends a caller-supplied hex command in general mode. It leaves lastCommand and the
        /// loading indicator as they are, and does nothing when App.SlClient is null.
        /// </summary>
        public void CommandCreated(string finalCommand)
        {
            if (App.SlClient != null)
            {
                App.RMode = ReplyMode.GENERALMODE;
                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(finalCommand)));
            }
        }

        /// <summary>
        /// Both overrides are empty: this view model starts and stops no fetching of its own.
        /// </summary>
        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
