namespace TachoGraphApp.API {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TachoGraphApp.API.AT;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TechoSoap", Namespace="http://www.tacho-upload.example/Tachopoint")]
    public class Techo : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback setReadInwithOperationCompleted;
        
        private System.Threading.SendOrPostCallback setReadInwithVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateSmallServerOperationCompleted;
        
        private IPAddressAuthenticationHeader iPAddressAuthenticationHeaderValueField;
        
        private System.Threading.SendOrPostCallback AuthenticateLargeServerOperationCompleted;
        
        private System.Threading.SendOrPostCallback TransferOpenOperationCompleted;
        
        private System.Threading.SendOrPostCallback TransferOpenWithByteOperationCompleted;
        
        private System.Threading.SendOrPostCallback TransferFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback TransferCloseOperationCompleted;
        
        private System.Threading.SendOrPostCallback SignOffOperationCompleted;
        
        private System.Threading.SendOrPostCallback UploadChartFromAutomaticUploadOperationCompleted;
        
        private System.Threading.SendOrPostCallback TransferChartOperationCompleted;
        
        private System.Threading.SendOrPostCallback GenerateChartHandleOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateTISWebServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMasterDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMasterData1OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMasterData_VDSOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckChartUploadAllowedOperationCompleted;
        
        private System.Threading.SendOrPostCallback IsMasterDownloadReqdOperationCompleted;
        
        private System.Threading.SendOrPostCallback FileSourceOperationCompleted;
        
        private System.Threading.SendOrPostCallback TransferClose1OperationCompleted;
        
        private System.Threading.SendOrPostCallback TransferClose2OperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateAppUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddDLDOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteDLDOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback tiswebservicevalidationOperationCompleted;
        
        private System.Threading.SendOrPostCallback AuthenticateSmallServerWithByteArrayOperationCompleted;
        
        public Techo() {
            this.Url = "https://www.tacho-upload.example/fleetservices/webservices/techopoint/techo.asmx";
        }
        
        public IPAddressAuthenticationHeader IPAddressAuthenticationHeaderValue {
            get {
                return this.iPAddressAuthenticationHeaderValueField;
            }
            set {
                this.iPAddressAuthenticationHeaderValueField = value;
            }
        }
        
        public event setReadInwithCompletedEventHandler setReadInwithCompleted;
        
        public event setReadInwithVersionCompletedEventHandler setReadInwithVersionCompleted;
        
        public event AuthenticateSmallServerCompletedEventHandler AuthenticateSmallServerCompleted;
        
        public event AuthenticateLargeServerCompletedEventHandler AuthenticateLargeServerCompleted;
        
        public event TransferOpenCompletedEventHandler TransferOpenCompleted;
        
        public event TransferOpenWithByteCompletedEventHandler TransferOpenWithByteCompleted;
        
        public event TransferFileCompletedEventHandler TransferFileCompleted;
        
        public event TransferCloseCompletedEventHandler TransferCloseCompleted;
        
        public event SignOffCompletedEventHandler SignOffCompleted;
        
        public event UploadChartFromAutomaticUploadCompletedEventHandler UploadChartFromAutomaticUploadCompleted;
        
        public event TransferChartCompletedEventHandler TransferChartCompleted;
        
        public event GenerateChartHandleCompletedEventHandler GenerateChartHandleCompleted;
        
        public event ValidateTISWebServiceCompletedEventHandler ValidateTISWebServiceCompleted;
        
        public event GetMasterDataCompletedEventHandler GetMasterDataCompleted;
        
        public event GetMasterData1CompletedEventHandler GetMasterData1Completed;
        
        public event GetMasterData_VDSCompletedEventHandler GetMasterData_VDSCompleted;
        
        public event CheckChartUploadAllowedCompletedEventHandler CheckChartUploadAllowedCompleted;
        
        public event IsMasterDownloadReqdCompletedEventHandler IsMasterDownloadReqdCompleted;
        
        public event FileSourceCompletedEventHandler FileSourceCompleted;
        
        public event TransferClose1CompletedEventHandler TransferClose1Completed;
        
        public event TransferClose2CompletedEventHandler TransferClose2Completed;
        
        public event AuthenticateAppUserCompletedEventHandler AuthenticateAppUserCompleted;
        
        public event AddDLDCompletedEventHandler AddDLDCompleted;
        
        public event DeleteDLDCompletedEventHandler DeleteDLDCompleted;
        
        public event AuthenticateUserCompletedEventHandler AuthenticateUserCompleted;
        
        public event tiswebservicevalidationCompletedEventHandler tiswebservicevalidationCompleted;
        
