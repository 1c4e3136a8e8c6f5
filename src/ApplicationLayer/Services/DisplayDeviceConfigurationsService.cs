using System.Linq;
using CommonFileConfigurationCommunication.ViewModels;

namespace RenroRel.ApplicationLayer.Services
{
    public class DisplayDeviceConfigurationsService
    {
        /// Shows the discovered configurations by category, then name.
        public void DisplayConfigurations(CommonProtocolViewModel viewModel)
        {
            foreach (var configuration in viewModel.DeviceConfigs.OrderBy(config => config.Configuration.Category).ThenBy(config => config.Name))
            {
                viewModel.DisplayedDeviceConfigs.Add(configuration);
            }
        }
    }
}
