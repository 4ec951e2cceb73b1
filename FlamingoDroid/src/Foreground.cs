using Android.App;
using Android.OS;

namespace Flamingo.Droid
{
	/// <summary>
	/// Counts started activities: the next one starts before the last one stops, so moving between
	/// screens never reads as background.
	/// </summary>
	public class Foreground : Java.Lang.Object, Application.IActivityLifecycleCallbacks
	{
		public static readonly Foreground Instance = new Foreground ();

		int _started;

		public bool IsBackground {
			get { return _started == 0; }
		}

		public void OnActivityStarted (Activity activity)
		{
			_started++;
		}

		public void OnActivityStopped (Activity activity)
		{
			_started--;
		}

		public void OnActivityCreated (Activity activity, Bundle savedInstanceState)
		{
		}

		public void OnActivityResumed (Activity activity)
		{
		}

		public void OnActivityPaused (Activity activity)
		{
		}

		public void OnActivityDestroyed (Activity activity)
		{
		}
	}
}
