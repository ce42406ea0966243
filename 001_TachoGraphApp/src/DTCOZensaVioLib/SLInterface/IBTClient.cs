namespace TachoGraphApp.DTCOZensaVioLib.SLInterface
{
    using System;
    using Xamarin.Forms.Internals;

    /// <summary>
    /// Every BTInterface need to be implemented with the IBTClient interface and every new system needs to create a
    /// own implementation of the IBTClient interface in order to be compatible with the system.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IBTClient : IEquatable<IBTClient>
    {
        string Name { get; }

        string Device { get; }

        /// <summary>
        /// This is typed as object so the shared contract holds no platform type. Code using it
        /// must know, and cast to, the platform's own device class.
        /// </summary>
        object NativeBTDevice { get; }

        // Summary:
        //     isConnected will report wether the socket is connected or not. In an established connection
        //     returns true. Keep in mind that the socket monitors itself. If the connection
        //     is closed due to bad connectivity isConnected() will return false as well.
        bool IsConnected { get; set; }

    }
}
