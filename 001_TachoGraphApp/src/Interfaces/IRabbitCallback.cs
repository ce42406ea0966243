namespace TachoGraphApp.Interfaces
{
    /// <summary>
    /// isReceived tells consumer-side results from publisher-side ones. isSendingError defaults to
    /// false, so a failed publish must pass true explicitly.
    /// </summary>
    public interface IRabbitCallback
    {
        /// <summary>
        /// Called when subcscriber gets success response of sent message, if autoack is true, subscriber does not send ack otherwise sends ack to publisher
        /// </summary>
        void OnSuccess(object message, bool isReceived);

        /// <summary>
        /// Called when subcscriber gets update response of sent message, if autoack is true, subscriber does not send ack otherwise sends ack to publisher
        /// </summary>
        void OnUpdate(object message, bool isReceived);

        /// <summary>
        /// Called when subcscriber gets error response due to processsing or if the publisher gets the error while sending the message
        /// </summary>
        void OnError(object errorr, bool isSendingError = false);
    }
}
