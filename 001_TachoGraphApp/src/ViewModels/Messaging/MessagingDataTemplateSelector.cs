/*
 * Chooses the chat row layout for each list item. A TGMessage with IsOutgoing set gets the
 * OutgoingViewCell template, any other TGMessage gets the IncomingViewCell template, and a
 * non-message item gets null.
 */
using System;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;
using TachoGraphApp.Views.Messaging;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.Messaging
{
    public class MessagingDataTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate incomingDataTemplate;
        readonly DataTemplate outgoingDataTemplate;

        public MessagingDataTemplateSelector()
        {
            // Both templates are built once here and reused for every row.
            this.incomingDataTemplate = new DataTemplate(typeof(IncomingViewCell));
            this.outgoingDataTemplate = new DataTemplate(typeof(OutgoingViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            try
            {
                TGMessage messageVm = item as TGMessage;

                if (messageVm == null)
                {
                    return null;
                }

                return messageVm.IsOutgoing ? outgoingDataTemplate : incomingDataTemplate;
            }
            catch (Exception)
            {
                // Any exception while reading the item falls back to the outgoing layout.
                return outgoingDataTemplate;
            }
        }
    }
}
