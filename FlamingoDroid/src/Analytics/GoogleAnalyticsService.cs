/*
 * Adapts the shared analytics interface onto one Google Analytics Tracker, created once at
 * construction from the given tracking id. Screen views, events, timings and exceptions are each
 * built with their matching hit builder and sent through that tracker inside a callback handed to
 * ThreadUtils.Post. The arguments reach the callback through the closure. The shorter LogEvent
 * overloads fill in an empty label and a value of zero before reaching the four-argument form, and
 * LogException reuses LogError with the exception's text.
 */
using System;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Flamingo.Common.Utils;
using Flamingo.Common.Analytics.GoogleAnalytics;

namespace Flamingo.Droid.Analytics
{
    public class GoogleAnalyticsService : IAnalyticsService
    {
        private readonly Tracker _tracker;

        public GoogleAnalyticsService (Context context, string trackingId)
        {
            _tracker = GoogleAnalytics.GetInstance (context).NewTracker (trackingId);
        }

        public void LogScreen (string screen)
        {
            ThreadUtils.Post (o =>
                {
                    // The screen name is stored on the shared tracker, so it also goes out with
                    // later hits sent through it, not only with this app view.
                    _tracker.SetScreenName (screen);
                    _tracker.Send (new AppViewBuilder ().Build ());
                });
        }

        public void LogEvent (string category, string name, string label, int value)
        {
            ThreadUtils.Post (o =>
                {
                    // The name argument becomes the event action, and the label and value sit
                    // beside it.
                    _tracker.Send (new EventBuilder ()
                        .SetCategory (category)
                        .SetLabel (label)
                        .SetAction (name)
                        .SetValue (value)
                        .Build ());
                });
        }

        public void LogEvent (string category, string name)
        {
            LogEvent (category, name, string.Empty);
        }

        public void LogEvent (string category, string name, string label)
        {
            LogEvent (category, name, label, 0);
        }

        public void LogTiming (TimeSpan time, string category, string variable, string label)
        {
            ThreadUtils.Post (o =>
                {
                    // The cast to long truncates to whole milliseconds, so a span of 1500.7 ms is
                    // sent as 1500.
                    _tracker.Send (new TimingBuilder ()
                        .SetCategory (category)
                        .SetLabel (label)
                        .SetVariable (variable)
                        .SetValue ((long)time.TotalMilliseconds)
                        .Build ());
                });
        }

        public void LogError (string message)
        {
            ThreadUtils.Post (o =>
                {
                    _tracker.Send (new ExceptionBuilder ()
                        .SetDescription (message)
                        .Build ());
                });
        }

        public void LogException (Exception ex)
        {
            // The text is built here, before posting, so a null exception fails in the caller
            // rather than inside the posted callback.
            LogError (ex.ToString ());
        }

        public void LogFatalException (Exception ex)
        {
            ThreadUtils.Post (o =>
                {
                    // Unlike LogError, this marks the hit as fatal, and the exception text is read
                    // only when the callback runs.
                    _tracker.Send (new ExceptionBuilder ()
                        .SetDescription (ex.ToString ())
                        .SetFatal (true)
                        .Build ());
                });
        }
    }
}
