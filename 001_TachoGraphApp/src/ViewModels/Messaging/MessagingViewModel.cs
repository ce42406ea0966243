/*
 * Drives the single chat screen. Text the driver types is sent through a RabbitMQ manager on
 * "TISWeb_Queue". Whatever the manager reports as sent or received is parsed, stored in
 * MessagingDB and then reloaded into day groups for the list. Init loads the user, which opens the
 * queue and starts receiving only when the messaging privilege is granted, then reads the stored
 * messages and starts the heartbeat. Each reload recomputes the unread count and raises events the
 * page uses for its badge and for scrolling to the newest message. Long-press selection and a
 * delete command remove chosen rows from the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.LocalNotification;
using TachoGraphApp.API;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using Xamarin.Forms;
using ZensavioUtilities = TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.ViewModels.Messaging
{
    public class MessagingViewModel : BaseViewModel, ZensaVioListener, IRabbitCallback
    {
        #region Variables
        /// <summary>
        /// Created only by InitializeRabbitMQ. The send command and the callbacks treat null as
        /// "not set up yet".
        /// </summary>
        IRabbitMQ rabbitMQ;

        private string messageText = string.Empty;
        public string MessageText
        {
            get
            {
                return messageText;
            }
            set
            {
                if (value != messageText)
                {
                    messageText = value;
                    OnPropertyChanged("MessageText");
                }
            }
        }

        /// <summary>
        /// Flat list from the last database load. UpdateUnReadMessageCount counts from it without
        /// querying again.
        /// </summary>
        public List<TGMessage> Messages;

        /// <summary>
        /// True while the multi-select mode started by a long press is active. Taps toggle
        /// selection only while it is set.
        /// </summary>
        public Boolean IsLongPressStarted;
        public int SelectedItemsCounter;

        private bool deleteVisibility;
        public bool DeleteVisibility
        {
            get
            {
                return deleteVisibility;
            }
            set
            {
                if (value != deleteVisibility)
                {
                    deleteVisibility = value;
                    OnPropertyChanged("DeleteVisibility");
                }
            }
        }

        /// <summary>
        /// Messages grouped per calendar day, oldest day first. The collection is replaced
        /// wholesale on each reload rather than edited, so bindings see a single property change.
        /// </summary>
        ObservableCollection<MessgingModel<DateTime, TGMessage>> messagesList;
        public ObservableCollection<MessgingModel<DateTime, TGMessage>> MessagesList
        {
            get
            {
                return messagesList;
            }
            set
            {
                if (value != messagesList)
                {
                    messagesList = value;
                    OnPropertyChanged("MessagesList");
                }
            }
        }

        /// <summary>
        /// Last computed number of unread incoming messages. It is not reset when a reload finds no
        /// messages.
        /// </summary>
        public int UnReadCount;
        #endregion

        #region SingleTon
        private static readonly object locker = new object();
        /// <summary>
        /// Volatile so that the unlocked first read in Instance sees a fully constructed object.
        /// </summary>
        private static volatile MessagingViewModel instance = null;

        private MessagingViewModel()
        {

        }

        public static MessagingViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new MessagingViewModel();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        #region ICommands
        /// <summary>
        /// The expression body builds a new Command on every read of the property. Day groups with
        /// any selected row are collected first. Then each group's selected rows are deleted, one
        /// group at a time.
        /// </summary>
        public ICommand DeleteSelectedMessagesCommand => new Command(async () =>
        {

            var list = MessagesList.Where(m => m.Any(a => a.IsSelected)).ToList();

            if (list == null)
                return;

            if (list.Count > 0)
            {
                foreach (var item in list)
                {
                    var records = item.Where(w => w.IsSelected).ToList();
                    if (records != null && records.Count > 0)
                    {
                        await MessagingDB.DeleteRecordsListAsync(records);
                    }
                }
                // The reload is not awaited, so DeleteVisibility is cleared at once. When the
                // reload finishes, UpdateDeleteVisibility derives it again from the reloaded rows.
                GetMessagesAsync(true);
                DeleteVisibility = false;

            }

        });

        public ICommand SendMessageCommand => new Command(async () =>
         {
             // An offline send is refused with a localized notice instead of being queued.
             if (!await ConnectionHelper.IsConnected())
             {
                 Utility.ShowMessage(TranslateExtension.ProvideValue("slow_internet_or_no_internet"));
                 return;
             }

             if (rabbitMQ == null)
             {
                 InitializeRabbitMQ();
             }

             if (rabbitMQ == null)
             {
                 return;
             }
             if (App.UserInfo == null)
             {
                 GetLoggedInUser();
             }

             // Empty text or a missing user drops the send. MessageText is cleared later, by
             // OnSuccess or by OnError on a sending failure, not here.
             if (App.UserInfo == null || string.IsNullOrEmpty(MessageText))
             {
                 return;
             }

             // TO and FROM both carry the driver's own name, the token goes in the account field
             // and TYPE_VALUE_U sets the type. A copy that is reported back therefore matches
             // DriverName in ParseMessage and is stored as outgoing.
             var newmessage = TGConstants.TO + App.UserInfo.DriverName + TGConstants.FROM + App.UserInfo.DriverName + TGConstants.ACCOUNT_ID + App.UserInfo.token + TGConstants.TYPE + TGConstants.TYPE_VALUE_U + TGConstants.PRIORITY + TGConstants.PRIORITY_VALUE + TGConstants.BODY + MessageText;

             // Send runs on a thread-pool task so the network write does not block the UI thread.
             await Task.Run(() =>
             {

                 rabbitMQ.Send(newmessage);

             }).ConfigureAwait(false);
         });
        #endregion

        #region IRabbitCallback impl
        /// <summary>
        /// Only a sending failure clears the text box and shows a toast. Every error is logged.
        /// </summary>
        public void OnError(object error, bool isSendingError)
        {
            if (isSendingError)
            {
                MessageText = string.Empty;
                Utility.ToastLong(TranslateExtension.ProvideValue("message_sending_failure"));
            }

            ConsoleManager.WriteLine($"{error}");
        }

        /// <summary>
        /// Clears the input first, then parses the reported message on a background task.
        /// isReceived decides whether a notification is shown.
        /// </summary>
        public async void OnSuccess(object message, bool isReceived)
        {
            MessageText = string.Empty;

            await Task.Run(() =>
            {

                ParseMessage(message.ToString(), isReceived);

            }).ConfigureAwait(false);


        }

        /// <summary>
        /// Received updates go through the same parsing as OnSuccess. Only the not-received branch
        /// below differs.
        /// </summary>
        public async void OnUpdate(object message, bool isReceived)
        {
            if (isReceived)
            {
                await Task.Run(() =>
                {

                    ParseMessage(message.ToString(), isReceived);

                }).ConfigureAwait(false);
            }
            else
            {
                ConsoleManager.WriteLine("Messaging Connection disposed");
                // A not-received update signals the connection closed (no manager exists if the
                // driver never logged in); the field is not cleared, so the null checks will not
                // create a new manager.
                rabbitMQ?.Dispose();
            }

        }
        #endregion

        #region Message Parsing 
        /// <summary>
        /// Splits a wire message by finding the FROM, ACCOUNT_ID, TYPE and PRIORITY markers,
        /// ignoring case. A message lacking any of the four is ignored. Each field is cut from a
        /// fixed number of characters past one marker's index up to the next marker's index.
        /// </summary>
        private async void ParseMessage(string message, bool isReceived)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }
            if (App.UserInfo == null)
            {
                GetLoggedInUser();
            }

            try
            {
                if (message.IndexOf(TGConstants.FROM, StringComparison.InvariantCultureIgnoreCase) != -1 && message.IndexOf(TGConstants.ACCOUNT_ID, StringComparison.InvariantCultureIgnoreCase) != -1 && message.IndexOf(TGConstants.TYPE, StringComparison.InvariantCultureIgnoreCase) != -1 && message.IndexOf(TGConstants.PRIORITY, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    var resultFrom = message.IndexOf(TGConstants.FROM, StringComparison.InvariantCultureIgnoreCase);
                    var resultAccount = message.IndexOf(TGConstants.ACCOUNT_ID, StringComparison.InvariantCultureIgnoreCase);
                    var resultType = message.IndexOf(TGConstants.TYPE, StringComparison.InvariantCultureIgnoreCase);
                    var resultPriority = message.IndexOf(TGConstants.PRIORITY, StringComparison.InvariantCultureIgnoreCase);

                    // Example: with FROM found at index 20, messageFrom is the 16 characters at
                    // indexes 4 to 19. key is the single character at resultPriority + 10, and
                    // data is everything from resultPriority + 17 to the end. If the markers
                    // appear out of order, a length goes negative, Substring throws and the catch
                    // below logs it, so nothing is stored.
                    var messageFrom = message.Substring((4), resultFrom - (4));
                    var accountId = message.Substring((resultFrom + 6), resultAccount - (resultFrom + 6));
                    var type = message.Substring((resultAccount + 11), resultType - (resultAccount + 11));
                    var priority = message.Substring((resultType + 6), resultPriority - (resultType + 6));
                    var key = message.Substring((resultPriority + 10), (resultPriority + 11) - (resultPriority + 10));
                    var data = message.Substring((resultPriority + 17));

                    // The text between FROM and ACCOUNT_ID is compared with the driver name. A
                    // match marks the row outgoing and keeps that name as the sender. Otherwise
                    // the sender is shown as the localized "my_site" label.
                    var isLocalUser = App.UserInfo != null && (App.UserInfo.DriverName.EqualsIgnoreCase(accountId));

                    string actualMessageFromValue = string.Empty;
                    if (isLocalUser)
                    {
                        actualMessageFromValue = accountId;
                    }
                    else
                    {
                        actualMessageFromValue = TranslateExtension.ProvideValue("my_site");
                    }

                    // The text before the FROM marker is saved as MessageTo, and the text between
                    // ACCOUNT_ID and TYPE is saved as AccountId. GetMessagesAsync loads records by
                    // passing the user's token.
                    await MessagingDB.InsertRecordAsync(new TGMessage
                    {
                        IsOutgoing = isLocalUser,
                        MessageText = data,
                        MessageFrom = actualMessageFromValue,
                        MessageTo = messageFrom,
                        AccountId = type
                    });
                    // Only messages reported as received raise a local notification.
                    if (isReceived)
                    {
                        ShowNotification();
                    }
                    // Reloads the whole list from the database rather than appending, so the
                    // grouping and the unread count are rebuilt from the same data.
                    GetMessagesAsync();
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Raised with the new unread total after each reload that finds messages.
        /// </summary>
        public delegate void UnReadCountUpdateEventHandler(NewMessageCountEventArgs e);
        public event UnReadCountUpdateEventHandler OnUnReadCountUpdateEvent;

        public delegate void ScrollToEndEventHandler();
        public event ScrollToEndEventHandler OnScrollToEndEvent;

        /// <summary>
        /// Loading the user also opens the messaging queue when the privilege allows. The heartbeat
        /// is started regardless of that privilege.
        /// </summary>
        public void Init()
        {
            GetLoggedInUser();
            GetMessagesAsync();

            HeartBeatViewModel.Instance.Init();
        }


        private void GetLoggedInUser()
        {
            if (App.UserInfo == null)
            {
                App.GetUserInfo();
            }

            // Without the messaging privilege no queue is opened here. SendMessageCommand still
            // creates a manager on demand when the field is null.
            if (App.UserInfo != null && App.UserInfo.privilege.Messaging == ZensavioUtilities.Constants.PRIVILEGE_GIVEN)
            {
                InitializeRabbitMQ();
            }
        }

        /// <summary>
        /// Reads all stored records for the current token. MessagesList is cleared before the check
        /// so that an empty result shows an empty screen. The rows are then grouped by day.
        /// Exceptions are swallowed, leaving whatever MessagesList was last assigned.
        /// </summary>
        public async void GetMessagesAsync(bool onDelete = false)
        {
            try
            {
                if (App.UserInfo == null)
                {
                    App.GetUserInfo();
                }

                if (App.UserInfo == null)
                {
                    return;
                }

                Messages = await MessagingDB.GetRecordListAsync(App.UserInfo.token);

                MessagesList = new ObservableCollection<MessgingModel<DateTime, TGMessage>>();

                if (Messages == null || Messages.Count <= 0)
                {
                    return;
                }


                // Sorting before grouping matters. GroupBy keeps source order, so days come out
                // oldest first and each day's rows are in time order. Example: two messages on one
                // day and one the next give two groups, of two and one.
                var groupedMessages = Messages
                                     .OrderBy(message => message.MessageDateTime)
                                     .GroupBy(message => message.MessageDateTime.Date)
                                     .Select(messageGroup =>
                                                           new MessgingModel<DateTime, TGMessage>(messageGroup.Key, messageGroup));

                MessagesList = new ObservableCollection<MessgingModel<DateTime, TGMessage>>(groupedMessages);
                // After a delete, this checks whether any reloaded rows are still selected so the
                // delete button matches.
                if (onDelete)
                {
                    UpdateDeleteVisibility();
                }
                UpdateUnReadMessageCount();
                ScrollToEndEvent();

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// async void, but the manager is created before the first await, so the field is already
        /// set when the caller continues. Every call made while online calls Receive again,
        /// including calls where the manager already existed.
        /// </summary>
        private async void InitializeRabbitMQ()
        {
            if (rabbitMQ == null)
            {
                rabbitMQ = new RabbitMQManager(this, "TISWeb_Queue", "", true);
            }

            if (await ConnectionHelper.IsConnected())
            {
                await Task.Run(() =>
                {

                    rabbitMQ.Receive();

                }).ConfigureAwait(false);

            }
        }

        /// <summary>
        /// Counts incoming rows newer than the saved last-read time. Example: three incoming and
        /// two outgoing messages, with one incoming older than the mark, give 2.
        /// </summary>
        public void UpdateUnReadMessageCount()
        {
            try
            {
                if (Messages == null || Messages.Count <= 0)
                {
                    return;
                }

                UnReadCount = Messages.Where(m => m.MessageDateTime > PreferencesUtil.MessageLastReadDate && !m.IsOutgoing).Count();
                UpdateUnReadCountProgress(new NewMessageCountEventArgs(UnReadCount));
            }
            catch (Exception)
            {
            }
        }
        public void UpdateUnReadCountProgress(NewMessageCountEventArgs e)
        {
            OnUnReadCountUpdateEvent?.Invoke(e);
        }

        private void ShowNotification()
        {
            try
            {
                // The id is read from RabbitMQManager.counter and the notification is scheduled
                // one second ahead. Failures are logged, not thrown back to the parser.
                var notification = new NotificationRequest
                {
                    NotificationId = RabbitMQManager.counter,
                    Title = TranslateExtension.ProvideValue("messaging"),
                    Description = TranslateExtension.ProvideValue("messaging_new_message_notification") + " " + TranslateExtension.ProvideValue("my_site"),
                    NotifyTime = DateTime.Now.AddSeconds(1)
                };
                NotificationCenter.Current.Show(notification);
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }

        /// <summary>
        /// Enters selection mode, marks the pressed row and shows the delete button immediately.
        /// </summary>
        public void UpdateOnLongPress(TGMessage message)
        {
            message.IsSelected = true;
            IsLongPressStarted = true;

            DeleteVisibility = true;
        }

        /// <summary>
        /// Outside selection mode a tap only makes sure the row is unselected.
        /// </summary>
        public void UpdateSelectedRows(TGMessage message)
        {
            if (IsLongPressStarted)
            {
                message.IsSelected = !message.IsSelected;

            }
            else
            {
                message.IsSelected = false;
            }
            UpdateDeleteVisibility();
        }

        private void UpdateDeleteVisibility()
        {

            // Counts day groups that contain a selection, not single messages. Only whether the
            // count is above zero is used.
            var selectedRowsCount = MessagesList.Where(m => m.Any(a => a.IsSelected)).Count();

            // Leaves selection mode once the last selected row is cleared, so later taps no longer
            // toggle.
            IsLongPressStarted = selectedRowsCount > 0 && IsLongPressStarted;

            DeleteVisibility = selectedRowsCount > 0;
        }

        private void ScrollToEndEvent()
        {
            OnScrollToEndEvent?.Invoke();
        }

        #endregion

        #region BaseViewModel implementation
        public override void StartFetching() { }
        public override void StopFetching() { }
        #endregion

        #region ZensaVioListener
        public void ConnectionFailed(ZensaVioClient client) { }

        public void ConnectionEstablished(ZensaVioClient client) { }

        public void ConnectionLost(ZensaVioClient client) { }

        /// <summary>
        /// Of the ZensaVio callbacks, only session open and session close do anything here: they
        /// update the status icon.
        /// </summary>
        public void SessionOpened(ZensaVioClient client, int id)
        {
            UpdateZensavioIcon(true);
        }

        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg) { }

        /// <summary>
        /// Hides any loading indicator, logs the error code and passes the error to the base class
        /// handler.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            HideLoading();
            ConsoleManager.WriteLine($"Error - {ex.Code}");
            OnBaseError(client, ex);
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg) { }
        #endregion
    }

    /// <summary>
    /// Carries the unread total handed to OnUnReadCountUpdateEvent handlers.
    /// </summary>
    public class NewMessageCountEventArgs : EventArgs
    {
        public NewMessageCountEventArgs(int count)
        {
            this.Count = count;
        }
        public int Count { get; set; }
    }
}
