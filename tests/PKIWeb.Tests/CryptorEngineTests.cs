/*
 * Checks that CryptorEngine round trips text with and without hashing. It checks that EncryptHEX
 * yields the same cipher bytes as Encrypt, written as hex digits. It also checks that Decrypt
 * recovers a Base64 cipher whose '+' signs became spaces and whose '=' padding was cut. Each test
 * runs with SiteGlobal.IDTechSecurityKey set to StandIn.Key.
 */
using System;
using System.Linq;
using Xunit;

namespace PKIWeb.Tests
{
    public class CryptorEngineTests
    {
        public CryptorEngineTests()
        {
            // xUnit builds a new instance for every test, so the shared key is set again before
            // each one.
            SiteGlobal.IDTechSecurityKey = StandIn.Key;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EncryptThenDecryptGivesTheTextBack(bool useHashing)
        {
            String cipher = CryptorEngine.Encrypt("device 1234 <&>", useHashing);
            Assert.NotEqual("device 1234 <&>", cipher);
            Assert.Equal("device 1234 <&>", CryptorEngine.Decrypt(cipher, useHashing));
        }

        [Fact]
        public void EncryptHexIsTheSameCipherAsHexDigits()
        {
            String hex = CryptorEngine.EncryptHEX("device 1234", false);
            byte[] bytes = new StringHelper().GetBytes(hex);
            Assert.Equal(CryptorEngine.Encrypt("device 1234", false), Convert.ToBase64String(bytes));
            Assert.Equal("device 1234", CryptorEngine.Decrypt(Convert.ToBase64String(bytes), false));
        }

        [Fact]
        public void DecryptRestoresPlusSignsAndPaddingLostInAFormPost()
        {
            // A form POST turns '+' into a space; Decrypt trims the ends, so the '+' is taken inside.
            String text = Enumerable.Range(0, 500).Select(i => "text " + i).First(t =>
            {
                // Padding is trimmed first, so only a '+' strictly inside the cipher counts. The
                // first of "text 0" to "text 499" that meets this is used.
                String c = CryptorEngine.Encrypt(t, false).TrimEnd('=');
                return c.Contains("+") && c[0] != '+' && c[c.Length - 1] != '+';
            });
            String posted = CryptorEngine.Encrypt(text, false).Replace("+", " ").TrimEnd('=');
            Assert.Equal(text, CryptorEngine.Decrypt(posted, false));
        }
    }
}
