/*
 * Checks StringHelper's hex handling: reading hex text into bytes, splitting it into two-digit
 * pairs, and writing bytes and characters as hex. It also checks the exceptions thrown on bad
 * input.
 */
using System;
using Xunit;

namespace PKIWeb.Tests
{
    public class StringHelperTests
    {
        private StringHelper helper = new StringHelper();

        [Fact]
        public void HexTextIsFilteredPairedAndConverted()
        {
            // Non-hex characters are dropped and a lone last digit is lost, so "0A-1b:c" gives
            // only 0x0A and 0x1B.
            Assert.Equal(new byte[] { 0x0A, 0x1B }, helper.GetBytes("0A-1b:c"));
            Assert.Equal("0a, 1b", helper.ParseHexWithComma("0a1b"));
            // Decimal numbers become uppercase two-digit hex, 10 to "0A" and 255 to "FF", and the
            // blank entry is skipped.
            Assert.Equal("0A, FF", helper.CleanStringArray("10, ,255"));
            Assert.Equal("0F", helper.Formatx2("f"));
            Assert.Equal(0x3A, helper.ConvertHexToByte("3A"));
            Assert.Throws<ArgumentException>(() => helper.ConvertHexToByte("123"));
            Assert.Throws<FormatException>(() => helper.CleanStringArray("10, x"));
        }

        [Fact]
        public void StringToArraySplitsIntoPairs()
        {
            String[] pairs = new String[0];
            Assert.True(helper.StringToArray("0A1BC", ref pairs));
            Assert.Equal(new[] { "0A", "1B" }, pairs);
            pairs = new String[0];
            Assert.True(helper.StringToArray("7", ref pairs));
            // A single digit "7" comes back as "07" in a two-slot array whose second slot stays
            // null.
            Assert.Equal(new[] { "07", null }, pairs);
            Assert.Equal("0A1B", helper.ArrayToString(new[] { "0A", "1B" }));
        }

        [Fact]
        public void BytesBecomeTwoDigitHex()
        {
            String hex = "FF";
            Assert.True(helper.getHexStringFromBytes(new byte[] { 0x01, 0xAB }, ref hex));
            // The hex is appended to the value already in the ref string, so "FF" becomes
            // "FF01AB".
            Assert.Equal("FF01AB", hex);
            Assert.False(helper.getHexStringFromBytes(null, ref hex));

            String[] arrayHex = new String[3];
            Assert.True(helper.ArrayByteToArrayHex(new byte[] { 0x01, 0xAB, 0x10 }, ref arrayHex));
            Assert.Equal(new[] { "01", "AB", "10" }, arrayHex);
        }

        [Fact]
        public void TextBecomesUnpaddedHex()
        {
            // No leading zero is added, so '\n' gives "A" and the whole result is "41A".
            Assert.Equal("41A", helper.ConvertStringToHexString("A\n"));
            Assert.Equal("41A", StringHelper.ASCIItoHex("A\n"));
            Assert.Matches("^[0-9A-F]+$", StringHelper.getUTCDateString());
        }
    }
}
