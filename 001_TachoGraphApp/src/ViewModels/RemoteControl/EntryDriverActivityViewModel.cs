/*
 * Backs the driver-entry screen: a two-row begin/end country menu, plus a listener on a ZensaVio
 * client. The constructor builds MenuList from the country names stored in PreferencesUtil. It
 * also sets the static ChangeCountryViewAbstract.OpenCountryPageFrom to FromEntryDriver. Of the
 * listener callbacks, only session open/close, Receive and Error do anything, and Receive only
 * logs the trimmed payload. Both menu commands push ChangeBeginCountryView, passing true for the
 * begin country and false for the end country. Both also share one IsCommandEnabled flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.Views.RemoteControl;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    public class EntryDriverActivityViewModel : BaseViewModel, ZensaVioListener
    {
        List<EntryDriverMenuModel> _menuList;
        /// <summary>
        /// One enable flag shared by BeginCountryCommand and EndCountryCommand.
        /// </summary>
        bool IsCommandEnabled = true;

        public EntryDriverActivityViewModel()
        {
            InitMe();
            // Static, so it stays FromEntryDriver for every later reader until some other code
            // assigns it.
            ChangeCountryViewAbstract.OpenCountryPageFrom = TachoGraphApp.Enum.CountryPageFrom.FromEntryDriver;
        }

        public List<EntryDriverMenuModel> MenuList
        {
            get
            {
                return _menuList;
            }
            set
            {
                _menuList = value;
                OnPropertyChanged("MenuList");
            }
        }

        /// <summary>
        /// Null or empty stored names become empty strings, so the row shows a blank country rather
        /// than null.
        /// </summary>
        public void InitMe()
        {
            string strStartCountry, strEndCountry;
            if (string.IsNullOrEmpty(PreferencesUtil.StartCountryName))
                strStartCountry = string.Empty;
            else
                strStartCountry = PreferencesUtil.StartCountryName;

            if (string.IsNullOrEmpty(PreferencesUtil.EndCountryName))
                strEndCountry = string.Empty;
            else
                strEndCountry = PreferencesUtil.EndCountryName;

            List<EntryDriverMenuModel> menu = new List<EntryDriverMenuModel>()
            {
                new EntryDriverMenuModel()
                {
                     // The end-country row is built with IsVisible false. Reading
                     // BeginCountryCommand and EndCountryCommand in these initialisers creates
                     // both commands.
                     MenuId = 1,
                     MenuName =TranslateExtension.ProvideValue("begin_country"),
                     ArrowImage = "ic_arrow_right",
                     SelectedCountryName = strStartCountry,
                     MenuCommandBinding=BeginCountryCommand,
                     IsVisible = true
                },
                new EntryDriverMenuModel()
                {
                     MenuId = 2,
                     MenuName =TranslateExtension.ProvideValue("end_country"),
                     ArrowImage = "ic_arrow_right",
                     SelectedCountryName = strEndCountry,
                     MenuCommandBinding=EndCountryCommand,
                     IsVisible = false
                },


           };
            // Assigning through the property raises the change notification. Calling InitMe again
            // therefore rebinds a fresh list built from the current preferences.
            MenuList = menu;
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
                // Drops 10 hex characters from the front and 2 from the end. A 24-character string
                // keeps 12 characters. Strings shorter than 12 characters make Substring throw,
                // and the catch only logs the message.
                string data = msg.ToHexString();
                data = data.Substring(10, data.Length - 10);
                data = data.Substring(0, data.Length - 2);
                ConsoleManager.WriteLine("Reply Data: " + data);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine("Exception : " + ex.Message);
            }
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            // Hides the loading indicator before logging the error code and handing it to
            // OnBaseError.
            HideLoading();
            ConsoleManager.WriteLine(string.Format("Error - {0}", ex.Code));
            OnBaseError(client, ex);

        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
        }

        Command _beginCountryCommand;

        public ICommand BeginCountryCommand
        {
            get
            {
                return _beginCountryCommand ?? (_beginCountryCommand = new Command(async (command) =>
                {
                    // Disabled before the push. The shared flag comes back two seconds after the
                    // push completes.
                    EnableChangeBeginCountryCommand(false);
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ChangeBeginCountryView(true), true);
                    await Task.Delay(2000);
                    EnableChangeBeginCountryCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }

        /// <summary>
        /// Because the flag is shared, disabling here also makes EndCountryCommand report
        /// CanExecute false, although only BeginCountryCommand is refreshed.
        /// </summary>
        private void EnableChangeBeginCountryCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)BeginCountryCommand).ChangeCanExecute();
            });
        }

        Command _endCountryCommand;

        public ICommand EndCountryCommand
        {
            get
            {
                return _endCountryCommand ?? (_endCountryCommand = new Command(async (command) =>
                {
                    EnableChangeEndCountryCommand(false);
                    // Passes false to the same view type that BeginCountryCommand opens with true.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ChangeBeginCountryView(false), true);
                    await Task.Delay(2000);
                    EnableChangeEndCountryCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }

        private void EnableChangeEndCountryCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)EndCountryCommand).ChangeCanExecute();
            });
        }


        /// <summary>
        /// Both fetch hooks are empty overrides.
        /// </summary>
        public override void StartFetching()
        {

        }

        public override void StopFetching()
        {

        }
    }
}
