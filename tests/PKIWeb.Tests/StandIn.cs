using System;
using System.Net;
using System.Net.Sockets;
using PKIWeb;
using WebSvcPKI;
using Xunit;

// SiteGlobal and AuthAPI are process-wide, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PKIWeb.Tests
{
    /// <summary>
    /// Starts the stand-in server once for the whole run and points SiteGlobal at it, before
    /// AuthAPI is first touched.
    /// </summary>
    public static class StandIn
    {
        public const String Key = "PKIWeb-SharedKey-24char!";

        private static String address;

        /// <summary>
        /// Gives the stand-in's address, starting it on the first call.
        /// </summary>
        public static String Start()
        {
            if (address == null)
            {
                String prefix = "http://localhost:" + FreePort() + "/";
                new StandInServer(prefix, Key, AppDomain.CurrentDomain.BaseDirectory).Start();
                address = prefix + "WebSvcPKI/";
                SiteGlobal.WebSvcURI_Auth = address + "Authentication.svc";
                SiteGlobal.WebSvcURI_Auth_P = address + "Authentication.svc";
                SiteGlobal.AuthServiceWebsite = address + "Authentication.aspx";
                SiteGlobal.AuthService = address + "Authentication.aspx";
                SiteGlobal.AuthService_Production = address + "Authentication.aspx";
                SiteGlobal.WebSvcURI_CaSigning = address + "CaSigning.svc";
            }
            return address;
        }

        /// <summary>
        /// A localhost port that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
