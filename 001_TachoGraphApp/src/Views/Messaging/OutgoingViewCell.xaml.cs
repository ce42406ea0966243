/*
 * Turns gestures on an outgoing-message list cell into calls on the shared MessagingViewModel
 * instance. The tap and long-press handlers both read the cell's BindingContext as a TGMessage and
 * pass it to the view model. A tap only reaches the view model while the view model reports a long
 * press in progress, so tapping to select follows a long press. Swipes from the XAML arrive
 * through OnSwiped.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TachoGraphApp.CustomLayouts;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.ViewModels.Messaging;

namespace TachoGraphApp.Views.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingViewCell : CustomViewCell
    {
        public OutgoingViewCell()
        {
            InitializeComponent();
        }
        public void CustomViewCellCellTapped(object sender) // For Tap
        {
            try
            {
                // Outside long-press mode a tap is ignored, so plain taps never change the
                // selected rows.
                if (!MessagingViewModel.Instance.IsLongPressStarted)
                    return;

                if (sender is CustomLayouts.CustomViewCell)
                {
                    if ((sender as CustomLayouts.CustomViewCell).BindingContext == null) return;

                    TGMessage messageObject = (sender as CustomLayouts.CustomViewCell).BindingContext as TGMessage;

                    // If the context is set but is not a TGMessage, the as-cast yields null and
                    // the tap is dropped.
                    if (messageObject == null) return;

                    MessagingViewModel.Instance.UpdateSelectedRows(messageObject);

                }
            }
            catch (Exception ex)
            {

            }
        }
        private void CustomViewCellLongPressed(object sender)
        {
            try
            {
                if (sender is CustomLayouts.CustomViewCell)
                {
                    if ((sender as CustomLayouts.CustomViewCell).BindingContext == null) return;

                    TGMessage messageObject = (sender as CustomLayouts.CustomViewCell).BindingContext as TGMessage;

                    if (messageObject == null) return;

                    // Unlike a tap, a long press reaches the view model whatever the long-press
                    // flag says.
                    MessagingViewModel.Instance.UpdateOnLongPress(messageObject);
                }
            }
            catch (Exception ex)
            {

            }
        }
        private void CustomViewCellSwipped(object sender)
        {
            try
            {
                if (sender is Grid)
                {
                    if ((sender as Grid).BindingContext == null)
                        return;

                    // This is a hard cast, so a context that is not a TGMessage throws
                    // InvalidCastException, which the catch below writes to the console.
                    var message = (TGMessage)(sender as Grid).BindingContext;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        void OnSwiped(System.Object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            // Only a Grid sender gets past the type check in CustomViewCellSwipped.
            CustomViewCellSwipped(sender);
        }
    }
}
