// Stand-in for the host program's SDK (Configurer.CommonObjects), which its plug-ins build against.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.Interfaces
{
    public interface ICommunication
    {
        bool Visible { get; }
        bool CanSearchDevice { get; }
        bool CanReplaceCommunication { get; }
        IEnumerable<CommunicationChannel> Channels { get; }
        string Title { get; }
        string ProtocolName { get; }
        ContentControl ScanContentControl { get; }
        ContentControl PortContentControl { get; }
        ContentControl FindDeviceContentControl { get; }
        ContentControl CommonProtocolView { get; }
        ContentControl ReplaceCommunicationView { get; }
        bool IsNetworkScanAvailable { get; }
        bool IsNetworkFindAvailable { get; }
        List<Type> KnownTypes { get; }
        IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; }
        Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken);
        Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken);
        void RefreshConfigurations(IEnumerable<ICommunication> communications);
        void CleanUp();
        Task<Device> ReadConfiguration(IDeviceConfiguration configuration);
        IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel, Bitmap onlineImage = null, Bitmap offlineImage = null, string channelName = "");
        CommunicationChannel GetChannel(IDeviceCommunication communication);
        string GetChannelName(IDeviceCommunication communication);
    }

    public interface IDeviceCommunication
    {
        IDictionary<string, IDeviceService> GetServices();
    }

    public interface IDeviceService
    {
    }

    public interface ICommunicationRequiredService : IDeviceService
    {
        DeviceLoader Loader { get; }
    }
}

namespace Configurer.CommonObjects.CommunicationClasses
{
    public abstract class CommunicationChannel
    {
    }

    public class SerialPortChannel : CommunicationChannel
    {
        public string PortName { get; set; }

        public static IEnumerable<SerialPortChannel> GetSerialPortChannels(int maxCount) =>
            SerialPort.GetPortNames().Take(maxCount).Select(name => new SerialPortChannel { PortName = name }).ToList();
    }

    public class ScanNetworkAsyncProgress
    {
        public ScanNetworkAsyncProgress(Device device) => Device = device;

        public Device Device { get; }
    }

    public abstract class DeviceCommunicationSettings
    {
    }

    public class SerialPortDeviceCommunicationSettings : DeviceCommunicationSettings
    {
        public string SerialPort { get; set; }
    }

    public class DeviceLoader
    {
        public DeviceCommunicationSettings CommunicationSettings { get; set; }
    }

    public class DeviceOfflineCommunication : IDeviceCommunication
    {
        public string Version { get; set; }
        public string AdditionalInfo { get; set; }
        public IDictionary<string, IDeviceService> PossibleDeviceServices { get; set; } = new Dictionary<string, IDeviceService>();

        public IDictionary<string, IDeviceService> GetServices() => PossibleDeviceServices;
    }
}

namespace Configurer.CommonObjects.ConfigurationClasses
{
    public interface IDeviceConfiguration
    {
        string Name { get; }
        string Category { get; }
    }
}

namespace Configurer.CommonObjects.ProjectClasses
{
    public class Device
    {
        public string Name { get; set; }
        public string Protocol { get; set; }
        public string Category { get; set; }
        public IDeviceCommunication Communication { get; set; }
    }
}
