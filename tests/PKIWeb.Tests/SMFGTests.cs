/*
 * Checks SMFG.DeviceClientCerts, which fills certificate names and Base64 values into ref arrays,
 * returns a RETURN_CODE and puts error text in a ref response. StandIn.Start runs in the
 * constructor before each test, but it starts a local server and points the SiteGlobal service
 * addresses at it only on its first call. A known serial succeeds, an unknown one gives FAIL, and
 * an unreachable CaSigning address gives ERR_EXCEPTION.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace PKIWeb.Tests
{
    /// <summary>
    /// Device client certificates against the stand-in, whose certs/SN0001 holds two.
    /// </summary>
    public class SMFGTests
    {
        private String[] certlist = null;
        private String[] certvalue = null;
        private String response = "";

        public SMFGTests()
        {
            StandIn.Start();
        }

        [Fact]
        public void TheDevicesCertificatesComeWithTheirNames()
        {
            Assert.Equal(IDTechSDK.RETURN_CODE.SUCCESS, SMFG.DeviceClientCerts("SN0001", ref certlist, ref certvalue, ref response));
            // Each name is followed by a "#text" entry, and certvalue runs in step with certlist,
            // so index 2 holds the TLSClient certificate.
            Assert.Equal(new[] { "DataSigning", "#text", "TLSClient", "#text" }, certlist);
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certvalue[2]));
            Assert.Equal("CN=SN0001 TLSClient", cert.Subject);
            Assert.Equal("", response);
        }

        [Fact]
        public void AnUnknownSerialFails()
        {
            Assert.Equal(IDTechSDK.RETURN_CODE.FAIL, SMFG.DeviceClientCerts("SN9999", ref certlist, ref certvalue, ref response));
            Assert.StartsWith("ERROR ", response);
            Assert.Contains("SN9999", response);
        }

        [Fact]
        public void AServiceThatCannotBeReachedIsAnException()
        {
            String address = SiteGlobal.WebSvcURI_CaSigning;
            try
            {
                // FreePort gives a port with no listener, so the call cannot connect. The finally
                // block restores the shared address for the other tests.
                SiteGlobal.WebSvcURI_CaSigning = "http://localhost:" + StandIn.FreePort() + "/WebSvcPKI/CaSigning.svc";
                Assert.Equal(IDTechSDK.RETURN_CODE.ERR_EXCEPTION, SMFG.DeviceClientCerts("SN0001", ref certlist, ref certvalue, ref response));
                Assert.StartsWith("ERROR ", response);
            }
            finally
            {
                SiteGlobal.WebSvcURI_CaSigning = address;
            }
        }
    }
}
