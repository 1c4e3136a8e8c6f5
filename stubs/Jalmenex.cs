// Stand-in for the maker's shared libraries: device configuration, logging and resources.
using System;

namespace Jalmenex.CommonConfiguration
{
    public class DeviceConfiguration
    {
        /// The name that the device reports.
        public string Name { get; set; }
    }
}

namespace Jalmenex.Common.Tools.Logging
{
    public static class JalmenexLogging
    {
        public static void LogErrorException(Type type, string method, string name, string message, Exception exception) =>
            Console.Error.WriteLine($"{type.Name}.{method} [{name}]: {message}");
    }
}

namespace Jalmenex.Configurer.Brand.Properties
{
    public static class Resources
    {
        public static string FileConfigurationProtocolName => "Jalmenex file configuration";
    }
}

namespace Jalmenex.Configurer.Localization.Properties
{
    public static class Resources
    {
        public static string JalmenexProtocol => "Jalmenex protocol";
    }
}
