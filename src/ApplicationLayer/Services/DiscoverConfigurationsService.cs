using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.ViewModels;

namespace RenroRel.ApplicationLayer.Services
{
    public class DiscoverConfigurationsService
    {
        /// Every *.xml under the Configurations folder beside this assembly; its folder is its category.
        public IEnumerable<DeviceConfigurationViewModel> DiscoverConfigurations()
        {
            var folder = Path.Combine(Path.GetDirectoryName(typeof(DiscoverConfigurationsService).Assembly.Location), "Configurations");
            return Directory.EnumerateFiles(folder, "*.xml", SearchOption.AllDirectories)
                            .Select(path => new DeviceConfigurationViewModel(new FileDeviceConfiguration
                            {
                                FilePath = path,
                                Name = Path.GetFileNameWithoutExtension(path),
                                Category = Path.GetFileName(Path.GetDirectoryName(path)),
                            }));
        }
    }
}
