using System.Collections.Generic;
using Jalmenex.CommonConfiguration;

namespace RenroRel.InfrastructureLayer.Repositories
{
    /// Loaded device configurations by file path.
    public class DeviceConfigurationRepository : Dictionary<string, DeviceConfiguration>
    {
    }
}
