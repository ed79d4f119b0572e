using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace PKIWeb
{
    public class XML
    {
        public XML()
        {

        }

        /// <summary>
        /// Finds the first element called node (with or without angle brackets) and gives one slot
        /// for each node below it in document order: an element's tag or "#text" in names, its inner
        /// text in values, so the element names of a flat reply fall on even indexes. Text that is
        /// not XML, or no such element, gives false and leaves both arrays as they were.
        /// </summary>
        public bool ParseXMLString(string xml, string node, ref string[] names, ref string[] values)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(xml);
            }
            catch (XmlException)
            {
                return false;
            }

            string nodeName = node.Trim('<', '>');
            XElement element = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == nodeName);
            if (element == null)
            {
                return false;
            }

            XNode[] nodes = element.DescendantNodes().Where(n => n is XElement || n is XText).ToArray();
            Array.Resize(ref names, nodes.Length);
            Array.Resize(ref values, nodes.Length);
            for (int i = 0; i < nodes.Length; i++)
            {
                XElement child = nodes[i] as XElement;
                names[i] = child != null ? child.Name.LocalName : "#text";
                values[i] = child != null ? child.Value : ((XText)nodes[i]).Value;
            }
            return true;
        }
    }
}
