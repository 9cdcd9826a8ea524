/*
 * Analytics logging of events with no parameter, one named parameter or a dictionary of string
 * parameters, plus error messages.
 */
using System.Collections.Generic;


namespace Velbezo.Core.Service
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);
        void LogEvent(string eventId, string paramName, string value);
        void LogEvent(string eventId, IDictionary<string, string> parameters);

        void LogError(string message);
    }
}
