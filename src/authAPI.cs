/*
 * Sends user authentication requests to a test or production service in three ways and turns the
 * replies into session values. AuthenticateUser fills and invokes one of two shared static
 * WebServiceAuth callers under a lock. Login calls generated SOAP proxies with a security header,
 * and PostLogin posts a form body through ProcessAuth. Both handle the reply the same way. Text
 * containing "Error:" goes to ExtractErrorXML. Otherwise CryptorEngine.Decrypt runs with the
 * unhashed key, XML.ParseXMLString reads the "AuthWebService" node, the user token is checked, and
 * Operator, ServerSessionKey and Supervisor are copied into ref parameters.
 */
namespace PKIWeb
{
    using System;
    using System.Net;
    using System.Text;
    using System.IO;
    using System.Security.Cryptography;
    using PKIWeb.AuthService;
    using PKIWeb.AuthServiceMFG;

    public class AuthAPI
    {

        /// <summary>
        /// Both callers are static and built once from SiteGlobal endpoints, so every request
        /// shares them; AuthAPISvc serves isTest calls and AuthAPISvcProduction serves the rest.
        /// </summary>
        static WebServiceAuth AuthAPISvc = new WebServiceAuth(SiteGlobal.WebSvcURI_Auth);
        static WebServiceAuth AuthAPISvcProduction = new WebServiceAuth(SiteGlobal.WebSvcURI_Auth_P);
        /// <summary>
        /// ChangeUrl and AuthenticateUser both take this lock, so the test caller is never replaced
        /// while a call is filling or reading it.
        /// </summary>
        static readonly object AuthAPISvcLock = new object();
        /// <summary>
        /// Only the test-server caller is rebuilt for the given endpoint; the production caller
        /// keeps the endpoint from SiteGlobal.WebSvcURI_Auth_P.
        /// </summary>
        public static void ChangeUrl(string webserviceEndpoint)
        {
            lock (AuthAPISvcLock)
            {
                AuthAPISvc = new WebServiceAuth(webserviceEndpoint);
            }
        }

        /// <summary>
        /// Returns the chosen caller's ResultString; errString receives any exception message
        /// followed by that caller's ErrorString.
        /// </summary>
        public static String AuthenticateUser(WebParamAuth authParam, bool isTest, ref String errString)
        {
            // The callers are shared by every request, so one call at a time fills and reads them.
            lock (AuthAPISvcLock)
            {
                //Authenticate with test server or Production server based on the boolean
                if (isTest)
                {
                    //Test Server
                    AuthAPISvc.PreInvoke();
                    AuthAPISvc.IsTest = isTest;
                    AuthAPISvc.AddParameter("UserToken", authParam.UserToken);
                    // The test branch sends the fixed "6.1" as ProductName, while the production
                    // branch sends authParam.ProductName; the remaining version fields are fixed
                    // in both branches.
                    AuthAPISvc.AddParameter("ProductName", "6.1");
                    AuthAPISvc.AddParameter("ProductReleaseVersion", "6.1");
                    AuthAPISvc.AddParameter("ApplicationType", "Website");
                    AuthAPISvc.AddParameter("ApplicationReleaseVersion", "6.1");
                    AuthAPISvc.AddParameter("BuildArchitecture", "6.1");
                    AuthAPISvc.AddParameter("OS", "6.1");
                    AuthAPISvc.AddParameter("MFIVersion", "6.1");
                    AuthAPISvc.AddParameter("SupervisorSecurity", authParam.SupervisorSecurity);
                    AuthAPISvc.AddParameter("OperatorSecurity", authParam.OperatorSecurity);
                    try
                    {
                        AuthAPISvc.Invoke("AuthenticateUser", false);
                    }
                    catch (System.Exception ex)
                    {
                        // The exception message replaces errString rather than appending to it,
                        // and nothing is rethrown, so a failed call still returns whatever
                        // ResultString holds.
                        errString = ex.Message;
                    }
                    finally
                    {
                        // PosInvoke runs whether or not Invoke threw, pairing with the PreInvoke
                        // at the start of the branch.
                        AuthAPISvc.PosInvoke();
                    }
                    // Example: the caller passes "", Invoke throws "timeout" and ErrorString is
                    // "", so errString becomes "timeout"; without an exception the caller's
                    // incoming text is kept and ErrorString is appended to it.
                    errString = errString + AuthAPISvc.ErrorString;
                    return AuthAPISvc.ResultString;
                }
                else
                {
                    //Production Server
                    AuthAPISvcProduction.PreInvoke();
                    AuthAPISvcProduction.IsTest = isTest;
                    AuthAPISvcProduction.AddParameter("UserToken", authParam.UserToken);
                    AuthAPISvcProduction.AddParameter("ProductName", authParam.ProductName);
                    AuthAPISvcProduction.AddParameter("ProductReleaseVersion", "6.1");
                    AuthAPISvcProduction.AddParameter("ApplicationType", "Website");
                    AuthAPISvcProduction.AddParameter("ApplicationReleaseVersion", "6.1");
                    AuthAPISvcProduction.AddParameter("BuildArchitecture", "6.1");
                    AuthAPISvcProduction.AddParameter("OS", "6.1");
                    AuthAPISvcProduction.AddParameter("MFIVersion", "6.1");
                    AuthAPISvcProduction.AddParameter("SupervisorSecurity", authParam.SupervisorSecurity);
                    AuthAPISvcProduction.AddParameter("OperatorSecurity", authParam.OperatorSecurity);
                    try
                    {
                        AuthAPISvcProduction.Invoke("AuthenticateUser", true);
                    }
                    catch (System.Exception ex)
                    {
                        errString = ex.Message;
                    }
                    finally
                    {
                        AuthAPISvcProduction.PosInvoke();
                    }
                    // Same merging as the test branch: the exception message first, then the
                    // production caller's ErrorString.
                    errString = errString + AuthAPISvcProduction.ErrorString;
                    return AuthAPISvcProduction.ResultString;
                }
            }
        }

