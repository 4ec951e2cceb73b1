/*
 * Registration screen. OnCreate fills a searchable country list from the phone library's supported
 * regions and preselects the device's country. OnRegister checks the typed number against the
 * chosen region and requests an install for its E.164 digits. OnVerify sends the SMS code, stores
 * the returned balance and logs in, then replaces this screen with LauncherScreen. Every request
 * runs through RequestFacade.Execute while a progress indicator shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Flamingo.Common;
using Flamingo.Common.Device;
using Flamingo.Common.Facades;
using Flamingo.Common.Services.Auth;
using Flamingo.Common.Settings;
using Flamingo.Common.Utils;
using PhoneNumbers;

namespace Flamingo.Droid.Registration
{
	/// <summary>
	/// Country, phone and SMS code: install, verify, login, then the launcher takes over.
	/// </summary>
	[Activity (Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait)]
	public class InstallScreen : BaseScreen
	{
		/// <summary>
		/// Keys are the (country display name, calling code) pairs shown in the list; values are
		/// region codes. A region whose key equals another's overwrites it.
		/// </summary>
		readonly Dictionary<Tuple<string, string>, string> _regions = new Dictionary<Tuple<string, string>, string> ();
		PhoneNumberUtil _phoneUtil;
		AppSettings _settings;
		AuthFacade _authFacade;
		RequestFacade _requestFacade;
		TextView _country;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.InstallView);
			_phoneUtil = FlamingoApp.Bootstrapper.Resolve<PhoneNumberUtil> ();
			_settings = FlamingoApp.Bootstrapper.Resolve<AppSettings> ();
			_authFacade = FlamingoApp.Bootstrapper.Resolve<AuthFacade> ();
			_requestFacade = FlamingoApp.Bootstrapper.Resolve<RequestFacade> ();

			foreach (var region in _phoneUtil.GetSupportedRegions ())
				_regions [Tuple.Create (new Java.Util.Locale ("", region).DisplayCountry, _phoneUtil.GetCountryCodeForRegion (region).ToString ())] = region;
			var adapter = new SelectCountryAdapter (this, _regions.Keys.OrderBy (c => c.Item1).ToList ());
			var countries = FindViewById<ListView> (Resource.Id.country_list);
			countries.Adapter = adapter;
			// The key shown at the tapped position is mapped back to its region code.
			countries.ItemClick += (s, e) => SelectCountry (_regions [adapter [e.Position]]);
			FindViewById<EditText> (Resource.Id.country_search).TextChanged += (s, e) => adapter.Filter.InvokeFilter (string.Concat (e.Text));
			_country = FindViewById<TextView> (Resource.Id.country_label);
			// SelectCountry ignores a device country that is not among the supported regions, so
			// CountryCode keeps its earlier value.
			SelectCountry (FlamingoApp.Bootstrapper.Resolve<IDeviceInfo> ().UserCountry);

			FindViewById<Button> (Resource.Id.register_button).Click += OnRegister;
			FindViewById<Button> (Resource.Id.verify_button).Click += OnVerify;
		}

		void SelectCountry (string region)
		{
			if (!_regions.ContainsValue (region))
				return;
			_settings.CountryCode = region;
			// Found by value, which scans the regions one by one.
			_country.Text = _regions.First (r => r.Value == region).Key.Item1;
		}

		async void OnRegister (object sender, EventArgs e)
		{
			PhoneNumber number = null;
			try {
				// A parse failure leaves number null, which leads to the invalid-number alert
				// below.
				number = _phoneUtil.Parse (FindViewById<EditText> (Resource.Id.phone_field).Text, _settings.CountryCode);
			} catch (NumberParseException) {
			}
			if (number == null || !_phoneUtil.IsValidNumber (number)) {
				AlertDialog (GetString (Resource.String.install_invalid_phone));
				return;
			}
			// The plus is removed, so only the country code and national digits are sent.
			var phone = _phoneUtil.Format (number, PhoneNumberFormat.E164).Replace ("+", string.Empty);
			// The progress indicator is disposed when the block ends, whether the request
			// succeeded, hit the attempts limit or was cancelled.
			using (ShowProgress ()) {
				try {
					await _requestFacade.Execute (() => _authFacade.Install (phone, CancellationToken.None), CancellationToken.None);
				} catch (TooManyRegistrationAttemptsException) {
					AlertDialog (GetString (Resource.String.install_too_many_attempts));
				} catch (OperationCanceledException) {
				}
			}
		}

		async void OnVerify (object sender, EventArgs e)
		{
			int code;
			// Input that does not parse leaves code at 0, and that 0 is still sent for
			// verification.
			int.TryParse (FindViewById<EditText> (Resource.Id.code_field).Text, out code);
			using (ShowProgress ()) {
				try {
					var result = await _requestFacade.Execute (() => _authFacade.Verify (code, CancellationToken.None), CancellationToken.None);
					// Item1 tells whether the code matched; Item2 is the balance stored on the
					// session.
					if (!result.Item1) {
						AlertDialog (GetString (Resource.String.install_wrong_code));
						return;
					}
					FlamingoApp.Bootstrapper.Resolve<Session> ().Balance = result.Item2;
					// Login returns no value, so the lambda returns Unit.Nothing to fit Execute's
					// result-returning form.
					await _requestFacade.Execute (async () => {
						await _authFacade.Login (CancellationToken.None);
						return Unit.Nothing;
					}, CancellationToken.None);
				} catch (OperationCanceledException ex) {
					// A wrong code can also arrive wrapped in a cancellation. In either case any
					// cancellation returns here without opening the launcher.
					if (ex.InnerException is InvalidVerificationCodeException)
						AlertDialog (GetString (Resource.String.install_wrong_code));
					return;
				}
			}
			// Reached only after verify and login both succeed; Finish removes this screen, so
			// Back does not return to it.
			StartActivity (typeof (LauncherScreen));
			Finish ();
		}
	}
}
