/*
 * Connects to a RabbitMQ broker over TLS with credentials from App.UserInfo, and consumes from or
 * publishes to it through a platform IRabbitMQInterface resolved via DependencyService. The
 * constructor builds the ConnectionFactory and subscribes to connectivity changes, so regaining
 * internet access triggers Receive. Receive and Send share the lazily created connection, channel
 * and properties. Each first calls ValidateConnection to drop closed objects, recreates whatever
 * is missing, and hands off only when both are open. Failures reach the IRabbitCallback handler,
 * and Dispose closes the channel before the connection and then clears the factory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using RabbitMQ.Client.Exceptions;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TachoGraphApp.API
{
    /// <summary>
    /// Rabbit M q manager.
    /// </summary>
    public sealed class RabbitMQManager : IRabbitMQ, IDisposable
    {
        /// <summary>
        /// Shared by all instances. Each Receive that reaches the consume step takes the current
        /// value as the consumer's x-priority and then increments it, so the first consumer gets 1,
        /// the next 2, and so on.
        /// </summary>
        public static int counter = 1;

        /// <summary>
        /// The is message.
        /// </summary>
        bool IsMessage;

        /// <summary>
        /// The name of the queue.
        /// </summary>
        string QueueName;

        /// <summary>
        /// The exchange.
        /// </summary>
        string Exchange = "";

        /// <summary>
        /// The factory.
        /// </summary>
        ConnectionFactory factory;

        /// <summary>
        /// The connection.
        /// </summary>
        IConnection connection;

        /// <summary>
        /// The channel.
        /// </summary>
        IModel channel;

        /// <summary>
        /// The properties.
        /// </summary>
        IBasicProperties props;

        /// <summary>
        /// The handler.
        /// </summary>
        IRabbitCallback Handler;

        /// <summary>
        /// Initializes a new instance of the <see cref="RabbitMQManager"/> class.
        /// </summary>
        /// <param name="Handler">Handler.</param>
        /// <param name="QueueName">Queue name.</param>
        /// <param name="Exchange">Exchange.</param>
        /// <param name="IsMessage">Is message.</param>
        public RabbitMQManager(IRabbitCallback Handler, string QueueName, string Exchange, bool IsMessage = false)
        {
            this.Handler = Handler;
            this.QueueName = QueueName;
            this.Exchange = Exchange;
            this.IsMessage = IsMessage;

            // Leaves factory null when no user info can be loaded; Receive and Send call this
            // again and return if it is still null.
            ConfigureConnectionFactory();
            // Removing before adding keeps this instance subscribed at most once.
            ConnectionHelper.OnConnectivityChanged -= OnConnectivityChanged;
            ConnectionHelper.OnConnectivityChanged += OnConnectivityChanged;
        }

        /// <summary>
        /// Configures the connection factory.
        /// </summary>
        void ConfigureConnectionFactory()
        {
            if (App.UserInfo == null)
            {
                App.GetUserInfo();
            }

            if (App.UserInfo != null)
            {
                // An existing factory is reused, so a later call only refreshes its settings.
                if (factory == null)
                {
                    factory = new ConnectionFactory();
                }

                factory.AutomaticRecoveryEnabled = true;

                // IsMessage selects the messaging server account; otherwise the dtco server fields
                // are used.
                if (IsMessage)
                {
                    factory.HostName = App.UserInfo.server;
                    factory.Port = App.UserInfo.Port;
                    factory.UserName = App.UserInfo.userid;
                    factory.Password = App.UserInfo.password;
                }
                else
                {
                    factory.HostName = App.UserInfo.dtcoServer;
                    factory.Port = App.UserInfo.dtcoPort;
                    factory.UserName = App.UserInfo.dtcoUser;
                    factory.Password = App.UserInfo.dtcoPassword;
                }

                factory.Ssl.Enabled = true;
                // With None, any certificate policy error fails the TLS handshake, and the
                // certificate must match ServerName, which is set to the host name.
                factory.Ssl.AcceptablePolicyErrors = System.Net.Security.SslPolicyErrors.None;
                factory.Ssl.ServerName = factory.HostName;
            }
        }

        /// <summary>
        /// Raises the connectivity changed event.
        /// </summary>
        void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any other access level, including loss of connectivity, is ignored; a broken
            // connection is left for ValidateConnection to clean up on the next call.
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                Receive();
            }
        }

        /// <summary>
        /// Receive this instance.
        /// </summary>
        public async void Receive()
        {
            ConsoleManager.WriteLine("Receive");
            if (App.UserInfo == null)
            {
                App.GetUserInfo();
            }

            if (App.UserInfo == null)
            {
                return;
            }

            if (factory == null)
            {
                ConfigureConnectionFactory();
            }

            // ConfigureConnectionFactory leaves factory null when user info is missing, so this
            // second check ends the call before CreateConnection.
            if (factory == null)
            {
                return;
            }

            try
            {
                // Drops a closed channel or connection so the null checks below build fresh ones.
                ValidateConnection();

                if (connection == null)
                {
                    ConsoleManager.WriteLine("Create Connection");
                    connection = factory.CreateConnection();
                }

                if (channel == null)
                {
                    ConsoleManager.WriteLine("Create Channel");
                    channel = connection.CreateModel();
                }

                // If the connection or channel is not open, nothing is consumed and no error is
                // reported.
                if (connection.IsOpen && channel.IsOpen)
                {
                    Dictionary<string, object> arguments = new Dictionary<string, object>();
                    // x-priority is RabbitMQ's consumer priority argument, so each new consumer
                    // gets a higher priority than the ones before it.
                    arguments.Add("x-priority", counter++);

                    ConsoleManager.WriteLine("ConsumeMsg");
                    DependencyService.Get<IRabbitMQInterface>().ConsumeMsg(channel, arguments, Handler);
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine("ex2 " + ex.Message);
                if (Handler != null)
                {
                    // false marks the failure as coming from receiving; Send reports true.
                    Handler.OnError(ex.Message, false);
                }
            }
        }

        /// <summary>
        /// Send the specified data.
        /// </summary>
        /// <returns>The send.</returns>
        /// <param name="data">Data.</param>
        public async void Send(string data)
        {
            ConsoleManager.WriteLine("Send");
            // Null, empty or whitespace-only payloads are dropped without contacting the broker.
            if (string.IsNullOrWhiteSpace(data))
            {
                return;
            }

            if (factory == null)
            {
                ConfigureConnectionFactory();
            }

            if (factory == null)
            {
                return;
            }

            try
            {
                ValidateConnection();

                if (connection == null)
                {
                    ConsoleManager.WriteLine("Create Connection");
                    connection = factory.CreateConnection();
                }

                if (channel == null)
                {
                    ConsoleManager.WriteLine("Create Channel");
                    channel = connection.CreateModel();
                }

                if (connection.IsOpen && channel.IsOpen)
                {
                    // Created once and reused for later sends; the content type and delivery mode
                    // are reapplied on every call.
                    if (props == null)
                    {
                        props = channel.CreateBasicProperties();
                    }

                    props.ContentType = "text/plain";
                    // Delivery mode 2 marks the message as persistent, so a durable queue keeps it
                    // across broker restarts.
                    props.DeliveryMode = 2;

                    ConsoleManager.WriteLine("PublishMsg");
                    DependencyService.Get<IRabbitMQInterface>().PublishMsg(channel, Exchange, QueueName, props, data, Handler);
                }
            }
            catch (BrokerUnreachableException)
            {
                // An unreachable broker is retried after five seconds with the same data, and each
                // further failure schedules another attempt; this path never notifies Handler.
                await Task.Delay(5000).ConfigureAwait(false);
                Send(data);
            }
            catch (Exception ex)
            {
                if (Handler != null)
                {
                    Handler.OnError(ex.Message, true);
                }
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Validates the connection.
        /// </summary>
        void ValidateConnection()
        {
            ConsoleManager.WriteLine("ValidateConnection");
            // The channel is released before its connection, and both are nulled so that Receive
            // and Send recreate them.
            if (channel != null && !channel.IsOpen)
            {
                channel.Dispose();
                channel = null;
            }

            if (connection != null && !connection.IsOpen)
            {
                connection.Dispose();
                connection = null;
            }
        }

        /// <summary>
        /// Releases all resource used by the <see cref="API.RabbitMQManager"/> object.
        /// </summary>
        public void Dispose()
        {
            ConsoleManager.WriteLine("Disposing");

            if (channel != null)
            {
                // Close is called only on an open object; a closed one is simply dropped.
                if (channel.IsOpen)
                {
                    channel.Close();
                }

                channel = null;
            }

            if (connection != null)
            {
                if (connection.IsOpen)
                {
                    connection.Close();
                }

                connection = null;
            }

            if (factory != null)
            {
                // With factory cleared, the next Receive or Send rebuilds it from the current user
                // info through ConfigureConnectionFactory.
                factory = null;
            }
        }
    }
}
