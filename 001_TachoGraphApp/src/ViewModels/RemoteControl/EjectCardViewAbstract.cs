/*
 * Runs the remote card-eject actions and the country picker for a tachograph connection view. Each
 * of the three eject commands starts from the public CARD_SLOT, PLACE_COUNTRY and PLACE_REGION
 * fields. When App.IsBglistner is set, the command parks its request in App.lastCommand and shows
 * a loading indicator. Otherwise it sends the request through App.SlClient after switching
 * App.RMode to GENERALMODE. When IsDTCO3AndAbove is set, a card identification request goes out
 * instead of the composed eject string. All four commands read one IsCommandEnabled flag, so
 * pressing any of them greys out every other one until that press's delay ends.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Views.AppSupport;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    public abstract class EjectCardViewAbstract : BaseViewModel, ICountrySelectionPage
    {
        /// <summary>
        /// Country, region and slot hex values that the pre-DTCO3 eject paths splice into the
        /// request. They are public and mutable, so whatever a caller has set when a command runs
        /// is what gets sent.
        /// </summary>
        public string PLACE_COUNTRY = "0D";
        public string PLACE_REGION = "00";
        /// <summary>
        /// An empty or null CARD_SLOT makes every eject command show the "hmi_unmapped" message and
        /// send nothing. The command is still re-enabled after its delay.
        /// </summary>
        public string CARD_SLOT = "00";
        /// <summary>
        /// One enable flag shared by all four commands in this class. Each CanExecute returns it,
        /// and each Enable... method overwrites it.
        /// </summary>
        bool IsCommandEnabled = true;

        /// <summary>
        /// Static, so every instance shares one value. Each pre-DTCO3 eject path resets it to this
        /// base before appending. Without the reset, the suffixes from an earlier press would pile
        /// onto the string.
        /// </summary>
        public static string CARD_EJECT_COMMAND = "3101F001";
        /// <summary>
        /// Records which eject variant was started last: 1, 2 or 3. It is static and public, so it
        /// outlives this instance. It stays -1 until the first press with a non-empty slot.
        /// </summary>
        public static int Position = -1;
        public string replyData;
        /// <summary>
        /// Chooses between the card identification request and the composed eject string. It
        /// defaults to false, so it must be set before a command runs to get the DTCO3 path.
        /// </summary>
        public bool IsDTCO3AndAbove;

        private string _endCountry;
        private string _beginCountryFlag;
        public string EndCountry
        {
            get { return _endCountry; }
            set
            {
                _endCountry = value;
                OnPropertyChanged("EndCountry");
            }
        }

        /// <summary>
        /// Both the getter and the setter use _beginCountryFlag as the backing store.
        /// </summary>
        public string EndCountryFlag
        {
            get { return _beginCountryFlag; }
            set
            {
                _beginCountryFlag = value;
                OnPropertyChanged("EndCountryFlag");
            }
        }

        Command changeCountryCommand;

        /// <summary>
        /// Built once, so ChangeCanExecute is raised on the instance the view is bound to.
        /// </summary>
        public ICommand ChangeCountryCommand
        {
            get
            {
                return changeCountryCommand ?? (changeCountryCommand = new Command(async () =>
                {
                    // Disables the command before any await, so a second tap cannot start another
                    // push while this one is in flight.
                    EnableChangeCountryCommand(ChangeCountryCommand as Command, false);
                    // Reads the top of the navigation stack. If SelectCountryPage is already
                    // showing, it stops, so repeated taps do not stack a second selection page on
                    // top of the first.
                    Page currentPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last();
                    if (currentPage == null)
                        return;
                    if (currentPage.GetType() == typeof(SelectCountryPage))
                        return;
                    // Hands this instance to the new page, then waits two seconds after the push
                    // completes before re-enabling.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new SelectCountryPage(this), true);
                    await Task.Delay(2000);
                    EnableChangeCountryCommand(ChangeCountryCommand as Command, true);
                }, () =>
                {
                    Task.Delay(2000);
                    return IsCommandEnabled;
                }));
            }
        }

        /// <summary>
        /// Sets the shared flag, then raises ChangeCanExecute on the main thread so bound controls
        /// re-query CanExecute there.
        /// </summary>
        private void EnableChangeCountryCommand(Command command, bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                command.ChangeCanExecute();
            });
        }
        Command ejectCardCommand;

        public ICommand EjectCardCommand
        {
            get
            {
                return ejectCardCommand ?? (ejectCardCommand = new Command(async (command) =>
                {
                    // Because the flag is shared, this also turns off CanExecute for the
                    // change-country command and the other two eject commands.
                    EnableEjectCardCommand(false);
                    if (!string.IsNullOrEmpty(CARD_SLOT))
                    {

                        Position = 1; // card remove

                        // In background mode the DTCO3 path queues
                        // DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1. In direct mode it
                        // clears App.lastCommand and sends a fixed three-byte request in place of
                        // an eject string.
                        if (IsDTCO3AndAbove)
                        {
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
                                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -2, 4 }));
                                }
                            }

                        }
                        else
                        {
                            // With the default fields this builds "3101F001" + "00" + "0D" + "00"
                            // + "00", giving "3101F001000D0000". Only the last two characters
                            // differ between the three eject variants.
                            CARD_EJECT_COMMAND = "3101F001";
                            var currentTime2 = "00";
                            CARD_EJECT_COMMAND = CARD_EJECT_COMMAND + CARD_SLOT + PLACE_COUNTRY + PLACE_REGION + currentTime2;

                            // In background-listener mode nothing is sent here. The request is
                            // left in App.lastCommand while the loading indicator shows.
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                App.lastCommand = CARD_EJECT_COMMAND;
                            }
                            else
                            {
                                // Direct mode converts the hex string with
                                // Utility.HexStringToSByteArray, wraps it with
                                // SlClient.KlineRequest and sends it. A null SlClient skips the
                                // send without any message.
                                App.RMode = ReplyMode.GENERALMODE;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CARD_EJECT_COMMAND)));
                                }
                            }
                        }
                    }
                    else
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_unmapped"));
                    }
                    // The flag is restored one second later whether or not a request went out.
                    await Task.Delay(1000);
                    EnableEjectCardCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }
        /// <summary>
        /// Refreshes only EjectCardCommand. Since the flag is shared, re-enabling here also makes
        /// every other command in this class report CanExecute true.
        /// </summary>
        private void EnableEjectCardCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)EjectCardCommand).ChangeCanExecute();
            });
        }
        Command ejectPrintLocalTimeCommand;

        /// <summary>
        /// Same flow as EjectCardCommand except that Position becomes 2 and the trailing byte is
        /// "02".
        /// </summary>
        public ICommand EjectPrintLocalTimeCommand
        {
            get
            {
                return ejectPrintLocalTimeCommand ?? (ejectPrintLocalTimeCommand = new Command(async (command) =>
                {
                    EnableEjectPrintLocalTimeCommand(false);
                    if (!string.IsNullOrEmpty(CARD_SLOT))
                    {
                        Position = 2; // card remove with local time  

                        if (IsDTCO3AndAbove)
                        {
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
                                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -2, 4 }));
                                }
                            }
                        }
                        else
                        {
                            CARD_EJECT_COMMAND = "3101F001";
                            var currentTime2 = "02";
                            // With the default fields this gives "3101F001000D0002".
                            CARD_EJECT_COMMAND = CARD_EJECT_COMMAND + CARD_SLOT + PLACE_COUNTRY + PLACE_REGION + currentTime2;
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                App.lastCommand = CARD_EJECT_COMMAND;
                            }
                            else
                            {
                                App.RMode = ReplyMode.GENERALMODE;
                                App.lastCommand = string.Empty;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CARD_EJECT_COMMAND)));
                                }
                            }

                        }
                    }
                    else
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_unmapped"));
                    }
                    // Re-enabled after one second, matching the plain eject command.
                    await Task.Delay(1000);
                    EnableEjectPrintLocalTimeCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }
        private void EnableEjectPrintLocalTimeCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)EjectPrintLocalTimeCommand).ChangeCanExecute();
            });
        }
        Command ejectPrintUTCTimeCommand;

        /// <summary>
        /// Same flow again, with Position 3 and trailing byte "01". With the default fields that is
        /// "3101F001000D0001".
        /// </summary>
        public ICommand EjectPrintUTCTimeCommand
        {
            get
            {
                return ejectPrintUTCTimeCommand ?? (ejectPrintUTCTimeCommand = new Command(async (command) =>
                {
                    EnableEjectPrintUTCTimeCommand(false);
                    if (!string.IsNullOrEmpty(CARD_SLOT))
                    {
                        Position = 3; // card remove with utc time

                        if (IsDTCO3AndAbove)
                        {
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
                                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -2, 4 }));
                                }
                            }
                        }
                        else
                        {
                            CARD_EJECT_COMMAND = "3101F001";
                            var currentTime2 = "01";
                            CARD_EJECT_COMMAND = CARD_EJECT_COMMAND + CARD_SLOT + PLACE_COUNTRY + PLACE_REGION + currentTime2;
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                App.lastCommand = CARD_EJECT_COMMAND;
                            }
                            else
                            {
                                App.RMode = ReplyMode.GENERALMODE;
                                App.lastCommand = string.Empty;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CARD_EJECT_COMMAND)));
                                }
                            }

                        }
                    }
                    else
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_unmapped"));
                    }
                    // This command waits two seconds before re-enabling, unlike the one-second
                    // wait of the other two eject commands.
                    await Task.Delay(2000);
                    EnableEjectPrintUTCTimeCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }
        private void EnableEjectPrintUTCTimeCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)EjectPrintUTCTimeCommand).ChangeCanExecute();
            });
        }

        /// <summary>
        /// A null country returns before anything in PreferencesUtil or App.IsCountrySelected
        /// changes.
        /// </summary>
        public void GetSelectedCountry(CountriesListModel country)
        {
            // Any exception is swallowed. Preference values written before the failure stay
            // written, and the rest keep their old values.
            try
            {
                if (country == null)
                    return;
                // Sets the app-wide App.IsCountrySelected flag, then copies name, code, hex and
                // flag source into PreferencesUtil.
                App.IsCountrySelected = true;
                PreferencesUtil.CountryName = country.CountryName;
                PreferencesUtil.CountryCode = country.CountryCode;
                PreferencesUtil.CountryHex = country.CountryHex;
                PreferencesUtil.CountryFlag = country.FlagSource;
                // Region hex is reset to UIConstants.DefaultRegion and the region name is cleared
                // on every pick. This way a region from an earlier pick never carries over to a
                // new country.
                PreferencesUtil.CountryRegionHex = UIConstants.DefaultRegion;
                PreferencesUtil.CountryRegion = string.Empty;

                // The region is replaced only when the stored hex matches
                // UIConstants.CountrySpainHex, ignoring case, and the country carries a
                // CurrentRegion. Any other country keeps the default region.
                if (PreferencesUtil.CountryHex.EqualsIgnoreCase(UIConstants.CountrySpainHex) && country.CurrentRegion != null)
                {
                    PreferencesUtil.CountryRegionHex = country.CurrentRegion.RegionHex;
                    PreferencesUtil.CountryRegion = country.CurrentRegion.RegionName;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
