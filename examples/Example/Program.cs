using System;
using PKIWeb;

namespace Example
{
    /// <summary>
    /// Signs in each way once and fetches a device's client certificates from the stand-in
    /// stubs/WebSvcPKI, printing what came back.
    /// The user and the device are the first ones of the stand-in's users.txt and certs/.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Both the base address and the shared key are needed; any other count of arguments
            // prints the usage and exits with 2.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example.exe <stand-in address, e.g. http://localhost:8080/> <shared key>");
                return 2;
            }
            // SiteGlobal is set before AuthAPI is first touched: AuthAPI reads its addresses once.
            String address = args[0].TrimEnd('/') + "/WebSvcPKI/";
            SiteGlobal.IDTechSecurityKey = args[1];
            SiteGlobal.WebSvcURI_Auth = address + "Authentication.svc";
            SiteGlobal.WebSvcURI_Auth_P = address + "Authentication.svc";
            SiteGlobal.AuthServiceWebsite = address;
            SiteGlobal.AuthService = address + "Authentication.aspx";
            SiteGlobal.AuthService_Production = address + "Authentication.aspx";
            SiteGlobal.WebSvcURI_CaSigning = address + "CaSigning.svc";

            String cipher = CryptorEngine.Encrypt("hello device", false);
            Console.WriteLine("Encrypt: " + cipher + "  Decrypt: " + CryptorEngine.Decrypt(cipher, false));
            Console.WriteLine("StringHelper.ParseHexWithComma(\"0a1bff\"): " + new StringHelper().ParseHexWithComma("0a1bff"));

            // Login receives the encrypted token and the clear one side by side; the tests show
            // that a clear token differing from the encrypted one is refused.
            String userToken = CryptorEngine.Encrypt("USERTOKEN-0001", false);
            // true signs in with the test settings and false with the production ones, so each way
            // is tried once.
            foreach (bool isTest in new bool[] { true, false })
            {
                String sessionKey = "", supervisor = "", op = "", response = "";
                bool ok = AuthAPI.Login(isTest, userToken, "SUP-1234", "OP-5678", "USERTOKEN-0001", ref sessionKey, ref supervisor, ref op, ref response);
                Console.WriteLine("Login (" + (isTest ? "test" : "production") + "): " + ok + ", session key " + sessionKey + ", " + supervisor + ", " + op + " " + response);
            }
            {
                String sessionKey = "", supervisor = "", op = "", response = "";
                bool ok = AuthAPI.PostLogin(true, userToken, "SUP-1234", "OP-5678", "USERTOKEN-0001", ref sessionKey, ref supervisor, ref op, ref response);
                Console.WriteLine("PostLogin: " + ok + ", session key " + sessionKey + ", " + supervisor + ", " + op + " " + response);
            }

            WebParamAuth authParam = new WebParamAuth();
            authParam.UserToken = userToken;
            authParam.SupervisorSecurity = "SUP-1234";
            authParam.OperatorSecurity = "OP-5678";
            String errString = "";
            String result = AuthAPI.AuthenticateUser(authParam, true, ref errString);
            Console.WriteLine("AuthenticateUser: " + CryptorEngine.Decrypt(result, false) + errString);

            String[] certlist = null, certvalue = null;
            String certResponse = "";
            IDTechSDK.RETURN_CODE retc = SMFG.DeviceClientCerts("SN0001", ref certlist, ref certvalue, ref certResponse);
            Console.WriteLine("DeviceClientCerts: " + retc + certResponse);
            // Steps by two so only the even indexes are visited, which is where the names fall in
            // the layout of XML.ParseXMLString. Substring(0, 40) needs every printed value to hold
            // at least 40 characters.
            for (int i = 0; i < certlist.Length; i = i + 2)
            {
                Console.WriteLine("  " + certlist[i] + ": " + certvalue[i].Substring(0, 40) + "...");
            }
            return 0;
        }
    }
}
