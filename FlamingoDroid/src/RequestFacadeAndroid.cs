/*
 * Supplies the Android reactions to request failures reported by the shared RequestFacade base. A
 * lost session triggers a fresh login through Execute. An invalid install uninstalls the app and
 * cancels. The no-internet, low-balance and unauthorized cases show a non-cancelable alert on the
 * registered activity's UI thread when one exists. Each case also logs to the analytics service
 * resolved from FlamingoApp.Bootstrapper.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Flamingo.Common.Facades;
using Flamingo.Common.Analytics.GoogleAnalytics;
using Flamingo.Common.Utils;

namespace Flamingo.Droid
{
    public class RequestFacadeAndroid : RequestFacade
    {
        private readonly Activity _context;
        /// <summary>
        /// Holds 1 while a no-internet alert is open and 0 otherwise. It is set atomically and
        /// reset by that alert's Ok button.
        /// </summary>
        private int _showingHandleNoInternetAccess;

        public RequestFacadeAndroid (AuthFacade authFacade, Activity context) : base (authFacade)
        {
            _context = context;
        }

        protected override async Task Reconnect (CancellationToken cancellationToken)
        {
            FlamingoApp.Bootstrapper.Resolve<IAnalyticsService>().LogError ("Session lost exception.");
            // The login runs through the base Execute with the same token, and default(Unit) gives
            // the lambda a result. The Login event is logged only if Login completes without
            // throwing.
            await Execute (async () =>
                {
                    await AuthFacade.Login (cancellationToken);
                    FlamingoApp.Bootstrapper.Resolve<IAnalyticsService>().LogEvent ("Registration", "Login");
                    return default(Unit);
                }, cancellationToken);
        }

        protected override Task Reinstall (CancellationToken cancellationToken)
        {
            FlamingoApp.Bootstrapper.Resolve<IAnalyticsService>().LogError ("Invalid install exception.");
            FlamingoApp.Uninstall ();
            // The method is not async, so the cancellation is thrown straight to the caller as
            // soon as the uninstall call returns, instead of through a returned task.
            throw new OperationCanceledException ();
        }

        protected override void HandleNoInternetAccess ()
        {
            // Exchange writes 1 and returns the old value, so only the caller that sees 0 shows
            // the alert. For example, two failures in a row: the first sees 0 and shows it, the
            // second sees 1 and skips. When no activity is registered, the flag is left untouched.
            // The error is logged in every case.
            if (FlamingoApp.CurrentActivity != null && Interlocked.Exchange (ref _showingHandleNoInternetAccess, 1) == 0) {
                FlamingoApp.CurrentActivity.RunOnUiThread (() => 
                    {
                        var builder = new AlertDialog.Builder (FlamingoApp.CurrentActivity);
                        builder.SetMessage (Resource.String.no_internet);
                        builder.SetCancelable (false);
                        builder.SetPositiveButton ("Ok", (s, e) => 
                            {
                                _showingHandleNoInternetAccess = 0;
                            });
                        builder.Show ();
                    });
            }

            FlamingoApp.Bootstrapper.Resolve<IAnalyticsService>().LogError ("No internet access exception.");
        }

        protected override void HandleNotEnoughBalance ()
        {
            if (FlamingoApp.CurrentActivity != null) {
                FlamingoApp.CurrentActivity.RunOnUiThread (() => 
                    {
                        var builder = new AlertDialog.Builder (FlamingoApp.CurrentActivity);
                        builder.SetMessage (Resource.String.balance_empty);
                        builder.SetCancelable (false);
                        // The empty handler only lets the button close the dialog.
                        builder.SetPositiveButton ("Ok", (s, e) => 
                            {
                            });
                        builder.Show ();
                    });
            }
            FlamingoApp.Bootstrapper.Resolve<IAnalyticsService>().LogEvent ("Pings", "Out Of Coins");
            FlamingoApp.Bootstrapper.Resolve<IAnalyticsService>().LogError ("Not enough balance exception.");
        }

        protected override void HandleUnauthorizedAccess ()
        {
            if (FlamingoApp.CurrentActivity != null) {
                FlamingoApp.CurrentActivity.RunOnUiThread (() =>
                    {
                        var builder = new AlertDialog.Builder (FlamingoApp.CurrentActivity);
                        builder.SetMessage (Resource.String.login_required);
                        builder.SetCancelable (false);
                        builder.SetPositiveButton ("Ok", (s, e) => 
                            {
                                // The uninstall happens only after the user taps Ok. With no
                                // registered activity, nothing is shown and only the error is
                                // logged.
                                FlamingoApp.Uninstall ();
                            });
                        builder.Show ();
                    });
            }
            FlamingoApp.Bootstrapper.Resolve<IAnalyticsService>().LogError ("Unauthorized access exception.");
        }

        protected override void LogUnhandledExcception (Exception ex)
        {
            FlamingoApp.Bootstrapper.Resolve<IAnalyticsService>().LogException (ex);
        }
    }
}
