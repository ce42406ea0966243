/*
 * Platform bridge for RabbitMQ that publishes a string payload to an exchange and queue on a
 * channel, or consumes with arguments, reporting through IRabbitCallback.
 */
using System.Collections.Generic;
using RabbitMQ.Client;
using TachoGraphApp.Interfaces;

namespace TachoGraphApp.DependencyInterfaces
{
    public interface IRabbitMQInterface
    {
        void PublishMsg(IModel channel, string exchange, string queueName, IBasicProperties props, string data, IRabbitCallback handler);

        void ConsumeMsg(IModel channel, Dictionary<string, object> args, IRabbitCallback handler);
    }
}
