/*
 * SQLite row type for a reminder that is also bound to the UI. Defaults are set twice, once by
 * field initializers and again in the constructor. Every setter except ID's raises PropertyChanged
 * even when the value does not change, so reassigning the same value still refreshes bindings.
 * IsVisible and IsOnlyTitleChange are marked Ignore, so they are never stored; after loading, they
 * hold their defaults (IsVisible false) until the caller sets them.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TachoGraphApp.OfflineDatabase
{
    [SQLite.Table("QUARIREXCounterReminder")]
    public class QUARIREXCounterReminder : INotifyPropertyChanged
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public long ID { get; set; }

        private string rTitle = string.Empty;
        public string RTitle
        {
            get
            {
                return rTitle;
            }
            set {
                rTitle = value;
                OnPropertyChanged("RTitle");
            }
        }

        /// <summary>
        /// Captures only the current hour and minute, with seconds set to zero. For example, at
        /// 14:37:52 this gives 14:37:00.
        /// </summary>
        private TimeSpan rTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
        public TimeSpan RTime {
            get
            {
                return rTime;
            }
            set {
                rTime = value;
                OnPropertyChanged("RTime");
            }
        }

        /// <summary>
        /// Defaults to the full current local date and time, not midnight.
        /// </summary>
        private DateTime rDate = DateTime.Now;

        public DateTime RDate {
            get
            {
                return rDate;
            }
            set {
                rDate = value;
                OnPropertyChanged("RDate");
            }
        }

        private bool isEnabled = true;
        public bool IsEnabled {
            get
            {
                return isEnabled;
            }
            set {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        public string RIdentifier { get; set; }

        private bool isVisible;
        /// <summary>
        /// Ignore keeps this UI-only flag out of the table, so it resets to false on every load.
        /// </summary>
        [SQLite.Ignore]
        public bool IsVisible {
            get
            {
                return isVisible;
            }
            set {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        [SQLite.Ignore]
        public bool IsOnlyTitleChange { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler to a local means a listener removed between the check and the
            // call cannot cause a null invocation.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs the setters again with the same defaults and a fresh clock reading. No handler is
        /// attached yet, so no events fire here.
        /// </summary>
        public QUARIREXCounterReminder()
        {
            RTitle = "Label";
            RTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
            RDate = DateTime.Now;
            IsEnabled = true;
        }
    }
}
