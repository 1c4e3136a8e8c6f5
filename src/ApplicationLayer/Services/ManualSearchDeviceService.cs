using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using OwenioNet;
using RenroRel.InfrastructureLayer.Services;

namespace RenroRel.ApplicationLayer.Services
{
    public class ManualSearchDeviceService(CommonProtocolViewModel commonViewModel, LoadDeviceConfigurationServiceProxy loadDeviceConfigurationServiceProxy, ConstructDeviceService constructDeviceService)
    {
        private readonly CommonProtocolViewModel _commonViewModel = commonViewModel;
        private readonly LoadDeviceConfigurationServiceProxy _loadDeviceConfigurationServiceProxy = loadDeviceConfigurationServiceProxy;
        private readonly ConstructDeviceService _constructDeviceService = constructDeviceService;

        /// The selected configuration's device, when something answers at the address.
        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string address, CancellationToken cancellationToken)
        {
            if (await new OwenProtocolMaster(((SerialPortChannel)channel).PortName).ReadDeviceNameAsync(int.Parse(address), cancellationToken) == null)
            {
                return null;
            }

            var configuration = _commonViewModel.SelectedConfigurationToAdd.Configuration;
            return _constructDeviceService.ConstructDevice(_commonViewModel, _loadDeviceConfigurationServiceProxy.LoadConfiguration(configuration), configuration.Category, channel, address);
        }
    }
}
