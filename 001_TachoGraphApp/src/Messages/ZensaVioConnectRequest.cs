/*
 * Plain data holder with four read-write properties backed by private fields. Setters store values
 * unchanged, with no validation or change notification, so null or empty strings pass straight
 * through to whoever reads them.
 */
namespace TachoGraphApp.Messages
{
    public class ZensaVioConnectRequest
    {
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        private string slAddr;
        public string SLAddr
        {
            get
            {
                return slAddr;
            }
            set
            {
                slAddr = value;
            }
        }

        private string slPin;
        public string SLPin
        {
            get
            {
                return slPin;
            }
            set
            {
                slPin = value;
            }
        }

        /// <summary>
        /// Typed as object, so any value fits here, and a consumer must cast it back to the type it
        /// expects.
        /// </summary>
        private object nativeDevice;
        public object NativeDevice
        {
            get
            {
                return nativeDevice;
            }
            set
            {
                nativeDevice = value;
            }
        }
    }
}
