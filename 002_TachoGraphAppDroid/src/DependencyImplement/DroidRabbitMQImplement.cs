using System.Collections.Generic;
using TachoGraphApp.DependencyInterfaces;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System.Text;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Utilities;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.DroidRabbitMQImplement))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    public class DroidRabbitMQImplement : IRabbitMQInterface
    {
        /// <summary>
        /// Consumes the queue named by the user's token with manual acknowledgement, and answers each
        /// delivery on "TISWeb_Ack_Queue" with its MessageId, through the exchange and properties
        /// held in the locals.
        /// </summary>
        public void ConsumeMsg(IModel channel, Dictionary<string, object> args, IRabbitCallback handler)
        {
            var customerId = "";
            var exchange = "";
            IBasicProperties props=null;
            var consumer = new EventingBasicConsumer(channel);
            // Each delivery acks first and then hands the UTF-8 text to the handler, so a message
            // the handler throws on is not redelivered.
            consumer.Received += (ch, ea) =>
            {
                // Ack-knowledge the message.  RabbitMQ will keep the message in memory until this is done.
                channel.BasicAck(ea.DeliveryTag, false);

                var body = ea.Body.ToArray();
                var message = Encoding.UTF8.GetString(body);
                // These captured locals are written on the consumer thread each time a message
                // arrives.
                customerId = ea.BasicProperties.MessageId;
                exchange = ea.Exchange;
                props = ea.BasicProperties;
                var body1 = TGConstants.TO + App.UserInfo.DriverName + TGConstants.FROM + App.UserInfo.DriverName + TGConstants.ACCOUNT_ID + App.UserInfo.token + TGConstants.TYPE + TGConstants.TYPE_VALUE_U + TGConstants.PRIORITY+TGConstants.PRIORITY_VALUE+ TGConstants.BODY + customerId;
                channel.BasicPublish(exchange: exchange, routingKey: "TISWeb_Ack_Queue",
                                     basicProperties: props, body: Encoding.UTF8.GetBytes(body1));
                handler?.OnUpdate(message, true);
            };
            // Sets limit on how many unacknowledged messages can be in flight.
            channel.BasicQos(0, 1, false);

            // Note that BasicConsume launches another thread managed automatically by Rabbit MQ.
            channel.BasicConsume(queue: App.UserInfo.token,
                                       autoAck: false,
                                       consumer: consumer);
        }

        /// <summary>
        /// The handler is told of success only after BasicPublish returns; if the publish throws,
        /// OnSuccess is not called.
        /// </summary>
        public void PublishMsg(IModel channel, string exchange, string queueName, IBasicProperties props, string data, IRabbitCallback handler)
        {
            var body = Encoding.UTF8.GetBytes(data);
            channel.BasicPublish(exchange: exchange, routingKey: queueName,basicProperties: props, body: body);
            if (handler != null)
            {
                handler.OnSuccess(data, false);
            }
        }
    }
}
