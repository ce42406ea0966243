/*
 * Two abstract view-model bases build printout menus: one for driver data with three tiles and one
 * for vehicle data with four. Calling CreatePrintDriverMenus or CreateVehicleMenus fills
 * PrintMenuModelList. Each tile command then stores its index in Position and its popup origin in
 * DaySelection, and passes a command string to the inherited CheckLastCommand. Devices flagged
 * IsDTCO3AndAbove always get "22FE04"; others get COMMAND_PRINT plus a per-tile suffix, which for
 * driver tiles also depends on the static CARD_SLOT. On the IsDTCO3AndAbove path Command is left
 * as it was.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.ViewModels.RemoteControl
{     
    public abstract class PrintDriverViewAbstract : BaseViewModel
    {
        /// <summary>
        /// COMMAND_PRINT is static, so every driver view-model instance shares one value. The tile
        /// commands append a two-character suffix to it, for example "01" giving "3101F0100101".
        /// </summary>
        public static string COMMAND_PRINT = "3101F01001";
        public static string START_PRINT = "3101F01002";

        /// <summary>
        /// Static and shared by every instance of this class. The driver tile commands compare it
        /// with "00" to choose the first suffix of each pair, and any other value selects the
        /// second.
        /// </summary>
        public static string CARD_SLOT = "00";
        public static string Option;
        public static string PRINT_COMMAND_CREATED;

        public long OldestPrintoutDateLong = 0;
        public long NewestPrintoutDateLong = 0;
        public long SelectedPrintoutDateLong = 0;
        public int Status = 0;

        public DaySelectionPopupFrom DaySelection;

        private ObservableCollection<RemoteControlMenuModel> _remoteControlMenuModelList;
        public int Position = 0;


        public string OldestPrintoutDate = "";
        public string NewestPrintoutDate = "";

        public string Command = "";

        public SessionMetaData metadata;
        public bool IsDTCO3AndAbove = false;


        /// <summary>
        /// PrintMenuModelList stays null until this runs, so it must be called before the page
        /// reads the list. The as cast yields null if the resource is not a Style, and the tiles
        /// are built with that value anyway. Each tile reads its command property once here and so
        /// keeps that one Command instance.
        /// </summary>
        public void CreatePrintDriverMenus()
        {
            Style style = Application.Current.Resources["AppSquareMenuLabel"] as Style;

            PrintMenuModelList = new ObservableCollection<RemoteControlMenuModel>
            {
                new RemoteControlMenuModel(TranslateExtension.ProvideValue("day"), ImageResourceExtension.GetImageSource("ic_driver_day"), OnDayCommand,style,true),                 
                new RemoteControlMenuModel(TranslateExtension.ProvideValue("events_and_faults"), ImageResourceExtension.GetImageSource("ic_driver_events_faults"), OnEventsAndFaultsCommand,style,true),
                new RemoteControlMenuModel(TranslateExtension.ProvideValue("graphicalactivities"), ImageResourceExtension.GetImageSource("ic_driver_graphical_activities"), OnGraphicalActivityCommand,style,true),
            };
        }

        /// <summary>
        /// Raises a change notification only when a different collection reference is assigned.
        /// Rebuilding the menu with a new collection updates the binding, while reassigning the
        /// same one does nothing.
        /// </summary>
        public ObservableCollection<RemoteControlMenuModel> PrintMenuModelList
        {
            get => _remoteControlMenuModelList;
            set
            {
                if (value != _remoteControlMenuModelList)
                {
                    _remoteControlMenuModelList = value;
                    OnPropertyChanged(nameof(PrintMenuModelList));
                }
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command. On tap it records tile index 0 and the
        /// popup origin, then sends "22FE04" on IsDTCO3AndAbove devices. Otherwise it sends
        /// COMMAND_PRINT plus "01" when CARD_SLOT is "00" and "02" for any other slot.
        /// </summary>
        public ICommand OnDayCommand => new Command(() =>
        {
            Position = 0;
            DaySelection = DaySelectionPopupFrom.OnDay;
            if (IsDTCO3AndAbove)
            {
                CheckLastCommand("22FE04");
            }
            else
            {
                if (CARD_SLOT.Equals("00"))
                    Command = COMMAND_PRINT + "01";
                else
                    Command = COMMAND_PRINT + "02";
                CheckLastCommand(Command);
            }
        });

        /// <summary>
        /// Same flow as the day tile, with index 1. The suffix is "03" for slot "00" and "04"
        /// otherwise, for example "3101F0100104" when CARD_SLOT is "01".
        /// </summary>
        public ICommand OnEventsAndFaultsCommand => new Command(() =>
        {
            Position = 1;
            DaySelection = DaySelectionPopupFrom.OnEventsAndFaults;
            if (IsDTCO3AndAbove)
            {
                CheckLastCommand("22FE04");
            }
            else
            {
                if (CARD_SLOT.Equals("00"))
                {
                    Command = COMMAND_PRINT + "03";
                }
                else
                    Command = COMMAND_PRINT + "04";

                CheckLastCommand(Command);
            }

        });
       

        /// <summary>
        /// Index 2, with suffixes "05" and "06" chosen by the same slot test.
        /// </summary>
        public ICommand OnGraphicalActivityCommand => new Command(() =>
        {
            Position = 2;
            DaySelection = DaySelectionPopupFrom.OnGraphicalActivity;
            if (IsDTCO3AndAbove)
            {
                CheckLastCommand("22FE04");
            }
            else
            {
                if (CARD_SLOT.Equals("00"))
                {
                    Command = COMMAND_PRINT + "05";
                }
                else
                    Command = COMMAND_PRINT + "06";

                CheckLastCommand(Command);
            }
        });
    }

    /// <summary>
    /// Vehicle counterpart of the driver base. Its static fields belong to this class alone, so
    /// changing PrintDriverViewAbstract.CARD_SLOT has no effect here, and the vehicle commands
    /// never read CARD_SLOT at all.
    /// </summary>
    public abstract class PrintVehicleViewAbstract : BaseViewModel
    {
        public static string Option;
        public static string COMMAND_PRINT = "3101F01001";
        public static string START_PRINT = "3101F01002";
        public static string CARD_SLOT = "00";
        public static string PRINT_COMMAND_CREATED = "";
        public long OldestPrintoutDateLong = 0;
        public long NewestPrintoutDateLong = 0;
        public long SelectedPrintoutDateLong = 0;
        public int Status = 0;
        public DaySelectionPopupFrom DaySelection;
        private ObservableCollection<RemoteControlMenuModel> _remoteControlMenuModelList;
        public int Position = 0;
        public string OldestPrintoutDate = "";
        public string NewestPrintoutDate = "";
        public string SelectedPrintDate = "";
        public string Command = "";

        public bool IsDTCO3AndAbove = false;
        /// <summary>
        /// Four tiles whose list order matches the Position values 0 to 3 that their commands set.
        /// </summary>
        public void CreateVehicleMenus()
        {
            Style style = Application.Current.Resources["AppSquareMenuLabel"] as Style;

            PrintMenuModelList = new ObservableCollection<RemoteControlMenuModel>
            {
                new RemoteControlMenuModel(TranslateExtension.ProvideValue("day"), ImageResourceExtension.GetImageSource("ic_vehicle_day"), OnDayCommand,style,true),
                new RemoteControlMenuModel(TranslateExtension.ProvideValue("events"), ImageResourceExtension.GetImageSource("ic_vehicle_event"), OnEventCommand,style,true),
                new RemoteControlMenuModel(TranslateExtension.ProvideValue("TechnicalData"), ImageResourceExtension.GetImageSource("ic_vehicle_tech_data"), OnTechnicalDataCommand,style,true),
                new RemoteControlMenuModel(TranslateExtension.ProvideValue("V_Diagram"), ImageResourceExtension.GetImageSource("ic_vehicle_vdiagram"), OnVDiagramCommand,style,true),
            };
        }

        public ObservableCollection<RemoteControlMenuModel> PrintMenuModelList
        {
            get => _remoteControlMenuModelList;
            set
            {
                if (value != _remoteControlMenuModelList)
                {
                    _remoteControlMenuModelList = value;
                    OnPropertyChanged(nameof(PrintMenuModelList));
                }
            }
        }

        /// <summary>
        /// Vehicle tiles use one fixed suffix per tile: "07" here, giving "3101F0100107", or
        /// "22FE04" on IsDTCO3AndAbove devices.
        /// </summary>
        public ICommand OnDayCommand => new Command(() =>
        {
            Position = 0;
            DaySelection = DaySelectionPopupFrom.OnDay;
            if (IsDTCO3AndAbove)
            {
                CheckLastCommand("22FE04");
            }
            else
            {
                Command = COMMAND_PRINT + "07";
                CheckLastCommand(Command);
            }
        });

        public ICommand OnEventCommand => new Command(() =>
        {
            Position = 1;
            DaySelection = DaySelectionPopupFrom.OnEvent;
            if (IsDTCO3AndAbove)
            {
                CheckLastCommand("22FE04");
            }
            else
            {
                Command = COMMAND_PRINT + "08";
                CheckLastCommand(Command);
            }
        });

        public ICommand OnTechnicalDataCommand => new Command(() =>
        {
            Position = 2;
            DaySelection = DaySelectionPopupFrom.OnTechnicalData;
            if (IsDTCO3AndAbove)
            {
                CheckLastCommand("22FE04");
            }
            else
            {
                Command = COMMAND_PRINT + "09";
                CheckLastCommand(Command);
            }
        });

        /// <summary>
        /// Last tile, index 3; suffix "0A" gives "3101F010010A".
        /// </summary>
        public ICommand OnVDiagramCommand => new Command(() =>
        {
            Position = 3;
            DaySelection = DaySelectionPopupFrom.OnVDiagram;
            if (IsDTCO3AndAbove)
            {
                CheckLastCommand("22FE04");
            }
            else
            {
                Command = COMMAND_PRINT + "0A";
                CheckLastCommand(Command);
            }
        });
    }
}
