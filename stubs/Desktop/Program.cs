// Stand-in for the Desktop program: serves the bridge at OEOutlookUri until its process is stopped.
using System;
using System.IO;
using System.Threading;

namespace TALDAREN.Ui.Office.AddIns.Desktop
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the store folder (else the DesktopStore variable), then the data file (else
        /// desktop-data.xml beside the program).
        /// </summary>
        public static int Main(string[] args)
        {
            string address = Environment.GetEnvironmentVariable(OutlookBridgeConstants.URIENV);
            string store = (args.Length > 0) ? args[0] : Environment.GetEnvironmentVariable("DesktopStore");
            string data = (args.Length > 1) ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "desktop-data.xml");
            if (string.IsNullOrEmpty(address) || string.IsNullOrEmpty(store))
            {
                Console.Error.WriteLine("Set {0} to the address to serve, and name the store folder (argument or DesktopStore).", OutlookBridgeConstants.URIENV);
                return 2;
            }
            DesktopService.Host(new DesktopService(data, store), address);
            Console.WriteLine("The Desktop is serving at {0}, filing into {1}", address, store);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    } // class Program
} // namespace TALDAREN.Ui.Office.AddIns.Desktop
