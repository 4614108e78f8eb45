#pragma warning disable 1591

namespace MISSyncCore.AttWS {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3062.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AttendanceMethodsSoap", Namespace="http://www.schoolpayments.example/MISWS/AttendanceMethods")]
    public class AttendanceMethods : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public AttendanceMethods() {
            this.Url = "http://localhost/misws/attendancemethods.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/AttendanceMethods/GetMealTypes", RequestNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetMealTypes(string userName, string password, string supplierExtID) {
            object[] results = this.Invoke("GetMealTypes", new object[] {
                        userName,
                        password,
                        supplierExtID});
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/AttendanceMethods/GetRegGroupList", RequestNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetRegGroupList(string userName, string password, string supplierExtID) {
            object[] results = this.Invoke("GetRegGroupList", new object[] {
                        userName,
                        password,
                        supplierExtID});
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/AttendanceMethods/GetMealEvents", RequestNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MealWeek[] GetMealEvents(string userName, string password, string supplierExtID, System.DateTime weekCommencing, string dinerType, string groupFilter) {
            object[] results = this.Invoke("GetMealEvents", new object[] {
                        userName,
                        password,
                        supplierExtID,
                        weekCommencing,
                        dinerType,
                        groupFilter});
            return ((MealWeek[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/AttendanceMethods/UploadAttendance", RequestNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UploadResults UploadAttendance(string userName, string password, string supplierExtID, MealEvent[] mealEvents) {
            object[] results = this.Invoke("UploadAttendance", new object[] {
                        userName,
                        password,
                        supplierExtID,
                        mealEvents});
            return ((UploadResults)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/AttendanceMethods/HandleReportDownload", RequestNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/AttendanceMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AttendanceReportContainer HandleReportDownload(string userName, string password, string supplierExtID, string reportVersion, string ApplicationVersion) {
            object[] results = this.Invoke("HandleReportDownload", new object[] {
                        userName,
                        password,
                        supplierExtID,
                        reportVersion,
                        ApplicationVersion});
            return ((AttendanceReportContainer)(results[0]));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3062.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/AttendanceMethods")]
    public class MealWeek {
        
        public string dinerId { get; set; }
        
        public string dinerFirstName { get; set; }
        
        public string dinerLastName { get; set; }
        
        public string yearGroup { get; set; }
        
        public string regGroup { get; set; }
        
        public int mondayMealId { get; set; }
        
        public bool mondayAttendance { get; set; }
        
        public bool mondayManualEdit { get; set; }
        
        public int tuesdayMealId { get; set; }
        
        public bool tuesdayAttendance { get; set; }
        
        public bool tuesdayManualEdit { get; set; }
        
        public int wednesdayMealId { get; set; }
        
        public bool wednesdayAttendance { get; set; }
        
        public bool wednesdayManualEdit { get; set; }
        
        public int thursdayMealId { get; set; }
        
        public bool thursdayAttendance { get; set; }
        
        public bool thursdayManualEdit { get; set; }
        
        public int fridayMealId { get; set; }
        
        public bool fridayAttendance { get; set; }
        
        public bool fridayManualEdit { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3062.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/AttendanceMethods")]
    public class MealEvent {
        
        public string DinerId { get; set; }
        
        public string MealEventDate { get; set; }
        
        public int MealType { get; set; }
        
        public bool Attended { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3062.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/AttendanceMethods")]
    public class UploadResults {
        
        public bool resendBatch { get; set; }
        
        public int nextAmountToSend { get; set; }
        
        public string[] messages { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3062.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/AttendanceMethods")]
    public class AttendanceReportContainer {
        
        public string ReportName { get; set; }
        
        public int ReportVersion { get; set; }
        
        public byte[] ReportFile { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3062.0")]
    public class GetMealEventsCompletedEventArgs : System.EventArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3062.0")]
    public class GetMealTypesCompletedEventArgs : System.EventArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3062.0")]
    public class GetMealTypesForMealTimeCompletedEventArgs : System.EventArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3062.0")]
    public class GetRegGroupListCompletedEventArgs : System.EventArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3062.0")]
    public class HandleReportDownloadCompletedEventArgs : System.EventArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3062.0")]
    public class UploadAttendanceCompletedEventArgs : System.EventArgs {
    }
}

#pragma warning restore 1591