        /// <summary>
        /// Authenticates through the generated SOAP proxies instead of WebServiceAuth, then
        /// decrypts and parses the reply; returns true only when the parsed reply passes the token
        /// check, leaving response empty and filling the ref outputs from the reply.
        /// </summary>
        public static bool Login(bool isTest, String _userToken, String _supervisorSecurity, String _operatorSecurity, String _userTokenClear,
            ref String _serverSessionKey, ref String _supervisor, ref String _operator, ref String response)
        {
            try
            {
                string outputLog = "";

                //Clear Response
                String sResponse = string.Empty;


                if (isTest)
                {
                    // Each call builds a new proxy and header, so nothing here is shared across
                    // requests; only the proxy namespace differs between the two branches.
                    var Svc = new PKIWeb.AuthService.WebService();
                    var svcHeader = new PKIWeb.AuthService.SecuredWebServiceHeader();
                    svcHeader.UserToken = _userToken;
                    svcHeader.ProductName = "MobileReader";
                    svcHeader.SupervisorSecurity = _supervisorSecurity;
                    svcHeader.OperatorSecurity = _operatorSecurity;
                    Svc.SecuredWebServiceHeaderValue = svcHeader;
                    sResponse = Svc.AuthenticateUser();
                }
                else
                {
                    var Svc = new PKIWeb.AuthServiceMFG.WebService();
                    var svcHeader = new PKIWeb.AuthServiceMFG.SecuredWebServiceHeader();
                    svcHeader.UserToken = _userToken;
                    svcHeader.ProductName = "MobileReader";
                    svcHeader.SupervisorSecurity = _supervisorSecurity;
                    svcHeader.OperatorSecurity = _operatorSecurity;
                    Svc.SecuredWebServiceHeaderValue = svcHeader;
                    sResponse = Svc.AuthenticateUser();
                }

                //Clear Array strOutputArray
                String[] strOutputArray = new String[4];
                //Clear Array strOutputArray_Value
                String[] strOutputArray_Value = new String[6];

                //Clear return POST response
                response = "";

                // An error reply is detected before Decrypt because it is read as plain XML;
                // ExtractErrorXML's result is ignored, so false is returned even if it finds no
                // Description, in which case response stays empty.
                if (sResponse.Contains("Error:"))
                {
                    ExtractErrorXML(sResponse, ref response);
                    return false;
                }
                //Remark, no need to decode response as it is encrypted by CryptorEngine.Encrypt(retAuth_Rev, false);
                outputLog = CryptorEngine.Decrypt(sResponse, false);

                //Check Error
                if (outputLog.Contains("Error:"))
                {
                    // A reply that decrypts to text containing "Error:" is handled the same way as
                    // an unencrypted error.
                    ExtractErrorXML(outputLog, ref response);
                    return false;
                }

                //Read Respone XML
                XML xmlDoc1 = new PKIWeb.XML();

                bool bSuccess1;

                // The parse fills parallel name/value arrays; the loops below step by two, so with
                // four slots only indexes 0 and 2 are examined.
                bSuccess1 = xmlDoc1.ParseXMLString(outputLog, "AuthWebService", ref strOutputArray, ref strOutputArray_Value);

                if (bSuccess1)
                {
                    //Check UserToken = ""
                    for (int i = 0; i < strOutputArray.Length; i = i + 2)
                    {
                        // The first even-index name containing "UserToken" must carry a value
                        // equal to _userTokenClear; if no name matches, the check is skipped and
                        // login continues.
                        if (strOutputArray[i].Contains("UserToken"))
                        {
                            if (strOutputArray_Value[i] != _userTokenClear)
                            {
                                response = "Error:Internal server key and local key does not match";
                                return false;
                            }
                            break;
                        }
                    }

                    if (bSuccess1)
                    {
                        // Each output takes the value of the first even-index name containing its
                        // search text, so a longer name such as one ending in "Security" also
                        // matches; an output with no match keeps the caller's value.
                        for (int i = 0; i < strOutputArray.Length; i = i + 2)
                        {
                            // Extra Operator
                            if (strOutputArray[i].Contains("Operator"))
                            {
                                _operator = strOutputArray_Value[i];
                                break;
                            }
                        }
                        for (int i = 0; i < strOutputArray.Length; i = i + 2)
                        {
                            // Extra ServerSessionKey
                            if (strOutputArray[i].Contains("ServerSessionKey"))
                            {
                                _serverSessionKey = strOutputArray_Value[i];
                                break;
                            }
                        }
                        for (int i = 0; i < strOutputArray.Length; i = i + 2)
                        {
                            // Extra Supervisor
                            if (strOutputArray[i].Contains("Supervisor"))
                            {
                                _supervisor = strOutputArray_Value[i];
                                break;
                            }
                        }
                        return true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including one from the proxy call or Decrypt, is turned into an
                // "Error:" response and a false result.
                response = "Error:" + ex.Message;
                return false;
            }
            // Reached only when ParseXMLString reports failure.
            return false;
        }

        /// <summary>
        /// Same reply handling as Login, but the request is a form POST built here and sent by
        /// ProcessAuth; nothing in this method catches exceptions, so errors from Decrypt or
        /// parsing reach the caller.
        /// </summary>
        public static bool PostLogin(bool isTest, String _userToken, String _supervisorSecurity, String _operatorSecurity, String _userTokenClear,
            ref String _serverSessionKey, ref String _supervisor, ref String _operator, ref String strOutputLog)
        {
            //Response Output Log
            bool bSuccess = false;
            string postResponse = "";
            // Only slots 0 to 5 are set, and string.Concat treats the null slots as empty, giving
            // "supVar=<token>&suop=<operatorSecurity>&suop=<supervisorSecurity>" with the values
            // inserted as given.
            string[] strArrayAuth = new String[11];
            strArrayAuth[0] = "supVar=";
            strArrayAuth[1] = _userToken;
            strArrayAuth[2] = "&suop=";
            strArrayAuth[3] = _operatorSecurity;
            strArrayAuth[4] = "&suop=";
            strArrayAuth[5] = _supervisorSecurity;
            String retAuth_Rev = string.Concat(strArrayAuth);
            // The returned flag is overwritten by the parse result below; the text in postResponse
            // alone decides the path, since ProcessAuth also writes its failure text there.
            bSuccess = ProcessAuth(isTest, retAuth_Rev, ref postResponse);
            // Thirteen slots let the even-index loops check the names at 0, 2, up to 12.
            String[] strOutputArray = new String[13];
            String[] strOutputArray_Value = new String[13];
            string outputLog = "";

            if (postResponse.Contains("Error:"))
            {
                // strOutputLog is not cleared beforehand, so if no Description is found it keeps
                // the caller's value.
                ExtractErrorXML(postResponse, ref strOutputLog);
                return false;
            }
            //Remark, no need to decode response as it is encrypted by CryptorEngine.Encrypt(retAuth_Rev, false);
            outputLog = CryptorEngine.Decrypt(postResponse, false);
            //Check Error
            if (outputLog.Contains("Error:"))
            {
                ExtractErrorXML(outputLog, ref strOutputLog);
                return false;
            }
            XML xmlDoc1 = new PKIWeb.XML();
            bSuccess = xmlDoc1.ParseXMLString(outputLog, "AuthWebService", ref strOutputArray, ref strOutputArray_Value);

            if (bSuccess)
            {
                //Check UserToken = ""
                for (int i = 0; i < strOutputArray.Length; i = i + 2)
                {
                    if (strOutputArray[i].Contains("UserToken"))
                    {
                        if (strOutputArray_Value[i] != _userTokenClear)
                        {
                            strOutputLog = "Error:Internal server key and local key does not match";
                            return false;
                        }
                        break;
                    }
                }
                if (bSuccess)
                {
                    for (int i = 0; i < strOutputArray.Length; i = i + 2)
                    {
                        // Extra Operator
                        if (strOutputArray[i].Contains("Operator"))
                        {
                            _operator = strOutputArray_Value[i];
                            break;
                        }
                    }
                    for (int i = 0; i < strOutputArray.Length; i = i + 2)
                    {
                        // Extra ServerSessionKey
                        if (strOutputArray[i].Contains("ServerSessionKey"))
                        {
                            _serverSessionKey = strOutputArray_Value[i];
                            break;
                        }
                    }
                    for (int i = 0; i < strOutputArray.Length; i = i + 2)
                    {
                        // Extra Supervisor
                        if (strOutputArray[i].Contains("Supervisor"))
                        {
                            _supervisor = strOutputArray_Value[i];
                            break;
                        }
                    }
                    return true;
                }
            }
            // Reached only when parsing fails, so this returns false.
            return bSuccess;
        }

        /// <summary>
        /// Posts postData as a form body and returns true with the reply text; on a WebException it
        /// returns false with responseText holding either "uri : message" or, for an HTTP error
        /// status, the error body.
        /// </summary>
        private static bool ProcessAuth(bool IsTest, String postData, ref String responseText)
        {
            string outputLog = "";
            string uri = SiteGlobal.AuthServiceWebsite;

            // A configured AuthServiceWebsite overrides the environment choice; only when it is
            // null or empty does IsTest select AuthService or AuthService_Production.
            if (SiteGlobal.AuthServiceWebsite != "" && SiteGlobal.AuthServiceWebsite != null)
            {
                uri = SiteGlobal.AuthServiceWebsite;
            }
            else
            {
                if (IsTest)
                {
                    uri = SiteGlobal.AuthService;
                }
                else
                {
                    uri = SiteGlobal.AuthService_Production;
                }
            }

            try
            {

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                //Encoding Post Data
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                // ContentLength is the UTF-8 byte count, and StreamWriter writes UTF-8 without a
                // byte order mark by default, so the bytes written match this length.
                request.ContentLength = byteArray.Length;
                //Get Request Filter 
                using (StreamWriter requestWriter = new StreamWriter(request.GetRequestStream()))
                {
                    requestWriter.Write(postData);
                    requestWriter.Flush();
                }

                //Get Response Filter
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    outputLog = reader.ReadToEnd();
                    // Only the opening wrapper tag is removed; a closing tag, if present, stays in
                    // the text.
                    responseText = outputLog.Replace("<string xmlns=\"http://authservice.example/\">", "");
                    return true;
                }
            }
            catch (System.Net.WebException ex)
            {
                // The uri is placed in front of the message so a failure without a readable body
                // still shows where the request went; exceptions other than WebException are not
                // caught here.
                responseText = uri + " : " + ex.Message;

                // ProtocolError means the server answered with an HTTP error status, so its body
                // replaces the uri and message text and can reach the callers' "Error:" handling.
                if (ex.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    using (Stream stream = ex.Response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        outputLog = reader.ReadToEnd();
                        responseText = outputLog.Replace("<string xmlns=\"http://authservice.example/\">", "");
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Parses strXML under a "Results" node into ten-slot arrays and sets _response to the
        /// first even-index Description value plus a fixed suffix; example: a Description of
        /// "Invalid" gives "Invalid key in UserToken doesn't match". Returns the parse result,
        /// which Login and PostLogin ignore.
        /// </summary>
        private static bool ExtractErrorXML(String strXML, ref String _response)
        {
            //Declare variable
            String[] strOutputAPIArray = new String[10];
            String[] strOutputAPIArray_Value = new String[10];

            //Read Respone XML
            XML xmlDoc1 = new PKIWeb.XML();
            bool bSuccess1 = xmlDoc1.ParseXMLString(strXML, "Results", ref strOutputAPIArray, ref strOutputAPIArray_Value);

            if (bSuccess1)
            {
                for (int i = 0; i < strOutputAPIArray.Length; i = i + 2)
                {
                    if (strOutputAPIArray[i].Contains("Description"))
                    {
                        _response = strOutputAPIArray_Value[i] + " key in UserToken doesn't match";
                        break;
                    }

                }
            }
            //return the val 
            return bSuccess1;
        }
    }
}
