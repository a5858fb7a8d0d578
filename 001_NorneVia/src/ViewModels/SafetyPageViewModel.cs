/*
 * Shows the device's position and the time it was measured on the safety page. On arrival, one
 * current location is shown. If the page is still active after that wait, the view model
 * subscribes to PositionChanged and starts listening. Leaving the page unsubscribes and stops
 * listening. Both the one-off fix and each change event go through UpdatePosition, which fills the
 * two bound strings.
 */
using Prism.Navigation;
using Prism.Services;
using NorneVia.DeviceManagers;
using NorneVia.ViewControls.Tordenia.CustomMap;

namespace NorneVia.ViewModels
{
    public class SafetyPageViewModel : BaseViewModel
    {
        private IPageDialogService _dialogService;
        private ILocationTracker _locationTracker;
        private string _myPosition;
        private string _lastMeasuredAt;

        public SafetyPageViewModel(INavigationService navigationService, IPageDialogService dialogService, ILocationTracker locationTracker)
            : base(navigationService)
        {
            _dialogService = dialogService;
            _locationTracker = locationTracker;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // This shows a position right away, before any change event arrives.
            UpdatePosition(await _locationTracker.GetCurrentLocation());
            // Left while the fix was awaited: OnNavigatedFrom has run, so nothing is started.
            if (!IsNavigatedTo)
            {
                return;
            }

            // The handler is attached before listening starts, so the first update is not missed.
            _locationTracker.PositionChanged += PositionChanged;

            await _locationTracker.StartListening();
        }

        public override async void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            _locationTracker.PositionChanged -= PositionChanged;

            await _locationTracker.StopListening();
        }

        /// <summary>
        /// On this page the main menu action navigates back.
        /// </summary>
        protected override async void ShowMainMenu()
        {
            await _navigationService.GoBackAsync();
        }

        private void PositionChanged(object sender, GeographicLocation position)
        {
            UpdatePosition(position);
        }

        private void UpdatePosition(GeographicLocation position)
        {
            // A null position keeps the last shown values.
            if (position == null) return;

            // The timestamp is converted to local time and shown as day.month.year followed by a
            // 24-hour time with seconds.
            LastMeasuredAt = position.Timestamp.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
            MyPosition = position.ToString();
        }

        public string MyPosition
        {
            get { return _myPosition; }
            set { SetProperty(ref _myPosition, value); }
        }

        public string LastMeasuredAt
        {
            get { return _lastMeasuredAt; }
            set { SetProperty(ref _lastMeasuredAt, value); }
        }
    }
}
