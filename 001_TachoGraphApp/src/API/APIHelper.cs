using System;
namespace TachoGraphApp.API
{
    /// <summary>
    /// Api helper.
    /// </summary>
    public static class APIHelper
    {
        /// <summary>
        /// The firmware file name.
        /// </summary>
        public static string FIRMWARE_FILE_NAME => "firmware.bin";

        /// <summary>
        /// Gets the firmware file path.
        /// </summary>
        public static string FIRMWARE_FILE_PATH => System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), FIRMWARE_FILE_NAME));

        /// <summary>
        /// The SOAP host URL.
        /// </summary>
        public const string SOAP_HOST_URL = "www.fleet-portal.example";

        /// <summary>
        /// The SOAP action URL.
        /// </summary>
        public const string SOAP_ACTION_URL = "http://www.fleet-portal.example/Tachopoint";

        /// <summary>
        /// The SOAP base URL.
        /// </summary>
        public const string SOAP_BASE_URL = "https://www.fleet-portal.example/fleetservices/webservices/techopoint/techo.asmx?wsdl";

        /// <summary>
        /// The base URL.
        /// </summary>
        public const string BASE_URL = "https://www.fleet-portal.example/fleetservices/mobility/account";

        /// <summary>
        /// The STATUS.
        /// </summary>
        public const string STATUS = "STATUS";

        /// <summary>
        /// The client reference.
        /// </summary>
        public const string CLIENT_REF = "CLIENT_REF";

        /// <summary>
        /// The RESULT.
        /// </summary>
        public const string RESULT = "RESULT";

        /// <summary>
        /// The ERROR.
        /// </summary>
        public const string ERROR = "ERROR";

        /// <summary>
        /// The MODEL.
        /// </summary>
        public const string MODEL = "MODEL";
    }
}
