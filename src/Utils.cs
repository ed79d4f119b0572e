using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Web;
using System.Web.Services;
using System.Text.RegularExpressions;
using System.Net;

namespace PKIWeb
{
    public class Utils
    {
        public Utils()
        {

        }

        /// <summary>
        /// Drops every xmlns attribute by text matching so elements can be found by local name; a
        /// parse failure is rethrown as XmlException with the text "Response: " appended to the
        /// message.
        /// </summary>
        public static XDocument RemoveNamespaces(XDocument oldXml)
        {
            try
            {
                return XDocument.Parse(Regex.Replace(oldXml.ToString(), @"(xmlns:?[^=]*=[""][^""]*[""])", "", RegexOptions.IgnoreCase));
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
