/*
 * Loads every stored log message from the repository each time the page is shown and exposes them
 * newest first for the list. A null result gives an empty list. A repository exception is logged
 * and leaves the previous list in place, or null on a first visit.
 */
using System;
using System.Linq;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Models;
using Prism.Navigation;

namespace NorneVia.ViewModels
{
	public class LogMessagesPageViewModel : BaseViewModel
	{
		private ObservableRangeCollection<LogMessage> _logMessages;
		public ObservableRangeCollection<LogMessage> LogMessages
		{
			get { return _logMessages; }
			set { SetProperty(ref _logMessages, value); }
		}

		private readonly ILogMessageRepository _logRepo;

		public LogMessagesPageViewModel(INavigationService navigationService, ILogMessageRepository logRepo)
			: base(navigationService)
		{
			_logRepo = logRepo;
		}

		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			try
			{
				var logMessages = await _logRepo.GetItems();
				if (logMessages != null)
				{
					// Sorted by TimeStamp in descending order, so an entry from 10:05 appears
					// above one from 09:50.
					LogMessages = new ObservableRangeCollection<LogMessage>(logMessages.OrderByDescending(x => x.TimeStamp));
				}
				else
				{
					LogMessages = new ObservableRangeCollection<LogMessage>();
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(ex, "Exception occured while getting log messages");
			}
		}

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);
		}

		private void AddLogMessage(LogMessage logMessage)
		{
			LogMessages.Insert(0, logMessage);
		}
	}
}
