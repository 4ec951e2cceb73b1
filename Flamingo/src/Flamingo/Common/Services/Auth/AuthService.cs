/*
 * Wraps the authorization API for one device. Install registers the phone with the device details
 * from IDeviceInfo and returns an install id, which ConfirmateBySms, Login and Uninstall then take
 * as their key. Each call sends one request DTO and passes failures through WrapException with
 * ServiceUtils.WrapException, so server errors surface as the mapped exceptions. Each await
 * resumes off the captured context. The class keeps no state beyond its two injected services.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Device;
using Flamingo.Common.Utils;
using Network.Services;
using Tango.API.Authorization.Data;

namespace Flamingo.Common.Services.Auth
{
    /// <summary>
    /// Install, SMS confirmation, login and uninstall against the authorization service.
    /// </summary>
    public class AuthService
    {
        private readonly AuthorizationApiService _authorizationService;
        private readonly IDeviceInfo _deviceInfo;

        public AuthService(AuthorizationApiService authorizationService, IDeviceInfo deviceInfo)
        {
            _authorizationService = authorizationService;
            _deviceInfo = deviceInfo;
        }

        /// <summary>
        /// Registers the phone with the device's details and returns the new install id.
        /// </summary>
        public async Task<string> Install(string phone, string referrer, CancellationToken cancellationToken)
        {
            // Every device field is read from IDeviceInfo at call time, so the request reflects
            // the device as it is when Install runs.
            var request = new RegisterRequest
            {
                Phone = phone,
                Referrer = referrer,
                AdvertiserId = _deviceInfo.AdvertiserId,
                AppVersion = _deviceInfo.AppVersion,
                Device = _deviceInfo.Device,
                DeviceHasGSM = _deviceInfo.DeviceHasGSM,
                MacAddress = _deviceInfo.MacAddress,
                Os = _deviceInfo.Os,
                OsVersion = _deviceInfo.OsVersion,
                Platform = _deviceInfo.Platform,
                UserCountry = _deviceInfo.UserCountry,
                VendorId = _deviceInfo.VendorId,
                Locale = _deviceInfo.Locale
            };

            // WrapException rethrows the original exception when ServiceUtils.WrapException hands
            // it back unchanged, and throws the mapped exception otherwise.
            var result = await _authorizationService.Register(request)
                .WrapException(ServiceUtils.WrapException)
                .ConfigureAwait(continueOnCapturedContext: false);

            return result.InstallId;
        }

        public async Task<string> Login(string installId, CancellationToken cancellationToken)
        {
            var result = await _authorizationService.Login(new LoginRequest { InstallId = installId })
                .WrapException(ServiceUtils.WrapException)
                .ConfigureAwait(continueOnCapturedContext: false);

            return result.Session;
        }

        /// <summary>
        /// Item1 tells whether the code was right, Item2 is the balance the server gives.
        /// </summary>
        public async Task<Tuple<bool, int>> ConfirmateBySms(string installId, int code, CancellationToken cancellationToken)
        {
            // The server takes the code as text, so code 1234 is sent as "1234".
            var request = new ConfirmBySmsRequest { InstallId = installId, Code = code.ToString() };

            var result = await _authorizationService.ConfirmBySMS(request)
                .WrapException(ServiceUtils.WrapException)
                .ConfigureAwait(continueOnCapturedContext: false);

            // A null or empty balance reads as 0, and "15" reads as 15; text that is not an
            // integer makes int.Parse throw FormatException.
            var balance = string.IsNullOrEmpty(result.Balance) ? 0 : int.Parse(result.Balance);
            // A missing success field counts as a wrong code.
            return new Tuple<bool, int>(result.Success ?? false, balance);
        }

        public async Task<Unit> Uninstall(string installId, CancellationToken cancellationToken)
        {
            await _authorizationService.Unregister(new UnregisterRequest { InstallId = installId })
                .WrapException(ServiceUtils.WrapException)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Returning Unit.Nothing lets Uninstall give a Task with a result, like the other
            // methods.
            return Unit.Nothing;
        }
    }
}
