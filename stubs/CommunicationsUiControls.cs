// Stand-in for CommunicationsUiControls, the maker's library of communication views: the find view model.
namespace CommunicationsUiControls.ViewModels
{
    public class FindViewModel
    {
        private int _minAddress;
        private int _maxAddress;

        public FindViewModel(int addressLength, bool isZeroAddressAllowed) => SetAddressLength(addressLength, isZeroAddressAllowed);

        public string DeviceAddress { get; set; }

        /// Empty while DeviceAddress is a whole number in the range.
        public string Error => int.TryParse(DeviceAddress, out var address) && address >= _minAddress && address <= _maxAddress
            ? string.Empty
            : $"{_minAddress}..{_maxAddress}";

        public void SetAddressLength(int addressLength, bool isZeroAddressAllowed)
        {
            _minAddress = isZeroAddressAllowed ? 0 : 1;
            _maxAddress = (1 << addressLength) - 1;
        }
    }
}
