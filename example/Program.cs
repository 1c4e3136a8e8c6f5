using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using System.Windows;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using RenroRel;

namespace Example
{
    /// The host's part: composes the plug-in with MEF and scans the first channel.
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            new Application();
            var communication = new CompositionContainer(new AssemblyCatalog(typeof(MainCommunication).Assembly)).GetExportedValue<ICommunication>();
            Console.WriteLine(string.Join("\n", communication.DeviceConfigurations.Select(configuration => configuration.Category + "/" + configuration.Name)));
            var channels = communication.Channels.ToList();
            Console.WriteLine("Channels: " + string.Join(", ", channels.OfType<SerialPortChannel>().Select(channel => channel.PortName)));
            if (channels.Count > 0)
            {
                foreach (var device in communication.ScanNetworkAsync(channels[0], "", new Progress<ScanNetworkAsyncProgress>(), CancellationToken.None).Result)
                {
                    Console.WriteLine("Found " + device.Name);
                }
            }
        }
    }
}
