/*
 * Stores a signed-in user's settings and credentials as a SQLite row and turns the raw stored
 * values into forms the app uses. UpdateUserDetail converts the three Unix-second download
 * timestamps into local DateTime properties, keeps the card list and its pipe-joined text in step,
 * and decodes the privilege bit mask into per-feature flags cached in PreferencesUtil. The card
 * lookups rebuild the list from that text when the list is empty. EncryptUserInfo and
 * DecryptUserInfo convert six credential fields in place, and GetCardDownloadStatus compares the
 * planned download day with today.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SQLite;
using TachoGraphApp.Utilities;
using TachoGraphApp.Models;

namespace TachoGraphApp.OfflineDatabase
{
    /// <summary>
    /// Maps to the SQLite table "OnlineUserInfo"; properties marked Ignore are left out of it.
    /// </summary>
    [TableAttribute("OnlineUserInfo")]
    public class OnlineUserInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// SQLite assigns this on insert because of AutoIncrement.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long ID { get; set; } //1
        public string DriverName { get; set; } //2
        public string Message { get; set; } //3
        public int Port { get; set; } //4

        /// <summary>
        /// Privilege (digital access right – priority 1)
        /// </summary>
        public int Privlege { get; set; } //5

        public int Upgrade { get; set; } //6
        public int dtcoPort { get; set; } //7
        public int flag { get; set; } //8
        public int RDSPort { get; set; } //9

        /// <summary>
        /// priority of the download request
        /// (highest priority download type this customer has download request already)
        /// </summary>
        public int consumerHighestPriority { get; set; } //10
        public string RDSIP { get; set; } //11
        public string dtcoPassword { get; set; } //12
        public string dtcoServer { get; set; } //13
        public string dtcoUser { get; set; } //14
        public string language { get; set; } //15
        public string legalagreement { get; set; } //16
        public string password { get; set; } //17
        public string server { get; set; } //18
        public string token { get; set; } //19
        public string userid { get; set; } //20

        /// <summary>
        /// These backing fields stay at DateTime.MinValue until UpdateDates fills them. In that
        /// state GetCardDownloadStatus returns OVER_DUE.
        /// </summary>
        private DateTime dcLastDownloadDate = DateTime.MinValue;
        private DateTime dcPlannedDownloadDate = DateTime.MinValue;
        private DateTime dcMandatoryDownloadDate = DateTime.MinValue;
        /// <summary>
        /// driver cards property.
        /// </summary>
        public string cards { get; private set; }
        /// <summary>
        /// These three hold seconds since the Unix epoch. UpdateDates converts them into the DC
        /// date properties, which are what the methods here read.
        /// </summary>
        public long LastDownloadDate { get; set; } //21
        public long PlannedDownloadDate { get; set; } //22
        public long MandatoryDownloadDate { get; set; } //23

        /// <summary>
        /// Each of the three date setters raises PropertyChanged only when the value differs.
        /// </summary>
        public DateTime DCLastDownloadDate
        {
            get { return dcLastDownloadDate; }
            set
            {
                if (value != dcLastDownloadDate)
                {
                    dcLastDownloadDate = value;
                    OnPropertyChanged();
                }
            }
        }

        public DateTime DCPlannedDownloadDate
        {
            get { return dcPlannedDownloadDate; }
            set
            {
                if (value != dcPlannedDownloadDate)
                {
                    dcPlannedDownloadDate = value;
                    OnPropertyChanged();
                }
            }
        }

        public DateTime DCMandatoryDownloadDate
        {
            get { return dcMandatoryDownloadDate; }
            set
            {
                if (value != dcMandatoryDownloadDate)
                {
                    dcMandatoryDownloadDate = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Not stored. The cards property carries the same list as one text joined with "|".
        /// </summary>
        [Ignore]
        public List<string> cardNumber { get; set; }
        /// <summary>
        /// Built by ParsePrivilege and not stored; it stays null until that method runs.
        /// </summary>
        [Ignore]
        public Privilege privilege { get; private set; }

        #region functions

        /// <summary>
        /// Call this after loading or receiving a record. The date views, the card text and
        /// privilege are only filled here.
        /// </summary>
        public void UpdateUserDetail()
        {
            UpdateDates();
            ParsePrivilege();
        }
        private void UpdateDates()
        {
            DCLastDownloadDate = DateTimeHelper.GetDateFromUnixSecond(LastDownloadDate).ToLocalTime();

            DCPlannedDownloadDate = DateTimeHelper.GetDateFromUnixSecond(PlannedDownloadDate).ToLocalTime();

            DCMandatoryDownloadDate = DateTimeHelper.GetDateFromUnixSecond(MandatoryDownloadDate).ToLocalTime();

            // When the list is present it wins, and cards is rebuilt from it. Otherwise a
            // non-blank cards string is split back into the list, so "A1|B2" gives ["A1","B2"].
            if (cardNumber != null)
            {
                cardNumber.ForEach(c => c.Trim());
                cards = string.Join("|", cardNumber);
                cards = cards.Trim();
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(cards))
                    cardNumber = cards.Split('|').ToList();
            }
        }
        /// <summary>
        /// Reads Privlege as a bit mask, lowest bit first: bit 0 is Messaging, bit 1 is
        /// QUARIREXCounter, and so on up to bit 14 for MassMemoryDownload. Each flag holds the char
        /// '0' or '1'.
        /// </summary>
        public void ParsePrivilege()
        {
            privilege = new Privilege();
            try
            {
                string currentPrivilege = string.Empty;

                // The binary string is padded with "0" to 16 characters
                string binaryPrivilege = string.Format("{0,16}",Convert.ToString(Privlege, 2)).Replace(' ', '0');
                // Indexing from the end keeps bit n at position i - n whatever the string length.
                // For Privlege 5 the string ends in "101", so Messaging and
                // QUARIREXCounterDataSend get '1' and QUARIREXCounter gets '0'.
                int i = binaryPrivilege.Length-1;
                if (i >= 14)
                {
                    privilege.MassMemoryDownload = binaryPrivilege[i - 14];
                    privilege.Mapping = binaryPrivilege[i-13];
                    privilege.Communicator = binaryPrivilege[i - 12];
                    privilege.DMM = binaryPrivilege[i - 11];
                    privilege.VDS = binaryPrivilege[i - 10];
                    privilege.TPMS = binaryPrivilege[i - 9];
                    privilege.GPSPosition = binaryPrivilege[i - 8];
                    privilege.Setting = binaryPrivilege[i - 7];
                    privilege.VehicleCheck = binaryPrivilege[i - 6];
                    privilege.DriverCardDownload = binaryPrivilege[i - 5];
                    privilege.Calendar = binaryPrivilege[i - 4];
                    privilege.RemoteControl = binaryPrivilege[i - 3];
                    privilege.QUARIREXCounterDataSend = binaryPrivilege[i - 2];
                    privilege.QUARIREXCounter = binaryPrivilege[i - 1];
                    privilege.Messaging = binaryPrivilege[i];

                    currentPrivilege = JsonConvert.SerializeObject(privilege);
                }
                
                // The raw mask is written back only when it differs from the cached one.
                if(PreferencesUtil.Privilege != this.Privlege)
                {
                    PreferencesUtil.Privilege = this.Privlege;
                }
                // The flag ends up true unless the cached JSON matches the new one ignoring case,
                // so it reports whether any decoded flag changed since the last parse.
                PreferencesUtil.IsPriviliegeChanged = true;

                if(!string.IsNullOrWhiteSpace(PreferencesUtil.PrivilegeJsonStr) && PreferencesUtil.PrivilegeJsonStr.EqualsIgnoreCase(currentPrivilege))
                {
                    PreferencesUtil.IsPriviliegeChanged= false;
                }

                // Saved every time, so the next parse compares against this result.
                PreferencesUtil.PrivilegeJsonStr = currentPrivilege;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; privilege keeps whatever flags were set before
                // the failure.
                ConsoleManager.WriteLine($"{e}");
            }
        }

        /// <summary>
        /// Returns true when any stored card, trimmed and compared ignoring case, equals
        /// PreferencesUtil.DriverCardNumber. An empty list is first rebuilt from cards, and with no
        /// cards text the result is false.
        /// </summary>
        public bool ValidateUserCard()
        {
            if (cardNumber == null || cardNumber.Count <= 0)
            {
                if (string.IsNullOrWhiteSpace(this.cards))
                {
                    return false;
                }

                cardNumber = cards.Split('|').ToList();

                if (cardNumber == null || cardNumber.Count <= 0)
                {
                    return false;
                }
                else
                {
                    cardNumber.ForEach(c => c.Trim());
                    // For example, cards "A1|b2 " matches a stored card number of "B2".
                    return cardNumber.Any(c => c.Trim().EqualsIgnoreCase(PreferencesUtil.DriverCardNumber));
                }
            }
            else
            {
                cardNumber.ForEach(c => c.Trim());
                return cardNumber.Any(c => c.Trim().EqualsIgnoreCase(PreferencesUtil.DriverCardNumber));
            }
        }

        /// <summary>
        /// Returns the first card, trimmed, using the same rebuild from cards as ValidateUserCard.
        /// Returns an empty string when there is no card.
        /// </summary>
        public string GetFirstCard()
        {
            if (cardNumber == null || cardNumber.Count <= 0)
            {
                if (string.IsNullOrWhiteSpace(this.cards))
                {
                    return string.Empty;
                }

                cardNumber = cards.Split('|').ToList();

                if (cardNumber == null || cardNumber.Count <= 0)
                {
                    return string.Empty;
                }
                else
                {
                    cardNumber.ForEach(c => c.Trim());
                    return cardNumber[0].Trim();
                }
            }
            else
            {
                cardNumber.ForEach(c => c.Trim());
                return cardNumber[0].Trim();
            }
        }

        /// <summary>
        /// Replaces token, userid, password, dtcoUser, dtcoPassword and dtcoServer in place with
        /// EncryptionUtility output. DecryptUserInfo reverses the same six fields, so they hold
        /// ciphertext between the two calls.
        /// </summary>
        public void EncryptUserInfo()
        {
            token = EncryptionUtility.Encrypt(this.token);
            userid = EncryptionUtility.Encrypt(this.userid);
            password = EncryptionUtility.Encrypt(this.password);
            dtcoUser = EncryptionUtility.Encrypt(this.dtcoUser);
            dtcoPassword = EncryptionUtility.Encrypt(this.dtcoPassword);
            dtcoServer = EncryptionUtility.Encrypt(this.dtcoServer);
        }

        public void DecryptUserInfo()
        {
            token = EncryptionUtility.Decrypt(this.token);
            userid = EncryptionUtility.Decrypt(this.userid);
            password = EncryptionUtility.Decrypt(this.password);
            dtcoUser = EncryptionUtility.Decrypt(this.dtcoUser);
            dtcoPassword = EncryptionUtility.Decrypt(this.dtcoPassword);
            dtcoServer = EncryptionUtility.Decrypt(this.dtcoServer);
        }

        /// <summary>
        /// Compares dates only, since the planned download's time of day is dropped before the
        /// comparison with DateTime.Today. A planned day equal to today gives DUE, a later day
        /// NO_DUE and an earlier day OVER_DUE.
        /// </summary>
        public DOWNLOD_STATUS GetCardDownloadStatus()
        {
            var today = DateTime.Today;
            var nextDownloadDT = new DateTime(DCPlannedDownloadDate.Year, DCPlannedDownloadDate.Month, DCPlannedDownloadDate.Day,0,0,0);

            if (today == nextDownloadDT)
            {
                return DOWNLOD_STATUS.DUE;
            }
            else if (today < nextDownloadDT)
            {
                return DOWNLOD_STATUS.NO_DUE;
            }
            else
            {
                return DOWNLOD_STATUS.OVER_DUE;
            }
        }

        #endregion functions

        #region logging

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string prop_name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop_name));
        }

        #endregion logging
    }
}
