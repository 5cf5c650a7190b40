using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Mono.Unix;
using Mono.Unix.Native;

namespace ReportServiceHost
{
    /// <summary>
    /// Hosts ixnoRiaReportService in place of IIS: serves it over basicHttpBinding, with its metadata
    /// (?wsdl), at the address given as the first argument, until SIGTERM or Ctrl+C.
    /// </summary>
    public static class Program
    {
        public const string DefaultAddress = "http://127.0.0.1:19200/ReportService";

        public static ServiceHost Open(string address)
        {
            ServiceHost host = new ServiceHost(typeof(ReportService.ixnoRiaReportService), new Uri(address));
            host.AddServiceEndpoint(typeof(ReportService.IvCountReportService), new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact }, "");
            host.Description.Behaviors.Add(new ServiceMetadataBehavior { HttpGetEnabled = true });
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(args.Length > 0 ? args[0] : DefaultAddress);
            Console.WriteLine("ReportService listens at {0} (metadata: {0}?wsdl); SIGTERM or Ctrl+C stops it.", host.BaseAddresses[0]);
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) });
            host.Close();
            Console.WriteLine("ReportService stopped.");
        }
    }
}
