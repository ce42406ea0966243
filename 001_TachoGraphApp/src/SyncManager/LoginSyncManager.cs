/*
 * Logs in against the server with the account, user name and password held in preferences, and on
 * success refreshes the locally stored user record and App.UserInfo. The API result is a
 * dictionary in which an "ERROR" entry holding a TGError with code 0 means success and a "MODEL"
 * entry holds the OnlineUserInfo. Every failure path, including exceptions and cancellation, comes
 * back as a dictionary with an "ERROR" entry rather than as a thrown exception, so callers only
 * need to inspect the returned value.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;

using Xamarin.Essentials;

using ErrorCode = TachoGraphApp.Models.ErrorCode;

namespace TachoGraphApp.SyncManager
{
    public class LoginSyncManager : ISyncManager
    {
        public async Task<Dictionary<string, object>> SyncContent(CancellationToken cancellationToken)
        {
            TGError error = null;
            Dictionary<string, object> vResult = null;

            try
            {
                // Any blank credential ends the sync with EMPTY_PARAMETER before a request is
                // built.
                bool ValidInputs = ValidateInputs();

                if (!ValidInputs)
                {
                    vResult = new Dictionary<string, object>();
                    vResult.Add("ERROR", APIError.GetError(ErrorCode.EMPTY_PARAMETER));
                    return vResult;
                }

                LoginParameter loginParameter = new LoginParameter
                {
                    accountName = PreferencesUtil.LoginAccount,
                    userId = PreferencesUtil.LoginUserName,
                    password = PreferencesUtil.LoginPassword,
                    CallFrom = 1,
                    MobileAppVersion = AppInfo.VersionString,
                    MobileOSName = Xamarin.Essentials.DeviceInfo.Platform.ToString(),
                    MobileOSVersion = Xamarin.Essentials.DeviceInfo.VersionString
                };

                // Checked before the request so that no login call is sent once cancellation is
                // requested; the throw lands in the catch below.
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // The login call runs on the thread pool through Task.Run, and
                // ConfigureAwait(false) lets the rest continue off the calling context.
                vResult = await System.Threading.Tasks.Task.Run(() =>
                {
                    return API.APIManager.LoginAPI(loginParameter);

                }).ConfigureAwait(false);

                if (vResult == null)
                {
                    vResult = new Dictionary<string, object>();
                    vResult.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return vResult;
                }

                if (vResult.ContainsKey("ERROR"))
                {
                    error = vResult["ERROR"] as TGError;
                }


                // A reply with no TGError status is treated as malformed, even if a model is
                // present.
                if (error == null)
                {
                    vResult.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return vResult;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // A non-zero server code is passed back unchanged, so the caller sees the server's
                // own error.
                if (error.code != 0)
                {
                    return vResult;
                }

                OnlineUserInfo model = null;
                if (vResult.ContainsKey("MODEL"))
                {
                    model = vResult["MODEL"] as OnlineUserInfo;
                }

                if (model == null)
                {
                    // The success status (code 0) has to be removed first because Dictionary.Add
                    // throws on a duplicate key.
                    if (vResult.ContainsKey("ERROR"))
                    {
                        vResult.Remove("ERROR");
                    }
                    vResult.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
                    return vResult;
                }

                // The stored user is replaced rather than merged, and it is written before
                // DecryptUserInfo is called on the model.
                await OnlineUserInfoDB.DeleteAllRecordsAsync().ConfigureAwait(false);
                await OnlineUserInfoDB.InsertRecordAsync(model).ConfigureAwait(false);

                model.DecryptUserInfo();

                PreferencesUtil.OnlineUserJsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(model);

                // The message appears only when a previous user was loaded and its privilege value
                // differs, so the first login stays silent.
                if (App.UserInfo != null && App.UserInfo.Privlege != model.Privlege)
                {
                    Utility.ShowMessage(TranslateExtension.ProvideValue("privilege_updated"), null);
                }

                App.UserInfo = model;


            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                vResult = new Dictionary<string, object>();
                vResult.Add("ERROR", APIError.GetError(ErrorCode.INVALID_RESPONSE));
            }

            // Exceptions are logged, not rethrown. vResult then carries an INVALID_RESPONSE error.
            return vResult;
        }


        /// <summary>
        /// Returns false when any of the three stored credentials is null, empty or whitespace.
        /// </summary>
        private bool ValidateInputs()
        {
            if (String.IsNullOrWhiteSpace(PreferencesUtil.LoginAccount))
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(PreferencesUtil.LoginUserName))
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(PreferencesUtil.LoginPassword))
            {
                return false;
            }

            return true;

        }
    }
}
