/*
 * Backs the region picker that CountryRegionView shows after Spain is chosen as a begin or end
 * country. The constructor stores which entry it serves and loads the Spain region list once into
 * both the shown list and the unfiltered copy. SearchBarText narrows the shown list. Choosing a
 * region saves its name and hex to the matching preferences and pops the page, which lets
 * ChangeCountryViewAbstract's Disappearing handler build the command. Of the ZensaVioListener
 * callbacks, only the session and error ones do any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.Views.RemoteControl;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    public class CountryRegionViewModel : BaseViewModel, ZensaVioListener
    {
        /// <summary>
        /// Fixed at construction; it decides whether a chosen region goes to the start or the end
        /// preferences.
        /// </summary>
        private readonly bool IsBeginCountry;

        private string _searchBarText;
        private List<RegionListModel> _regionsList;
        /// <summary>
        /// Unfiltered list kept for restoring after a search; nothing replaces it after InitMe.
        /// </summary>
        private List<RegionListModel> _tempRegionsList;

        public CountryRegionViewModel(bool isBeginCountry)
        {
            IsBeginCountry = isBeginCountry;
            InitMe();
        }

        private void InitMe()
        {
            RegionsList = ArraysReader.GetSpainRegionList();
            _tempRegionsList = RegionsList;
        }

        /// <summary>
        /// A plain List raises no item changes, so every update replaces the whole list through
        /// this setter to refresh the view.
        /// </summary>
        public List<RegionListModel> RegionsList
        {
            get => _regionsList;
            set
            {
                _regionsList = value;
                OnPropertyChanged(nameof(RegionsList));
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
                        // Same rule as the country search: under three characters, or with no
                        // prefix match, every region is shown; "and" would keep names starting
                        // with "and" in any letter case.
                        if (_searchBarText.Length >= 3)
                        {
                            var lst = _tempRegionsList.Where(w => w.RegionName.ToLower().StartsWith(_searchBarText.ToLower(), StringComparison.Ordinal)).ToList();
                            if (lst.Count > 0)
                            {
                                RegionsList = lst;
                            }
                            else
                            {
                                RegionsList = _tempRegionsList;
                            }
                        }
                        else
                        {
                            RegionsList = _tempRegionsList;
                        }
                    }
                    else
                    {
                        RegionsList = _tempRegionsList;
                    }
                }
                catch
                {
                    // ignored
                }
                OnPropertyChanged(nameof(SearchBarText));
            }
        }

        private RegionListModel _regionSelectedItem;

        /// <summary>
        /// Null only stores the value. A region is saved to preferences before PopAsync, which is
        /// not awaited; the pop makes the page disappear and lets the country page's handler
        /// continue.
        /// </summary>
        public RegionListModel RegionSelectedItem
        {
            get => _regionSelectedItem;
            set
            {
                _regionSelectedItem = value;
                if (_regionSelectedItem != null)
                {
                    if (IsBeginCountry)
                    {
                        PreferencesUtil.StartCountryRegion = _regionSelectedItem.RegionName;
                        PreferencesUtil.StartCountryRegionHex = _regionSelectedItem.RegionHex;
                    }
                    else
                    {
                        PreferencesUtil.EndCountryRegion = _regionSelectedItem.RegionName;
                        PreferencesUtil.EndCountryRegionHex = _regionSelectedItem.RegionHex;
                    }
                    Application.Current.MainPage.Navigation.PopAsync();
                }
                OnPropertyChanged(nameof(RegionSelectedItem));
            }
        }

        /// <summary>
        /// Connection and message callbacks are empty; this view model sends nothing itself.
        /// </summary>
        public void ConnectionFailed(ZensaVioClient client)
        {
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
        }

        public void ConnectionLost(ZensaVioClient client)
        {
        }

        /// <summary>
        /// Session open and close only switch the connection icon on or off.
        /// </summary>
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
        }

        /// <summary>
        /// Hides the loading indicator first so a pending please-wait is closed, then logs the
        /// error code and passes the error to OnBaseError.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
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
