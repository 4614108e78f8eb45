#pragma warning disable 1591

namespace MISSyncCore.SecWS {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SecurityMethodsSoap", Namespace="http://www.schoolpayments.example/MISWS/SecurityMethods")]
    public class SecurityMethods : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public SecurityMethods() {
            this.Url = "http://localhost/misws/securitymethods.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/SecurityMethods/ConnectionTest", RequestNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConnectionTest(string userName, string password, string supplierExtID) {
            object[] results = this.Invoke("ConnectionTest", new object[] {
                        userName,
                        password,
                        supplierExtID});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/SecurityMethods/VerifyLogin", RequestNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MisSyncModuleOptions VerifyLogin(string userName, string password, string supplierExtID, string misSystem) {
            object[] results = this.Invoke("VerifyLogin", new object[] {
                        userName,
                        password,
                        supplierExtID,
                        misSystem});
            return ((MisSyncModuleOptions)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/SecurityMethods/SaveMisCredentials", RequestNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SaveMisCredentials(string userName, string password, string supplierExtID, string misUserName, string misPassword) {
            object[] results = this.Invoke("SaveMisCredentials", new object[] {
                        userName,
                        password,
                        supplierExtID,
                        misUserName,
                        misPassword});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/SecurityMethods/GetMisCredentials", RequestNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MisCredential GetMisCredentials(string userName, string password, string supplierExtID) {
            object[] results = this.Invoke("GetMisCredentials", new object[] {
                        userName,
                        password,
                        supplierExtID});
            return ((MisCredential)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.schoolpayments.example/MISWS/SecurityMethods/GetGuilessWebsiteUserCredentials", RequestNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", ResponseNamespace="http://www.schoolpayments.example/MISWS/SecurityMethods", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MisCredential GetGuilessWebsiteUserCredentials(string userName, string password, string supplierExtID) {
            object[] results = this.Invoke("GetGuilessWebsiteUserCredentials", new object[] {
                        userName,
                        password,
                        supplierExtID});
            return ((MisCredential)(results[0]));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/SecurityMethods")]
    public class MisCredential {
        
        public string UserName { get; set; }
        
        public string Password { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.schoolpayments.example/MISWS/SecurityMethods")]
    public class MisSyncModuleOptions {
        
        public int ModuleAllowance { get; set; }
        
        public int MISAllowance { get; set; }
    }
}

#pragma warning restore 1591
