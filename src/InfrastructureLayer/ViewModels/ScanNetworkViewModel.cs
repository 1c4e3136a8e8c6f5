using System;
using System.ComponentModel;

namespace RenroRel.InfrastructureLayer.ViewModels
{
    /// The scan range as text; a valid end is written to MainCommunication.
    public class ScanNetworkViewModel : INotifyPropertyChanged
    {
        private readonly MainCommunication _mainCommunication;
        private string _addressStart;
        private string _addressEnd;

        public ScanNetworkViewModel(MainCommunication mainCommunication, int addressLength, bool isZeroAddressAllowed)
        {
            _mainCommunication = mainCommunication;
            SetAddressRange(addressLength, isZeroAddressAllowed);
            _addressStart = MinAddress.ToString();
            _addressEnd = MaxAddress.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int MinAddress { get; private set; }
        public int MaxAddress { get; private set; }

        public string AddressStart
        {
            get => _addressStart;
            set => Write(ref _addressStart, value, address => _mainCommunication.AddressStart = address);
        }

        public string AddressEnd
        {
            get => _addressEnd;
            set => Write(ref _addressEnd, value, address => _mainCommunication.AddressEnd = address);
        }

        public string Error => IsValid(_addressStart, out _) && IsValid(_addressEnd, out _) ? string.Empty : $"{MinAddress}..{MaxAddress}";

        /// Changes the range only.
        public void SetAddressRange(int addressLength, bool isZeroAddressAllowed)
        {
            MinAddress = isZeroAddressAllowed ? 0 : 1;
            MaxAddress = (1 << addressLength) - 1;
            OnPropertyChanged();
        }

        private void Write(ref string field, string text, Action<int> write)
        {
            field = text;
            if (IsValid(text, out var address))
            {
                write(address);
            }
            OnPropertyChanged();
        }

        private bool IsValid(string text, out int address) => int.TryParse(text, out address) && address >= MinAddress && address <= MaxAddress;

        // An empty name: every property may have changed.
        private void OnPropertyChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }
}
