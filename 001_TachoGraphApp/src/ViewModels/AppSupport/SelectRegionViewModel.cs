/*
 * Backs a region picker: it loads the region list once, filters it by name prefix as the user
 * types, and pops the page once a region is chosen. _tempRegionsList keeps the full list while
 * RegionsList holds what is shown, so every search starts from the full list rather than from the
 * previous result. The ZensaVioListener callbacks are used only to switch the connection icon, log
 * replies and pass errors to the base view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.AppSupport
{
    public class SelectRegionViewModel : BaseViewModel, ZensaVioListener
    {
        #region - Parameters -

        List<RegionListModel> _regionsList;

        /// <summary>
        /// The full, unfiltered list loaded by InitMe; every search filters from it, and it is
        /// assigned nowhere else.
        /// </summary>
        List<RegionListModel> _tempRegionsList;

        string _searchBarText;

        RegionListModel _regionSelectedItem;

        #endregion

        #region - Properties -

        public List<RegionListModel> RegionsList
        {
            get => _regionsList; set
            {
                _regionsList = value; OnPropertyChanged("RegionsList");
            }
        }

        public string SearchBarText
        {
            get => _searchBarText;
            set
            {
                _searchBarText = value;

                // Exceptions during filtering are caught and ignored: the shown list keeps its
                // previous content and SearchBarText still notifies.
                try
                {
                    if (!string.IsNullOrEmpty(_searchBarText))
                    {
                        // Filtering starts at three characters; shorter or empty text restores the
                        // full list.
                        if (_searchBarText.Length >= 3)
                        {
                            List<RegionListModel> temp;
                            // Case-insensitive prefix match on the region name: typing abc keeps
                            // names that start with Abc or ABC.
                            temp = _tempRegionsList.Where(w => w.RegionName.ToLower().StartsWith(_searchBarText.ToLower(), StringComparison.CurrentCulture)).ToList();

                            // When nothing matches, the full list is shown instead of an empty
                            // one.
                            if (temp.Count > 0) RegionsList = temp;
                            else RegionsList = _tempRegionsList;
                        }
                        else RegionsList = _tempRegionsList;
                    }
                    else
                        RegionsList = _tempRegionsList;
                }
                catch (Exception)
                {
                }

                OnPropertyChanged("SearchBarText");
            }
        }

        public RegionListModel RegionSelectedItem
        {
            get => _regionSelectedItem; set
            {
                _regionSelectedItem = value;

                // Choosing a region pops the current page; setting the selection to null does not
                // navigate.
                if (_regionSelectedItem != null)
                {
                    Application.Current.MainPage.Navigation.PopAsync();
                }

                OnPropertyChanged("RegionSelectedItem");
            }
        }

        #endregion

        #region - Constructor -

        public SelectRegionViewModel()
        {
            InitMe();
        }

        #endregion

        #region - Methods -

        private void InitMe()
        {
            RegionsList = ArraysReader.GetSpainRegionList();

            // Kept by reference; filtering replaces RegionsList with new lists from ToList and
            // never changes this list in place, so it stays complete.
            _tempRegionsList = RegionsList;
        }

        #endregion

        #region - Smart Link Listener Implementation-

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
        /// Session open and close are the only connection events acted on; each switches the icon
        /// state through UpdateZensavioIcon.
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
            try
            {
                var reply = msg.ToHexString();
                // Drops the first 10 and last 2 hex characters before logging: a 20-character
                // string keeps characters 10 to 17. A reply shorter than 12 characters throws, and
                // the exception is logged below.
                reply = reply.Substring(10, reply.Length - 10 - 2);

                ConsoleManager.WriteLine("Reply Data: " + reply);


            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            // Hides any loading indicator before logging the code and passing the error to
            // OnBaseError.
            HideLoading();

            ConsoleManager.WriteLine($"Error - {ex.Code}");

            OnBaseError(client, ex);
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
        }

        #endregion

        #region - Base Model -

        /// <summary>
        /// This view model fetches nothing in the background; both overrides are empty.
        /// </summary>
        public override void StartFetching()
        {

        }

        public override void StopFetching()
        {

        }

        #endregion

    }
}
