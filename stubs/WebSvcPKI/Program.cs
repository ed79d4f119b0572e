// Stand-in for the authentication and PKI web services that PKIWeb calls: starts StandInServer
// on the localhost prefix and with the shared key given as arguments.
using System;
using System.Threading;

namespace WebSvcPKI
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: WebSvcPKI.exe <prefix, e.g. http://localhost:8080/> <shared key, 16 or 24 characters>");
                return 2;
            }
            StandInServer server = new StandInServer(args[0], args[1], AppDomain.CurrentDomain.BaseDirectory);
            server.Start();
            Console.WriteLine("WebSvcPKI stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
