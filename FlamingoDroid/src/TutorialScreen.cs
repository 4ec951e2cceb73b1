/*
 * Runs a three-page swipeable tutorial. The activity binds a view pager to a fragment-state
 * adapter and a circle page indicator, and each page is a fragment that shows one of three slides
 * from a shared layout, picked by its position argument. Back steps to the previous page and only
 * leaves from the first. The last page's continue button starts the install screen in a new task,
 * clearing this one.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;

namespace Flamingo.Droid
{
	[Activity (Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.Flamingo.Tutorial")]
	public class TutorialScreen : BaseScreen, Android.Support.V4.View.ViewPager.IOnPageChangeListener
	{
		private const string TAG = "TutorialScreen";

		// Default slideView Adapter 
		private 	TutorialPagerAdapter 	_tutorialPagerAdapter;
		// ViewPager Object
		private 	Android.Support.V4.View.ViewPager 	_viewPager;
		/// <summary>
		/// The field is typed as the indicator interface; OnCreate fills it with the circle
		/// indicator from the layout.
		/// </summary>
		private 	DK.Ostebaronen.Droid.ViewPagerIndicator.IPageIndicator _indicator;

		protected override void OnCreate (Bundle bundle)
		{
			FlamingoApp.LogDebug(TAG, "OnCreate");
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.LaunchView_Tutorial);

			// Defaultslide view adapter. Default provides n slike transitions where n - no of images.
			_tutorialPagerAdapter = new TutorialPagerAdapter(FragmentManager);
		
			// Locate the view pager
			_viewPager = FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.tutorial_pager);		
			// Bind the default Adapter object to the ViewPager
			_viewPager.Adapter = _tutorialPagerAdapter;
			
			// Page Indicator
			_indicator = FindViewById<DK.Ostebaronen.Droid.ViewPagerIndicator.CirclePageIndicator>(Resource.Id.pageIndicator);
			// This comes after the adapter is assigned, because the indicator reads its page count
			// from the pager's adapter.
			_indicator.SetViewPager(_viewPager);
		}
		public override void OnBackPressed() 
		{
			// On the first page Back behaves normally; on any other page it scrolls one page left
			// with animation.
			if (_viewPager.CurrentItem == 0)
				base.OnBackPressed();
			else
				_viewPager.SetCurrentItem (_viewPager.CurrentItem-1, true);
		}

		public void OnPageScrollStateChanged (int state)
		{
		}

		public void OnPageScrolled (int position, float positionOffset, int positionOffsetPixels)
		{
		}

		public void OnPageSelected (int position)
		{
		}

		#region TutorialPagerAdapter
		/// <summary>
		/// A state pager adapter may destroy page fragments and restore them from saved state,
		/// which is why each page keeps its position in its arguments.
		/// </summary>
		private class TutorialPagerAdapter : Android.Support.V13.App.FragmentStatePagerAdapter 
		{
			public TutorialPagerAdapter(Android.App.FragmentManager fm) :base(fm) {}
			
			/// <summary>
			/// The count has to match the three slides, cases 0 to 2, that TutorialPageFragment can
			/// show.
			/// </summary>
			public override int Count {
				get { return 3; }
			}
			
			/// <summary>
			/// Each call creates a new fragment; reusing fragments is left to the state adapter.
			/// </summary>
			public override Fragment GetItem (int position)
			{
				return TutorialPageFragment.NewInstance (position);
			}
		}
		#endregion
	}

	public class TutorialPageFragment : Fragment
	{
		/// <summary>
		/// The system recreates a fragment through this constructor and hands it its arguments
		/// again.
		/// </summary>
		public TutorialPageFragment () : base()
		{
		}

		/// <summary>
		/// The position is kept in the arguments, so a recreated fragment receives it too.
		/// </summary>
		public TutorialPageFragment (int position) : base()
		{
			Arguments = new Bundle ();
			Arguments.PutInt ("position", position);
		}

		public static TutorialPageFragment NewInstance (int position)
		{
			return new TutorialPageFragment (position);
		}

		private int _slidePosition;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) 
		{
			View root = inflater.Inflate (Resource.Layout.TutorialPageView, container, false);
			// The position is read from the arguments rather than a field, so a fragment the
			// system recreates shows the same slide.
			_slidePosition = Arguments.GetInt ("position");

			// All three slides and the button start hidden and the switch shows the ones for this
			// page; a position outside 0 to 2 leaves the page blank.
			var slide1 = root.FindViewById<RelativeLayout> (Resource.Id.Tutorial_Slide1);
			slide1.Visibility = ViewStates.Gone;
			var slide2 = root.FindViewById<RelativeLayout> (Resource.Id.Tutorial_Slide2);
			slide2.Visibility = ViewStates.Gone;
			var slide3 = root.FindViewById<RelativeLayout> (Resource.Id.Tutorial_Slide3);
			slide3.Visibility = ViewStates.Gone;

			var continueBtn = root.FindViewById<Button> (Resource.Id.Tutorial_confirmButton);
			// The handler is attached on every page, but the button is only shown on the last
			// slide.
			continueBtn.Click += OnContinue;
			continueBtn.Visibility = ViewStates.Gone;

			switch (_slidePosition) {
			case 0:
				slide1.Visibility = ViewStates.Visible;
				break;
			case 1:
				slide2.Visibility = ViewStates.Visible;
				break;
			case 2:
				slide3.Visibility = ViewStates.Visible;	
				continueBtn.Visibility =  ViewStates.Visible;	
				break;
			}

			return root;
		}

		void OnContinue (object sender, EventArgs e)
		{
			var intent = new Intent(this.Activity.ApplicationContext, typeof(Flamingo.Droid.Registration.InstallScreen));
			// NewTask with ClearTask clears the existing task, so pressing Back on the install
			// screen does not return to the tutorial.
			intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
			StartActivity(intent);
		}
	}
}
