/*
 * Runs a settings page that drives a diagnostic test list through a DiagnosticViewModel and keeps
 * its status icon in step with the device connection. The constructor builds the view model and
 * stamps the last diagnostic time. Each appearance clears the reply modes, registers the view
 * model as a client listener and subscribes to connect and stop messages. Disappearing resets the
 * app modes and drops both subscriptions.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using TachoGraphApp.Messages;
using Microsoft.AppCenter.Analytics;
using TachoGraphApp.Localisation;
using TachoGraphApp.Views.Settings;

namespace TachoGraphApp.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosticView : ContentPage
    {
        DiagnosticViewModel viewModel;
        public DiagnosticView()
        {
            InitializeComponent();

            BindingContext = viewModel = new DiagnosticViewModel();
            testButton.Text = TranslateExtension.ProvideValue("start_test");
            // Stores the current time as the last diagnostic date each time the page is built,
            // before any test has run.
            PreferencesUtil.DiagnosticLastDate = DateTime.Now;
        }

        /// <summary>
        /// Handles taps only from a StackLayout, whose BindingContext should be a DiagnosticModel;
        /// any other type makes the cast throw.
        /// </summary>
        void AccordianClickHandler(object sender, EventArgs e)
        {
            if (sender as StackLayout != null)
            {
                var model = (DiagnosticModel)((Xamarin.Forms.StackLayout)(sender)).BindingContext;
                if (model != null)
                {
                    viewModel.Reset(model);
                    // After the reset, an expandable row sets the button to "test again", and any
                    // other row sets it to "start test".
                    testButton.Text = model.IsExpandable ? TranslateExtension.ProvideValue("test_again") : TranslateExtension.ProvideValue("start_test");
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindAndSubscribeMe();
        }

        public void BindAndSubscribeMe()
        {
            App.LastMode = ReplyMode.NULL;
            App.RMode = ReplyMode.NULL;
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }
            // Unsubscribing first stops repeated appearances from stacking duplicate handlers for
            // the same message.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);
                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModel != null)
                {
                    viewModel.HideLoading();
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.child_model = VIEW_MODEL.NULL;
            // Leaving the page switches the reply mode to VDOMODE, and BindAndSubscribeMe sets it
            // back to NULL when the page appears again.
            App.RMode = ReplyMode.VDOMODE;
            App.LastMode = ReplyMode.NULL;
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }
    }
}
