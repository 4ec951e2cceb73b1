/*
 * Registers a device for push notifications. It packs the device token, a caller-supplied session
 * id and a platform string into one request and awaits PushApiService through
 * ServiceUtils.WrapException.
 */
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Utils;
using Tango.API.Push.Data;

namespace Flamingo.Common.Services.Push
{
	/// <summary>
	/// This class responsible for handling Push messages
	/// </summary>
	public class PushService
	{
		/// <summary>
		/// These are the platform values this class offers. RegisterForPushNotifications does not
		/// check platformType against them and sends any string as given.
		/// </summary>
		public const string AndroidPlatform = "android";
		public const string IOSPlatform = "iOS";
		private readonly Network.Services.PushApiService _pushService;

		public PushService(Network.Services.PushApiService pushService)
		{
			_pushService = pushService;
		}

		/// <summary>
		/// Register to get push notifications
		/// </summary>
		public async Task<Unit> RegisterForPushNotifications(string deviceToken, string sessionId, string platformType, CancellationToken cancellationToken = new CancellationToken())
		{
			// The session id comes from the caller rather than from a shared session object.
			var request = new RegisterForPushNotificationsRequest
			{
				DeviceToken = deviceToken,
				Session = sessionId,
				Platform = platformType,
			};

			await _pushService.RegisterForPushNotifications(request)
				.WrapException(ServiceUtils.WrapException)
				.ConfigureAwait(continueOnCapturedContext: false);

			return Unit.Nothing;
		} 
	}
}
