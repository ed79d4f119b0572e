using System;
using System.Linq;
using System.Xml;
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
        public void AParseFailureIsRethrownWithTheResponseNote()
        {
            XDocument prefixed = XDocument.Parse("<s:a xmlns:s=\"http://s.example/\" />");
            XmlException ex = Assert.Throws<XmlException>(() => Utils.RemoveNamespaces(prefixed));
            Assert.EndsWith("Response: ", ex.Message);
        }

        [Fact]
        public void EntitiesAreUnescaped()
        {
            Assert.Equal("<a & \"b\">", Utils.UnescapeString("&lt;a &amp; &quot;b&quot;&gt;"));
        }
    }
}
