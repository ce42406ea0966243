/*
 * Drives the vehicle-entry buttons: out-of-scope begin/end, ferry/train, local time and UTC time.
 * Each command chooses a request by DTCO generation. From DTCO3 on, it sends a card check or
 * "1002" and records which button was pressed in the static position. Before DTCO3, it sends
 * "3101F004" plus a sub-code or "22F90B" and records calledFrom. As in the other views,
 * background-listener mode only leaves the request in App.lastCommand behind a loading indicator,
 * while direct mode sends it through App.SlClient. InitMe must run before the commands, since it
 * sets IsDTCO3AndAbove and the button texts and images.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.Localisation;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    public class EntryVehicleViewAbstract : BaseViewModel
    {
        /// <summary>
        /// Static and mutable. The out-begin branch resets it to this base, but the other branches
        /// append to whatever value it currently holds. Appending OUT_OF_SCOPE_BEGIN gives
        /// "3101F00401".
        /// </summary>
        public static string COMMAND_SPECIFIC_CONDITION = "3101F004";
        public static readonly string OUT_OF_SCOPE_BEGIN = "01";
        public static readonly string OUT_OF_SCOPE_END = "02";
        public static readonly string FERRY_TRAIN = "03";
        public static readonly string FERRY_TRAIN_END = "04";
        public bool comingfromerror = false;
        public int dialogClicked = 0;
        /// <summary>
        /// Static. Both time commands set it to true before branching, and nothing in this class
        /// clears it.
        /// </summary>
        public static bool dateTimeDtco = false;
        public long currentTimeDtco = 0;
        /// <summary>
        /// Static and shared across instances. The DTCO3 paths set it to 0–3, the same values as
        /// the POS_ constants below. Only the ferry command sets it outside the DTCO3 check.
        /// </summary>
        public static int position = -1;
        protected const int POS_OUTOFSCOPE_BUTTON = 0;
        protected const int POS_FERRYTRAIN_BUTTON = 1;
        protected const int POS_LOCALTIME_BUTTON = 2;
        protected const int POS_UTCTIME_BUTTON = 3;
        /// <summary>
        /// Set only on the pre-DTCO3 time paths: 1 for local time, 2 for UTC.
        /// </summary>
        public int calledFrom;
        public int intMin = 0;
        public int intSecs = 0;
        public string hexMin = "";
        public string hexSecs = "";
        public string cardSlot = "";
        public string command = "";
        public string replyData;
        /// <summary>
        /// One enable flag shared by all four commands. CanExecute of each returns it.
        /// </summary>
        bool IsCommandEnabled = true;
        /// <summary>
        /// Filled by InitMe from DTCOHelper. It is false until InitMe runs, so a command fired
        /// earlier takes the pre-DTCO3 path.
        /// </summary>
        public bool IsDTCO3AndAbove;
        private Command _outBeginOutEndCommand;
        private Command _ferryTrainCommand;
        private Command _localTimeCommand;
        private Command _utcTimeCommand;

        private string _outBeginEndText;
        private string _outBeginEndImageSource;
        private string _ferryTrainText;
        private string _ferryTrainImageSource;
        private bool _enableDisableFerryTrain;

        /// <summary>
        /// The constructor does nothing. Callers must call InitMe to load the slot, the version
        /// flag and the initial texts and images.
        /// </summary>
        public EntryVehicleViewAbstract()
        {
        }

        public void InitMe()
        {
            cardSlot = PreferencesUtil.SlotKey;
            OutBeginEndImageSource = ImageResourceExtension.GetImageSource("ic_entry_out_begin");
            OutBeginEndText = TranslateExtension.ProvideValue("out_b");
            IsDTCO3AndAbove = DTCOHelper.IsDTCO3AndAbove();
            // Setting through the property also picks the enabled ferry image.
            EnableDisableFerryTrain = true;
            // DTCO 4.0 and later show an untranslated "Ferry Begin" or "Ferry End" label chosen by
            // App.IsFerryBegin. Older versions show the translated "ferry_Train" text.
            if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_4_0)
            {
                if (App.IsFerryBegin)
                {
                    FerryTrainText = "Ferry Begin";
                    ConsoleManager.WriteLine("Ferry - Begin");
                }
                else
                {
                    FerryTrainText = "Ferry End";
                    ConsoleManager.WriteLine("Ferry - End");
                }
            }
            else
            {
                FerryTrainText = TranslateExtension.ProvideValue("ferry_Train");
            }
        }

        public ICommand OutBeginOutEndCommand
        {
            get
            {
                return _outBeginOutEndCommand ?? (_outBeginOutEndCommand = new Command(async (command) =>
                {
                    // Disables all four commands through the shared flag until the two-second
                    // delay at the end.
                    EnableOutBeginOutEndCommand(false);
                    // In direct mode the DTCO3 path sends
                    // DTCOCommandConstants.CardCheckDTCO3AndAbove. In background mode it queues
                    // the full card identification constant. Position 0 is set only on this path.
                    if (IsDTCO3AndAbove)
                    {
                        position = 0;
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
                        // Before DTCO3, EnableDisableOutBegin picks the sub-code. True sends
                        // "3101F00401"; false sends the end code "02", which gives "3101F00402"
                        // when the base is unchanged.
                        if (EnableDisableOutBegin)
                        {
                            COMMAND_SPECIFIC_CONDITION = "3101F004";
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                App.lastCommand = COMMAND_SPECIFIC_CONDITION + OUT_OF_SCOPE_BEGIN;

                            }
                            else
                            {
                                App.RMode = ReplyMode.GENERALMODE;
                                App.lastCommand = string.Empty;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(COMMAND_SPECIFIC_CONDITION + OUT_OF_SCOPE_BEGIN)));

                                }
                            }

                        }
                        else
                        {
                            // The end branch uses the static base as it currently stands, without
                            // resetting it first.
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                App.lastCommand = COMMAND_SPECIFIC_CONDITION + OUT_OF_SCOPE_END;
                            }
                            else
                            {

                                App.RMode = ReplyMode.GENERALMODE;
                                App.lastCommand = string.Empty;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(COMMAND_SPECIFIC_CONDITION + OUT_OF_SCOPE_END)));

                                }
                            }

                        }
                    }
                    // Re-enabled two seconds after the request is queued or sent.
                    await Task.Delay(2000);
                    EnableOutBeginOutEndCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }

        /// <summary>
        /// Refreshes only OutBeginOutEndCommand, but the shared flag changes what every command's
        /// CanExecute returns.
        /// </summary>
        private void EnableOutBeginOutEndCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)OutBeginOutEndCommand).ChangeCanExecute();
            });
        }

        public ICommand FerryTrainCommand
        {
            get
            {
                return _ferryTrainCommand ?? (_ferryTrainCommand = new Command(async (command) =>
                {
                    EnableFerryTrainCommand(false);

                    // Set before the version check, so the pre-DTCO3 ferry request also leaves
                    // position at 1.
                    position = 1;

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
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CardCheckDTCO3AndAbove));
                            }
                        }
                    }
                    else
                    {
                        // Sends the base plus FERRY_TRAIN, which is "3101F00403" when the base is
                        // unchanged. The EnableDisableFerryTrain flag is not consulted before
                        // sending.
                        if (App.IsBglistner)
                        {
                            ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                            App.lastCommand = COMMAND_SPECIFIC_CONDITION + FERRY_TRAIN;
                        }
                        else
                        {
                            App.RMode = ReplyMode.GENERALMODE;
                            App.lastCommand = string.Empty;
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(COMMAND_SPECIFIC_CONDITION + FERRY_TRAIN)));
                            }
                        }
                    }
                    await Task.Delay(2000);
                    EnableFerryTrainCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }

        private void EnableFerryTrainCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)FerryTrainCommand).ChangeCanExecute();
            });
        }

        public ICommand LocalTimeCommand
        {
            get
            {
                return _localTimeCommand ?? (_localTimeCommand = new Command(async (command) =>
                {
                    EnableLocalTimeCommand(false);
                    // Set before the version check, so both paths mark a date/time request.
                    dateTimeDtco = true;

                    if (IsDTCO3AndAbove)
                    {
                        position = 2;
                        // This outer check means that, without a client, nothing is queued even in
                        // background-listener mode. The inner check inside the direct branch
                        // repeats it.
                        if (App.SlClient != null)
                        {
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                // The DTCO3 local-time path queues or sends "1002" and records
                                // position 2.
                                App.lastCommand = "1002";
                            }
                            else
                            {
                                App.RMode = ReplyMode.GENERALMODE;
                                App.lastCommand = string.Empty;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("1002")));
                                }
                            }
                        }

                    }
                    else
                    {

                        // The pre-DTCO3 path asks with "22F90B" and marks the origin through
                        // calledFrom instead of position.
                        calledFrom = 1; // local time
                        if (App.IsBglistner)
                        {
                            ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                            App.lastCommand = "22F90B";
                        }
                        else
                        {
                            App.RMode = ReplyMode.GENERALMODE;
                            App.lastCommand = string.Empty;
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("22F90B")));
                            }
                        }
                    }
                    // Re-enabled after two seconds, like the other buttons.
                    await Task.Delay(2000);
                    EnableLocalTimeCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }

        private void EnableLocalTimeCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)LocalTimeCommand).ChangeCanExecute();
            });
        }

        /// <summary>
        /// Same flow as LocalTimeCommand. The only differences are position 3 on the DTCO3 path and
        /// calledFrom 2 on the older path.
        /// </summary>
        public ICommand UTCTimeCommand
        {
            get
            {
                return _utcTimeCommand ?? (_utcTimeCommand = new Command(async (command) =>

                {
                    EnableUTCTimeCommand(false);
                    dateTimeDtco = true;
                    if (IsDTCO3AndAbove)
                    {
                        position = 3;
                        if (App.SlClient != null)
                        {
                            if (App.IsBglistner)
                            {
                                ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                                App.lastCommand = "1002";
                            }
                            else
                            {
                                App.RMode = ReplyMode.GENERALMODE;
                                App.lastCommand = string.Empty;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("1002")));
                                }
                            }
                        }
                    }
                    else
                    {

                        calledFrom = 2; // UTC time
                        if (App.IsBglistner)
                        {
                            ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                            App.lastCommand = "22F90B";
                        }
                        else
                        {
                            App.RMode = ReplyMode.GENERALMODE;
                            App.lastCommand = string.Empty;
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("22F90B")));
                            }
                        }
                    }
                    await Task.Delay(2000);
                    EnableUTCTimeCommand(true);
                }, (command) =>
                {
                    return IsCommandEnabled;
                }));
            }
        }

        /// <summary>
        /// Raises ChangeCanExecute on the main thread after updating the shared flag.
        /// </summary>
        private void EnableUTCTimeCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)UTCTimeCommand).ChangeCanExecute();
            });
        }

        public string OutBeginEndText
        {
            get
            {
                return _outBeginEndText;
            }
            set
            {
                _outBeginEndText = value;
                OnPropertyChanged("OutBeginEndText");
            }
        }

        public string OutBeginEndImageSource
        {
            get
            {
                return _outBeginEndImageSource;
            }
            set
            {
                _outBeginEndImageSource = value;
                OnPropertyChanged("OutBeginEndImageSource");
            }
        }

        public string FerryTrainText
        {
            get
            {
                return _ferryTrainText;
            }
            set
            {
                _ferryTrainText = value;
                OnPropertyChanged("FerryTrainText");
            }
        }

        public string FerryTrainImageSource
        {
            get
            {
                return _ferryTrainImageSource;
            }
            set
            {
                _ferryTrainImageSource = value;
                OnPropertyChanged("FerryTrainImageSource");
            }
        }

        bool _enableDisableOutBegin = true;
        /// <summary>
        /// The setter swaps the image: true shows ic_entry_out_begin, false shows ic_entry_out_end.
        /// The text stays as InitMe left it. The same flag decides which sub-code the pre-DTCO3 out
        /// command sends.
        /// </summary>
        public bool EnableDisableOutBegin
        {
            get
            {
                return _enableDisableOutBegin;
            }
            set
            {
                _enableDisableOutBegin = value;
                if (_enableDisableOutBegin)
                {
                    OutBeginEndImageSource = ImageResourceExtension.GetImageSource("ic_entry_out_begin");
                }
                else
                {
                    OutBeginEndImageSource = ImageResourceExtension.GetImageSource("ic_entry_out_end");
                }
                OnPropertyChanged("EnableDisableOutBegin");
            }
        }

        /// <summary>
        /// The setter swaps between the enabled and disabled ferry images. No command in this class
        /// reads this flag.
        /// </summary>
        public bool EnableDisableFerryTrain
        {
            get
            {
                return _enableDisableFerryTrain;
            }
            set
            {
                _enableDisableFerryTrain = value;
                if (_enableDisableFerryTrain)
                {
                    FerryTrainImageSource = ImageResourceExtension.GetImageSource("ic_entry_ferry");
                }
                else
                {
                    FerryTrainImageSource = ImageResourceExtension.GetImageSource("ic_entry_ferry_disabled");
                }
                OnPropertyChanged("EnableDisableFerryTrain");
            }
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
