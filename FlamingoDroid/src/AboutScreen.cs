using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Content;

namespace Flamingo.Droid
{
	/// <summary>
	/// The about screen
	/// </summary>
	[Activity (Label = "", Theme = "@style/Theme.Flamingo.Chat", ScreenOrientation = ScreenOrientation.Portrait)]
	public class AboutScreen : BaseScreen
	{
		public AboutScreen () : base ()
		{ 
		}
		protected override void OnCreate (Bundle bundle)
		{
			// Window features must be requested before base.OnCreate and SetContentView add
			// content to the window, so this call has to stay first.
			RequestWindowFeature (WindowFeatures.ActionBar);
			
			base.OnCreate (bundle);

			// Enabling the home button is what lets OnOptionsItemSelected receive the Home item
			// below.
			ActionBar.SetHomeButtonEnabled(true);

			// Set our view from the layout resource
			SetContentView (Resource.Layout.LaunchView_About);

			var backButton = FindViewById<ImageButton>(Resource.Id.about_back_btn);
			// Tapping this button hands the about_cytedor_url resource to whatever app handles a
			// view intent for that address; it does not close this screen.
			backButton.Click += delegate(object sender, System.EventArgs e) {
				var URL = GetString(Resource.String.about_cytedor_url);
				var uri = Android.Net.Uri.Parse(URL);
				var intent = new Android.Content.Intent(Android.Content.Intent.ActionView,uri);
				StartActivity(intent);
			};
			
			var versionView = FindViewById<TextView> (Resource.Id.version_label);
			var info = PackageManager.GetPackageInfo(PackageName, 0);
			versionView.Text = info.VersionName;
			
			var copyRight = FindViewById<TextView> (Resource.Id.copyright_label);
			// The about_copyright resource is a format string whose {0} receives the current year,
			// so the year shown follows the device clock.
			copyRight.Text = string.Format(GetString(Resource.String.about_copyright), System.DateTime.Now.Year);
		}
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home) {
				// Get rid of the activity
				Finish ();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}

	}
}
