namespace TachoGraphApp.API {
    using System.ComponentModel;

    /// <summary>
    /// The completion arguments of the asynchronous calls of the Techo SOAP proxies (API/Techo.cs and
    /// API/AT/Techo.cs): each holds the values the call returned.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class AddDLDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal AddDLDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class AuthenticateAppUserCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal AuthenticateAppUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class AuthenticateLargeServerCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal AuthenticateLargeServerCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class AuthenticateSmallServerCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal AuthenticateSmallServerCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class AuthenticateSmallServerWithByteArrayCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal AuthenticateSmallServerWithByteArrayCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class AuthenticateUserCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal AuthenticateUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class CheckChartUploadAllowedCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal CheckChartUploadAllowedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class DeleteDLDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal DeleteDLDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class FileSourceCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal FileSourceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class GenerateChartHandleCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GenerateChartHandleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class GetMasterData1CompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetMasterData1CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class GetMasterDataCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetMasterDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class GetMasterData_VDSCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetMasterData_VDSCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class IsMasterDownloadReqdCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal IsMasterDownloadReqdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class SignOffCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal SignOffCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class TransferChartCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal TransferChartCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class TransferClose1CompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal TransferClose1CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class TransferClose2CompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal TransferClose2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class TransferCloseCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal TransferCloseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class TransferFileCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal TransferFileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class TransferOpenCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal TransferOpenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class TransferOpenWithByteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal TransferOpenWithByteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class UploadChartFromAutomaticUploadCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal UploadChartFromAutomaticUploadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class ValidateTISWebServiceCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal ValidateTISWebServiceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public partial class tiswebservicevalidationCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal tiswebservicevalidationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void AuthenticateSmallServerWithByteArrayCompletedEventHandler(object sender, AuthenticateSmallServerWithByteArrayCompletedEventArgs e);

    /// <summary>
    /// The SOAP header the service reads the caller's IP address authentication from.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.tacho-upload.example/Tachopoint", IsNullable=false)]
    public partial class IPAddressAuthenticationHeader : System.Web.Services.Protocols.SoapHeader {
    }
}
