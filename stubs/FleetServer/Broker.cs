// Stand-in for the back office's side of RabbitMQ (the broker itself is the real rabbitmq-server,
// see broker.sh): declares the exchanges and queues the app publishes to and consumes from
// (API/RabbitMQManager.cs, DroidRabbitMQImplement.cs, ViewModels/Messaging/*, PeriodicCallQUARIREXCounter),
// keeps every message its drivers' apps send in broker-messages.log, and publishes dispatcher
// messages to a driver's queue (named by the driver's login token).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace FleetServer
{
    public class Broker
    {
        // Queue <- exchange the app publishes through ("" is the default exchange).
        static readonly string[,] Inbound = { { "TISWeb_DTCO_Queue", "dtco" }, { "TISWeb_HBStatus_Queue", "hb" }, { "TISWeb_Queue", "" }, { "TISWeb_Ack_Queue", "" } };
        // Message markers of TGConstants (lengths fixed by MessagingViewModel.ParseMessage: 4, 6, 11, 6, 10, 6).
        public const string TO = "#TO#", FROM = "#FROM#", ACCOUNT_ID = "#ACCOUNTID#", TYPE = "#TYPE#", PRIORITY = "#PRIORITY#", BODY = "#BODY#";
        public const string TYPE_VALUE_U = "U", PRIORITY_VALUE = "1";

        readonly Store store;
        readonly ConnectionFactory factory;
        IConnection connection;
        IModel channel;
        bool reported;
        readonly Dictionary<string, int> returned = new Dictionary<string, int>();

        public Broker(Store store)
        {
            this.store = store;
            var b = store.Settings.Broker;
            factory = new ConnectionFactory
            {
                HostName = b.Host, Port = b.Port, VirtualHost = b.VirtualHost, UserName = b.BackOfficeUser, Password = b.BackOfficePassword,
                AutomaticRecoveryEnabled = true,
                Ssl = new SslOption { Enabled = true, ServerName = b.Host, AcceptablePolicyErrors = System.Net.Security.SslPolicyErrors.None }
            };
        }

        /// <summary>
        /// Connects once and declares what the back office owns; after that the client's automatic
        /// recovery reconnects and redeclares. False while the broker cannot be reached.
        /// </summary>
        public bool Connect()
        {
            lock (this)
            {
                if (connection != null) return channel.IsOpen;
                try
                {
                    connection = factory.CreateConnection("FleetServer");
                    channel = connection.CreateModel();
                    channel.ExchangeDeclare("dtco", ExchangeType.Direct, durable: true);
                    channel.ExchangeDeclare("hb", ExchangeType.Direct, durable: true);
                    for (int i = 0; i < Inbound.GetLength(0); i++)
                    {
                        string queue = Inbound[i, 0], exchange = Inbound[i, 1];
                        channel.QueueDeclare(queue, durable: true, exclusive: false, autoDelete: false);
                        if (exchange != "") channel.QueueBind(queue, exchange, queue);
                        var consumer = new EventingBasicConsumer(channel);
                        consumer.Received += (s, e) => Keep(queue, e);
                        channel.BasicConsume(queue, false, consumer);
                    }
                    foreach (var token in store.State.Tokens.Values) channel.QueueDeclare(token, durable: true, exclusive: false, autoDelete: false);
                    Console.WriteLine($"broker: connected to amqps://{factory.HostName}:{factory.Port}, queues declared");
                    return true;
                }
                catch (Exception ex)
                {
                    if (!reported) Console.WriteLine("broker: not reachable (retrying): " + (ex.InnerException ?? ex).Message);
                    reported = true;
                    connection?.Abort();
                    connection = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Keeps a message of this server's drivers. The broker is shared by every FleetServer on the
        /// machine, so another one's message (its token after #ACCOUNTID#) goes back to the queue for
        /// that server; one that keeps coming back has no server left and is dropped.
        /// </summary>
        void Keep(string queue, BasicDeliverEventArgs e)
        {
            var text = Encoding.UTF8.GetString(e.Body.ToArray());
            var token = Regex.Match(text, ACCOUNT_ID + "(.*?)" + TYPE).Groups[1].Value;
            if (token != "" && !store.KeyValid(token))
            {
                returned.TryGetValue(text, out int n);
                if ((returned[text] = ++n) >= 100) returned.Remove(text);
                lock (this) channel.BasicReject(e.DeliveryTag, n < 100);
                return;
            }
            lock (this) channel.BasicAck(e.DeliveryTag, false);
            Console.WriteLine($"broker: {queue} <- {(text.Length > 120 ? text.Substring(0, 120) + "..." : text)}");
            lock (Inbound) File.AppendAllText(Path.Combine(store.Folder, "broker-messages.log"), $"{DateTime.Now:s}\t{queue}\t{text.Replace("\n", "\\n")}\n");
        }

        public void DeclareDriverQueue(string token)
        {
            try { if (Connect()) lock (this) channel.QueueDeclare(token, durable: true, exclusive: false, autoDelete: false); }
            catch (Exception ex) { Console.WriteLine("broker: " + ex.Message); }
        }

        /// <summary>Publishes a dispatcher message to the driver's queue; returns its MessageId, null if the broker is down.</summary>
        public string SendToDriver(string token, string text)
        {
            if (!Connect()) return null;
            var s = store.Settings;
            var body = TO + s.DriverName + FROM + s.DispatcherName + ACCOUNT_ID + token + TYPE + TYPE_VALUE_U + PRIORITY + PRIORITY_VALUE + BODY + text;
            try
            {
                lock (this)
                {
                    channel.QueueDeclare(token, durable: true, exclusive: false, autoDelete: false);
                    var props = channel.CreateBasicProperties();
                    props.MessageId = Guid.NewGuid().ToString("N");
                    props.ContentType = "text/plain";
                    props.DeliveryMode = 2;
                    channel.BasicPublish("", token, props, Encoding.UTF8.GetBytes(body));
                    return props.MessageId;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("broker: " + ex.Message);
                return null;
            }
        }
    }
}
