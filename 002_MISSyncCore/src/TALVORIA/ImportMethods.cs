#pragma warning disable 1591

namespace MISSyncCore.TALVORIA {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Xml;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ImportMethodsSoap", Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class ImportMethods : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback HandleSimsUploadOperationCompleted;
        
        private System.Threading.SendOrPostCallback HandleSimsUpload2OperationCompleted;
        
        private System.Threading.SendOrPostCallback HandleSimsUploadLogicServicesOperationCompleted;
        
        private System.Threading.SendOrPostCallback HandleSimsUpload3OperationCompleted;
        
        private System.Threading.SendOrPostCallback HandleReportDownloadOperationCompleted;
        
        private System.Threading.SendOrPostCallback HandleStaffDataRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback HandleVisitorDataRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback HandleOtherDataRequestOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public ImportMethods() {
            this.Url = "http://localhost/misws/importmethods.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event HandleSimsUploadCompletedEventHandler HandleSimsUploadCompleted;
        
        public event HandleSimsUpload2CompletedEventHandler HandleSimsUpload2Completed;
        
        public event HandleSimsUploadLogicServicesCompletedEventHandler HandleSimsUploadLogicServicesCompleted;
        
        public event HandleSimsUpload3CompletedEventHandler HandleSimsUpload3Completed;
        
        public event HandleReportDownloadCompletedEventHandler HandleReportDownloadCompleted;
        
        public event HandleStaffDataRequestCompletedEventHandler HandleStaffDataRequestCompleted;
        
        public event HandleVisitorDataRequestCompletedEventHandler HandleVisitorDataRequestCompleted;
        
        public event HandleOtherDataRequestCompletedEventHandler HandleOtherDataRequestCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/ImportMethods/HandleSimsUpload", RequestNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ImportResults HandleSimsUpload(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail) {
            object[] results = this.Invoke("HandleSimsUpload", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail});
            return ((ImportResults)(results[0]));
        }
        
        public System.IAsyncResult BeginHandleSimsUpload(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HandleSimsUpload", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail}, callback, asyncState);
        }
        
        public ImportResults EndHandleSimsUpload(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ImportResults)(results[0]));
        }
        
        public void HandleSimsUploadAsync(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail) {
            this.HandleSimsUploadAsync(XMLData, userName, password, supplierExtID, notificationEmail, null);
        }
        
        public void HandleSimsUploadAsync(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, object userState) {
            if ((this.HandleSimsUploadOperationCompleted == null)) {
                this.HandleSimsUploadOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandleSimsUploadOperationCompleted);
            }
            this.InvokeAsync("HandleSimsUpload", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail}, this.HandleSimsUploadOperationCompleted, userState);
        }
        
        private void OnHandleSimsUploadOperationCompleted(object arg) {
            if ((this.HandleSimsUploadCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandleSimsUploadCompleted(this, new HandleSimsUploadCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/ImportMethods/HandleSimsUpload2", RequestNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ImportResults HandleSimsUpload2(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId) {
            object[] results = this.Invoke("HandleSimsUpload2", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId});
            return ((ImportResults)(results[0]));
        }
        
        public System.IAsyncResult BeginHandleSimsUpload2(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HandleSimsUpload2", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId}, callback, asyncState);
        }
        
        public ImportResults EndHandleSimsUpload2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ImportResults)(results[0]));
        }
        
        public void HandleSimsUpload2Async(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId) {
            this.HandleSimsUpload2Async(XMLData, userName, password, supplierExtID, notificationEmail, misId, null);
        }
        
        public void HandleSimsUpload2Async(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, object userState) {
            if ((this.HandleSimsUpload2OperationCompleted == null)) {
                this.HandleSimsUpload2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandleSimsUpload2OperationCompleted);
            }
            this.InvokeAsync("HandleSimsUpload2", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId}, this.HandleSimsUpload2OperationCompleted, userState);
        }
        
        private void OnHandleSimsUpload2OperationCompleted(object arg) {
            if ((this.HandleSimsUpload2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandleSimsUpload2Completed(this, new HandleSimsUpload2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/ImportMethods/HandleSimsUploadLogicServices", RequestNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ImportResults HandleSimsUploadLogicServices(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion) {
            object[] results = this.Invoke("HandleSimsUploadLogicServices", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId,
                        MISSyncVersion});
            return ((ImportResults)(results[0]));
        }
        
        public System.IAsyncResult BeginHandleSimsUploadLogicServices(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HandleSimsUploadLogicServices", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId,
                        MISSyncVersion}, callback, asyncState);
        }
        
        public ImportResults EndHandleSimsUploadLogicServices(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ImportResults)(results[0]));
        }
        
        public void HandleSimsUploadLogicServicesAsync(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion) {
            this.HandleSimsUploadLogicServicesAsync(XMLData, userName, password, supplierExtID, notificationEmail, misId, MISSyncVersion, null);
        }
        
        public void HandleSimsUploadLogicServicesAsync(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion, object userState) {
            if ((this.HandleSimsUploadLogicServicesOperationCompleted == null)) {
                this.HandleSimsUploadLogicServicesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandleSimsUploadLogicServicesOperationCompleted);
            }
            this.InvokeAsync("HandleSimsUploadLogicServices", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId,
                        MISSyncVersion}, this.HandleSimsUploadLogicServicesOperationCompleted, userState);
        }
        
        private void OnHandleSimsUploadLogicServicesOperationCompleted(object arg) {
            if ((this.HandleSimsUploadLogicServicesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandleSimsUploadLogicServicesCompleted(this, new HandleSimsUploadLogicServicesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/ImportMethods/HandleSimsUpload3", RequestNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ImportResults HandleSimsUpload3(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion) {
            object[] results = this.Invoke("HandleSimsUpload3", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId,
                        MISSyncVersion});
            return ((ImportResults)(results[0]));
        }
        
        public System.IAsyncResult BeginHandleSimsUpload3(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HandleSimsUpload3", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId,
                        MISSyncVersion}, callback, asyncState);
        }
        
        public ImportResults EndHandleSimsUpload3(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ImportResults)(results[0]));
        }
        
        public void HandleSimsUpload3Async(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion) {
            this.HandleSimsUpload3Async(XMLData, userName, password, supplierExtID, notificationEmail, misId, MISSyncVersion, null);
        }
        
        public void HandleSimsUpload3Async(System.Xml.XmlNode XMLData, string userName, string password, string supplierExtID, string notificationEmail, int misId, string MISSyncVersion, object userState) {
            if ((this.HandleSimsUpload3OperationCompleted == null)) {
                this.HandleSimsUpload3OperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandleSimsUpload3OperationCompleted);
            }
            this.InvokeAsync("HandleSimsUpload3", new object[] {
                        XMLData,
                        userName,
                        password,
                        supplierExtID,
                        notificationEmail,
                        misId,
                        MISSyncVersion}, this.HandleSimsUpload3OperationCompleted, userState);
        }
        
        private void OnHandleSimsUpload3OperationCompleted(object arg) {
            if ((this.HandleSimsUpload3Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandleSimsUpload3Completed(this, new HandleSimsUpload3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/ImportMethods/HandleReportDownload", RequestNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReportContainer HandleReportDownload(string userName, string password, string supplierExtID, string reportVersion, string ApplicationVersion) {
            object[] results = this.Invoke("HandleReportDownload", new object[] {
                        userName,
                        password,
                        supplierExtID,
                        reportVersion,
                        ApplicationVersion});
            return ((ReportContainer)(results[0]));
        }
        
        public System.IAsyncResult BeginHandleReportDownload(string userName, string password, string supplierExtID, string reportVersion, string ApplicationVersion, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HandleReportDownload", new object[] {
                        userName,
                        password,
                        supplierExtID,
                        reportVersion,
                        ApplicationVersion}, callback, asyncState);
        }
        
        public ReportContainer EndHandleReportDownload(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportContainer)(results[0]));
        }
        
        public void HandleReportDownloadAsync(string userName, string password, string supplierExtID, string reportVersion, string ApplicationVersion) {
            this.HandleReportDownloadAsync(userName, password, supplierExtID, reportVersion, ApplicationVersion, null);
        }
        
        public void HandleReportDownloadAsync(string userName, string password, string supplierExtID, string reportVersion, string ApplicationVersion, object userState) {
            if ((this.HandleReportDownloadOperationCompleted == null)) {
                this.HandleReportDownloadOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandleReportDownloadOperationCompleted);
            }
            this.InvokeAsync("HandleReportDownload", new object[] {
                        userName,
                        password,
                        supplierExtID,
                        reportVersion,
                        ApplicationVersion}, this.HandleReportDownloadOperationCompleted, userState);
        }
        
        private void OnHandleReportDownloadOperationCompleted(object arg) {
            if ((this.HandleReportDownloadCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandleReportDownloadCompleted(this, new HandleReportDownloadCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/ImportMethods/HandleStaffDataRequest", RequestNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public StaffContainer[] HandleStaffDataRequest(string userName, string password, string supplierExtID) {
            object[] results = this.Invoke("HandleStaffDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID});
            return ((StaffContainer[])(results[0]));
        }
        
        public System.IAsyncResult BeginHandleStaffDataRequest(string userName, string password, string supplierExtID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HandleStaffDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID}, callback, asyncState);
        }
        
        public StaffContainer[] EndHandleStaffDataRequest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StaffContainer[])(results[0]));
        }
        
        public void HandleStaffDataRequestAsync(string userName, string password, string supplierExtID) {
            this.HandleStaffDataRequestAsync(userName, password, supplierExtID, null);
        }
        
        public void HandleStaffDataRequestAsync(string userName, string password, string supplierExtID, object userState) {
            if ((this.HandleStaffDataRequestOperationCompleted == null)) {
                this.HandleStaffDataRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandleStaffDataRequestOperationCompleted);
            }
            this.InvokeAsync("HandleStaffDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID}, this.HandleStaffDataRequestOperationCompleted, userState);
        }
        
        private void OnHandleStaffDataRequestOperationCompleted(object arg) {
            if ((this.HandleStaffDataRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandleStaffDataRequestCompleted(this, new HandleStaffDataRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/ImportMethods/HandleVisitorDataRequest", RequestNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public VisitorContainer[] HandleVisitorDataRequest(string userName, string password, string supplierExtID) {
            object[] results = this.Invoke("HandleVisitorDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID});
            return ((VisitorContainer[])(results[0]));
        }
        
        public System.IAsyncResult BeginHandleVisitorDataRequest(string userName, string password, string supplierExtID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HandleVisitorDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID}, callback, asyncState);
        }
        
        public VisitorContainer[] EndHandleVisitorDataRequest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((VisitorContainer[])(results[0]));
        }
        
        public void HandleVisitorDataRequestAsync(string userName, string password, string supplierExtID) {
            this.HandleVisitorDataRequestAsync(userName, password, supplierExtID, null);
        }
        
        public void HandleVisitorDataRequestAsync(string userName, string password, string supplierExtID, object userState) {
            if ((this.HandleVisitorDataRequestOperationCompleted == null)) {
                this.HandleVisitorDataRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandleVisitorDataRequestOperationCompleted);
            }
            this.InvokeAsync("HandleVisitorDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID}, this.HandleVisitorDataRequestOperationCompleted, userState);
        }
        
        private void OnHandleVisitorDataRequestOperationCompleted(object arg) {
            if ((this.HandleVisitorDataRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandleVisitorDataRequestCompleted(this, new HandleVisitorDataRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/ImportMethods/HandleOtherDataRequest", RequestNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/ImportMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public OtherContainer[] HandleOtherDataRequest(string userName, string password, string supplierExtID) {
            object[] results = this.Invoke("HandleOtherDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID});
            return ((OtherContainer[])(results[0]));
        }
        
        public System.IAsyncResult BeginHandleOtherDataRequest(string userName, string password, string supplierExtID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HandleOtherDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID}, callback, asyncState);
        }
        
        public OtherContainer[] EndHandleOtherDataRequest(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OtherContainer[])(results[0]));
        }
        
        public void HandleOtherDataRequestAsync(string userName, string password, string supplierExtID) {
            this.HandleOtherDataRequestAsync(userName, password, supplierExtID, null);
        }
        
        public void HandleOtherDataRequestAsync(string userName, string password, string supplierExtID, object userState) {
            if ((this.HandleOtherDataRequestOperationCompleted == null)) {
                this.HandleOtherDataRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandleOtherDataRequestOperationCompleted);
            }
            this.InvokeAsync("HandleOtherDataRequest", new object[] {
                        userName,
                        password,
                        supplierExtID}, this.HandleOtherDataRequestOperationCompleted, userState);
        }
        
        private void OnHandleOtherDataRequestOperationCompleted(object arg) {
            if ((this.HandleOtherDataRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandleOtherDataRequestCompleted(this, new HandleOtherDataRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class ImportResults {
        
        private System.DateTime uploadStartedField;
        
        private int uploadTypeField;
        
        private int academicYearIDField;
        
        private int supplierIDField;
        
        private string academicYearNameField;
        
        private string schoolExtIDField;
        
        private string schoolNameField;
        
        private OverallResultValues overallResultField;
        
        private ErrorInfo[] errorsField;
        
        private ErrorInfo[] warningsField;
        
        private int recordsProcessedField;
        
        private int consumersAddedField;
        
        private int consumersEditedField;
        
        private int consumersDeletedField;
        
        private int nonPayersAddedField;
        
        private int nonPayersEditedField;
        
        private int nonPayersDeletedField;
        
        public System.DateTime UploadStarted {
            get {
                return this.uploadStartedField;
            }
            set {
                this.uploadStartedField = value;
            }
        }
        
        public int UploadType {
            get {
                return this.uploadTypeField;
            }
            set {
                this.uploadTypeField = value;
            }
        }
        
        public int AcademicYearID {
            get {
                return this.academicYearIDField;
            }
            set {
                this.academicYearIDField = value;
            }
        }
        
        public int SupplierID {
            get {
                return this.supplierIDField;
            }
            set {
                this.supplierIDField = value;
            }
        }
        
        public string AcademicYearName {
            get {
                return this.academicYearNameField;
            }
            set {
                this.academicYearNameField = value;
            }
        }
        
        public string SchoolExtID {
            get {
                return this.schoolExtIDField;
            }
            set {
                this.schoolExtIDField = value;
            }
        }
        
        public string SchoolName {
            get {
                return this.schoolNameField;
            }
            set {
                this.schoolNameField = value;
            }
        }
        
        public OverallResultValues OverallResult {
            get {
                return this.overallResultField;
            }
            set {
                this.overallResultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public ErrorInfo[] Errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public ErrorInfo[] Warnings {
            get {
                return this.warningsField;
            }
            set {
                this.warningsField = value;
            }
        }
        
        public int RecordsProcessed {
            get {
                return this.recordsProcessedField;
            }
            set {
                this.recordsProcessedField = value;
            }
        }
        
        public int ConsumersAdded {
            get {
                return this.consumersAddedField;
            }
            set {
                this.consumersAddedField = value;
            }
        }
        
        public int ConsumersEdited {
            get {
                return this.consumersEditedField;
            }
            set {
                this.consumersEditedField = value;
            }
        }
        
        public int ConsumersDeleted {
            get {
                return this.consumersDeletedField;
            }
            set {
                this.consumersDeletedField = value;
            }
        }
        
        public int NonPayersAdded {
            get {
                return this.nonPayersAddedField;
            }
            set {
                this.nonPayersAddedField = value;
            }
        }
        
        public int NonPayersEdited {
            get {
                return this.nonPayersEditedField;
            }
            set {
                this.nonPayersEditedField = value;
            }
        }
        
        public int NonPayersDeleted {
            get {
                return this.nonPayersDeletedField;
            }
            set {
                this.nonPayersDeletedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class ErrorInfo {
        
        private int errorCodeField;
        
        private string descriptionField;
        
        private bool singleRecordErrorField;
        
        private string errorRecordForenameField;
        
        private string errorRecordSurnameField;
        
        private string errorRecordYearField;
        
        private string errorRecordRegField;
        
        private string errorRecordRollNoField;
        
        private string errorRecordUPNField;
        
        private string errorRecordMISIDField;
        
        public int ErrorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public bool SingleRecordError {
            get {
                return this.singleRecordErrorField;
            }
            set {
                this.singleRecordErrorField = value;
            }
        }
        
        public string ErrorRecordForename {
            get {
                return this.errorRecordForenameField;
            }
            set {
                this.errorRecordForenameField = value;
            }
        }
        
        public string ErrorRecordSurname {
            get {
                return this.errorRecordSurnameField;
            }
            set {
                this.errorRecordSurnameField = value;
            }
        }
        
        public string ErrorRecordYear {
            get {
                return this.errorRecordYearField;
            }
            set {
                this.errorRecordYearField = value;
            }
        }
        
        public string ErrorRecordReg {
            get {
                return this.errorRecordRegField;
            }
            set {
                this.errorRecordRegField = value;
            }
        }
        
        public string ErrorRecordRollNo {
            get {
                return this.errorRecordRollNoField;
            }
            set {
                this.errorRecordRollNoField = value;
            }
        }
        
        public string ErrorRecordUPN {
            get {
                return this.errorRecordUPNField;
            }
            set {
                this.errorRecordUPNField = value;
            }
        }
        
        public string ErrorRecordMISID {
            get {
                return this.errorRecordMISIDField;
            }
            set {
                this.errorRecordMISIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class OtherContainer {
        
        private string idField;
        
        private string foreNameField;
        
        private string lastNameField;
        
        private string yearGroupField;
        
        private string classGroupField;
        
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string ForeName {
            get {
                return this.foreNameField;
            }
            set {
                this.foreNameField = value;
            }
        }
        
        public string LastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        public string YearGroup {
            get {
                return this.yearGroupField;
            }
            set {
                this.yearGroupField = value;
            }
        }
        
        public string ClassGroup {
            get {
                return this.classGroupField;
            }
            set {
                this.classGroupField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class VisitorContainer {
        
        private string idField;
        
        private string foreNameField;
        
        private string lastNameField;
        
        private string yearGroupField;
        
        private string classGroupField;
        
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string ForeName {
            get {
                return this.foreNameField;
            }
            set {
                this.foreNameField = value;
            }
        }
        
        public string LastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        public string YearGroup {
            get {
                return this.yearGroupField;
            }
            set {
                this.yearGroupField = value;
            }
        }
        
        public string ClassGroup {
            get {
                return this.classGroupField;
            }
            set {
                this.classGroupField = value;
            }
        }
    }
}

#pragma warning restore 1591
