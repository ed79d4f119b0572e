using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace PKIWeb
{
    /// <summary>
    /// Dynamic SOAP 1.1 caller of the authentication web service: PreInvoke, AddParameter for each
    /// value, Invoke, then PosInvoke; the reply stands in ResultString, a SOAP fault in ErrorString.
    /// </summary>
    public class WebServiceAuth
    {
        private const String ServiceNamespace = "http://authservice.example/";

        private String url;

        private List<KeyValuePair<String, String>> parameters = new List<KeyValuePair<String, String>>();

        public WebServiceAuth(String url)
        {
            this.url = url;
        }

        public bool IsTest
        {
            get;
            set;
        }
        public String ErrorString
        {
            get;
            private set;
        }
        public String ResultString
        {
            get;
            private set;
        }

        /// <summary>
        /// Clears the parameters and the results of the last call.
        /// </summary>
        public void PreInvoke()
        {
            parameters.Clear();
            ErrorString = "";
            ResultString = "";
        }

        public void AddParameter(String name, String value)
        {
            parameters.Add(new KeyValuePair<String, String>(name, value));
        }

        /// <summary>
        /// Posts the method with one child element a parameter, XML-escaping the values when encode
        /// is true. A failure to reach the service is thrown to the caller.
        /// </summary>
        public void Invoke(String methodName, bool encode)
        {
            StringBuilder envelope = new StringBuilder();
            envelope.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            envelope.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>");
            envelope.Append("<" + methodName + " xmlns=\"" + ServiceNamespace + "\">");
            foreach (KeyValuePair<String, String> parameter in parameters)
            {
                String value = encode ? SecurityElement.Escape(parameter.Value ?? "") : parameter.Value;
                envelope.Append("<" + parameter.Key + ">" + value + "</" + parameter.Key + ">");
            }
            envelope.Append("</" + methodName + "></soap:Body></soap:Envelope>");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"" + ServiceNamespace + methodName + "\"");
            byte[] data = Encoding.UTF8.GetBytes(envelope.ToString());
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            String reply;
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    reply = reader.ReadToEnd();
                }
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.ProtocolError)
            {
                // A SOAP fault comes back with status 500.
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    reply = reader.ReadToEnd();
                }
            }

            XDocument doc = XDocument.Parse(reply);
            XElement result = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == methodName + "Result");
            XElement fault = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "faultstring");
            if (result != null)
            {
                ResultString = result.Value;
            }
            if (fault != null)
            {
                ErrorString = fault.Value;
            }
        }

        /// <summary>
        /// Ends the call by clearing its parameters; the results stay until the next PreInvoke.
        /// </summary>
        public void PosInvoke()
        {
            parameters.Clear();
        }
    }
}
