/*
 * A Serilog sink that forwards rendered log messages to Firebase Crashlytics as log lines prefixed
 * with their level. Verbose events are dropped. Error and Fatal events that carry an exception are
 * also recorded as exceptions, using a Java Throwable built only from the .NET exception's
 * message.
 */
using System;
using Firebase.Crashlytics;
using Java.Lang;
using Serilog.Core;
using Serilog.Events;

namespace Velbezo.Droid.Service
{
    public class CrashlyticsLogger : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public CrashlyticsLogger(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // The format provider controls how property values are rendered into the message text,
            // for example how numbers are formatted.
            var message = logEvent.RenderMessage(_formatProvider);
            var crashlytics = FirebaseCrashlytics.Instance;

            switch (logEvent.Level)
            {
                // Verbose events produce no Crashlytics output at all.
                case LogEventLevel.Verbose:
                    break;
                case LogEventLevel.Information:
                    crashlytics.Log("INFO: " + message);
                    break;
                case LogEventLevel.Debug:
                    crashlytics.Log("DEBUG: " + message);
                    break;
                case LogEventLevel.Warning:
                    crashlytics.Log("WARNING: " + message);
                    break;
                case LogEventLevel.Error:
                    crashlytics.Log("ERROR: " + message);
                    // Only the exception's message is passed on. Its .NET type and stack trace are
                    // not included in the recorded Throwable.
                    if (logEvent.Exception is not null)
                        crashlytics.RecordException(GetThrowable(logEvent.Exception));
                    break;
                case LogEventLevel.Fatal:
                    crashlytics.Log("FATAL: " + message);
                    if (logEvent.Exception is not null)
                        crashlytics.RecordException(GetThrowable(logEvent.Exception));
                    break;
            }
        }

        private Throwable GetThrowable(System.Exception exception)
        {
            if (exception is null)
                return new Throwable("Exception is null");

            // A null message becomes the text "No message".
            return new Throwable(exception.Message ?? "No message");
        }
    }
}
