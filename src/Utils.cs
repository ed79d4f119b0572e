using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Web;
using System.Web.Services;
using System.Net;

namespace PKIWeb
{
    public class Utils
    {
        public Utils()
        {

        }

        /// <summary>
        /// Gives a copy without xmlns attributes and with every element and attribute named by its
        /// local name, so elements can be found by local name; a parse failure is rethrown as
        /// XmlException with the text "Response: " appended to the message.
        /// </summary>
        public static XDocument RemoveNamespaces(XDocument oldXml)
        {
            try
            {
                XDocument newXml = XDocument.Parse(oldXml.ToString());
                foreach (XElement element in newXml.Descendants())
                {
                    element.ReplaceAttributes(element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new XAttribute(a.Name.LocalName, a.Value)).ToList());
                    element.Name = element.Name.LocalName;
                }
                return newXml;
            }
            catch (XmlException ex)
            {
                throw new XmlException(ex.Message + "Response: ");
            }
        }
        /// <summary>
        /// Removes all namespaces from the source string
        /// </summary>
        /// <param name="oldXml"></param>
        /// <returns></returns>
        /// <exception cref="System.Xml.XmlException"></exception>
        public static XDocument RemoveNamespaces(string oldXml)
        {
            return RemoveNamespaces(XDocument.Parse(oldXml));
        }
        public static string UnescapeString(string escapedString)
        {
            // Turns HTML entities back into characters, e.g. "&lt;a&gt;" becomes "<a>".
            return WebUtility.HtmlDecode(escapedString);       // WP doesn't support HttpUtility
        }

    }

}
