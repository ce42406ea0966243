/*
 * Handles replies from the tachograph link while the user picks a begin or end country, acting as
 * the ZensaVioListener on top of ChangeCountryViewAbstract. Connection and session callbacks
 * mostly just switch the link icon on or off, but reopening a session resends App.lastCommand in
 * general reply mode. Receive moves to the main thread, trims the hex reply and then chooses one
 * path: resend on 7E, store the country and leave the page on 7101F003, show an error text on a
 * 7F31 reply, or pass the data to OnBaseReceiveHMI with the begin or end country command.
 * App.RMode decides whether a reply is processed at all, and it is set to NULL once an outcome is
 * final.
 */
using System;
using SkiaSharp;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using Newtonsoft.Json;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using System.Timers;
using System.Linq;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Utilities.DTCOUtilities;
using static Xamarin.Forms.Application;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3
{
    public class ChangeCountryViewModelBelow3 : ChangeCountryViewAbstract, ZensaVioListener
    {
        /// <summary>
        /// Set true on each reply and false on each session open; in the shown code it is read only
        /// by the reply log line.
        /// </summary>
        bool firstCommandReceive;
        public ChangeCountryViewModelBelow3(bool isBeginCountry)
        {
            // IsBeginCountry fixes begin versus end for every later step: which country preference
            // is written and which command is passed to OnBaseReceiveHMI.
            IsBeginCountry = isBeginCountry;
            InitMe();
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
            UpdateZensavioIcon(true);
        }

        public void ConnectionFailed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void ConnectionLost(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            Console.WriteLine("Error " + ex.Code.ToString());
            OnBaseError(client, ex);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            // Reply handling changes UI state and navigates, so it is queued to the main thread;
            // the listener callback returns before the reply is processed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    firstCommandReceive = true;
                    // Any reply clears App.lastCommand, so SessionOpened resends a command only if
                    // nothing has cleared it since it was stored.
                    App.lastCommand = string.Empty;
                    string remoteControlCountryData = msg.ToHexString();
                    // Drops the first 10 hex characters and the last 2, that is five leading bytes
                    // and one trailing byte; a 20-character reply keeps characters 10 to 17, eight
                    // characters. A reply under 12 characters makes Substring throw, and the catch
                    // below only logs it.
                    remoteControlCountryData = remoteControlCountryData.Substring(10, remoteControlCountryData.Length - 2 - 10);

                    ConsoleManager.WriteLine("RMode : " + App.RMode.ToString() + " ReplyData : " + remoteControlCountryData + " firstCommandReceive " + firstCommandReceive.ToString());
                    // The matching below uses the value returned by the base check, not the raw
                    // trimmed string.
                    remoteControlCountryData = CheckRemoteControlErrorResponse(remoteControlCountryData);
                    // Outside general reply mode a reply is trimmed and logged but otherwise
                    // ignored.
                    if (App.RMode == ReplyMode.GENERALMODE)
                    {
                        if (StringHelper.EqualsIgnoreCase(remoteControlCountryData, "7E"))
                        {
                            if (App.SlClient != null)
                            {
                                // Resends the command held by CommandResend with its stored
                                // priority; RMode is left in general mode so the next reply is
                                // still processed.
                                App.SlClient.Send(App.SlClient.KlineRequest(TachoGraphApp.DTCOZensaVioLib.Resends.CommandResend.command), TachoGraphApp.DTCOZensaVioLib.Resends.CommandResend.priority);
                            }
                        }
                        else
                        {
                            if (remoteControlCountryData.Equals("7101F003"))
                            {
                                // Both branches store the country and refresh the selection the
                                // same way; only DTCO versions below 3.0 also show the store
                                // confirmation before the page is popped.
                                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                {
                                    if (IsBeginCountry)
                                    {
                                        Utility.SetStartCountryPreferencesUtil(CountriesListSelectedItem);
                                    }
                                    else
                                    {
                                        Utility.SetEndCountryPreferencesUtil(CountriesListSelectedItem);
                                    }
                                    UpdateSelectedCountry(CountriesListSelectedItem);
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }
                                else
                                {
                                    if (IsBeginCountry)
                                    {
                                        Utility.SetStartCountryPreferencesUtil(CountriesListSelectedItem);
                                    }
                                    else
                                    {
                                        Utility.SetEndCountryPreferencesUtil(CountriesListSelectedItem);
                                    }
                                    UpdateSelectedCountry(CountriesListSelectedItem);
                                    await TachoGraphApp.Utilities.Utility.ShowMessageOKResult(TranslateExtension.ProvideValue("hmi_entry_store_to_dtco"));
                                    await Application.Current.MainPage.Navigation.PopAsync();
                                }
                                // Reset after navigation so that later replies reaching this
                                // listener are ignored.
                                App.RMode = ReplyMode.NULL;
                            }
                            else if (remoteControlCountryData.Contains("7F31"))
                            {
                                // The shown selection is cleared for any reply containing 7F31,
                                // even when the length test below fails.
                                UpdateSelectedCountry(null);
                                // Only an exact three-byte reply is decoded: for 7F3113 the third
                                // byte 13 picks the hmi_entry_13 text. A code not in the list
                                // shows nothing but still ends the exchange, while any other
                                // length leaves RMode in general mode.
                                if (remoteControlCountryData.Length == 6)
                                {
                                    switch (remoteControlCountryData.Substring(4, 2))
                                    {
                                        case "13":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_13"));
                                            break;
                                        case "22":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_22"));
                                            break;
                                        case "31":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_31"));
                                            break;
                                        case "78":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_78"));
                                            break;
                                        case "92":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_92"));
                                            break;
                                        case "93":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_93"));
                                            break;
                                        default:
                                            break;
                                    }
                                    App.RMode = ReplyMode.NULL;
                                }
                            }
                            else
                            {
                                // Every other reply goes to the shared base HMI flow with the
                                // command that matches the begin or end choice.
                                if (IsBeginCountry)
                                {
                                    OnBaseReceiveHMI(remoteControlCountryData, COMMAND_BEGIN_COUNTRY);
                                }
                                else
                                {
                                    OnBaseReceiveHMI(remoteControlCountryData, COMMAND_END_COUNTRY);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions, including a reply that is too short to trim, are only logged;
                    // RMode and the loading state stay as they were.
                    ConsoleManager.WriteLine(string.Format("Exception: {0}", exception));
                }
            });
        }

        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void SessionOpened(ZensaVioClient client, int id)
        {
            UpdateZensavioIcon(true);
            firstCommandReceive = false;
            // When lastCommand is still set, the loader is hidden, general mode is switched on and
            // the stored hex command is resent with priority 2.
            if (App.lastCommand != string.Empty)
            {
                HideLoading();
                App.RMode = ReplyMode.GENERALMODE;
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(App.lastCommand)), 2);
                }
            }
        }
    }
}
