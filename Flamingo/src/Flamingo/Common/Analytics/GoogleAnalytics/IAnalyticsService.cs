using System;

namespace Flamingo.Common.Analytics.GoogleAnalytics
{
    /// <summary>
    /// Analytics logging contract. The overloads of LogEvent differ only in how many of label and
    /// value they pass.
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>Logs the screen.</summary>
        /// <param name="screen">The screen.</param>
        void LogScreen(string screen);

        /// <summary>Logs the event.</summary>
        /// <param name="category">The category.</param>
        /// <param name="name">The name.</param>
        /// <param name="label">The label.</param>
        /// <param name="value">The value.</param>
        void LogEvent(string category, string name, string label, int value);

        /// <summary>Logs the event.</summary>
        /// <param name="category">The category.</param>
        /// <param name="name">The name.</param>
        void LogEvent(string category, string name);

        /// <summary>Logs the event.</summary>
        /// <param name="category">The category.</param>
        /// <param name="name">The name.</param>
        /// <param name="label">The label.</param>
        void LogEvent(string category, string name, string label);

        /// <summary>Logs the timing.</summary>
        /// <param name="time">The time.</param>
        /// <param name="category">The category.</param>
        /// <param name="variable">The variable.</param>
        /// <param name="label">The label.</param>
        void LogTiming(TimeSpan time, string category, string variable, string label);

        /// <summary>Logs the error.</summary>
        /// <param name="message">The message.</param>
        void LogError(string message);

        /// <summary>Logs the exception.</summary>
        /// <param name="ex">The ex.</param>
        void LogException(Exception ex);

        /// <summary>	
        /// Logs the exception and exits in 3 seconds
        /// </summary>
        /// <param name="ex">The ex.</param>
        void LogFatalException(Exception ex);
    }
}
