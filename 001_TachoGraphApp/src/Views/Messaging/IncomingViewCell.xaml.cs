/*
 * Code-behind for a message list cell that passes tap and long-press events to the shared
 * MessagingViewModel instance, along with the TGMessage bound to the cell. A long press goes to
 * UpdateOnLongPress. Taps update the selected rows only while the view model reports that a long
 * press has started. Both handlers swallow every exception.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.Messaging
{
	/// <summary>
	///     This must inherit from <see cref="TachoGraphApp.CustomLayouts.CustomViewCell" />!
	///     Xaml file must be adjusted accordingly
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IncomingViewCell
	{
		public IncomingViewCell()
		{
			InitializeComponent();
		}

        private void CustomViewCellCellTapped(object sender)
        {
            try
            {
                // Outside selection mode a tap does nothing here, because the view model's
                // IsLongPressStarted flag gates it.
                if (!TachoGraphApp.ViewModels.Messaging.MessagingViewModel.Instance.IsLongPressStarted) return;
                if (sender is TachoGraphApp.CustomLayouts.CustomViewCell cell)
                {
                    // Cells bound to anything other than a TGMessage are ignored without error.
                    if (cell.BindingContext is TachoGraphApp.OfflineDatabase.TGMessage message)
                    {
                        TachoGraphApp.ViewModels.Messaging.MessagingViewModel.Instance.UpdateSelectedRows(message);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void CustomViewCellLongPressed(object sender)
        {
            try
            {
                if (sender is TachoGraphApp.CustomLayouts.CustomViewCell cell)
                {
                    if (cell.BindingContext is TachoGraphApp.OfflineDatabase.TGMessage message)
                    {
                        // Unlike a tap, a long press has no selection-mode check, so it reaches
                        // the view model whenever the cell is bound to a message.
                        TachoGraphApp.ViewModels.Messaging.MessagingViewModel.Instance.UpdateOnLongPress(message);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
