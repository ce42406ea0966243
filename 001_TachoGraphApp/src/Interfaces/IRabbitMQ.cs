using System;
namespace TachoGraphApp.Interfaces
{
    /// <summary>
    /// This is IDisposable; dispose it to release the broker connection once Send or Receive is no
    /// longer needed.
    /// </summary>
    public interface IRabbitMQ : IDisposable
    {
        /// <summary>
        /// Connects to the rabbit mq server and consumes the messages
        /// </summary>
        void Receive();

        /// <summary>
        /// Connects to the rabbit mq server and publish the messages
        /// </summary>
        void Send(string param);
    }
}
