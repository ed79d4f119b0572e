/*
 * SOAP client for the test authentication service. The caller fills SecuredWebServiceHeaderValue
 * with the sign-in values and then calls AuthenticateUser. That call sends those values as the
 * SOAP header with an empty method body and returns the text of the AuthenticateUserResult
 * element. The address is copied from SiteGlobal when an instance is made, so a later change to
 * SiteGlobal.WebSvcURI_Auth only reaches new instances.
 */
#pragma warning disable 1591

namespace PKIWeb.AuthService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks>SOAP client of the test authentication web service at SiteGlobal.WebSvcURI_Auth.</remarks>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WebServiceSoap", Namespace="http://authservice.example/")]
    public partial class WebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public SecuredWebServiceHeader SecuredWebServiceHeaderValue;
        
        public WebService() {
            this.Url = PKIWeb.SiteGlobal.WebSvcURI_Auth;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SecuredWebServiceHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://authservice.example/AuthenticateUser", RequestNamespace="http://authservice.example/", ResponseNamespace="http://authservice.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AuthenticateUser() {
            // No body parameters are sent, and results[0] holds the result string. A SOAP fault in
            // the reply is thrown as a SoapException rather than returned.
            object[] results = this.Invoke("AuthenticateUser", new object[0]);
            return ((string)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://authservice.example/", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://authservice.example/")]
    public partial class SecuredWebServiceHeader : System.Web.Services.Protocols.SoapHeader {
        
        public string UserToken;
        
        public string ProductName;
        
        public string SupervisorSecurity;
        
        public string OperatorSecurity;
    }
}

#pragma warning restore 1591
