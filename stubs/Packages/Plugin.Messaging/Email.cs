// Stand-in for the Plugin.Messaging package (not served here): the email composer. A message is
// written as a .eml file (with its attachments) to the outbox folder under LocalApplicationData,
// where a mail program of this machine would pick it up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using Plugin.Messaging.Abstractions;

namespace Plugin.Messaging.Abstractions
{
    public interface IEmailMessage
    {
        MailMessage Message { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        bool CanSendEmailAttachments { get; }
        void SendEmail(IEmailMessage email);
    }
}

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public class Messaging
    {
        public IEmailTask EmailMessenger { get; } = new OutboxEmailTask();
    }

    class OutboxEmailTask : IEmailTask
    {
        public static string Outbox =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Outbox");

        /// <summary>
        /// Always true in this stub; the real plugin answers whether the device can compose mail.
        /// </summary>
        public bool CanSendEmail => true;
        public bool CanSendEmailAttachments => true;

        public void SendEmail(IEmailMessage email)
        {
            Directory.CreateDirectory(Outbox);
            using (var client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = Outbox })
                client.Send(email.Message);
            Console.WriteLine($"[email] \"{email.Message.Subject}\" to {email.Message.To} written to {Outbox}");
        }
    }

    public class EmailMessageBuilder
    {
        readonly List<string> to = new List<string>(), cc = new List<string>();
        readonly List<Attachment> attachments = new List<Attachment>();
        string subject = string.Empty, body = string.Empty;

        public EmailMessageBuilder To(string address) { to.Add(address); return this; }
        public EmailMessageBuilder Cc(string address) { cc.Add(address); return this; }
        public EmailMessageBuilder Subject(string text) { subject = text; return this; }
        public EmailMessageBuilder Body(string text) { body = text; return this; }

        public EmailMessageBuilder WithAttachment(string filePath, string contentType)
        {
            // The file is read now, so a log that goes on growing is sent as it was.
            attachments.Add(new Attachment(new MemoryStream(File.ReadAllBytes(filePath)), Path.GetFileName(filePath), contentType));
            return this;
        }

        public IEmailMessage Build()
        {
            // The sender is fixed here, where the real plugin leaves it to the mail app and its
            // account.
            var message = new MailMessage { From = new MailAddress("driver@localhost"), Subject = subject, Body = body };
            to.ForEach(a => message.To.Add(a));
            cc.ForEach(a => message.CC.Add(a));
            attachments.ForEach(message.Attachments.Add);
            return new EmailMessage(message);
        }

        class EmailMessage : IEmailMessage
        {
            public EmailMessage(MailMessage message) => Message = message;
            public MailMessage Message { get; }
        }
    }
}
