using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using OwenioNet;
using RenroRel.ApplicationLayer.Services;
using RenroRel.InfrastructureLayer.Repositories;
using RenroRel.InfrastructureLayer.Services;
using Xunit;

namespace RenroRel.Tests
{
    /// Joined as MainCommunication joins them: it needs the WPF runtime.
    public class MainCommunicationTests
    {
        private static readonly SerialPortChannel Channel = new() { PortName = "TEST" };
        private readonly CommonProtocolViewModel _common = new(true);
        private readonly LoadDeviceConfigurationServiceProxy _proxy = new(new LoadDeviceConfigurationService(), new DeviceConfigurationRepository());

        public MainCommunicationTests()
        {
            foreach (var configuration in new DiscoverConfigurationsService().DiscoverConfigurations())
            {
                _common.DeviceConfigs.Add(configuration);
            }
            new DisplayDeviceConfigurationsService().DisplayConfigurations(_common);
            OwenProtocolMaster.AttachDevice("TEST", 5, "TK-210 Thermostat");
            OwenProtocolMaster.AttachDevice("TEST", 9, "Unknown");
        }

        private Task<Device> Find(string address) => _common.IsManualSetMode
            ? new ManualSearchDeviceService(_common, _proxy, new ConstructDeviceService()).FindDeviceAsync(Channel, address, CancellationToken.None)
            : new AutoSearchDeviceService(_common, new AutoDiscoverDeviceService(_common, _proxy)).FindDeviceAsync(Channel, address, CancellationToken.None);

        [Fact]
        public void ShippedConfigurationsAreDisplayedSortedAndReadOnce()
        {
            Assert.Equal(new[] { "Relays/RM-4", "Thermo/TK-210" }, _common.DisplayedDeviceConfigs.Select(c => c.Configuration.Category + "/" + c.Name));

            var file = new FileDeviceConfiguration { FilePath = Path.GetTempFileName() };
            File.Copy(_common.DisplayedDeviceConfigs[0].Configuration.FilePath, file.FilePath, true);
            var first = _proxy.LoadConfiguration(file);
            File.Delete(file.FilePath);
            Assert.Equal("RM-4 Relay", first.Name);
            Assert.Same(first, _proxy.LoadConfiguration(file));
        }

        [Fact]
        public async Task AutomaticModeFindsTheConfigurationByTheReportedName()
        {
            var device = await Find("5");
            var settings = (JalmenexSerialPortDeviceCommunicationSettings)device.Communication.GetServices().Values.OfType<ICommunicationRequiredService>().Single().Loader.CommunicationSettings;

            Assert.IsType<DeviceJalmenexCommunication>(device.Communication);
            Assert.Equal(("TK-210 Thermostat", "Thermo", "5", "TEST"), (device.Name, device.Category, settings.Address, settings.SerialPort));
            Assert.Null(await Find("6"));
            Assert.Null(await Find("9"));
        }

        [Fact]
        public async Task ManualModeGivesTheSelectedConfigurationWhereSomethingAnswers()
        {
            _common.IsManualSetMode = true;
            _common.SelectedConfigurationToAdd = _common.DisplayedDeviceConfigs[0];

            Assert.Equal("RM-4 Relay", (await Find("9")).Name);
            Assert.Null(await Find("8"));
        }
    }
}
