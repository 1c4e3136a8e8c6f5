using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Jalmenex.CommonConfiguration;
using OwenioNet;
using RenroRel.InfrastructureLayer.Services;

namespace RenroRel.ApplicationLayer.Services
{
    public class AutoDiscoverDeviceService(CommonProtocolViewModel commonViewModel, LoadDeviceConfigurationServiceProxy loadDeviceConfigurationServiceProxy)
    {
        private readonly CommonProtocolViewModel _commonViewModel = commonViewModel;
        private readonly LoadDeviceConfigurationServiceProxy _loadDeviceConfigurationServiceProxy = loadDeviceConfigurationServiceProxy;

        /// The configuration named by the device at the address, with its content; default when none.
        public async Task<(DeviceConfigurationViewModel, DeviceConfiguration)> DiscoverDeviceAsync(CommunicationChannel channel, string address, CancellationToken cancellationToken)
        {
            var deviceName = await new OwenProtocolMaster(((SerialPortChannel)channel).PortName).ReadDeviceNameAsync(int.Parse(address), cancellationToken);
            if (deviceName == null)
            {
                return default;
            }

            foreach (var configuration in _commonViewModel.DeviceConfigs)
            {
                var deviceConfiguration = _loadDeviceConfigurationServiceProxy.LoadConfiguration(configuration.Configuration);
                if (deviceConfiguration.Name == deviceName)
                {
                    return (configuration, deviceConfiguration);
                }
            }

            return default;
        }
    }
}
