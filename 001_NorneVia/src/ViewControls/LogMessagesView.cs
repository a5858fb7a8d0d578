using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogMessagesView : ContentView
    {
        BaseViewModel _baseViewModel;
        /// <summary>
        /// Static, so every instance shares one history and messages added on one screen appear on
        /// all others.
        /// </summary>
        public static ObservableCollection<LogMessage> LogMessages = new ObservableCollection<LogMessage>();

        public LogMessagesView()
        {
            InitializeComponent();

            // With the setting off, nothing is bound or subscribed and the list stays empty.
            if (Settings.ShowLogNotifications)
            {
                logMessages.ItemsSource = LogMessages;
            }
        }

        void LogMessages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // LastOrDefault gives null on an empty collection, such as after a clear.
            var lastLogMessage = ((ObservableCollection<LogMessage>)logMessages.ItemsSource).ToList().LastOrDefault();
            logMessages.ScrollTo(lastLogMessage, ScrollToPosition.MakeVisible, true);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (Settings.ShowLogNotifications)
            {
                // Unsubscribe from the previous view model first, or a reused view would add each
                // message once per context it ever had. The shared list holds this view only
                // while it has a view model, so a page whose context is cleared is released.
                if (_baseViewModel != null)
                {
                    _baseViewModel.EventAggregator?.GetEvent<LogEvent>()?.Unsubscribe(AddLogMessage);
                    LogMessages.CollectionChanged -= LogMessages_CollectionChanged;
                }

                _baseViewModel = this.BindingContext as BaseViewModel;

                if (_baseViewModel != null)
                {
                    _baseViewModel.EventAggregator?.GetEvent<LogEvent>()?.Subscribe(AddLogMessage);
                    LogMessages.CollectionChanged += LogMessages_CollectionChanged;
                }
            }
        }

        void AddLogMessage(LogMessage logMessage)
        {
            // Log events can arrive off the UI thread, and the bound collection must change on the
            // main thread. Every live view hears the event, and the first adds it to the shared list.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (logMessages == null || LogMessages.Contains(logMessage)) return;
                LogMessages.Add(logMessage);
            });
        }

        void logMessages_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (this.BindingContext as BaseViewModel)?.NavigateToLogMessagesCommand?.Execute(null);
        }
    }
}
