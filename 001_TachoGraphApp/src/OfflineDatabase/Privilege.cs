using System;

namespace TachoGraphApp.OfflineDatabase
{
    /// <summary>
    /// Each flag holds '0' or '1' from the bits of OnlineUserInfo.Privlege. The default char means
    /// the flags were never parsed.
    /// </summary>
    public class Privilege
    {
        /// <summary>
        /// Tire Pressure Monitoring System
        /// </summary>
        public Char TPMS { get; set; }

        /// <summary>
        /// GPS Position
        /// </summary>
        public Char GPSPosition { get; set; }

        /// <summary>
        /// Setting
        /// </summary>
        public Char Setting { get; set; }

        /// <summary>
        /// Vehicle Check
        /// </summary>
        public Char VehicleCheck { get; set; }

        /// <summary>
        /// Driver Card Download
        /// </summary>
        public Char DriverCardDownload { get; set; }

        /// <summary>
        /// Calendar
        /// </summary>
        public Char Calendar { get; set; }

        /// <summary>
        /// Remote Control
        /// </summary>
        public Char RemoteControl { get; set; }

        /// <summary>
        /// QUARIREX Counter Data Send
        /// </summary>
        public Char QUARIREXCounterDataSend { get; set; }

        /// <summary>
        /// QUARIREX Counter
        /// </summary>
        public Char QUARIREXCounter { get; set; }

        /// <summary>
        /// Messaging
        /// </summary>
        public Char Messaging { get; set; }

        /// <summary>
        /// Bit 14, the highest bit that is read.
        /// </summary>
        public Char MassMemoryDownload { get; set; }

        public Char VDS { get; set; }

        public Char DMM { get; set; }

        public Char Communicator { get; set; }

        public Char Mapping { get; set; }
    }
}
