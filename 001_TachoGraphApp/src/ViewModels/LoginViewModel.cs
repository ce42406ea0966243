/*
 * Backs the login screen: it validates the account, user name, password and agreement checkbox,
 * sends them to the login API and, on success, stores the returned user info in the local
 * database, in preferences and in App.UserInfo, then starts sync services and opens the main page.
 * Each command that changes the connection mode first wipes local tables and preferences, keeping
 * five theme, licence, GPS and message settings. LoginExtendedAPI repeats the same request
 * silently from saved credentials and raises a "UserInfo" event when it succeeds.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.API;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.SyncManager;
using TachoGraphApp.Utilities;
using TachoGraphApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        #region - Locale Variabled -
        string _account;
        string _userName;
        string _password;
        bool _is_checked;

        #endregion
        #region - Public Properties -

        /// <summary>
        /// Each bound property raises PropertyChanged only when the new value differs, so assigning
        /// the same text again does not notify the view.
        /// </summary>
        public string Account
        {
            get { return _account; }
            set
            {
                if (value != _account)
                {
                    _account = value;
                    OnPropertyChanged("Account");
                }
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (value != _userName)
                {
                    _userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (value != _password)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return _is_checked;
            }
            set
            {
                if (value != _is_checked)
                {
                    _is_checked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
        #endregion

        #region - Commands -
        public ICommand LoginCommand { get; set; }
        public ICommand LoginSkipCommand { get; set; }
        /// <summary>
        /// CanExecute flag for LoginCommand; it starts true and changes only through
        /// EnableDisableLoginCommand, which also makes the command re-query it.
        /// </summary>
        private Boolean Is_Valid = true;
        #endregion

        #region - Constructors -

        public LoginViewModel()
        {
            #region - LoginCommand  -
            LoginCommand = new Command(async () =>
            {
                try
                {
                    // Validation runs before any reset, so an incomplete form leaves the database
                    // and preferences untouched; LoginAPI validates again on its own.
                    if (!await ValidateInputs())
                    {
                        return;
                    }

                    // Entering online mode from any other mode resets local state: five settings
                    // are read out, tables are dropped and recreated, both preference stores are
                    // cleared, and the settings are written back. A session that is already online
                    // keeps its data.
                    if (PreferencesUtil.AppConnectionType != ConnectionType.ONLINE)
                    {
                        var licence = PreferencesUtil.IsLicenceAgreed;
                        var themeMode = PreferencesUtil.AppThemeMode;
                        var appThemeType = PreferencesUtil.AppThemeType;
                        var gpsDataEnabled = PreferencesUtil.IsGPSDataEnabled;
                        var popupLastReadDate = PreferencesUtil.MessageLastReadDate;
                        SQLiteHelper.DropNCreateTables();
                        Preferences.Clear("TachoGraphApp");
                        Application.Current.Properties.Clear();

                        PreferencesUtil.IsGPSDataEnabled = gpsDataEnabled;
                        PreferencesUtil.IsLicenceAgreed = licence;
                        PreferencesUtil.AppThemeMode = themeMode;
                        PreferencesUtil.AppThemeType = appThemeType;
                        PreferencesUtil.MessageLastReadDate = popupLastReadDate;
                    }

                    // LoginAPI is async void, so this task completes once LoginAPI reaches its
                    // first incomplete await, and the command returns before the login finishes.
                    await Task.Run(() =>
                    {
                        LoginAPI();
                    });
                }
                catch (Exception e)
                {
                    ConsoleManager.WriteLine($"{e}");
                }
            }, () => { return Is_Valid; });

            // Switches to offline use without credentials; it resets local state in the same way
            // as LoginCommand, but only when the current mode is not already OFFLINE.
            LoginSkipCommand = new Command(async () =>
            {
                try
                {
                    if (PreferencesUtil.AppConnectionType != ConnectionType.OFFLINE)
                    {
                        var licence = PreferencesUtil.IsLicenceAgreed;
                        var themeMode = PreferencesUtil.AppThemeMode;
                        var appThemeType = PreferencesUtil.AppThemeType;
                        var gpsDataEnabled = PreferencesUtil.IsGPSDataEnabled;
                        var popupLastReadDate = PreferencesUtil.MessageLastReadDate;
                        SQLiteHelper.DropNCreateTables();
                        Preferences.Clear("TachoGraphApp");
                        Application.Current.Properties.Clear();

                        PreferencesUtil.IsGPSDataEnabled = gpsDataEnabled;
                        PreferencesUtil.IsLicenceAgreed = licence;
                        PreferencesUtil.AppThemeMode = themeMode;
                        PreferencesUtil.AppThemeType = appThemeType;
                        PreferencesUtil.MessageLastReadDate = popupLastReadDate;
                    }
                    // Stops background work and the heartbeat timer of the online session, then
                    // clears the in-memory user and the saved user JSON before marking the app
                    // OFFLINE.
                    Services.BackgroundAggregatorService.StopBackgroundService();
                    await Messaging.HeartBeatViewModel.Instance.StopTimer(false);
                    App.UserInfo = null;
                    PreferencesUtil.OnlineUserJsonStr = string.Empty;
                    PreferencesUtil.AppConnectionType = ConnectionType.OFFLINE;
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                }
                catch (Exception e)
                {
                    ConsoleManager.WriteLine($"{e}");
                }
            });
            #endregion
        }
        #endregion

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so only one localized message
        /// appears; for example, an Account of "  " fails IsNullOrWhiteSpace and shows "acc_v"
        /// without checking anything else.
        /// </summary>
        private async Task<Boolean> ValidateInputs()
        {
            if (String.IsNullOrWhiteSpace(Account))
            {
                Utility.ShowMessage(TranslateExtension.ProvideValue("acc_v"));
                return false;
            }
            if (String.IsNullOrWhiteSpace(UserName))
            {
                Utility.ShowMessage(TranslateExtension.ProvideValue("user_v"));
                return false;
            }
            if (String.IsNullOrWhiteSpace(Password))
            {
                Utility.ShowMessage(TranslateExtension.ProvideValue("pwd_v"));
                return false;
            }
            if (!IsChecked)
            {
                Utility.ShowMessage(TranslateExtension.ProvideValue("logincheck"));
                return false;
            }

            // The network check comes last, so an incomplete form never triggers a connectivity
            // query.
            if (!await ConnectionHelper.IsConnected())
            {
                Utility.ShowMessage(TranslateExtension.ProvideValue("slow_internet_or_no_internet"));
                return false;
            }
            return true;
        }

        #region - API -
        /// <summary>
        /// Sends the login request, reads the response dictionary and, on success, replaces the
        /// stored user and navigates to the main page. It runs off the UI thread because the
        /// command starts it through Task.Run.
        /// </summary>
        private async void LoginAPI()
        {
            TGError error = null;
            OnlineUserInfo model = null;
            try
            {
                if (!await ValidateInputs())
                {
                    return;
                }

                // The mode and credentials are saved before the request is sent, so a failed
                // attempt still leaves ONLINE mode and the credentials that LoginExtendedAPI reads
                // later.
                PreferencesUtil.AppConnectionType = ConnectionType.ONLINE;
                PreferencesUtil.LoginAccount = Account;
                PreferencesUtil.LoginUserName = UserName;
                PreferencesUtil.LoginPassword = Password;

                ShowLoading(TranslateExtension.ProvideValue("please_wait"));

                LoginParameter parameter = new LoginParameter
                {
                    accountName = Account,
                    userId = UserName,
                    password = Password,
                    CallFrom = 1,
                    MobileAppVersion = AppInfo.VersionString,
                    MobileOSName = DeviceInfo.Platform.ToString(),
                    MobileOSVersion = DeviceInfo.VersionString
                };

                // Success needs an "ERROR" entry that is a TGError with code 0 and a "MODEL" entry
                // that is an OnlineUserInfo; every other outcome below shows a message and
                // returns.
                var response = await Task.Run(() => { return APIManager.LoginAPI(parameter); });
                if (response == null)
                {
                    HideLoading();
                    EnableDisableLoginCommand(true);

                    error = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                    Utility.ShowMessage(error.message);
                    return;
                }

                // The as cast yields null for an entry of the wrong type, so a mistyped entry is
                // handled by the same null check as a missing one.
                if (response.ContainsKey("ERROR"))
                {
                    error = response["ERROR"] as TGError;
                }

                if (error == null)
                {
                    HideLoading();
                    EnableDisableLoginCommand(true);

                    error = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                    Utility.ShowMessage(error.message);
                    return;
                }

                // A nonzero code carries a message from the server, which is shown as received.
                if (error.code != 0)
                {
                    HideLoading();
                    EnableDisableLoginCommand(true);

                    Utility.ShowMessage(error.message);
                    return;
                }

                HideLoading();
                EnableDisableLoginCommand(true);

                if (response.ContainsKey("MODEL"))
                {
                    model = response["MODEL"] as OnlineUserInfo;
                }

                if (model == null)
                {
                    error = APIError.GetError(ErrorCode.INVALID_RESPONSE);
                    Utility.ShowMessage(error.message);
                    return;
                }

                PreferencesUtil.AppConnectionType = ConnectionType.ONLINE;

                // The table is emptied before the insert, so only one user record remains. The
                // insert is awaited before DecryptUserInfo runs, so the stored row holds the model
                // as it was before that call.
                await OnlineUserInfoDB.DeleteAllRecordsAsync();
                await OnlineUserInfoDB.InsertRecordAsync(model);
                model.DecryptUserInfo();
                PreferencesUtil.OnlineUserJsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                App.UserInfo = model;

                TGSyncManager.Instance.StartServices();

                // Page changes must happen on the UI thread, and this method runs inside Task.Run.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                });
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so the loading
                // indicator is hidden and the login button is re-enabled.
                HideLoading();
                EnableDisableLoginCommand(true);
            }

        }
        #endregion
        #region - Methods -

        /// <summary>
        /// Stores the flag and asks the command to re-evaluate CanExecute on the main thread, so
        /// any bound button updates. When LoginCommand has not been assigned yet, the flag is left
        /// unchanged.
        /// </summary>
        public void EnableDisableLoginCommand(Boolean _is_valid)
        {
            if (LoginCommand != null)
            {
                Is_Valid = _is_valid;
                Device.BeginInvokeOnMainThread(() =>
                {
                    (LoginCommand as Command).ChangeCanExecute();
                });
            }
        }

        /// <summary>
        /// This screen loads nothing periodically, so both fetch hooks do nothing.
        /// </summary>
        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }

        /// <summary>
        /// Silent re-login with the credentials saved by LoginAPI. It shows no loading indicator or
        /// messages, and any failure simply returns and leaves the current user info in place.
        /// </summary>
        public static async void LoginExtendedAPI()
        {
            TGError error = null;
            OnlineUserInfo model = null;
            try
            {
                // A missing saved credential means no login was ever attempted from this device,
                // so no request is sent.
                if (String.IsNullOrWhiteSpace(PreferencesUtil.LoginAccount) || String.IsNullOrWhiteSpace(PreferencesUtil.LoginUserName) || String.IsNullOrWhiteSpace(PreferencesUtil.LoginPassword))
                {
                    return;
                }

                LoginParameter parameter = new LoginParameter
                {
                    accountName = PreferencesUtil.LoginAccount,
                    userId = PreferencesUtil.LoginUserName,
                    password = PreferencesUtil.LoginPassword,
                    CallFrom = 1,
                    MobileAppVersion = AppInfo.VersionString,
                    MobileOSName = DeviceInfo.Platform.ToString(),
                    MobileOSVersion = DeviceInfo.VersionString
                };

                var response = await Task.Run(() => { return APIManager.LoginAPI(parameter); });
                if (response == null)
                {
                    return;
                }

                if (response.ContainsKey("ERROR"))
                {
                    error = response["ERROR"] as TGError;
                }

                if (error == null)
                {
                    return;
                }

                if (error.code != 0)
                {
                    return;
                }

                if (response.ContainsKey("MODEL"))
                {
                    model = response["MODEL"] as OnlineUserInfo;
                }

                if (model == null)
                {
                    return;
                }

                // Same persistence order as in LoginAPI, but the mode, sync services and current
                // page are left unchanged.
                await OnlineUserInfoDB.DeleteAllRecordsAsync();
                await OnlineUserInfoDB.InsertRecordAsync(model);
                model.DecryptUserInfo();
                PreferencesUtil.OnlineUserJsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                App.UserInfo = model;
                // Tells listeners that App.UserInfo was replaced.
                App.GenericEventHandler("UserInfo", null);

            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }
        #endregion
    }
}