        public event AuthenticateSmallServerWithByteArrayCompletedEventHandler AuthenticateSmallServerWithByteArrayCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/setReadInwith", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setReadInwith(int iReadInWith) {
            this.Invoke("setReadInwith", new object[] {
                        iReadInWith});
        }
        
        public System.IAsyncResult BeginsetReadInwith(int iReadInWith, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setReadInwith", new object[] {
                        iReadInWith}, callback, asyncState);
        }
        
        public void EndsetReadInwith(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void setReadInwithAsync(int iReadInWith) {
            this.setReadInwithAsync(iReadInWith, null);
        }
        
        public void setReadInwithAsync(int iReadInWith, object userState) {
            if ((this.setReadInwithOperationCompleted == null)) {
                this.setReadInwithOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetReadInwithOperationCompleted);
            }
            this.InvokeAsync("setReadInwith", new object[] {
                        iReadInWith}, this.setReadInwithOperationCompleted, userState);
        }
        
        private void OnsetReadInwithOperationCompleted(object arg) {
            if ((this.setReadInwithCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setReadInwithCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/setReadInwithVersion", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setReadInwithVersion(string ReadInWithVer) {
            this.Invoke("setReadInwithVersion", new object[] {
                        ReadInWithVer});
        }
        
        public System.IAsyncResult BeginsetReadInwithVersion(string ReadInWithVer, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setReadInwithVersion", new object[] {
                        ReadInWithVer}, callback, asyncState);
        }
        
        public void EndsetReadInwithVersion(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void setReadInwithVersionAsync(string ReadInWithVer) {
            this.setReadInwithVersionAsync(ReadInWithVer, null);
        }
        
        public void setReadInwithVersionAsync(string ReadInWithVer, object userState) {
            if ((this.setReadInwithVersionOperationCompleted == null)) {
                this.setReadInwithVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetReadInwithVersionOperationCompleted);
            }
            this.InvokeAsync("setReadInwithVersion", new object[] {
                        ReadInWithVer}, this.setReadInwithVersionOperationCompleted, userState);
        }
        
        private void OnsetReadInwithVersionOperationCompleted(object arg) {
            if ((this.setReadInwithVersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setReadInwithVersionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/AuthenticateSmallServer", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AuthenticateSmallServer(string AccountName, string UserName, string Password, out string ClientReference) {
            object[] results = this.Invoke("AuthenticateSmallServer", new object[] {
                        AccountName,
                        UserName,
                        Password});
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginAuthenticateSmallServer(string AccountName, string UserName, string Password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AuthenticateSmallServer", new object[] {
                        AccountName,
                        UserName,
                        Password}, callback, asyncState);
        }
        
        public int EndAuthenticateSmallServer(System.IAsyncResult asyncResult, out string ClientReference) {
            object[] results = this.EndInvoke(asyncResult);
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void AuthenticateSmallServerAsync(string AccountName, string UserName, string Password) {
            this.AuthenticateSmallServerAsync(AccountName, UserName, Password, null);
        }
        
        public void AuthenticateSmallServerAsync(string AccountName, string UserName, string Password, object userState) {
            if ((this.AuthenticateSmallServerOperationCompleted == null)) {
                this.AuthenticateSmallServerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateSmallServerOperationCompleted);
            }
            this.InvokeAsync("AuthenticateSmallServer", new object[] {
                        AccountName,
                        UserName,
                        Password}, this.AuthenticateSmallServerOperationCompleted, userState);
        }
        
        private void OnAuthenticateSmallServerOperationCompleted(object arg) {
            if ((this.AuthenticateSmallServerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateSmallServerCompleted(this, new AuthenticateSmallServerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("IPAddressAuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/AuthenticateLargeServer", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AuthenticateLargeServer(string UserName, string Password, out string ClientReference) {
            object[] results = this.Invoke("AuthenticateLargeServer", new object[] {
                        UserName,
                        Password});
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginAuthenticateLargeServer(string UserName, string Password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AuthenticateLargeServer", new object[] {
                        UserName,
                        Password}, callback, asyncState);
        }
        
        public int EndAuthenticateLargeServer(System.IAsyncResult asyncResult, out string ClientReference) {
            object[] results = this.EndInvoke(asyncResult);
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void AuthenticateLargeServerAsync(string UserName, string Password) {
            this.AuthenticateLargeServerAsync(UserName, Password, null);
        }
        
        public void AuthenticateLargeServerAsync(string UserName, string Password, object userState) {
            if ((this.AuthenticateLargeServerOperationCompleted == null)) {
                this.AuthenticateLargeServerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateLargeServerOperationCompleted);
            }
            this.InvokeAsync("AuthenticateLargeServer", new object[] {
                        UserName,
                        Password}, this.AuthenticateLargeServerOperationCompleted, userState);
        }
        
        private void OnAuthenticateLargeServerOperationCompleted(object arg) {
            if ((this.AuthenticateLargeServerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateLargeServerCompleted(this, new AuthenticateLargeServerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/TransferOpen", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int TransferOpen(string sClientReference, int iFileSize, string sFileName, string sAccountName, out int iImportHandle) {
            object[] results = this.Invoke("TransferOpen", new object[] {
                        sClientReference,
                        iFileSize,
                        sFileName,
                        sAccountName});
            iImportHandle = ((int)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginTransferOpen(string sClientReference, int iFileSize, string sFileName, string sAccountName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TransferOpen", new object[] {
                        sClientReference,
                        iFileSize,
                        sFileName,
                        sAccountName}, callback, asyncState);
        }
        
        public int EndTransferOpen(System.IAsyncResult asyncResult, out int iImportHandle) {
            object[] results = this.EndInvoke(asyncResult);
            iImportHandle = ((int)(results[1]));
            return ((int)(results[0]));
        }
        
        public void TransferOpenAsync(string sClientReference, int iFileSize, string sFileName, string sAccountName) {
            this.TransferOpenAsync(sClientReference, iFileSize, sFileName, sAccountName, null);
        }
        
        public void TransferOpenAsync(string sClientReference, int iFileSize, string sFileName, string sAccountName, object userState) {
            if ((this.TransferOpenOperationCompleted == null)) {
                this.TransferOpenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTransferOpenOperationCompleted);
            }
            this.InvokeAsync("TransferOpen", new object[] {
                        sClientReference,
                        iFileSize,
                        sFileName,
                        sAccountName}, this.TransferOpenOperationCompleted, userState);
        }
        
        private void OnTransferOpenOperationCompleted(object arg) {
            if ((this.TransferOpenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TransferOpenCompleted(this, new TransferOpenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/TransferOpenWithByte", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int TransferOpenWithByte(string sClientReference, int iFileSize, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] bytFileName, string sAccountName, out int iImportHandle) {
            object[] results = this.Invoke("TransferOpenWithByte", new object[] {
                        sClientReference,
                        iFileSize,
                        bytFileName,
                        sAccountName});
            iImportHandle = ((int)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginTransferOpenWithByte(string sClientReference, int iFileSize, byte[] bytFileName, string sAccountName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TransferOpenWithByte", new object[] {
                        sClientReference,
                        iFileSize,
                        bytFileName,
                        sAccountName}, callback, asyncState);
        }
        
        public int EndTransferOpenWithByte(System.IAsyncResult asyncResult, out int iImportHandle) {
            object[] results = this.EndInvoke(asyncResult);
            iImportHandle = ((int)(results[1]));
            return ((int)(results[0]));
        }
        
        public void TransferOpenWithByteAsync(string sClientReference, int iFileSize, byte[] bytFileName, string sAccountName) {
            this.TransferOpenWithByteAsync(sClientReference, iFileSize, bytFileName, sAccountName, null);
        }
        
        public void TransferOpenWithByteAsync(string sClientReference, int iFileSize, byte[] bytFileName, string sAccountName, object userState) {
            if ((this.TransferOpenWithByteOperationCompleted == null)) {
                this.TransferOpenWithByteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTransferOpenWithByteOperationCompleted);
            }
            this.InvokeAsync("TransferOpenWithByte", new object[] {
                        sClientReference,
                        iFileSize,
                        bytFileName,
                        sAccountName}, this.TransferOpenWithByteOperationCompleted, userState);
        }
        
        private void OnTransferOpenWithByteOperationCompleted(object arg) {
            if ((this.TransferOpenWithByteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TransferOpenWithByteCompleted(this, new TransferOpenWithByteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/TransferFile", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int TransferFile(string sClientReference, int iImportHandle, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] DataBlock, int iDataBlockSize, int iDataBlockStart) {
            object[] results = this.Invoke("TransferFile", new object[] {
                        sClientReference,
                        iImportHandle,
                        DataBlock,
                        iDataBlockSize,
                        iDataBlockStart});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginTransferFile(string sClientReference, int iImportHandle, byte[] DataBlock, int iDataBlockSize, int iDataBlockStart, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TransferFile", new object[] {
                        sClientReference,
                        iImportHandle,
                        DataBlock,
                        iDataBlockSize,
                        iDataBlockStart}, callback, asyncState);
        }
        
        public int EndTransferFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void TransferFileAsync(string sClientReference, int iImportHandle, byte[] DataBlock, int iDataBlockSize, int iDataBlockStart) {
            this.TransferFileAsync(sClientReference, iImportHandle, DataBlock, iDataBlockSize, iDataBlockStart, null);
        }
        
        public void TransferFileAsync(string sClientReference, int iImportHandle, byte[] DataBlock, int iDataBlockSize, int iDataBlockStart, object userState) {
            if ((this.TransferFileOperationCompleted == null)) {
                this.TransferFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTransferFileOperationCompleted);
            }
            this.InvokeAsync("TransferFile", new object[] {
                        sClientReference,
                        iImportHandle,
                        DataBlock,
                        iDataBlockSize,
                        iDataBlockStart}, this.TransferFileOperationCompleted, userState);
        }
        
        private void OnTransferFileOperationCompleted(object arg) {
            if ((this.TransferFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TransferFileCompleted(this, new TransferFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/TransferClose", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int TransferClose(string sClientReference, int iImportHandle, bool bAbort, out string sFileTicket) {
            object[] results = this.Invoke("TransferClose", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort});
            sFileTicket = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginTransferClose(string sClientReference, int iImportHandle, bool bAbort, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TransferClose", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort}, callback, asyncState);
        }
        
        public int EndTransferClose(System.IAsyncResult asyncResult, out string sFileTicket) {
            object[] results = this.EndInvoke(asyncResult);
            sFileTicket = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void TransferCloseAsync(string sClientReference, int iImportHandle, bool bAbort) {
            this.TransferCloseAsync(sClientReference, iImportHandle, bAbort, null);
        }
        
        public void TransferCloseAsync(string sClientReference, int iImportHandle, bool bAbort, object userState) {
            if ((this.TransferCloseOperationCompleted == null)) {
                this.TransferCloseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTransferCloseOperationCompleted);
            }
            this.InvokeAsync("TransferClose", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort}, this.TransferCloseOperationCompleted, userState);
        }
        
        private void OnTransferCloseOperationCompleted(object arg) {
            if ((this.TransferCloseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TransferCloseCompleted(this, new TransferCloseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/SignOff", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SignOff(string ClientReference) {
            object[] results = this.Invoke("SignOff", new object[] {
                        ClientReference});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginSignOff(string ClientReference, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SignOff", new object[] {
                        ClientReference}, callback, asyncState);
        }
        
        public int EndSignOff(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void SignOffAsync(string ClientReference) {
            this.SignOffAsync(ClientReference, null);
        }
        
        public void SignOffAsync(string ClientReference, object userState) {
            if ((this.SignOffOperationCompleted == null)) {
                this.SignOffOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignOffOperationCompleted);
            }
            this.InvokeAsync("SignOff", new object[] {
                        ClientReference}, this.SignOffOperationCompleted, userState);
        }
        
        private void OnSignOffOperationCompleted(object arg) {
            if ((this.SignOffCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignOffCompleted(this, new SignOffCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/UploadChartFromAutomaticUpload", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UploadChartFromAutomaticUpload(string sClientReference, int iChartHandle) {
            object[] results = this.Invoke("UploadChartFromAutomaticUpload", new object[] {
                        sClientReference,
                        iChartHandle});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginUploadChartFromAutomaticUpload(string sClientReference, int iChartHandle, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UploadChartFromAutomaticUpload", new object[] {
                        sClientReference,
                        iChartHandle}, callback, asyncState);
        }
        
        public int EndUploadChartFromAutomaticUpload(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void UploadChartFromAutomaticUploadAsync(string sClientReference, int iChartHandle) {
            this.UploadChartFromAutomaticUploadAsync(sClientReference, iChartHandle, null);
        }
        
        public void UploadChartFromAutomaticUploadAsync(string sClientReference, int iChartHandle, object userState) {
            if ((this.UploadChartFromAutomaticUploadOperationCompleted == null)) {
                this.UploadChartFromAutomaticUploadOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadChartFromAutomaticUploadOperationCompleted);
            }
            this.InvokeAsync("UploadChartFromAutomaticUpload", new object[] {
                        sClientReference,
                        iChartHandle}, this.UploadChartFromAutomaticUploadOperationCompleted, userState);
        }
        
        private void OnUploadChartFromAutomaticUploadOperationCompleted(object arg) {
            if ((this.UploadChartFromAutomaticUploadCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UploadChartFromAutomaticUploadCompleted(this, new UploadChartFromAutomaticUploadCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/TransferChart", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int TransferChart(int iChartHandle, string sClientReference, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] DataBlock, int iDataBlockSize, int iDataBlockStart) {
            object[] results = this.Invoke("TransferChart", new object[] {
                        iChartHandle,
                        sClientReference,
                        DataBlock,
                        iDataBlockSize,
                        iDataBlockStart});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginTransferChart(int iChartHandle, string sClientReference, byte[] DataBlock, int iDataBlockSize, int iDataBlockStart, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TransferChart", new object[] {
                        iChartHandle,
                        sClientReference,
                        DataBlock,
                        iDataBlockSize,
                        iDataBlockStart}, callback, asyncState);
        }
        
        public int EndTransferChart(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void TransferChartAsync(int iChartHandle, string sClientReference, byte[] DataBlock, int iDataBlockSize, int iDataBlockStart) {
            this.TransferChartAsync(iChartHandle, sClientReference, DataBlock, iDataBlockSize, iDataBlockStart, null);
        }
        
        public void TransferChartAsync(int iChartHandle, string sClientReference, byte[] DataBlock, int iDataBlockSize, int iDataBlockStart, object userState) {
            if ((this.TransferChartOperationCompleted == null)) {
                this.TransferChartOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTransferChartOperationCompleted);
            }
            this.InvokeAsync("TransferChart", new object[] {
                        iChartHandle,
                        sClientReference,
                        DataBlock,
                        iDataBlockSize,
                        iDataBlockStart}, this.TransferChartOperationCompleted, userState);
        }
        
        private void OnTransferChartOperationCompleted(object arg) {
            if ((this.TransferChartCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TransferChartCompleted(this, new TransferChartCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/GenerateChartHandle", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GenerateChartHandle(string sClientReference, int iFileSize, string sFileName) {
            object[] results = this.Invoke("GenerateChartHandle", new object[] {
                        sClientReference,
                        iFileSize,
                        sFileName});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginGenerateChartHandle(string sClientReference, int iFileSize, string sFileName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GenerateChartHandle", new object[] {
                        sClientReference,
                        iFileSize,
                        sFileName}, callback, asyncState);
        }
        
        public int EndGenerateChartHandle(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void GenerateChartHandleAsync(string sClientReference, int iFileSize, string sFileName) {
            this.GenerateChartHandleAsync(sClientReference, iFileSize, sFileName, null);
        }
        
        public void GenerateChartHandleAsync(string sClientReference, int iFileSize, string sFileName, object userState) {
            if ((this.GenerateChartHandleOperationCompleted == null)) {
                this.GenerateChartHandleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerateChartHandleOperationCompleted);
            }
            this.InvokeAsync("GenerateChartHandle", new object[] {
                        sClientReference,
                        iFileSize,
                        sFileName}, this.GenerateChartHandleOperationCompleted, userState);
        }
        
        private void OnGenerateChartHandleOperationCompleted(object arg) {
            if ((this.GenerateChartHandleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GenerateChartHandleCompleted(this, new GenerateChartHandleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/ValidateTISWebService", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ValidateTISWebService(string sClientReference) {
            object[] results = this.Invoke("ValidateTISWebService", new object[] {
                        sClientReference});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginValidateTISWebService(string sClientReference, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidateTISWebService", new object[] {
                        sClientReference}, callback, asyncState);
        }
        
        public int EndValidateTISWebService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void ValidateTISWebServiceAsync(string sClientReference) {
            this.ValidateTISWebServiceAsync(sClientReference, null);
        }
        
        public void ValidateTISWebServiceAsync(string sClientReference, object userState) {
            if ((this.ValidateTISWebServiceOperationCompleted == null)) {
                this.ValidateTISWebServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateTISWebServiceOperationCompleted);
            }
            this.InvokeAsync("ValidateTISWebService", new object[] {
                        sClientReference}, this.ValidateTISWebServiceOperationCompleted, userState);
        }
        
        private void OnValidateTISWebServiceOperationCompleted(object arg) {
            if ((this.ValidateTISWebServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateTISWebServiceCompleted(this, new ValidateTISWebServiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/GetMasterData", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMasterData(string sClientReference) {
            object[] results = this.Invoke("GetMasterData", new object[] {
                        sClientReference});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetMasterData(string sClientReference, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetMasterData", new object[] {
                        sClientReference}, callback, asyncState);
        }
        
        public string EndGetMasterData(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void GetMasterDataAsync(string sClientReference) {
            this.GetMasterDataAsync(sClientReference, null);
        }
        
        public void GetMasterDataAsync(string sClientReference, object userState) {
            if ((this.GetMasterDataOperationCompleted == null)) {
                this.GetMasterDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMasterDataOperationCompleted);
            }
            this.InvokeAsync("GetMasterData", new object[] {
                        sClientReference}, this.GetMasterDataOperationCompleted, userState);
        }
        
        private void OnGetMasterDataOperationCompleted(object arg) {
            if ((this.GetMasterDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMasterDataCompleted(this, new GetMasterDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.WebMethodAttribute(MessageName="GetMasterData1")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/GetMasterDataByAccountID", RequestElementName="GetMasterDataByAccountID", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseElementName="GetMasterDataByAccountIDResponse", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetMasterDataByAccountIDResult")]
        public string GetMasterData(string ClientReference, int AccountID) {
            object[] results = this.Invoke("GetMasterData1", new object[] {
                        ClientReference,
                        AccountID});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetMasterData1(string ClientReference, int AccountID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetMasterData1", new object[] {
                        ClientReference,
                        AccountID}, callback, asyncState);
        }
        
        public string EndGetMasterData1(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void GetMasterData1Async(string ClientReference, int AccountID) {
            this.GetMasterData1Async(ClientReference, AccountID, null);
        }
        
        public void GetMasterData1Async(string ClientReference, int AccountID, object userState) {
            if ((this.GetMasterData1OperationCompleted == null)) {
                this.GetMasterData1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMasterData1OperationCompleted);
            }
            this.InvokeAsync("GetMasterData1", new object[] {
                        ClientReference,
                        AccountID}, this.GetMasterData1OperationCompleted, userState);
        }
        
        private void OnGetMasterData1OperationCompleted(object arg) {
            if ((this.GetMasterData1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMasterData1Completed(this, new GetMasterData1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/GetMasterData_VDS", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMasterData_VDS(string ClientReference, int AccountID) {
            object[] results = this.Invoke("GetMasterData_VDS", new object[] {
                        ClientReference,
                        AccountID});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetMasterData_VDS(string ClientReference, int AccountID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetMasterData_VDS", new object[] {
                        ClientReference,
                        AccountID}, callback, asyncState);
        }
        
        public string EndGetMasterData_VDS(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void GetMasterData_VDSAsync(string ClientReference, int AccountID) {
            this.GetMasterData_VDSAsync(ClientReference, AccountID, null);
        }
        
        public void GetMasterData_VDSAsync(string ClientReference, int AccountID, object userState) {
            if ((this.GetMasterData_VDSOperationCompleted == null)) {
                this.GetMasterData_VDSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMasterData_VDSOperationCompleted);
            }
            this.InvokeAsync("GetMasterData_VDS", new object[] {
                        ClientReference,
                        AccountID}, this.GetMasterData_VDSOperationCompleted, userState);
        }
        
        private void OnGetMasterData_VDSOperationCompleted(object arg) {
            if ((this.GetMasterData_VDSCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMasterData_VDSCompleted(this, new GetMasterData_VDSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/CheckChartUploadAllowed", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckChartUploadAllowed(string sClientReference) {
            object[] results = this.Invoke("CheckChartUploadAllowed", new object[] {
                        sClientReference});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckChartUploadAllowed(string sClientReference, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckChartUploadAllowed", new object[] {
                        sClientReference}, callback, asyncState);
        }
        
        public bool EndCheckChartUploadAllowed(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void CheckChartUploadAllowedAsync(string sClientReference) {
            this.CheckChartUploadAllowedAsync(sClientReference, null);
        }
        
        public void CheckChartUploadAllowedAsync(string sClientReference, object userState) {
            if ((this.CheckChartUploadAllowedOperationCompleted == null)) {
                this.CheckChartUploadAllowedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckChartUploadAllowedOperationCompleted);
            }
            this.InvokeAsync("CheckChartUploadAllowed", new object[] {
                        sClientReference}, this.CheckChartUploadAllowedOperationCompleted, userState);
        }
        
        private void OnCheckChartUploadAllowedOperationCompleted(object arg) {
            if ((this.CheckChartUploadAllowedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckChartUploadAllowedCompleted(this, new CheckChartUploadAllowedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/IsMasterDownloadReqd", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsMasterDownloadReqd(string sClientReference, System.DateTime dtMasterDataDownload) {
            object[] results = this.Invoke("IsMasterDownloadReqd", new object[] {
                        sClientReference,
                        dtMasterDataDownload});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginIsMasterDownloadReqd(string sClientReference, System.DateTime dtMasterDataDownload, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IsMasterDownloadReqd", new object[] {
                        sClientReference,
                        dtMasterDataDownload}, callback, asyncState);
        }
        
        public bool EndIsMasterDownloadReqd(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void IsMasterDownloadReqdAsync(string sClientReference, System.DateTime dtMasterDataDownload) {
            this.IsMasterDownloadReqdAsync(sClientReference, dtMasterDataDownload, null);
        }
        
        public void IsMasterDownloadReqdAsync(string sClientReference, System.DateTime dtMasterDataDownload, object userState) {
            if ((this.IsMasterDownloadReqdOperationCompleted == null)) {
                this.IsMasterDownloadReqdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsMasterDownloadReqdOperationCompleted);
            }
            this.InvokeAsync("IsMasterDownloadReqd", new object[] {
                        sClientReference,
                        dtMasterDataDownload}, this.IsMasterDownloadReqdOperationCompleted, userState);
        }
        
        private void OnIsMasterDownloadReqdOperationCompleted(object arg) {
            if ((this.IsMasterDownloadReqdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsMasterDownloadReqdCompleted(this, new IsMasterDownloadReqdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/FileSource", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int FileSource(int iFileCount, string sClientReference, string sAccountName, string sUsername, string sSourceName) {
            object[] results = this.Invoke("FileSource", new object[] {
                        iFileCount,
                        sClientReference,
                        sAccountName,
                        sUsername,
                        sSourceName});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginFileSource(int iFileCount, string sClientReference, string sAccountName, string sUsername, string sSourceName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("FileSource", new object[] {
                        iFileCount,
                        sClientReference,
                        sAccountName,
                        sUsername,
                        sSourceName}, callback, asyncState);
        }
        
        public int EndFileSource(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void FileSourceAsync(int iFileCount, string sClientReference, string sAccountName, string sUsername, string sSourceName) {
            this.FileSourceAsync(iFileCount, sClientReference, sAccountName, sUsername, sSourceName, null);
        }
        
        public void FileSourceAsync(int iFileCount, string sClientReference, string sAccountName, string sUsername, string sSourceName, object userState) {
            if ((this.FileSourceOperationCompleted == null)) {
                this.FileSourceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFileSourceOperationCompleted);
            }
            this.InvokeAsync("FileSource", new object[] {
                        iFileCount,
                        sClientReference,
                        sAccountName,
                        sUsername,
                        sSourceName}, this.FileSourceOperationCompleted, userState);
        }
        
        private void OnFileSourceOperationCompleted(object arg) {
            if ((this.FileSourceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FileSourceCompleted(this, new FileSourceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.WebMethodAttribute(MessageName="TransferClose1")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/AutomaticUploadTransferClose", RequestElementName="AutomaticUploadTransferClose", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseElementName="AutomaticUploadTransferCloseResponse", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("AutomaticUploadTransferCloseResult")]
        public int TransferClose(string sClientReference, int iImportHandle, bool bAbort, System.DateTime dtModifyDate, out string sFileTicket) {
            object[] results = this.Invoke("TransferClose1", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort,
                        dtModifyDate});
            sFileTicket = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginTransferClose1(string sClientReference, int iImportHandle, bool bAbort, System.DateTime dtModifyDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TransferClose1", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort,
                        dtModifyDate}, callback, asyncState);
        }
        
        public int EndTransferClose1(System.IAsyncResult asyncResult, out string sFileTicket) {
            object[] results = this.EndInvoke(asyncResult);
            sFileTicket = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void TransferClose1Async(string sClientReference, int iImportHandle, bool bAbort, System.DateTime dtModifyDate) {
            this.TransferClose1Async(sClientReference, iImportHandle, bAbort, dtModifyDate, null);
        }
        
        public void TransferClose1Async(string sClientReference, int iImportHandle, bool bAbort, System.DateTime dtModifyDate, object userState) {
            if ((this.TransferClose1OperationCompleted == null)) {
                this.TransferClose1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnTransferClose1OperationCompleted);
            }
            this.InvokeAsync("TransferClose1", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort,
                        dtModifyDate}, this.TransferClose1OperationCompleted, userState);
        }
        
        private void OnTransferClose1OperationCompleted(object arg) {
            if ((this.TransferClose1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TransferClose1Completed(this, new TransferClose1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.WebMethodAttribute(MessageName="TransferClose2")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/AutomaticUploadTransferCloseNew", RequestElementName="AutomaticUploadTransferCloseNew", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseElementName="AutomaticUploadTransferCloseNewResponse", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("AutomaticUploadTransferCloseNewResult")]
        public int TransferClose(string sClientReference, int iImportHandle, bool bAbort, System.DateTime dtModifyDate, string sAUVersion, out string sFileTicket) {
            object[] results = this.Invoke("TransferClose2", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort,
                        dtModifyDate,
                        sAUVersion});
            sFileTicket = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginTransferClose2(string sClientReference, int iImportHandle, bool bAbort, System.DateTime dtModifyDate, string sAUVersion, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TransferClose2", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort,
                        dtModifyDate,
                        sAUVersion}, callback, asyncState);
        }
        
        public int EndTransferClose2(System.IAsyncResult asyncResult, out string sFileTicket) {
            object[] results = this.EndInvoke(asyncResult);
            sFileTicket = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void TransferClose2Async(string sClientReference, int iImportHandle, bool bAbort, System.DateTime dtModifyDate, string sAUVersion) {
            this.TransferClose2Async(sClientReference, iImportHandle, bAbort, dtModifyDate, sAUVersion, null);
        }
        
        public void TransferClose2Async(string sClientReference, int iImportHandle, bool bAbort, System.DateTime dtModifyDate, string sAUVersion, object userState) {
            if ((this.TransferClose2OperationCompleted == null)) {
                this.TransferClose2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnTransferClose2OperationCompleted);
            }
            this.InvokeAsync("TransferClose2", new object[] {
                        sClientReference,
                        iImportHandle,
                        bAbort,
                        dtModifyDate,
                        sAUVersion}, this.TransferClose2OperationCompleted, userState);
        }
        
        private void OnTransferClose2OperationCompleted(object arg) {
            if ((this.TransferClose2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TransferClose2Completed(this, new TransferClose2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/AuthenticateAppUser", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AuthenticateAppUser(string AccountName, string UserName, string Password, string DriverCardNo, out string ClientReference) {
            object[] results = this.Invoke("AuthenticateAppUser", new object[] {
                        AccountName,
                        UserName,
                        Password,
                        DriverCardNo});
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginAuthenticateAppUser(string AccountName, string UserName, string Password, string DriverCardNo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AuthenticateAppUser", new object[] {
                        AccountName,
                        UserName,
                        Password,
                        DriverCardNo}, callback, asyncState);
        }
        
        public int EndAuthenticateAppUser(System.IAsyncResult asyncResult, out string ClientReference) {
            object[] results = this.EndInvoke(asyncResult);
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void AuthenticateAppUserAsync(string AccountName, string UserName, string Password, string DriverCardNo) {
            this.AuthenticateAppUserAsync(AccountName, UserName, Password, DriverCardNo, null);
        }
        
        public void AuthenticateAppUserAsync(string AccountName, string UserName, string Password, string DriverCardNo, object userState) {
            if ((this.AuthenticateAppUserOperationCompleted == null)) {
                this.AuthenticateAppUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateAppUserOperationCompleted);
            }
            this.InvokeAsync("AuthenticateAppUser", new object[] {
                        AccountName,
                        UserName,
                        Password,
                        DriverCardNo}, this.AuthenticateAppUserOperationCompleted, userState);
        }
        
        private void OnAuthenticateAppUserOperationCompleted(object arg) {
            if ((this.AuthenticateAppUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateAppUserCompleted(this, new AuthenticateAppUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/AddDLD", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddDLD(string sUser, string spassword, string strXMLDLDDetails) {
            object[] results = this.Invoke("AddDLD", new object[] {
                        sUser,
                        spassword,
                        strXMLDLDDetails});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginAddDLD(string sUser, string spassword, string strXMLDLDDetails, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddDLD", new object[] {
                        sUser,
                        spassword,
                        strXMLDLDDetails}, callback, asyncState);
        }
        
        public string EndAddDLD(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void AddDLDAsync(string sUser, string spassword, string strXMLDLDDetails) {
            this.AddDLDAsync(sUser, spassword, strXMLDLDDetails, null);
        }
        
        public void AddDLDAsync(string sUser, string spassword, string strXMLDLDDetails, object userState) {
            if ((this.AddDLDOperationCompleted == null)) {
                this.AddDLDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddDLDOperationCompleted);
            }
            this.InvokeAsync("AddDLD", new object[] {
                        sUser,
                        spassword,
                        strXMLDLDDetails}, this.AddDLDOperationCompleted, userState);
        }
        
        private void OnAddDLDOperationCompleted(object arg) {
            if ((this.AddDLDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddDLDCompleted(this, new AddDLDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/DeleteDLD", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteDLD(string sUser, string spassword, string strXMLDLDDetails) {
            object[] results = this.Invoke("DeleteDLD", new object[] {
                        sUser,
                        spassword,
                        strXMLDLDDetails});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginDeleteDLD(string sUser, string spassword, string strXMLDLDDetails, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteDLD", new object[] {
                        sUser,
                        spassword,
                        strXMLDLDDetails}, callback, asyncState);
        }
        
        public string EndDeleteDLD(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void DeleteDLDAsync(string sUser, string spassword, string strXMLDLDDetails) {
            this.DeleteDLDAsync(sUser, spassword, strXMLDLDDetails, null);
        }
        
        public void DeleteDLDAsync(string sUser, string spassword, string strXMLDLDDetails, object userState) {
            if ((this.DeleteDLDOperationCompleted == null)) {
                this.DeleteDLDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDLDOperationCompleted);
            }
            this.InvokeAsync("DeleteDLD", new object[] {
                        sUser,
                        spassword,
                        strXMLDLDDetails}, this.DeleteDLDOperationCompleted, userState);
        }
        
        private void OnDeleteDLDOperationCompleted(object arg) {
            if ((this.DeleteDLDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteDLDCompleted(this, new DeleteDLDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/AuthenticateUser", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AuthenticateUser(string User, string Password, out string ClientReference) {
            object[] results = this.Invoke("AuthenticateUser", new object[] {
                        User,
                        Password});
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginAuthenticateUser(string User, string Password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AuthenticateUser", new object[] {
                        User,
                        Password}, callback, asyncState);
        }
        
        public int EndAuthenticateUser(System.IAsyncResult asyncResult, out string ClientReference) {
            object[] results = this.EndInvoke(asyncResult);
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void AuthenticateUserAsync(string User, string Password) {
            this.AuthenticateUserAsync(User, Password, null);
        }
        
        public void AuthenticateUserAsync(string User, string Password, object userState) {
            if ((this.AuthenticateUserOperationCompleted == null)) {
                this.AuthenticateUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateUserOperationCompleted);
            }
            this.InvokeAsync("AuthenticateUser", new object[] {
                        User,
                        Password}, this.AuthenticateUserOperationCompleted, userState);
        }
        
        private void OnAuthenticateUserOperationCompleted(object arg) {
            if ((this.AuthenticateUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateUserCompleted(this, new AuthenticateUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/test tiswebservice", RequestElementName="test tiswebservice", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseElementName="test tiswebserviceResponse", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("test tiswebserviceResult")]
        public int tiswebservicevalidation(string sAccountName) {
            object[] results = this.Invoke("tiswebservicevalidation", new object[] {
                        sAccountName});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult Begintiswebservicevalidation(string sAccountName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("tiswebservicevalidation", new object[] {
                        sAccountName}, callback, asyncState);
        }
        
        public int Endtiswebservicevalidation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void tiswebservicevalidationAsync(string sAccountName) {
            this.tiswebservicevalidationAsync(sAccountName, null);
        }
        
        public void tiswebservicevalidationAsync(string sAccountName, object userState) {
            if ((this.tiswebservicevalidationOperationCompleted == null)) {
                this.tiswebservicevalidationOperationCompleted = new System.Threading.SendOrPostCallback(this.OntiswebservicevalidationOperationCompleted);
            }
            this.InvokeAsync("tiswebservicevalidation", new object[] {
                        sAccountName}, this.tiswebservicevalidationOperationCompleted, userState);
        }
        
        private void OntiswebservicevalidationOperationCompleted(object arg) {
            if ((this.tiswebservicevalidationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.tiswebservicevalidationCompleted(this, new tiswebservicevalidationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.tacho-upload.example/Tachopoint/AuthenticateSmallServerWithByteArray", RequestNamespace="http://www.tacho-upload.example/Tachopoint", ResponseNamespace="http://www.tacho-upload.example/Tachopoint", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AuthenticateSmallServerWithByteArray([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] bytAccountName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] bytUserName, string Password, out string ClientReference) {
            object[] results = this.Invoke("AuthenticateSmallServerWithByteArray", new object[] {
                        bytAccountName,
                        bytUserName,
                        Password});
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginAuthenticateSmallServerWithByteArray(byte[] bytAccountName, byte[] bytUserName, string Password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AuthenticateSmallServerWithByteArray", new object[] {
                        bytAccountName,
                        bytUserName,
                        Password}, callback, asyncState);
        }
        
        public int EndAuthenticateSmallServerWithByteArray(System.IAsyncResult asyncResult, out string ClientReference) {
            object[] results = this.EndInvoke(asyncResult);
            ClientReference = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void AuthenticateSmallServerWithByteArrayAsync(byte[] bytAccountName, byte[] bytUserName, string Password) {
            this.AuthenticateSmallServerWithByteArrayAsync(bytAccountName, bytUserName, Password, null);
        }
        
        public void AuthenticateSmallServerWithByteArrayAsync(byte[] bytAccountName, byte[] bytUserName, string Password, object userState) {
            if ((this.AuthenticateSmallServerWithByteArrayOperationCompleted == null)) {
                this.AuthenticateSmallServerWithByteArrayOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateSmallServerWithByteArrayOperationCompleted);
            }
            this.InvokeAsync("AuthenticateSmallServerWithByteArray", new object[] {
                        bytAccountName,
                        bytUserName,
                        Password}, this.AuthenticateSmallServerWithByteArrayOperationCompleted, userState);
        }
        
        private void OnAuthenticateSmallServerWithByteArrayOperationCompleted(object arg) {
            if ((this.AuthenticateSmallServerWithByteArrayCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateSmallServerWithByteArrayCompleted(this, new AuthenticateSmallServerWithByteArrayCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
