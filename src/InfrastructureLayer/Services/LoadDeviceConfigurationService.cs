using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Services;
using Jalmenex.CommonConfiguration;

namespace RenroRel.InfrastructureLayer.Services
{
    public class LoadDeviceConfigurationService
    {
        public DeviceConfiguration LoadConfiguration(FileDeviceConfiguration configuration) =>
            ConfigurationReader.ReadConfiguration(configuration.FilePath);
    }
}
