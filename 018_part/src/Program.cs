using System;
using System.ServiceModel;
using System.Threading;

namespace peer
{
    static class Program
    {
        // Hosts the peer service for a Studio process on this machine: peer.exe [address].
        // It runs until the service exits (ExitPeer, or the host set by SetHostId ends).
        static void Main(string[] args)
        {
            var address = new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:8733/peer");
            var host = new ServiceHost(new WebService(), address);
            host.AddServiceEndpoint(typeof(IWebService), new BasicHttpBinding(), "");
            host.Open();
            Console.WriteLine("peer service on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
