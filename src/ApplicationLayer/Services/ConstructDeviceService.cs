using System.IO.Ports;
using System.Linq;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.CommonConfiguration;
using Jalmenex.Configurer.Brand.Properties;
using OwenioNet.Types;

namespace RenroRel.ApplicationLayer.Services
{
    public class ConstructDeviceService
    {
        /// The found device, online at the address with the common settings and the channel's port.
        public Device ConstructDevice(CommonProtocolViewModel viewModel, DeviceConfiguration deviceConfiguration, string category, CommunicationChannel channel, string address)
        {
            var device = DeviceFactory.CreateDevice(deviceConfiguration, Resources.FileConfigurationProtocolName, category);
            var settings = new JalmenexSerialPortDeviceCommunicationSettings(
                address,
                (int)viewModel.SpeedSettings.SelectedValue.Value,
                (Parity)viewModel.ParitySettings.SelectedValue.Value,
                (int)viewModel.DataBitsSettings.SelectedValue.Value,
                (StopBits)viewModel.StopBitSettings.SelectedValue.Value,
                ((SerialPortChannel)channel).PortName,
                (int)viewModel.AddressLengthSettings.SelectedValue.Value == 8 ? AddressLengthType.EightBit : AddressLengthType.SixteenBit);
            var offline = (DeviceOfflineCommunication)device.Communication;
            foreach (var service in offline.PossibleDeviceServices.Values.OfType<ICommunicationRequiredService>())
            {
                service.Loader.CommunicationSettings = settings;
            }

            device.Communication = new DeviceJalmenexCommunication(settings, offline.Version, null, null, offline.AdditionalInfo, offline.PossibleDeviceServices);
            return device;
        }
    }
}
