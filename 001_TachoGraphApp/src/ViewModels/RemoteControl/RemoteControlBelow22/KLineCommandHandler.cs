/*
 * Serializes K-line commands over one queue shared by a single process-wide instance.
 * ExecuteCommand transmits a command at once only when the queue is empty, and otherwise just
 * queues it. A reply passed to OnMessageReply or GotMessageReply is matched to a queued entry by
 * four characters of its data; that entry is removed and its listener is told of success, LCD data
 * or an error. The handler then transmits the queue head, if any. A wrong-PIN or other-session
 * error, or an error reply too short to identify, clears the whole queue. RegisterCommandListener
 * must be called first, because ExecuteCommand drops every request while no sender is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TachoGraphApp.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
    public sealed class KLineCommandHandler
    {
        public const int STATE_NONE = 0;
        public const int STATE_CONNECTING = 1;
        public const int STATE_CONNECTED = 2;

        /// <summary>
        /// Interface id sent with every outgoing command, and the only iface value whose replies
        /// are processed.
        /// </summary>
        public const int KLINE_INTERFACE_ID = 0;

        /// <summary>
        /// Sender that transmits commands; both reply handlers and ExecuteCommand go through it.
        /// </summary>
        private ICommandListener m_commandListener;
        private IDTCOConnectionStatus mDTCOConnListener;

        /// <summary>
        /// Pending requests in arrival order. Entries leave only through a matching reply or a full
        /// clear, and only the first entry is ever resent by the reply handlers.
        /// </summary>
        private List<DTCOCommandPair> mMessageQueue;

        private KLineCommandHandler()
        {
            mMessageQueue = new List<DTCOCommandPair>();
        }

        private static readonly object locker = new object();
        /// <summary>
        /// Volatile so the unlocked first null check in Instance reads a fully published reference
        /// before the locked second check.
        /// </summary>
        private static volatile KLineCommandHandler instance = null;

        public static KLineCommandHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new KLineCommandHandler();
                        }
                    }
                }
                return instance;
            }
        }

        public String HandleErrorMessage(String errorValue)
        {
            string retValue = String.Empty;

            // The code arrives as hex text, so "1A" parses to 26; non-hex text throws
            // FormatException, which this method does not catch.
            int errResult = Convert.ToInt32(errorValue, 16);
            if (GatewayAppErrorCode.GET_WAY_CODE_BUFFER_OVER_FLOW == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_bufferOverFlow");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_NODATA == errResult)
            {
                retValue = TranslateExtension.ProvideValue("ttl_no_data");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_TIMEOUT == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_timeout");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_INVALID_TOKEN_ID == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_invalid_tokenid");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_NAK == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_nak");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_RESEND_BLOCK == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_resend_block");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_SL_UPDATE_MODE == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_samrtlink_inupdate_mode");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_TOKEN_ERROR == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_token_error");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_TRANS_ERROR == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_transmission_error");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_WRONG_ID == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_wrong_id");
            }
            else if (GatewayAppErrorCode.GET_WAY_CODE_BUSY == errResult)
            {
                retValue = TranslateExtension.ProvideValue("kline_err_device_busy");
            }
            // Codes not listed above yield an empty string, not an exception.
            return retValue;
        }
        
        /// <summary>
        /// Synchronized locks on this instance, serializing with OnMessageReply and the queue
        /// helpers; the lock is reentrant, so the nested synchronized helper call is fine.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ExecuteCommand(IDTCOCommandSatus listener, String command, String expectedCmd = null)
        {
            if ((listener != null) && (!String.IsNullOrWhiteSpace(command)) && (m_commandListener != null))
            {
                // Sends only when nothing is waiting; otherwise the command stays queued until a
                // reply handler transmits the queue head.
                if (MessageQueueSize == 0)
                {
                    m_commandListener.OnSendCommand(KLINE_INTERFACE_ID, command);
                }
                // Queued after the send, so the emptiness check above sees the earlier state. A
                // command already queued under the same text is overwritten in place and keeps its
                // original listener.
                AddAndReplaceCommandRequest(command, expectedCmd, listener);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void OnMessageReply(int iface, String error, String data)
        {

            // Both arguments must be non-blank; otherwise the reply is ignored and control falls
            // through to resending the queue head.
            if ((!String.IsNullOrWhiteSpace(error)) && (!String.IsNullOrWhiteSpace(data)))
            {
                if (iface == (KLINE_INTERFACE_ID))
                {
                    DTCOCommandPair commandPair = null;
                    if (GatewayAppErrorCode.GET_WAY_CODE_SUCCESS == Convert.ToInt32(error, 16))
                    {
                        if (data.Length >= 6)
                        {
                            // The lookup key is the four characters at index 2 to 5, so data
                            // "AB12CD34" gives key "12CD"; shorter data on success is ignored.
                            commandPair = GetAndRemoveCommandPair(data.Substring(2, 4));
                            if (commandPair != null)
                            {
                                // A four-character key is contained in "22FD02" only as "22FD",
                                // "2FD0" or "FD02"; those replies go to OnLcdDataReady with the
                                // full data.
                                if ("22FD02".Contains(data.Substring(2, 4)))
                                {
                                    commandPair.Listener.OnLcdDataReady(data);
                                }
                                else
                                {
                                    commandPair.Listener.OnCommandSuccess(data.Substring(2, 4), data);
                                }
                            }
                        }
                    }
                    else
                    {
                        int byteErrorcode = Convert.ToInt32(error, 16);
                        if (data.Length >= 6)
                        {
                            commandPair = GetAndRemoveCommandPair(data.Substring(2, 4));
                        }
                        else
                        {
                            // Without a key the failing request cannot be identified, so every
                            // pending request is dropped.
                            ClearMessageQueue();
                        }

                        // Wrong PIN and other-session errors clear the queue and report a status
                        // even when a pair was found; that pair's own listener is not called.
                        if (GatewayAppErrorCode.GET_WAY_CODE_WRONG_PIN == (byteErrorcode))
                        {
                            DisableConnection();
                            if (mDTCOConnListener != null)
                            {
                                mDTCOConnListener.OnConnectionStatusChanged(ConnectionStatus.WRONG_PIN);
                            }
                        }
                        else if (GatewayAppErrorCode.GET_WAY_CODE_OTHER_SESSION_ACTIVE == (byteErrorcode))
                        {
                            DisableConnection();
                            if (mDTCOConnListener != null)
                            {
                                mDTCOConnListener.OnConnectionStatusChanged(ConnectionStatus.OLD_SESSION);
                            }
                        }
                        else if (commandPair != null)
                        {
                            commandPair.Listener.OnCommandError(data.Substring(2, 4), error);
                        }
                    }
                }
            }
            
            // Runs even when the reply was ignored or matched nothing, in which case the same head
            // command is transmitted again.
            if (MessageQueueSize != 0)
            {
                m_commandListener.OnSendCommand(KLINE_INTERFACE_ID, FirstMessage.Command);
            }
        }

        /// <summary>
        /// Holds no connection state of its own; disabling only drops the pending requests.
        /// </summary>
        public void DisableConnection()
        {
            ClearMessageQueue();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private DTCOCommandPair GetAndRemoveCommandPair(string cmd)
        {
            DTCOCommandPair retPair = null;
            // Matching is by substring on either field, and the first hit in queue order wins; key
            // "12CD" also matches a command "3112CD".
            var item = mMessageQueue.Where(m => ((m.Command.Contains(cmd)) || (m.ExpectedCommand.Contains(cmd)))).FirstOrDefault();
            if (item != null)
            {
                retPair = item;
                mMessageQueue.Remove(item);
            }

            return retPair;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void AddAndReplaceCommandRequest(String command, String expectedcmd, IDTCOCommandSatus listener)
        {
            bool addmessage = false;
            if (mMessageQueue == null)
            {
                return;
            }

            // Unlike GetAndRemoveCommandPair, this matches by exact equality against either the
            // command or the expected reply text.
            var item = mMessageQueue.Where(m => ((m.Command == command) || (m.ExpectedCommand == command))).FirstOrDefault();
            if (item != null)
            {
                item.Command= command;
                item.ExpectedCommand= expectedcmd;
                addmessage = true;
            }

            if (!addmessage)
            {
                mMessageQueue.Add(new DTCOCommandPair(command, expectedcmd, listener));
            }
        }

        /// <summary>
        /// Same flow as OnMessageReply with some differences. Only data is required, and blank
        /// error text counts as success. The method is not marked synchronized, though its queue
        /// helpers are. Every exception is swallowed, including hex parse failures and exceptions
        /// thrown by listeners. If one occurs, the next queued command is not sent.
        /// </summary>
        public void GotMessageReply(int iface, String error, String data)
        {
            DTCOCommandPair commandPair = null;

            try
            {
                if ((!String.IsNullOrWhiteSpace(data)))
                {
                    if (iface == (KLINE_INTERFACE_ID))
                    {
                        // Blank error text is treated as success. Otherwise the error argument is
                        // parsed as hex and compared with GET_WAY_CODE_SUCCESS.
                        if (String.IsNullOrWhiteSpace(error) || (GatewayAppErrorCode.GET_WAY_CODE_SUCCESS == Convert.ToInt32(error, 16)))
                        {

                            if (data.Length >= 6)
                            {
                                commandPair = GetAndRemoveCommandPair(data.Substring(2, 4));
                                if (commandPair != null)
                                {
                                    if ("22FD02".Contains(data.Substring(2, 4)))
                                    {
                                        commandPair.Listener.OnLcdDataReady(data);
                                    }
                                    else
                                    {
                                        commandPair.Listener.OnCommandSuccess(data.Substring(2, 4), data);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (data.Length >= 6)
                            {
                                commandPair = GetAndRemoveCommandPair(data.Substring(2, 4));
                            }
                            else
                            {
                                ClearMessageQueue();
                            }

                            if (!String.IsNullOrWhiteSpace(error))
                            {
                                if (GatewayAppErrorCode.GET_WAY_CODE_WRONG_PIN == Convert.ToInt32(error, 16))
                                {
                                    DisableConnection();
                                    if (mDTCOConnListener != null)
                                    {
                                        mDTCOConnListener.OnConnectionStatusChanged(ConnectionStatus.WRONG_PIN);
                                    }
                                }
                                else if (GatewayAppErrorCode.GET_WAY_CODE_OTHER_SESSION_ACTIVE == Convert.ToInt32(error, 16))
                                {
                                    DisableConnection();
                                    if (mDTCOConnListener != null)
                                    {
                                        mDTCOConnListener.OnConnectionStatusChanged(ConnectionStatus.OLD_SESSION);
                                    }
                                }
                                else if (commandPair != null)
                                {
                                    commandPair.Listener.OnCommandError(data.Substring(2, 4), error);
                                }
                            }
                        }
                    }
                }
                if (MessageQueueSize != 0)
                {
                    m_commandListener.OnSendCommand(KLINE_INTERFACE_ID, FirstMessage.Command);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// First() throws on an empty list, so callers check MessageQueueSize first.
        /// </summary>
        private DTCOCommandPair FirstMessage
        {
            get
            {
                if (mMessageQueue != null)
                {
                    return mMessageQueue.First();
                }
                return null;
            }
        }

        /// <summary>
        /// A null queue reads as size zero, so callers treat it like an empty one.
        /// </summary>
        private int MessageQueueSize
        {
            get
            {
                if (mMessageQueue != null)
                {
                    return mMessageQueue.Count;
                }
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ClearMessageQueue()
        {
            if (mMessageQueue != null)
            {
                mMessageQueue.Clear();
            }
        }

        public void RegisterCommandListener(ICommandListener listener)
        {
            m_commandListener = listener;
        }

        /// <summary>
        /// Clearing the queue means that, once a sender is registered again, the next
        /// ExecuteCommand finds it empty and transmits at once.
        /// </summary>
        public void UnRegisterCommandListener()
        {
            m_commandListener = null;
            ClearMessageQueue();
        }

        public void RegisterDTCOConnListener(IDTCOConnectionStatus listener)
        {
        }

        public void UnRegisterDTCOConnListener()
        {
        }
    }
}
