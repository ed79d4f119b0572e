/*
 * SOAP client for the certificate service at SiteGlobal.WebSvcURI_CaSigning, in an XML namespace
 * apart from the authentication clients. DeviceClientCerts posts an empty method body, so every
 * value the call needs must travel in SecuredWebServiceHeaderValue, and it returns the
 * DeviceClientCertsResult text.
 */
#pragma warning disable 1591

namespace PKIWeb.PKIService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks>SOAP client of the PKI web service at SiteGlobal.WebSvcURI_CaSigning.</remarks>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CertServiceSoap", Namespace="http://idtechproducts.com/")]
    public partial class CertService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public SecuredWebServiceHeader SecuredWebServiceHeaderValue;
        
        public CertService() {
            // The address is fixed when the instance is made; a later SiteGlobal change does not
            // reach it.
            this.Url = PKIWeb.SiteGlobal.WebSvcURI_CaSigning;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SecuredWebServiceHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://idtechproducts.com/DeviceClientCerts", RequestNamespace="http://idtechproducts.com/", ResponseNamespace="http://idtechproducts.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeviceClientCerts() {
            // A SOAP fault surfaces as a SoapException, not as a return value.
            object[] results = this.Invoke("DeviceClientCerts", new object[0]);
            return ((string)(results[0]));
        }
    }
}

#pragma warning restore 1591
