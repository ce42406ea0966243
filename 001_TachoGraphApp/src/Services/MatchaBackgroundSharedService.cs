/*
 * Wraps BackgroundAggregatorService in a lazily created singleton. A static flag makes repeated
 * Start calls start the aggregator only once until Stop clears the flag. Stop always forwards to
 * the aggregator, even if Start was never called.
 */
using Rg.Plugins.Popup.Services;

using TachoGraphApp.Models;
using TachoGraphApp.API;
using TachoGraphApp.Utilities;
using TachoGraphApp.Interfaces;
using TachoGraphApp.OfflineDatabase;
using Xamarin.Forms;
using System.Runtime;

namespace TachoGraphApp.Services
{
    public class MatchaBackgroundSharedService
    {

        #region SINGLETON IMPLEMENTATION
        private static MatchaBackgroundSharedService _instance = null;
        public static MatchaBackgroundSharedService Instance => _instance ?? (_instance = new MatchaBackgroundSharedService());
        /// <summary>
        /// Static, so the guard is shared however the instance was reached.
        /// </summary>
        static bool _isRunning = false;

        private MatchaBackgroundSharedService()
        {
        }
        #endregion

        #region INIT & START METHODS

        public void Start()
        {
            if (_isRunning)
                return;
            BackgroundAggregatorService.Instance.Start();
            _isRunning = true;
        }

        public void Stop()
        {
            _isRunning = false;
            BackgroundAggregatorService.Instance.Stop();
        }

        #endregion
    }
}
