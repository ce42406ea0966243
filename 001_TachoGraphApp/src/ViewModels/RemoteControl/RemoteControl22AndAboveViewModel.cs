/*
 * Builds the six-tile remote-control menu and listens to the ZensaVio client. Construction and
 * ReloadRemoteControlUI both run CreateRemoteControlMenus, which first awaits deletion of default
 * split records and then fills RemoteControlMenuModelList. IsOtherEntry decides whether the five
 * device tiles get working commands, while App.SlClient only decides their label style. Tile
 * commands navigate to their pages, and manual entry passes this instance and ReplyDataManual
 * along. Session callbacks update the loading indicator and connection icon, Receive trims each
 * reply into replyData, and AbstractMenuState supplies the ID ordering used by sorted menu-state
 * sets.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;
using TachoGraphApp.Views.RemoteControl;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    /// <summary>
    /// Main remote-control menu. It also receives ZensaVio callbacks and is handed to the manual
    /// entry screen as its IConfirmManualEntry.
    /// </summary>
    public class RemoteControl22AndAboveViewModel : BaseViewModel, ZensaVioListener, IConfirmManualEntry
    {
        /// <summary>
        /// Handed to ManualEntryView on each manual entry tap; ReloadRemoteControlUI empties it.
        /// </summary>
        public string ReplyDataManual;
        /// <summary>
        /// Chooses between the full menu with working commands and the layout where only manual
        /// entry has a command. ReloadRemoteControlUI switches it to true.
        /// </summary>
        private bool IsOtherEntry;
        /// <summary>
        /// Receive overwrites this with each incoming message's trimmed hex text.
        /// </summary>
        private string replyData = string.Empty;
        private ObservableCollection<RemoteControlMenuModel> _remoteControlMenuModelList;

        public string CommandSets { get; private set; }

        /// <summary>
        /// The menu build started here is not awaited. The constructor returns while the
        /// split-record delete is still running, so RemoteControlMenuModelList stays null until
        /// that delete finishes and the tiles are added.
        /// </summary>
        public RemoteControl22AndAboveViewModel(bool isOtherEntry, string replyData)
        {
            ReplyDataManual = replyData;
            IsOtherEntry = isOtherEntry;
            CreateRemoteControlMenus();          
        }

        /// <summary>
        /// Clears default split records first, then fills the tile list. Both branches add six
        /// tiles in the same order, so tile positions match between the two layouts. Reusing the
        /// existing collection through Clear keeps the bound instance and raises collection changes
        /// rather than a property change.
        /// </summary>
        private async void CreateRemoteControlMenus()
        {
            await ManualEntryDB.DeleteDefaultSplitRecordsAsync();

            // Without a ZensaVio client the disabled label style is used. The manual entry tile
            // always takes the enabled style, so it stays usable offline.
            Style style = App.SlClient != null ? Application.Current.Resources["AppSquareMenuLabel"] as Style : Application.Current.Resources["AppSquareMenuDisabledLabel"] as Style;

            // If the chosen style resource is missing or is not a Style, nothing is built and any
            // previous tiles stay as they were.
            if (style == null)
            {
                return;
            }
            if (RemoteControlMenuModelList == null)
            {
                RemoteControlMenuModelList = new ObservableCollection<RemoteControlMenuModel>();
            }
            else
            {
                RemoteControlMenuModelList.Clear();
            }

            // With IsOtherEntry true every tile gets its command, even when the disabled style was
            // picked because App.SlClient is null.
            if (IsOtherEntry)
            {
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("manualentry"), ImageResourceExtension.GetImageSource("ic_manual_entry"), ManualEntryCommand,Application.Current.Resources["AppSquareMenuLabel"] as Style, true));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("eject_card"), ImageResourceExtension.GetImageSource("ic_eject_card"), EjectCardCommand,style,true));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("entry_driver"), ImageResourceExtension.GetImageSource("ic_entry_driver"), DriverEntryCommand,style, true));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("entry_vehicle"), ImageResourceExtension.GetImageSource("ic_entry_vehicle"), VehicleEntryCommand, style,true));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("printdriver"), ImageResourceExtension.GetImageSource("ic_printout_driver"), DriverPrintoutCommand,style, true));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("printvehicle"), ImageResourceExtension.GetImageSource("ic_printout_vehicle"), VehiclePrintoutCommand, style,true));
            }
            else
            {
                // In this layout the five device tiles get disabled icons, null commands and
                // false, leaving manual entry as the only tile with a command.
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("manualentry"), ImageResourceExtension.GetImageSource("ic_manual_entry"), ManualEntryCommand,Application.Current.Resources["AppSquareMenuLabel"] as Style, true));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("eject_card"), ImageResourceExtension.GetImageSource("ic_eject_card_disabled"), null,style, false));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("entry_driver"), ImageResourceExtension.GetImageSource("ic_entry_driver_disabled"), null, style, false));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("entry_vehicle"), ImageResourceExtension.GetImageSource("ic_entry_vehicle_disabled"), null, style, false));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("printdriver"), ImageResourceExtension.GetImageSource("ic_printout_driver_disabled"), null, style, false));
                RemoteControlMenuModelList.Add(new RemoteControlMenuModel(TranslateExtension.ProvideValue("printvehicle"), ImageResourceExtension.GetImageSource("ic_printout_vehicle_disabled"), null, style, false));
            }
        }

        public ObservableCollection<RemoteControlMenuModel> RemoteControlMenuModelList
        {
            get => _remoteControlMenuModelList;
            set
            {
                if (value != _remoteControlMenuModelList)
                {
                    _remoteControlMenuModelList = value;
                    OnPropertyChanged(nameof(RemoteControlMenuModelList));
                }
            }
        }

        /// <summary>
        /// App.RMode is set before the delete and the push, so it is already MANMODE when the view
        /// is created. This view-model is passed as the IConfirmManualEntry. Any exception from the
        /// delete or the navigation is caught and dropped, and the user stays on this page.
        /// </summary>
        public ICommand ManualEntryCommand => new Command(async () =>
        {
            try
            {             
                App.RMode = ReplyMode.MANMODE;

                await ManualEntryDB.DeleteDefaultSplitRecordsAsync();

                await Application.Current.MainPage.Navigation.PushAsync(new ManualEntryView(this, ReplyDataManual));
            }
            catch (Exception)
            {

            }
        });

              

        /// <summary>
        /// The remaining tile commands only push a new page on the main navigation stack; they send
        /// nothing to the device themselves.
        /// </summary>
        public ICommand EjectCardCommand => new Command(async () =>
        {            
            await Application.Current.MainPage.Navigation.PushAsync(new EjectCardView());
        });

        public ICommand OfflineEntryCommand => new Command(() =>
        {           

        });

        public ICommand DriverEntryCommand => new Command(() =>
        {
            Application.Current.MainPage.Navigation.PushAsync(new EntryDriverview());
        });

        public ICommand VehicleEntryCommand => new Command(async () =>
        {            
            await Application.Current.MainPage.Navigation.PushAsync(new EntryVehicleView());
        });

        public ICommand DriverPrintoutCommand => new Command(async () =>
        {           
            await Application.Current.MainPage.Navigation.PushAsync(new PrintDriverView());
        });

        public ICommand VehiclePrintoutCommand => new Command(async () =>
        {            
            await Application.Current.MainPage.Navigation.PushAsync(new PrintVehicleView());            
        });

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
        /// Clears the loading indicator and marks the ZensaVio icon as connected; SessionClosed
        /// only resets the icon.
        /// </summary>
        public void SessionOpened(ZensaVioClient client, int id)
        {
            HideLoading();
            ConsoleManager.WriteLine("RemoteControl22AndAboveViewModel => SessionOpened");
            UpdateZensavioIcon(true);
        }

        public void SessionClosed(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("RemoteControl22AndAboveViewModel => SessionClosed");
            UpdateZensavioIcon(false);
        }

        /// <summary>
        /// Drops the first 10 and last 2 characters of the hex text. For example,
        /// "AABBCCDDEE1234FF" keeps "1234". A string shorter than 12 characters makes Substring
        /// throw; the catch logs it, and replyData is left holding the untrimmed hex from the line
        /// above.
        /// </summary>
        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                replyData = msg.ToHexString();
                replyData = replyData.Substring(10, replyData.Length - 10 - 2);
                ConsoleManager.WriteLine("Reply Data: " + replyData);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine(string.Format("{0}", ex));
            }
        }

        /// <summary>
        /// Hides the loading indicator before handing the error to OnBaseError, so a failed request
        /// does not leave it showing.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            HideLoading();
            ConsoleManager.WriteLine(string.Format("Error - {0}", ex.Code));
            OnBaseError(client, ex);
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            ConsoleManager.WriteLine("RemoteControl22AndAboveViewModel => Busy");
        }

        /// <summary>
        /// Forces the full six-tile layout, drops the stored manual reply and rebuilds. The rebuild
        /// is not awaited, so the tiles change only after the split-record delete completes.
        /// </summary>
        public void ReloadRemoteControlUI()
        {
            ConsoleManager.WriteLine("RemoteControl22AndAboveViewModel: ReloadRemoteControlUI");
            ReplyDataManual = string.Empty;

            IsOtherEntry = true;
            CreateRemoteControlMenus();
        }

        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }

    /// <summary>
    /// Gives menu states an ID ordering so a SortedSet can hold them. The field m_stateID of this
    /// instance is compared with other.GetID().
    /// </summary>
    public abstract class AbstractMenuState : IComparable<AbstractMenuState>
    {
        protected int m_stateID;

        public abstract int GetID();

        /// <summary>
        /// Returns 1, -1 or 0; for example, IDs 3 and 5 give -1. Equal IDs give 0, which SortedSet
        /// treats as a duplicate, so a second state with the same ID is not added. A direct call
        /// with a null other throws NullReferenceException.
        /// </summary>
        public int CompareTo(AbstractMenuState other)
        {
            int result = 0;

            if (m_stateID > other.GetID())
            {
                result = 1;
            }
            else if (m_stateID < other.GetID())
            {
                result = -1;
            }

            return result;
        }
    }
}
