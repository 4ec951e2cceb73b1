/*
 * Base activity that keeps FlamingoApp.CurrentActivity pointing at the screen in front, tracks
 * HockeyApp usage from each resume to the next pause, and offers an alert and a progress dialog to
 * subclasses. The registration is set on create and again on resume. It is cleared on destroy only
 * if it still refers to this instance. ShowProgress returns a DisposableSource built around
 * HideProgress.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Flamingo.Common.Utils;

namespace Flamingo.Droid
{
    public class BaseScreen : Activity
    {
        private ProgressDialog _progressDialog;

        public BaseScreen ()
        {
        }

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            FlamingoApp.CurrentActivity = this;
        }


        protected override void OnResume ()
        {
            base.OnResume ();
            // Registers again when this screen comes back, as the screen it opened clears the
            // registration when it is destroyed.
            FlamingoApp.CurrentActivity = this;
            HockeyApp.Tracking.StartUsage (this);
        }

        protected override void OnPause ()
        {
            // Stops the usage that OnResume started, so each resumed period is matched by one
            // stop.
            HockeyApp.Tracking.StopUsage (this);
            base.OnPause ();
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            // Clear only if this screen is still registered. A newer activity may already have
            // replaced it in its own OnCreate or OnResume.
            if (FlamingoApp.CurrentActivity == this) {
                FlamingoApp.CurrentActivity = null;
            }
        }

        protected void AlertDialog (string message, EventHandler<DialogClickEventArgs> onPositiveAction = null)
        {
            // The dialog cannot be cancelled, so only the Ok button closes it. When
            // onPositiveAction is null, the button just dismisses the dialog.
            new Android.App.AlertDialog.Builder (this)
                .SetMessage (message)
                .SetCancelable (false)
                .SetPositiveButton ("Ok", onPositiveAction)
                .Show ();
        }

        protected DisposableSource ShowProgress ()
        {
            ShowProgress ("loading...");
            return new DisposableSource (HideProgress);
        }

        private void ShowProgress (string text)
        {
            // Each call stores a fresh dialog in the field, and HideProgress dismisses only the
            // one held there.
            _progressDialog = new ProgressDialog (this);
            _progressDialog.SetMessage (text);
            _progressDialog.SetCancelable (false);
            _progressDialog.Indeterminate = true;
            _progressDialog.Show ();
        }

        private void HideProgress ()
        {
            // The null check and the reset make repeated hide calls harmless: a second call finds
            // no dialog and does nothing.
            if (_progressDialog != null) {
                _progressDialog.Dismiss ();
                _progressDialog = null;
            }
        }
    }
}
