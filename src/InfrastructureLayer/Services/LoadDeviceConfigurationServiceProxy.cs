using CommonFileConfigurationCommunication;
using Jalmenex.CommonConfiguration;
using RenroRel.InfrastructureLayer.Repositories;

namespace RenroRel.InfrastructureLayer.Services
{
    /// Reads each file once: later loads come from the repository.
    public class LoadDeviceConfigurationServiceProxy(LoadDeviceConfigurationService loadDeviceConfigurationService, DeviceConfigurationRepository deviceConfigurationRepository)
    {
        private readonly LoadDeviceConfigurationService _loadDeviceConfigurationService = loadDeviceConfigurationService;
        private readonly DeviceConfigurationRepository _deviceConfigurationRepository = deviceConfigurationRepository;

        public DeviceConfiguration LoadConfiguration(FileDeviceConfiguration configuration)
        {
            if (!_deviceConfigurationRepository.TryGetValue(configuration.FilePath, out var deviceConfiguration))
            {
                deviceConfiguration = _loadDeviceConfigurationService.LoadConfiguration(configuration);
                _deviceConfigurationRepository[configuration.FilePath] = deviceConfiguration;
            }

            return deviceConfiguration;
        }
    }
}
