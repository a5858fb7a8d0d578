/*
 * Routes calls from FFImageLoading's IMiniLogger and the app's ITordeniaLogger through one level
 * filter. Each message that passes is written to the log repository and published as a LogEvent,
 * and each of these steps is switched on by its own Settings flag. The repository and the event
 * aggregator come either from the constructor or, lazily, from the current App's Prism container.
 * The message text is built with string.Format, and exception text joins the outer message with up
 * to four inner messages.
 */
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Models;
using FFImageLoading.Helpers;
using Prism.Events;
using System;

namespace NorneVia.Helpers
{
    public class Logger : IMiniLogger, ITordeniaLogger
    {
        IEventAggregator _eventAggregator;
        private IEventAggregator EventAggregator
        {
            get
            {
                // If the App or its container isn't ready yet, the field stays null and the lookup
                // is retried on the next access.
                if (_eventAggregator == null)
                {
                    _eventAggregator = App.Current?.PrismContainer?.Resolve(typeof(IEventAggregator)) as IEventAggregator;
                }

                return _eventAggregator;
            }
        }

        private ILogMessageRepository _logRepo;
        private ILogMessageRepository LogRepo
        {
            get
            {
                if (_logRepo == null)
                {
                    _logRepo = App.Current?.PrismContainer?.Resolve(typeof(ILogMessageRepository)) as ILogMessageRepository;
                }

                return _logRepo;
            }
        }

        /// <summary>
        /// Instance uses the parameterless constructor, so that logger finds its repository and
        /// aggregator through the container on first use.
        /// </summary>
        public static Logger _logger;
        public static Logger Instance
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new Logger();
                }

                return _logger;
            }
        }

        /// <summary>
        /// LogMessage drops any message type that compares below this level.
        /// </summary>
        MessageType MinLogLevel = MessageType.Info;

        public Logger()
        {

        }

        /// <summary>
        /// With injected dependencies, the lazy container lookups are skipped unless a null was
        /// passed.
        /// </summary>
        public Logger(ILogMessageRepository logRepo, IEventAggregator eventAggregator)
        {
            _logRepo = logRepo;
            _eventAggregator = eventAggregator;
        }

        #region Debug logging

        public void Debug(string message)
        {
            LogMessage(MessageType.Debug, message);
        }
        
        public void Error(string errorMessage)
        {
            LogMessage(MessageType.Error, errorMessage);
        }

        public void Error(string errorMessage, Exception ex)
        {
            LogMessage(MessageType.Error, ex, errorMessage);
        }

        public void Debug(string message, params object[] args)
        {
            LogMessage(MessageType.Debug, message, args);
        }

        #endregion

        #region IMiniLogger implementation

        public void Info(string message, params object[] args)
        {
            LogMessage(MessageType.Info, message, args);
        }

        public void Warn(string errorMessage, params object[] args)
        {
            LogMessage(MessageType.Warning, errorMessage, args);
        }

        public void Warn(Exception ex, string errorMessage, params object[] args)
        {
            LogMessage(MessageType.Warning, ex, errorMessage, args);
        }

        public void Error(string errorMessage, params object[] args)
        {
            LogMessage(MessageType.Error, errorMessage, args);
        }

        public void Error(Exception ex, string errorMessage, params object[] args)
        {
            LogMessage(MessageType.Error, ex, errorMessage, args);
        }

        #endregion

        void LogMessage(MessageType messageType, string message, params object[] args)
        {
           // A null exception leaves all exception fields of the built LogMessage empty.
           LogMessage(messageType, null, message, args);
        }

        void LogMessage(MessageType messageType, Exception exception, string message, params object[] args)
        {
            if (messageType >= MinLogLevel)
            {
                // Exceptions thrown synchronously while storing or publishing are caught here, so
                // a logging failure doesn't break the caller.
                try
                {
                    // LogToDb is async void and returns at its first await, so NotifyUser runs
                    // without waiting for the write. An AddItem failure is handled inside LogToDb,
                    // not by the catch here.
                    LogToDb(messageType, exception, message, args);
                    NotifyUser(messageType, exception, message, args);
                }
                catch (Exception)
                {

                }
            }

        }

        void NotifyUser(MessageType messageType, Exception exception, string message, params object[] args)
        {
            if (Settings.ShowLogNotifications)
            {
                // A null aggregator, for example before the container exists, silently skips the
                // notification.
                if(EventAggregator != null)
                {
                    EventAggregator.GetEvent<LogEvent>().Publish(BuildLogMessage(messageType, exception, message, args));
                }
            }
        }

        async void LogToDb(MessageType messageType, Exception exception, string message, params object[] args)
        {
            //check if database should be populated with log messages
            if (Settings.LogToDB)
            {
                // With no repository available, the database write is skipped while the
                // notification still runs.
                if (LogRepo != null)
                {
                    try
                    {
                        await LogRepo.AddItem(BuildLogMessage(messageType, exception, message, args));
                    }
                    catch (Exception ex)
                    {
                        // The storage failure is only published, not written again, so a failing
                        // repository doesn't loop back into LogToDb.
                        NotifyUser(MessageType.Error, ex, "Exception occured while logging error message to DB");
                    }
                }
            }
        }

        void LogToAzure(MessageType messageType, Exception exception, string message, params object[] args)
        {
            
        }

        /// <summary>
        /// string.Format throws when the braces in message don't match args; the try blocks in
        /// LogMessage and LogToDb catch that.
        /// </summary>
        LogMessage BuildLogMessage(MessageType messageType, Exception exception,  string message, params object[] args)
        {
            string exceptionMessage = null;

            //get exception message if available
            if (exception != null)
            {
                exceptionMessage = AgregateInnerExceptionMessages(exception);
            }

            //populate and return log message
            return new LogMessage()
            {
                MessageType = messageType,
                Message = string.Format(message, args),
                ExceptionMessage = exceptionMessage,
                ExceptionSource = exception?.Source,
                ExceptionStackTrace = exception?.StackTrace,
                TimeStamp = DateTime.Now,
            };
        }

        /// <summary>
        /// Returns null for null input, otherwise the messages joined with no separator, e.g.
        /// "Outer" + "Inner" gives "OuterInner".
        /// </summary>
        public static string AgregateInnerExceptionMessages(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            string message = exception.Message ?? String.Empty;
            Exception ex = exception.InnerException;

            // Pre-decrement runs the loop at most four times (5→4, 3, 2, 1, then 0 stops), so at
            // most four inner messages follow the outer one.
            int counter = 5;
            while(ex != null && --counter > 0)
            {
                message += ex.Message ?? String.Empty;
                ex = ex.InnerException;
            }

            return message;
        }
    }

}
