// Stand-in for CommonFileConfigurationCommunication, the maker's library for protocols whose devices
// are described by configuration files.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.CommonConfiguration;
using OwenioNet.Types;

namespace CommonFileConfigurationCommunication
{
    public static class CommonFileKnownTypes
    {
        public static List<Type> KnownTypes { get; } = new() { typeof(FileDeviceConfiguration), typeof(DeviceJalmenexCommunication), typeof(DeviceParametersService) };
    }

    public class FileDeviceConfiguration : IDeviceConfiguration
    {
        public string FilePath { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
    }
}

namespace CommonFileConfigurationCommunication.ViewModels
{
    public class SettingValue
    {
        public object Value { get; set; }
    }

    public class Setting
    {
        internal Action<object> Changed;
        private SettingValue _selectedValue;

        /// The first value is the default.
        public Setting(params object[] values)
        {
            Values = values.Select(value => new SettingValue { Value = value }).ToList();
            _selectedValue = Values[0];
        }

        public List<SettingValue> Values { get; }

        public SettingValue SelectedValue
        {
            get => _selectedValue;
            set
            {
                _selectedValue = value;
                Changed?.Invoke(value.Value);
            }
        }
    }

    public class CommonProtocolViewModel
    {
        // The view here always lets the address length change. The new length is the sender.
        public CommonProtocolViewModel(bool isAddressLengthEditable) =>
            AddressLengthSettings.Changed = length => AdressLengthChanged?.Invoke(length, EventArgs.Empty);

        public event EventHandler AdressLengthChanged;

        public bool IsManualSetMode { get; set; }
        public DeviceConfigurationViewModel SelectedConfigurationToAdd { get; set; }
        public ObservableCollection<DeviceConfigurationViewModel> DeviceConfigs { get; } = new();
        public ObservableCollection<DeviceConfigurationViewModel> DisplayedDeviceConfigs { get; } = new();
        public Setting AddressLengthSettings { get; } = new Setting(8, 16);
        public Setting SpeedSettings { get; } = new Setting(9600, 19200, 38400, 57600, 115200, 2400, 4800);
        public Setting ParitySettings { get; } = new Setting(Parity.None, Parity.Odd, Parity.Even);
        public Setting DataBitsSettings { get; } = new Setting(8, 7);
        public Setting StopBitSettings { get; } = new Setting(StopBits.One, StopBits.Two);
    }

    public class DeviceConfigurationViewModel
    {
        public DeviceConfigurationViewModel(FileDeviceConfiguration configuration) => Configuration = configuration;

        public FileDeviceConfiguration Configuration { get; }
        public string Name => Configuration.Name;
    }
}

namespace CommonFileConfigurationCommunication.Views
{
    public class CommonProtocolAdrLength : UserControl
    {
        public CommonProtocolAdrLength()
        {
            var panel = new StackPanel();
            foreach (var setting in new[] { "AddressLength", "Speed", "Parity", "DataBits", "StopBit" })
            {
                panel.Children.Add(Choice(setting + "Settings.Values", setting + "Settings.SelectedValue", "Value"));
            }
            var manual = new CheckBox();
            manual.SetBinding(ToggleButton.IsCheckedProperty, "IsManualSetMode");
            panel.Children.Add(manual);
            panel.Children.Add(Choice("DisplayedDeviceConfigs", "SelectedConfigurationToAdd", "Name"));
            Content = panel;
        }

        private static ComboBox Choice(string items, string selected, string shown)
        {
            var box = new ComboBox { DisplayMemberPath = shown };
            box.SetBinding(ItemsControl.ItemsSourceProperty, items);
            box.SetBinding(Selector.SelectedItemProperty, selected);
            return box;
        }
    }

    public class FindView : UserControl
    {
        public FindView()
        {
            var address = new TextBox();
            address.SetBinding(TextBox.TextProperty, "DeviceAddress");
            Content = address;
        }
    }
}

namespace CommonFileConfigurationCommunication.Communications
{
    public class JalmenexSerialPortDeviceCommunicationSettings : SerialPortDeviceCommunicationSettings
    {
        public JalmenexSerialPortDeviceCommunicationSettings(string address, int speed, Parity parity, int dataBits, StopBits stopBits, string serialPort, AddressLengthType addressLengthType)
        {
            Address = address;
            SerialPort = serialPort;
        }

        public string Address { get; }
    }

    public class DeviceJalmenexCommunication : IDeviceCommunication
    {
        private readonly IDictionary<string, IDeviceService> _services;

        public DeviceJalmenexCommunication(JalmenexSerialPortDeviceCommunicationSettings settings, string version, Bitmap onlineImage, Bitmap offlineImage, string additionalInfo, IDictionary<string, IDeviceService> services)
        {
            Version = version;
            OnlineImage = onlineImage;
            OfflineImage = offlineImage;
            AdditionalInfo = additionalInfo;
            _services = services;
        }

        /// Keeps the old one's version, images, info and services, whose loaders take the new settings.
        public DeviceJalmenexCommunication(JalmenexSerialPortDeviceCommunicationSettings settings, DeviceJalmenexCommunication old)
            : this(settings, old.Version, old.OnlineImage, old.OfflineImage, old.AdditionalInfo, old._services)
        {
            foreach (var service in _services.Values.OfType<ICommunicationRequiredService>())
            {
                service.Loader.CommunicationSettings = settings;
            }
        }

        public string Version { get; }
        public Bitmap OnlineImage { get; }
        public Bitmap OfflineImage { get; }
        public string AdditionalInfo { get; }

        public IDictionary<string, IDeviceService> GetServices() => _services;
    }
}

namespace CommonFileConfigurationCommunication.Services
{
    public static class ConfigurationReader
    {
        public static DeviceConfiguration ReadConfiguration(string path)
        {
            using var stream = File.OpenRead(path);
            return (DeviceConfiguration)new XmlSerializer(typeof(DeviceConfiguration)).Deserialize(stream);
        }
    }

    public class DeviceParametersService : ICommunicationRequiredService
    {
        public DeviceLoader Loader { get; } = new DeviceLoader();
    }
}

namespace CommonFileConfigurationCommunication.Factories
{
    public static class DeviceFactory
    {
        public static Device CreateDevice(DeviceConfiguration configuration, string protocol, string category) => new Device
        {
            Name = configuration.Name,
            Protocol = protocol,
            Category = category,
            Communication = new DeviceOfflineCommunication { PossibleDeviceServices = { ["Parameters"] = new DeviceParametersService() } },
        };
    }
}
