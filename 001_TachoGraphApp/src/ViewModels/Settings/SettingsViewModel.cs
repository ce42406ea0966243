/*
 * Builds the settings screen as grouped rows: app status (last update date, log state, app
 * version), device model and OS, and three reconnect delays for the device connection. InitMe
 * reads preferences and device info into bindable properties and assembles SettingsList. The
 * reconnect group must stay last, because GetTime finds its rows through SettingsList.Last() and
 * matches them by localized label text. GetTime loads the stored ReconnectModel JSON, changes one
 * attempt's delay and that row's text, and writes the JSON back. Listener callbacks update the
 * connection icon, forward received payloads only in sequence reply mode, and on error reset the
 * retry state and force-close the session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Newtonsoft.Json;
using Plugin.LocalNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.Settings
{
    public class SettingsViewModel : BaseViewModel, PopupPages.ITimePickerhandler, ZensaVioListener
    {
        private List<SettingsModel> _settingsList;

        public List<SettingsModel> SettingsList
        {
            get => _settingsList;
            set
            {
                _settingsList = value;
                OnPropertyChanged(nameof(SettingsList));
            }
        }

        private string _selectedCountryName;

        public string SelectedCountryName
        {
            get => _selectedCountryName;
            set
            {
                _selectedCountryName = value;
                OnPropertyChanged(nameof(SelectedCountryName));
            }
        }

        private string _selectedWorkingTime;

        public string SelectedWorkingTime
        {
            get => _selectedWorkingTime;
            set
            {
                _selectedWorkingTime = value;
                OnPropertyChanged(nameof(SelectedWorkingTime));
            }
        }

        private bool _remoteControlSwitch;

        public bool RemoteControlSwitch
        {
            get => _remoteControlSwitch;
            set
            {
                _remoteControlSwitch = value;
                OnPropertyChanged(nameof(RemoteControlSwitch));
            }
        }
        
        bool _tpVisibility;

        public bool TPVisibility { get => _tpVisibility;
            set
            {
                _tpVisibility = value;
                OnPropertyChanged(nameof(TPVisibility));
            }
        }

        private string _labelGpsText;
        public string LabelGpsText
        {
            get => _labelGpsText;
            set
            {
                _labelGpsText = value;
                OnPropertyChanged(nameof(LabelGpsText));
            }
        }

        private string _labelLastUpdatedText;

        public string LabelLastUpdatedText
        {
            get => _labelLastUpdatedText;
            set
            {
                _labelLastUpdatedText = value;
                OnPropertyChanged(nameof(LabelLastUpdatedText));
            }
        }

        /// <summary>
        /// This is a plain field, so changing it raises no PropertyChanged; its value only reaches
        /// the UI when InitMe copies it into the logs row.
        /// </summary>
        public string LogsEnabledDisabledText;

        public SettingsViewModel()
        {
            // Initial GPS label; InitMe replaces it according to the stored connection type.
            LabelGpsText = TranslateExtension.ProvideValue("sendgpsdata");
            // Zero means no default working time is stored, so the first entry from ArraysReader
            // becomes the default. If that list is empty, the constructor returns early and the
            // stored value stays zero.
            if (PreferencesUtil.ManualEntryDefaultWorkingTime == 0)
            {
                var time = ArraysReader.GetWorkingTimeCount().FirstOrDefault();
                if (time == null)
                {
                    return;
                }
                PreferencesUtil.ManualEntryDefaultWorkingTime=time.Key;
            }
        }
        
        /// <summary>
        /// Must run before GetTime, which reads SettingsList and would fail on a null list.
        /// </summary>
        public void InitMe()
        { 

            // On iOS the shown date comes from the stored preference iOSAppLastUpdatedOn, not from
            // the value returned by UpdateDateTime.
            if (Device.RuntimePlatform == Device.iOS)
            {
                //update date of ios app
                DependencyService.Get<IAppInfo>().UpdateDateTime();

                LabelLastUpdatedText = PreferencesUtil.iOSAppLastUpdatedOn
                    .ToString(DisplayDeviceShortDateFromat);
            }
            else
            {
                // Other platforms show whichever of install and update time is later. If the
                // install time is later, it is shown; equal times show the update time.
                if (DependencyService.Get<IAppInfo>().InstallDateTime() >
                    DependencyService.Get<IAppInfo>().UpdateDateTime())
                {
                    LabelLastUpdatedText = DependencyService.Get<IAppInfo>().InstallDateTime()
                        .ToString(DisplayDeviceShortDateFromat);
                }
                else
                {
                    LabelLastUpdatedText = DependencyService.Get<IAppInfo>().UpdateDateTime()
                        .ToString(DisplayDeviceShortDateFromat);
                }
            }

            // Only the ONLINE connection type gets the send-GPS wording; every other type gets the
            // plain GPS-data wording.
            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
            {
                LabelGpsText = TranslateExtension.ProvideValue("sendgpsdata");
            }
            else
            {
                LabelGpsText = TranslateExtension.ProvideValue("gpsdata_txt");
            }

         
            SelectedCountryName = PreferencesUtil.CountryName;

            // For example, a stored 30 becomes "30 " followed by the localized minute suffix.
            SelectedWorkingTime = PreferencesUtil.ManualEntryDefaultWorkingTime +" "+ TranslateExtension.ProvideValue("minutetime");
            
            // The switch is on only when the stored value equals RestActivityUnknownTrue; any
            // other value, including an unset one, turns it off.
            if (PreferencesUtil.ManualEntryConfigureRestOrUnknown ==
                UIConstants.RestActivityUnknownTrue)
            {
                RemoteControlSwitch = true;
            }
            else
            {
                RemoteControlSwitch = false;
            }

            // Reconnect Time
            ReconnectModel savedModel = null;
            // Empty or whitespace JSON leaves savedModel null, and the reconnect rows then show
            // the defaults 45 seconds, 1 minute and 2 minutes. These defaults are display text
            // only and are not written to preferences here.
            string json = PreferencesUtil.ReconnectModel;
            if (!string.IsNullOrWhiteSpace(json))
            {
                savedModel = JsonConvert.DeserializeObject<ReconnectModel>(json);
            }

        
            if (PreferencesUtil.IsLogsEnabled)
            {
                LogsEnabledDisabledText = TranslateExtension.ProvideValue("logs_enabled");
            }
            else
            {
                LogsEnabledDisabledText = TranslateExtension.ProvideValue("logs_disabled");
            }

            // Group order matters: GetTime takes SettingsList.Last() as the reconnect group. Rows
            // there are later found by comparing Data with the localized label, so the labels set
            // here must match those GetTime looks up.
            SettingsList = new List<SettingsModel>
            {
                new SettingsModel
                {
                    Header = TranslateExtension.ProvideValue("appStatus"),
                    settingsChildClasses = new ObservableCollection<SettingsChildClass>
                    {
                        new SettingsChildClass
                        {
                            Data = TranslateExtension.ProvideValue("last_update"),
                            Value = LabelLastUpdatedText,
                            SwitchVisibility = false,
                            BoxViewVisibility = true,
                            TimePickerVisibility = false
                        },
                        new SettingsChildClass
                        {
                            Data = TranslateExtension.ProvideValue("logs"),
                            BoxViewVisibility = true,
                            SwitchVisibility = true,
                            TimePickerVisibility = false,
                            Value = LogsEnabledDisabledText
                        },
                        new SettingsChildClass
                        {
                            Data = TranslateExtension.ProvideValue("version_app"),
                            Value = AppInfo.VersionString,
                            SwitchVisibility = false,
                            BoxViewVisibility = false,
                            TimePickerVisibility = false
                        }
                    }
                },
                new SettingsModel
                {
                    Header = TranslateExtension.ProvideValue("mobileStatus"),
                    settingsChildClasses = new ObservableCollection<SettingsChildClass>
                    {
                        new SettingsChildClass
                        {
                            Data = TranslateExtension.ProvideValue("model"),
                            Value = Device.RuntimePlatform==Device.iOS ? DeviceInfo.Name : DeviceInfo.Model,
                            SwitchVisibility = false,
                            BoxViewVisibility = true,
                            TimePickerVisibility = false
                        },
                        new SettingsChildClass
                        {
                            Data = TranslateExtension.ProvideValue("os"),
                            Value = DeviceInfo.VersionString,
                            SwitchVisibility = false,
                            BoxViewVisibility = false,
                            TimePickerVisibility = false
                        }
                    }
                }
                ,new SettingsModel
                {
                    Header = TranslateExtension.ProvideValue("zensavio_reconnect_time"),
                    settingsChildClasses = new ObservableCollection<SettingsChildClass>
                    {
                        new SettingsChildClass
                        {
                            // The three reconnect rows show a time picker, and GetTime updates
                            // them by attempt numbers 1, 2 and 3 in this order.
                            Data = TranslateExtension.ProvideValue("first_attempt"),
                            Value = savedModel!=null ? TimeSpan2String(savedModel.Reconnect_First) : "45 "+TranslateExtension.ProvideValue("sec_recon"),
                            SwitchVisibility = false,
                            BoxViewVisibility = true,
                            TimePickerVisibility = true
                        },
                        new SettingsChildClass
                        {
                            Data = TranslateExtension.ProvideValue("second_attempt"),
                            Value = savedModel!=null ? TimeSpan2String(savedModel.Reconnect_Second) : "1 "+TranslateExtension.ProvideValue("min"),
                            SwitchVisibility = false,
                            BoxViewVisibility = true,
                            TimePickerVisibility = true
                        },
                        new SettingsChildClass
                        {
                            Data = TranslateExtension.ProvideValue("third_attempt"),
                            Value =  savedModel!=null ? TimeSpan2String(savedModel.Reconnect_Third) : "2 "+TranslateExtension.ProvideValue("min"),
                            SwitchVisibility = false,
                            BoxViewVisibility = false,
                            TimePickerVisibility = true
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Applies one picked delay. attempt selects the row (1 to 3), and hrs, mins and secs form
        /// the new TimeSpan. Any other attempt value changes no row but still rewrites the stored
        /// JSON. For example, attempt 2 with 0, 1, 30 stores 00:01:30 as Reconnect_Second and sets
        /// that row to " 1 min 30 sec" in localized units.
        /// </summary>
        public void GetTime(int attempt, int hrs, int mins, int secs)
        {
            ReconnectModel savedModel = null;
            string json = PreferencesUtil.ReconnectModel;
            if (!string.IsNullOrWhiteSpace(json))
            {
                savedModel = JsonConvert.DeserializeObject<ReconnectModel>(json);
            }

            // With nothing stored, a fresh model is used, so attempts not set in this call keep
            // the TimeSpan default of zero and are saved as zero.
            if (savedModel == null)
            {
                savedModel = new ReconnectModel();
            }

            switch (attempt)
            {
                case 1:
                    // The row lookup depends on Data still equalling the current localized label.
                    // With no match, FirstOrDefault gives null and the Value assignment below
                    // throws before anything is saved.
                    var firstAttempt = SettingsList.Last().settingsChildClasses
                        .Where(s => s.Data == TranslateExtension.ProvideValue("first_attempt"))
                        .FirstOrDefault();

                    // The TimeSpan constructor normalises overflow: for example, 0, 0, 90 becomes
                    // 1 minute 30 seconds. Hours of 24 or more roll into days, which
                    // TimeSpan2String does not display.
                    savedModel.Reconnect_First = new TimeSpan(hrs, mins, secs);

                    firstAttempt.Value = TimeSpan2String(savedModel.Reconnect_First);
                    break;
                case 2:
                    var secondAttempt = SettingsList.Last().settingsChildClasses.Where(s =>
                        s.Data == TranslateExtension.ProvideValue("second_attempt")).FirstOrDefault();

                    savedModel.Reconnect_Second = new TimeSpan(hrs, mins, secs);

                    secondAttempt.Value = TimeSpan2String(savedModel.Reconnect_Second);
                    break;
                case 3:
                    var thirdAttempt = SettingsList.Last().settingsChildClasses.Where(s => s.Data == TranslateExtension.ProvideValue("third_attempt")).FirstOrDefault();

                    savedModel.Reconnect_Third = new TimeSpan(hrs, mins, secs);
                    thirdAttempt.Value = TimeSpan2String(savedModel.Reconnect_Third);
                    break;
            }

            // The whole model is serialised, so the other attempts' previously stored delays are
            // written back unchanged.
            PreferencesUtil.ReconnectModel = JsonConvert.SerializeObject(savedModel);
        }

        /// <summary>
        /// Zero returns "00". Otherwise hour, minute and second parts are appended, skipping any
        /// that are zero. Minute and second parts start with a space, so a span without hours
        /// begins with one: 1 minute 30 seconds gives " 1 min 30 sec". The days component is
        /// ignored, so exactly one day, or a negative span, yields an empty string.
        /// </summary>
        private string TimeSpan2String(TimeSpan span)
        {
            if (span == TimeSpan.Zero)
            {
                return "00";
            }
            string ret = "";

            if (span.Hours > 0)
            {
                ret += String.Format("{0} {1}", span.Hours, TranslateExtension.ProvideValue("hr_recon"));
            }

            if (span.Minutes > 0)
            {
                ret += String.Format(" {0} {1}", span.Minutes, TranslateExtension.ProvideValue("min"));
            }

            if (span.Seconds > 0)
            {
                ret += String.Format(" {0} {1}", span.Seconds, TranslateExtension.ProvideValue("sec_recon"));
            }

            return ret;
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
            ConsoleManager.WriteLine("Session opened");
            UpdateZensavioIcon(true);
            // Marks the settings view model as App's current child model once a session is open.
            App.child_model = VIEW_MODEL.SETTINGS_VIEW_MODEL;
        }

        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            // Work runs on the main thread. The hex text loses its first 10 and last 2 characters:
            // for example, a 30-character string keeps the 18 characters from index 10. Text
            // shorter than 12 characters makes Substring throw.
            Device.BeginInvokeOnMainThread(() =>
            {
                String data = msg.ToHexString();
                data = data.Substring(10, data.Length - 10 - 2);
                ConsoleManager.WriteLine($"RMode: {App.RMode}, Receive: {data}");

                var _interface = msg.GetInterface();

                // Only sequence mode forwards the payload, and other modes only log it.
                if (App.RMode == ReplyMode.SEQMODE)
                {
                    OnBaseReceive(_interface, data, VIEW_MODEL.SETTINGS_VIEW_MODEL);
                }
            });

        }

        /// <summary>
        /// Unlike the other listeners' error handlers, this one does not call OnBaseError. It
        /// resets App.retryCount to zero, sets App.IsReconnect, and force-closes the client
        /// session.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            HideLoading();
            ConsoleManager.WriteLine($"Error - {ex.Code}");
            App.retryCount = 0;
            App.IsReconnect = true;
            App.SlClient.ForceCloseSession();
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
