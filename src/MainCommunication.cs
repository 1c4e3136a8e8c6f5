/*
 * Serial-port device protocol exported to the host as an ICommunication. The constructor builds
 * the shared common-settings view model first, then the search services that read it, loads device
 * configurations, and finally creates the find and scan view models and the views bound to them.
 * Single-device search and network scans both go to either the manual or the auto search service,
 * chosen by IsManualSetMode at the moment of each lookup. UpdateCommunication turns the current UI
 * selections and device address into serial settings for a new Jalmenex communication. GetChannel
 * and GetChannelName read those settings back out of an existing communication.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.IO.Ports;
using System.Linq;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using CommonFileConfigurationCommunication.ViewModels;
using CommonFileConfigurationCommunication.Views;
using CommonFileConfigurationCommunication.Communications;
using System.Collections;
using Jalmenex.CommonConfiguration;
using CommonFileConfigurationCommunication.Services;
using RenroRel.ApplicationLayer.Services;
using RenroRel.InfrastructureLayer.Services;
using CommunicationsUiControls.ViewModels;
using DevExpress.Mvvm.POCO;
using RenroRel.InfrastructureLayer.Repositories;
using RenroRel.InfrastructureLayer.Views;
using RenroRel.InfrastructureLayer.ViewModels;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Factories;
using Jalmenex.Common.Tools.Logging;
using System.Drawing;
using OwenioNet.Types;

namespace RenroRel
{
    /// <summary>
    /// MEF composition finds the class through this export and creates it with the public
    /// parameterless constructor.
    /// </summary>
    [Export(typeof(ICommunication))]
    public class MainCommunication : ICommunication
    {
# region Объявления
        /// Поля
        private readonly CommonProtocolViewModel _commonViewModel;
        /// <summary>
        /// Its Error gates CanSearchDevice and CanReplaceCommunication, and its DeviceAddress
        /// supplies the address for single-device search and for UpdateCommunication.
        /// </summary>
        private readonly FindViewModel _findViewModel;
        /// <summary>
        /// Its MinAddress and MaxAddress seed AddressStart and AddressEnd, and its Error also gates
        /// CanSearchDevice.
        /// </summary>
        private readonly ScanNetworkViewModel _scanNetworkViewModel;
        private readonly DiscoverConfigurationsService _discoverConfigurationsService;
        private readonly DisplayDeviceConfigurationsService _displayDeviceConfigurationsService;
        /// <summary>
        /// Used when IsManualSetMode is true; the auto search service is used otherwise.
        /// </summary>
        private readonly ManualSearchDeviceService _manualSearchDeviceService;
        private readonly AutoSearchDeviceService _autoSearchDeviceService;
# endregion Объявления

# region Свойства
        // Добавился или нет протоколу канал
        public bool Visible => true;
        /// Можно начать искать устройство
        public bool CanSearchDevice =>
            string.IsNullOrWhiteSpace(_findViewModel.Error) && string.IsNullOrWhiteSpace(_scanNetworkViewModel.Error) && (!_commonViewModel.IsManualSetMode || (_commonViewModel.IsManualSetMode && _commonViewModel.SelectedConfigurationToAdd != null));
        /// Можно заменить выделенное соединение
        public bool CanReplaceCommunication => string.IsNullOrWhiteSpace(_findViewModel.Error);
        /// Доступные каналы связи
        public IEnumerable<CommunicationChannel> Channels => SerialPortChannel.GetSerialPortChannels(255);
        /// Заголовок протокола
        public string Title => Jalmenex.Configurer.Brand.Properties.Resources.FileConfigurationProtocolName;
        /// Название протокола для отображения в UI
        public string ProtocolName => Jalmenex.Configurer.Localization.Properties.Resources.JalmenexProtocol;
        /// Вьюшка для сканирования сети
        public ContentControl ScanContentControl => new ScanView { DataContext = _scanNetworkViewModel };
        /// Вьюшка для настройки канала связи
        public ContentControl PortContentControl => null;
        /// Вьюшка для поиска устройства
        public ContentControl FindDeviceContentControl => new FindView { DataContext = _findViewModel };
        /// Вьюшка для общих настроек коммуникации
        public ContentControl CommonProtocolView { get; }
        /// Вьюшка для замены конфигурации устройства
        public ContentControl ReplaceCommunicationView { get; }
        /// Поддерживает ли протокол сканиование сети
        public bool IsNetworkScanAvailable => true;
        /// Поддерживает ли протокол поиск устройства
        public bool IsNetworkFindAvailable => true;
        // Известные типы протокола
        public List<Type> KnownTypes => CommonFileKnownTypes.KnownTypes;

        /// Доступные конфигурации устройств
        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; private set; }
        /// Вьюмодель общих настроек коммуникации
        public CommonProtocolViewModel CommonViewModel => _commonViewModel;
        /// Вьюмодель поиска устройства
        public FindViewModel FindViewModel => _findViewModel;
        /// В диапазоне адресов поиска: начало (включительно)
        public int AddressStart { get; set; }
        /// В диапазоне адресов поиска: конец (включительно)
        public int AddressEnd { get; set; }
# endregion Свойства

# region Конструкторы
        /// <summary>
        /// Order matters: _commonViewModel must exist before the services and FindDevices that read
        /// it, and the find and scan view models read its address length.
        /// </summary>
        public MainCommunication()
        {
            // One proxy instance is shared by the manual and auto search paths.
            var loadDeviceConfigurationServiceProxy = new LoadDeviceConfigurationServiceProxy(
                new LoadDeviceConfigurationService(),
                new DeviceConfigurationRepository());

            // DevExpress ViewModelSource.Create builds a runtime subclass that adds
            // property-change notification to the POCO view model.
            _commonViewModel = ViewModelSource.Create(() => new CommonProtocolViewModel(true));
            _discoverConfigurationsService = new DiscoverConfigurationsService();
            _displayDeviceConfigurationsService = new DisplayDeviceConfigurationsService();
            _manualSearchDeviceService = new ManualSearchDeviceService(_commonViewModel, loadDeviceConfigurationServiceProxy, new ConstructDeviceService());
            _autoSearchDeviceService = new AutoSearchDeviceService(_commonViewModel, new AutoDiscoverDeviceService(_commonViewModel, loadDeviceConfigurationServiceProxy));
            // DeviceConfigurations is a list copied after discovery, so later changes to
            // DeviceConfigs show up only after RefreshConfigurations rebuilds it.
            FindDevices(_commonViewModel.DeviceConfigs);
            DeviceConfigurations = _commonViewModel.DeviceConfigs.Select(config => config.Configuration)
                                                                 .ToList();

            _findViewModel = ViewModelSource.Create(() => new FindViewModel((int)_commonViewModel.AddressLengthSettings.SelectedValue.Value, false));
            _scanNetworkViewModel = ViewModelSource.Create(() => new ScanNetworkViewModel(this, (int)_commonViewModel.AddressLengthSettings.SelectedValue.Value, false));
            // On an address-length change, both view models are re-ranged and the scan end is
            // reset to the new maximum; AddressStart is left as it was.
            _commonViewModel.AdressLengthChanged += (value, args) =>
            {
                _findViewModel.SetAddressLength((int)value, false);
                _scanNetworkViewModel.SetAddressRange((int)value, false);

                // Read only after SetAddressRange so MaxAddress reflects the new length.
                AddressEnd = _scanNetworkViewModel.MaxAddress;
                // The scan view model holds AddressEnd as text, so the new end is also pushed
                // there as a string.
                _scanNetworkViewModel.AddressEnd = AddressEnd.ToString();
            };
            CommonProtocolView = new CommonProtocolAdrLength { DataContext = _commonViewModel };
            // The replace view binds to this instance itself, not to a separate view model.
            ReplaceCommunicationView = new ReplaceView { DataContext = this };

            // The initial scan range covers the full range the scan view model allows.
            AddressStart = _scanNetworkViewModel.MinAddress;
            AddressEnd = _scanNetworkViewModel.MaxAddress;
        }
        
#endregion Конструкторы

#region Методы

        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
        {
            if (_commonViewModel.IsManualSetMode)
            {
                return await _manualSearchDeviceService.FindDeviceAsync(channel, _findViewModel.DeviceAddress, cancellationToken);
            }

            return await _autoSearchDeviceService.FindDeviceAsync(channel, _findViewModel.DeviceAddress, cancellationToken);
        }

        /// Операция, в которой выполняется поиск всех устройств в сети на заданном канале
        public async Task<List<Device>> ScanNetworkAsync(
            CommunicationChannel channel,
            string password,
            IProgress<ScanNetworkAsyncProgress> progress,
            CancellationToken cancellationToken)
        {
            var devices = new List<Device>();
            // Both bounds are inclusive and addresses are probed one at a time, each awaited:
            // AddressStart 1 and AddressEnd 3 probe 1, 2 and 3. A start above the end returns an
            // empty list.
            for (var deviceAddress = AddressStart; deviceAddress <= AddressEnd; deviceAddress++)
            {
                Device device;
                // The mode is checked again for every address, so a mode change during a scan
                // affects the addresses that follow.
                if (_commonViewModel.IsManualSetMode)
                {
                    device = await _manualSearchDeviceService.FindDeviceAsync(channel, deviceAddress.ToString(), cancellationToken);
                }
                else
                {
                    device = await _autoSearchDeviceService.FindDeviceAsync(channel, deviceAddress.ToString(), cancellationToken);
                }

                // A null result means nothing answered at that address; only hits are added and
                // reported to progress.
                if (device != null)
                {
                    devices.Add(device);
                    progress.Report(new ScanNetworkAsyncProgress(device));
                }
            }

            // Found devices come back in ascending address order.
            return devices;
        }

        /// Операция, в которой обновляется список устройств
        public void RefreshConfigurations(IEnumerable<ICommunication> communications)
        {
            // Both lists are cleared before rediscovery so configurations are not duplicated.
            _commonViewModel.DeviceConfigs.Clear();
            _commonViewModel.DisplayedDeviceConfigs.Clear();
            FindDevices(_commonViewModel.DeviceConfigs);

            DeviceConfigurations = _commonViewModel.DeviceConfigs.Select(config => config.Configuration)
                                                                 .ToList();
        }

        /// Операция, в которой закрывается соединение и выполняются действия, необходимые для того, чтобы
        /// этот экземпляр коммуникации можно было уничтожить (например, отписаться от событий)
        public void CleanUp()
        {
        }
        #endregion

        /// <summary>
        /// Each discovered configuration is added on the UI thread through a synchronous
        /// Dispatcher.Invoke, one at a time, and the displayed list is rebuilt only after all of
        /// them are added.
        /// </summary>
        private void FindDevices(ICollection<DeviceConfigurationViewModel> devices)
        {
            foreach (DeviceConfigurationViewModel deviceConfigurationViewModel in _discoverConfigurationsService.DiscoverConfigurations())
            {
                Application.Current.Dispatcher.Invoke(() => devices.Add(deviceConfigurationViewModel));
            }

            _displayDeviceConfigurationsService.DisplayConfigurations(_commonViewModel);
        }

        public async Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
        {
            // Only file-based configurations are accepted; any other type gets an
            // ArgumentException that names both types.
            var fileConfig = configuration as FileDeviceConfiguration;
            if (fileConfig == null)
            {
                throw new ArgumentException($"{configuration.GetType()} != {typeof(FileDeviceConfiguration)}");
            }
            DeviceConfiguration deviceConfiguration;
            try
            {
                // The file is read on a thread-pool thread so the caller's thread is not blocked
                // during parsing.
                deviceConfiguration = await Task.Run(() => ConfigurationReader.ReadConfiguration(fileConfig.FilePath));
            }
            catch (Exception e)
            {
                // The failure is logged with the currently selected configuration name, if any,
                // then rethrown with its original stack by the bare throw.
                JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(ReadConfiguration), CommonViewModel?.SelectedConfigurationToAdd?.Name, e.Message, e);
                throw;
            }

            // The device gets this protocol's Title and the category of the configuration passed
            // in.
            return DeviceFactory.CreateDevice(deviceConfiguration, Title, configuration.Category);
        }

        /// <summary>
        /// Settings come from the current UI selections, not from the communication passed in. The
        /// port is taken from the channel when one is given, otherwise from channelName.
        /// </summary>
        public IDeviceCommunication UpdateCommunication(
            IDeviceCommunication communication,
            CommunicationChannel channel,
            Bitmap onlineImage = null,
            Bitmap offlineImage = null,
            string channelName = "")
        {
            // A non-null channel that is not a SerialPortChannel makes the cast throw
            // InvalidCastException.
            var commSettings = new JalmenexSerialPortDeviceCommunicationSettings(
                _findViewModel.DeviceAddress,
                (int)_commonViewModel.SpeedSettings.SelectedValue.Value,
                (Parity)_commonViewModel.ParitySettings.SelectedValue.Value,
                (int)_commonViewModel.DataBitsSettings.SelectedValue.Value,
                (StopBits)_commonViewModel.StopBitSettings.SelectedValue.Value,
                channel != null
                    ? ((SerialPortChannel)channel).PortName
                    : channelName,
                (int)_commonViewModel.AddressLengthSettings.SelectedValue.Value == 8
                    ? AddressLengthType.EightBit
                    : AddressLengthType.SixteenBit);
            // The offline case comes first, so an offline communication is turned into an online
            // one while keeping its version, additional info and services.
            switch (communication)
            {
                case DeviceOfflineCommunication communicationOffline:
                {
                    // Меняем настройки в коммуникациях требующиз сервисов
                    foreach (ICommunicationRequiredService service in communicationOffline.PossibleDeviceServices.Values.OfType<ICommunicationRequiredService>())
                    {
                        // Every service that needs communication gets the same settings instance
                        // before it is handed to the new communication.
                        service.Loader.CommunicationSettings = commSettings;
                    }

                    return new DeviceJalmenexCommunication(
                        commSettings,
                        communicationOffline.Version,
                        onlineImage,
                        offlineImage,
                        communicationOffline.AdditionalInfo,
                        communicationOffline.PossibleDeviceServices);
                }

                case DeviceJalmenexCommunication oldConnection:
                    // An existing Jalmenex connection is rebuilt from the new settings plus the
                    // old connection.
                    return new DeviceJalmenexCommunication(commSettings, oldConnection);

                default:
                    throw new ArgumentException($"Communication type {communication.GetType()} not supported");
            }
        }

        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            // Only the first service that needs communication is looked at.
            var service = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();
            if (service == null) return null;
            // When the loader settings are not serial-port settings, an empty port name is used,
            // which matches no channel.
            var port = (service.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ?? string.Empty;

            // Channels enumerates the serial ports again on each access. The match is an exact,
            // case-sensitive comparison, so a port that is no longer present gives null.
            return Channels.OfType<SerialPortChannel>().FirstOrDefault(c => c.PortName.Equals(port));
        }

        public string GetChannelName(IDeviceCommunication communication)
        {
            var service = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();
            // Unlike GetChannel, the stored name is returned whether or not the port currently
            // exists, and it is empty when there is no such service or no serial settings.
            return ((service?.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ?? string.Empty);
        }
    }
}
