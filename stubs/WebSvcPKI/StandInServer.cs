// Stand-in for the authentication and PKI web services that PKIWeb calls, which cannot be had
// here: a small HttpListener server for localhost. It answers SOAP AuthenticateUser (fields in the
// SecuredWebServiceHeader or as body parameters) and the form POST sign-in from users.txt, and
// SOAP DeviceClientCerts from the sample certificates in certs/<serial>/; anything else is a fault.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using PKIWeb;

namespace WebSvcPKI
{
    public class StandInServer
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        private HttpListener listener = new HttpListener();

        private String dataFolder;

        /// <summary>
        /// prefix is the localhost address to listen on, e.g. "http://localhost:8080/"; key is the
        /// shared Triple DES key, which CryptorEngine reads from SiteGlobal.
        /// </summary>
        public StandInServer(String prefix, String key, String dataFolder)
        {
            SiteGlobal.IDTechSecurityKey = key;
            this.dataFolder = dataFolder;
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            String body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            if ((context.Request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
            {
                // supVar=token&suop=operator security&suop=supervisor security; the reply is the text alone.
                String[] values = body.Split('&').Select(f => WebUtility.UrlDecode(f.Substring(f.IndexOf('=') + 1))).ToArray();
                if (values.Length != 3)
                {
                    Reply(context, 400, "text/plain", "Error: supVar and two suop fields expected");
                    return;
                }
                Reply(context, 200, "text/plain", Authenticate(values[0], values[2], values[1]));
                return;
            }

            XDocument doc;
            try
            {
                doc = XDocument.Parse(body);
            }
            catch (Exception)
            {
                Fault(context, "The request is not a SOAP envelope.");
                return;
            }
            XElement call = doc.Descendants(Soap + "Body").Elements().FirstOrDefault();
            if (call != null && call.Name.LocalName == "AuthenticateUser")
            {
                SoapReply(context, call, Authenticate(Field(doc, "UserToken"), Field(doc, "SupervisorSecurity"), Field(doc, "OperatorSecurity")));
            }
            else if (call != null && call.Name.LocalName == "DeviceClientCerts")
            {
                SoapReply(context, call, ClientCerts(Field(doc, "DeviceSerialNumber")));
            }
            else
            {
                Fault(context, "Server did not recognize the method " + (call == null ? "" : call.Name.LocalName) + ".");
            }
        }

        /// <summary>
        /// The first element of that name anywhere in the envelope, header or body.
        /// </summary>
        private static String Field(XDocument doc, String name)
        {
            XElement field = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == name);
            return field == null ? null : field.Value;
        }

        private String Authenticate(String userToken, String supervisorSecurity, String operatorSecurity)
        {
            String clearToken;
            try
            {
                clearToken = CryptorEngine.Decrypt(userToken ?? "", false);
            }
            catch (Exception)
            {
                return Refusal("the user token does not decrypt with the shared key", "UserToken");
            }
            String[] user = File.ReadAllLines(Path.Combine(dataFolder, "users.txt"))
                .Select(line => line.Split(','))
                .FirstOrDefault(fields => fields.Length == 5 && fields[0] == clearToken);
            if (user == null)
            {
                return Refusal("unknown user token", "UserToken");
            }
            if (user[1] != supervisorSecurity)
            {
                return Refusal("wrong supervisor security", "Supervisor");
            }
            if (user[2] != operatorSecurity)
            {
                return Refusal("wrong operator security", "Operator");
            }

            byte[] sessionKey = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(sessionKey);
            }
            XElement reply = new XElement("AuthWebService",
                new XElement("UserToken", clearToken),
                new XElement("ServerSessionKey", IDTechSDK.Common.getHexStringFromBytes(sessionKey)),
                new XElement("Supervisor", user[3]),
                new XElement("Operator", user[4]));
            return CryptorEngine.Encrypt(reply.ToString(SaveOptions.DisableFormatting), false);
        }

        private static String Refusal(String reason, String description)
        {
            return new XElement("Results",
                new XElement("Result", "Error: " + reason),
                new XElement("Description", description)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// &lt;sstatus&gt; with an element a certificate on file for the device: its file name, and
        /// the base64 of its PEM file.
        /// </summary>
        private String ClientCerts(String serialNumber)
        {
            String certs = Path.Combine(dataFolder, "certs");
            if (!Directory.GetDirectories(certs).Select(Path.GetFileName).Contains(serialNumber))
            {
                return "ERROR No client certificates on file for device " + serialNumber;
            }
            return new XElement("sstatus",
                Directory.GetFiles(Path.Combine(certs, serialNumber), "*.pem").OrderBy(f => f).Select(f => new XElement(
                    Path.GetFileNameWithoutExtension(f),
                    String.Concat(File.ReadAllLines(f).Where(line => !line.StartsWith("-----")))))).ToString(SaveOptions.DisableFormatting);
        }

        private static void SoapReply(HttpListenerContext context, XElement call, String result)
        {
            XNamespace ns = call.Name.Namespace;
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body",
                    new XElement(ns + (call.Name.LocalName + "Response"),
                        new XElement(ns + (call.Name.LocalName + "Result"), result))));
            Reply(context, 200, "text/xml; charset=utf-8", envelope.ToString(SaveOptions.DisableFormatting));
        }

        private static void Fault(HttpListenerContext context, String message)
        {
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body",
                    new XElement(Soap + "Fault",
                        new XElement("faultcode", "soap:Client"),
                        new XElement("faultstring", message))));
            Reply(context, 500, "text/xml; charset=utf-8", envelope.ToString(SaveOptions.DisableFormatting));
        }

        private static void Reply(HttpListenerContext context, int status, String contentType, String text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
