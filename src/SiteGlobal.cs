/*
 * Holds process-wide settings in static properties: the current Windows user name, a security key,
 * and local and production endpoint addresses for the authentication, registration and CA-signing
 * services and the sign-in page. The static constructor sets every property once, before the class
 * is first used. Because each property has a public setter, any code can overwrite a value
 * afterward, and the change is then seen by all callers in the process.
 */
using System;

namespace PKIWeb
{
    public static class SiteGlobal
    {

        /// <summary>
        /// A plain field set by its initializer; the static constructor does not touch it.
        /// </summary>
        public static bool isStageServer = false;
        public static string SiteUserName
        {
            get;
            set;
        }
        public static string IDTechSecurityKey
        {
            get;
            set;
        }
        public static string WebSvcURI_Auth
        {
            get;
            set;
        }
        public static string WebSvcURI_Auth_P
        {
            get;
            set;
        }
        public static string WebSvcURI_Reg
        {
            get;
            set;
        }
        public static string WebSvcURI_Reg_P
        {
            get;
            set;
        }
        public static string WebSvcURI_CaSigning
        {
            get;
            set;
        }
        public static string WebSvcURI_CaSigning_P
        {
            get;
            set;
        }
        public static string AuthServiceWebsite
        {
            get;
            set;
        }
        public static string AuthService
        {
            get;
            set;
        }
        public static string AuthService_Production
        {
            get;
            set;
        }
        /// <summary>
        /// Runs once per process, before any member is first read, so later assignments through the
        /// setters are not undone by it.
        /// </summary>
        static SiteGlobal()
        {
            // Captured once at type initialization, so it reflects the identity at that moment
            // rather than at each request.
            SiteUserName = System.Environment.UserDomainName + @"\" + System.Environment.UserName;
            IDTechSecurityKey = @"<IDTECH_SECURITY_KEY>";
            WebSvcURI_Auth = @"http://localhost/WebSvcPKI/Authentication.svc";

            // Each "_P" property holds the production counterpart of the localhost address above
            // it.
            WebSvcURI_Auth_P = @"http://certhost.example/WebSvcPKI/Authentication.svc";

            WebSvcURI_Reg = @"http://localhost/WebSvcPKI/Registration.svc";

            WebSvcURI_Reg_P = @"http://certhost.example/WebSvcPKI/Registration.svc";

            WebSvcURI_CaSigning = @"http://localhost/WebSvcPKI/CaSigning.svc";

            // The production CA-signing address names a different service file than the local one,
            // so this pair differs in more than the host.
            WebSvcURI_CaSigning_P = @"http://certhost.example/WebSvcPKI/SecSvc.svc";

            // The form POST sign-in: ProcessAuth posts to AuthServiceWebsite when it is set, else to
            // AuthService or AuthService_Production.
            AuthServiceWebsite = @"http://localhost/WebSvcPKI/";

            AuthService = @"http://localhost/WebSvcPKI/Authentication.aspx";

            AuthService_Production = @"http://certhost.example/WebSvcPKI/Authentication.aspx";
        }
    }
}
