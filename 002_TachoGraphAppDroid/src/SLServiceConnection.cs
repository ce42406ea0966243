/*
 * Handles the Android bind callbacks for ZensaVioService. On connect it takes the service from a
 * ZensaVioBinder, marks the connection as bound and replaces the shared App.SlClient with the
 * result of the service's Connect call. When Connect returns null, it sets App.veiwModelNumber to
 * 1 and queues navigation on the UI thread so that a ConnectZensavioView ends up on top of the
 * Xamarin.Forms navigation stack. On disconnect it clears the bound flag and the stored binder.
 */
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Droid.ZensaVio;

namespace TachoGraphApp.Droid
{

    /// <summary>
    /// Receives the bind callbacks for ZensaVioService and, on connect, stores the client that the
    /// service returns in App.SlClient.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SLServiceConnection : Java.Lang.Object,IServiceConnection
    {
        static readonly string TAG = typeof(SLServiceConnection).FullName;
        readonly Context mainActivity;
        IBinder binder;
        ZensaVioService mSLService;
        /// <summary>
        /// Set to true only when the binder yields a non-null service, and set back to false by
        /// OnServiceDisconnected.
        /// </summary>
        public bool IsServiceBonded;

        public SLServiceConnection()
        {

        }


        public SLServiceConnection(Context activity)
        {
            mainActivity = activity; 
        }
        public void OnServiceConnected(ComponentName _name, IBinder _binder)
        {

            try
            {
                binder = _binder;
                // This cast expects a ZensaVioBinder. Any other binder throws into the catch
                // below, so IsServiceBonded keeps its previous value.
                var serviceBinder = (ZensaVioBinder)_binder;
                mSLService = serviceBinder.Service;
                if (mSLService != null)
                {
                    IsServiceBonded = true;
                    if (App.SlClient != null)
                    {
                        App.SlClient = null;
                    }
                    // A null result here leaves App.SlClient null and starts the navigation below.
                    App.SlClient = mSLService.Connect();

                    if (App.SlClient == null)
                    {
                        App.veiwModelNumber = 1;
                        // This check runs on the callback thread before the UI work is queued. An
                        // empty stack makes Last throw, which ends in the catch below.
                        if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(Views.AppSupport.PairingSmarlinkView))
                        {
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                            {
                                // Both pages are read before the push, because the push changes
                                // which pages sit at Count - 1 and Count - 2. After the push both
                                // are removed, so the new view takes the place of the top two
                                // pages. This needs at least two pages on the stack.
                                var modalcpage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count - 1];
                                var pairingpage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count - 2];
                                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.AppSupport.ConnectZensavioView(true, true), true);
                                Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(modalcpage);
                                Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(pairingpage);
                            });
                        }
                        else
                        {
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count <= 0)
                                {
                                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.AppSupport.ConnectZensavioView(true, true), true);
                                }
                                else if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.AppSupport.ConnectZensavioView))
                                {
                                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.AppSupport.ConnectZensavioView(true, true), true);
                                }
                                else
                                {
                                    // A ConnectZensavioView is already on top, so a fresh one is
                                    // inserted beneath it and the old one is popped, which
                                    // replaces it with an animation.
                                    Xamarin.Forms.Application.Current.MainPage.Navigation.InsertPageBefore(new Views.AppSupport.ConnectZensavioView(true, true), Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last());
                                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync(true);
                                }
                            });

                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Only the stack trace is logged, at debug level, and the exception goes no
                // further.
                Log.Debug(TAG, e.StackTrace);
            }
        }
        public void OnServiceDisconnected(ComponentName name)
        {
            Log.Debug(TAG, "OnServiceDisconnected " + name.ClassName);
            // App.SlClient and mSLService are left unchanged here.
            IsServiceBonded = false;
            binder = null;
        }

    }
}
