/*
 * Shows the list of selectable default working times and marks the stored default with an arrow
 * icon. The constructor runs InitMe, which loads the list and inverts the separator flag on the
 * last entry. InitMe then clears every entry's arrow and sets it on the entry whose Key matches
 * the stored default working time. Listener callbacks toggle the connection icon and pass errors
 * to the base handling; received messages are only read and trimmed, and failures are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.Settings
{
    public class WorkingTimeViewModel : BaseViewModel,ZensaVioListener
    {
        private List<WorkingTimeCountModel> _workingTimeList;

        public const string TimeSelectedArrowSource = "ic_selected_arrow";

        public WorkingTimeViewModel()
        {
            InitMe();
        }

        void InitMe()
        {

            WorkingTimeList = ArraysReader.GetWorkingTimeCount();
            // Last() throws if ArraysReader returns an empty list. The flag is inverted rather
            // than set, so the last row's separator ends up the opposite of what the loaded data
            // says.
            var lastWorkingTimeCount = WorkingTimeList.Last();
            lastWorkingTimeCount.BoxViewVisibility = !lastWorkingTimeCount.BoxViewVisibility;

            //Default Selection of Time.
            var defaultSelected = WorkingTimeList.FirstOrDefault(f=> f.Key == PreferencesUtil.ManualEntryDefaultWorkingTime);

            // If no entry matches the stored value, for example a stored zero or a key missing
            // from the list, the arrows are left as loaded.
            if(defaultSelected == null){
                return;
            }
            // Clearing every arrow first means only the first entry with the matching Key carries
            // the arrow, even if keys repeat.
            WorkingTimeList.ForEach(f=>{
                f.TimeSelectedArrow=string.Empty;
            });

            defaultSelected.TimeSelectedArrow = TimeSelectedArrowSource;
        }

        public List<WorkingTimeCountModel> WorkingTimeList
        {
            get => _workingTimeList;
            set
            {
                _workingTimeList = value;
                OnPropertyChanged(nameof(WorkingTimeList));
            }
        }

        public void ConnectionFailed(ZensaVioClient client){}
        public void ConnectionEstablished(ZensaVioClient client){}
        public void ConnectionLost(ZensaVioClient client){}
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
            // Any exception while reading or trimming the message, such as hex text shorter than
            // 12 characters, is caught and logged, so it does not reach the client that raised the
            // callback.
            try
            {
                String data = msg.ToHexString();
                data = data.Substring(10, data.Length - 10 - 2);
                

            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {   
            // Clears the loading indicator and logs the error code before handing the error to the
            // shared base handling.
            HideLoading();
            ConsoleManager.WriteLine($"Error - {ex.Code}");
            OnBaseError(client,ex);
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg){}

        public override void StartFetching()
        {
        }
        public override void StopFetching()
        {
        }
    }
}
