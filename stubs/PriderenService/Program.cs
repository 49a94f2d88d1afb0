// Stands in for the remote Prideren web service that the plug-in talks to (its REST API and its /plugin/ pages).
// Start: mono PriderenService.exe PORT  -> listens on http://127.0.0.1:PORT/ until the process is ended.
using System;
using System.Net;
using System.Threading;

namespace PriderenService
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: PriderenService.exe PORT");
                return 2;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var service = new Service();
            Console.WriteLine($"PriderenService listening on http://127.0.0.1:{port}/");
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => service.Handle(context));
            }
        }
    }
}
