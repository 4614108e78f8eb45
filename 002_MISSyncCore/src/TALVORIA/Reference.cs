#pragma warning disable 1591

namespace MISSyncCore.TALVORIA {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class ReportContainer {
        
        public int ReportVersion { get; set; }
        
        public byte[] ReportFile { get; set; }
        
        public string ReportName { get; set; }
        
        public string ParentReportName { get; set; }
        
        public string PreadReportName { get; set; }
        
        public string PhoneReportName { get; set; }
        
        public string MappingNameToUse { get; set; }
        
        public string openas { get; set; }
        
        public string postprocess { get; set; }
        
        public string fileext { get; set; }
        
        public string xmldoctag { get; set; }
        
        public string Record { get; set; }
        
        public MappedField AdmissionNumber { get; set; }
        
        public MappedField Apartment { get; set; }
        
        public MappedField ChosenName { get; set; }
        
        public MappedField County { get; set; }
        
        public MappedField DateOfBirth { get; set; }
        
        public MappedField Diet { get; set; }
        
        public MappedField District { get; set; }
        
        public MappedField Ethnicity { get; set; }
        
        public MappedField free_meal { get; set; }
        
        public MappedField free_meal_start { get; set; }
        
        public MappedField free_meal_end { get; set; }
        
        public MappedField Gender { get; set; }
        
        public MappedField group_code { get; set; }
        
        public MappedField group_code1 { get; set; }
        
        public MappedField HouseName { get; set; }
        
        public MappedField HouseNumber { get; set; }
        
        public MappedField Meal { get; set; }
        
        public MappedField Postcode { get; set; }
        
        public MappedField Recoup { get; set; }
        
        public MappedField RegGroup { get; set; }
        
        public MappedField Religion { get; set; }
        
        public MappedField Salutation { get; set; }
        
        public MappedField Street { get; set; }
        
        public MappedField Surname { get; set; }
        
        public MappedField Town { get; set; }
        
        public MappedField UPN { get; set; }
        
        public MappedField WeeklyMealPattern { get; set; }
        
        public MappedField MisId { get; set; }
        
        public MappedField FSMTransitionalProtection { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class MappedField {
        
        public string name { get; set; }
        
        public string displayName { get; set; }
        
        public int fieldSize { get; set; }
        
        public string padWith { get; set; }
        
        public int maxFieldSize { get; set; }
        
        public string trueFlag { get; set; }
        
        public string falseFlag { get; set; }
        
        public string dateFormat { get; set; }
        
        public string required { get; set; }
        
        public string replaceAMP { get; set; }
        
        public string maleFlag { get; set; }
        
        public string femaleFlag { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public class StaffContainer {
        
        public string ID { get; set; }
        
        public string ForeName { get; set; }
        
        public string LastName { get; set; }
        
        public string DateOfBirth { get; set; }
        
        public string YearGroup { get; set; }
        
        public string ClassGroup { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/ImportMethods")]
    public enum OverallResultValues {
        
        Succeeded,
        
        SuccededWithWarnings,
        
        Failed,
        
        FailedNewAcademicYearNeeded,
    }
    
    public enum UploadSource {
        
        MIS,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void HandleSimsUploadCompletedEventHandler(object sender, HandleSimsUploadCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public class HandleSimsUploadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal HandleSimsUploadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void HandleSimsUpload2CompletedEventHandler(object sender, HandleSimsUpload2CompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public class HandleSimsUpload2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal HandleSimsUpload2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void HandleSimsUploadLogicServicesCompletedEventHandler(object sender, HandleSimsUploadLogicServicesCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public class HandleSimsUploadLogicServicesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal HandleSimsUploadLogicServicesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void HandleSimsUpload3CompletedEventHandler(object sender, HandleSimsUpload3CompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public class HandleSimsUpload3CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal HandleSimsUpload3CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void HandleReportDownloadCompletedEventHandler(object sender, HandleReportDownloadCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public class HandleReportDownloadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal HandleReportDownloadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void HandleStaffDataRequestCompletedEventHandler(object sender, HandleStaffDataRequestCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public class HandleStaffDataRequestCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal HandleStaffDataRequestCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void HandleVisitorDataRequestCompletedEventHandler(object sender, HandleVisitorDataRequestCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public class HandleVisitorDataRequestCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal HandleVisitorDataRequestCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void HandleOtherDataRequestCompletedEventHandler(object sender, HandleOtherDataRequestCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public class HandleOtherDataRequestCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal HandleOtherDataRequestCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}

#pragma warning restore 1591
