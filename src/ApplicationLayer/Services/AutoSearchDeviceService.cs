using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;

namespace RenroRel.ApplicationLayer.Services
{
    public class AutoSearchDeviceService(CommonProtocolViewModel commonViewModel, AutoDiscoverDeviceService autoDiscoverDeviceService)
    {
        private readonly CommonProtocolViewModel _commonViewModel = commonViewModel;
        private readonly AutoDiscoverDeviceService _autoDiscoverDeviceService = autoDiscoverDeviceService;
        private readonly ConstructDeviceService _constructDeviceService = new();

        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string address, CancellationToken cancellationToken)
        {
            var (configuration, deviceConfiguration) = await _autoDiscoverDeviceService.DiscoverDeviceAsync(channel, address, cancellationToken);
            return configuration == null
                ? null
                : _constructDeviceService.ConstructDevice(_commonViewModel, deviceConfiguration, configuration.Configuration.Category, channel, address);
        }
    }
}
