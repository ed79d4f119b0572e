/*
 * Checks that Utils.RemoveNamespaces, given a string or an XDocument, strips default and prefixed
 * namespaces so that Descendants and Attribute find nodes by local name. It also checks that
 * UnescapeString turns XML entities back into characters.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PKIWeb.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void NamespacesAreRemovedSoElementsAreFoundByName()
        {
            String xml = "<Results xmlns=\"http://authservice.example/\"><Result>ok</Result></Results>";
            Assert.Equal("ok", Utils.RemoveNamespaces(xml).Descendants("Result").Single().Value);
            Assert.Equal("ok", Utils.RemoveNamespaces(XDocument.Parse(xml)).Descendants("Result").Single().Value);
        }

        [Fact]
        public void PrefixedElementsOfASoapEnvelopeAreFoundByName()
        {
            String xml = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<r:Reply xmlns:r=\"http://authservice.example/\" r:id=\"1\"><Result>ok</Result></r:Reply></soap:Body></soap:Envelope>";
            // The r: prefix is removed from both the element and its attribute, so Reply and id
            // match by local name.
            XElement reply = Utils.RemoveNamespaces(xml).Descendants("Reply").Single();
            Assert.Equal("ok", reply.Value);
            Assert.Equal("1", reply.Attribute("id").Value);
        }

        [Fact]
        public void EntitiesAreUnescaped()
        {
            Assert.Equal("<a & \"b\">", Utils.UnescapeString("&lt;a &amp; &quot;b&quot;&gt;"));
        }
    }
}
