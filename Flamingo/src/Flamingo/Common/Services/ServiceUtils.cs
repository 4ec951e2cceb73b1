/*
 * Maps exceptions from the network layer onto the app's own exception types. Only ServerException
 * is translated: its message is searched for known error codes, and the first code found picks the
 * exception type, which keeps the message text. Any other server error becomes AppException, and
 * non-server exceptions pass through unchanged.
 */
using System;
using Flamingo.Common.Services.Auth;
using Flamingo.Common.Services.Dashboard;
using Network.Api;

namespace Flamingo.Common.Services
{
    public static class ServiceUtils
    {
        /// <summary>
        /// These codes are matched as substrings of the server message, so editing a constant's
        /// text changes which messages match.
        /// </summary>
        private const string Unauthorized = "E_UNAUTHORIZED";
        private const string SessionLost = "E_SESSION_EXPIRED";
        private const string LoginFailed = "E_LOGIN_FAILED";
        private const string NotEnoughBalance = "E_NOT_ENOUGH_BALANCE";
        private const string BonusIsNotAvailable = "E_BONUS_IS_NOT_AVALABLE";
        private const string BadVerificationCode = "E_INVALID_VERIFICATION_CODE";
        private const string TooManyRegistrationAttempts = "E_TO_MANY_REGISTRATION_ATTEMPS";

        /// <summary>
        /// Returns the replacement rather than throwing it, so it can be passed as a mapping
        /// function, as the services do.
        /// </summary>
        public static Exception WrapException(Exception e)
        {
            var serverException = e as ServerException;
            if (serverException != null)
            {
                // Checks run in a fixed order: a message containing both E_SESSION_EXPIRED and
                // E_UNAUTHORIZED yields SessionLostException, because the session check comes
                // first.
                if (serverException.Message.Contains(SessionLost))
                {
                    return new SessionLostException(e.Message);
                }

                if (serverException.Message.Contains(LoginFailed))
                {
                    return new InvalidInstallException(e.Message);
                }

                if (serverException.Message.Contains(Unauthorized))
                {
                    return new UnauthorizedException(e.Message);
                }

                if (serverException.Message.Contains(BadVerificationCode))
                {
                    return new InvalidVerificationCodeException(e.Message);
                }

                if (serverException.Message.Contains(NotEnoughBalance))
                {
                    return new NotEnoughBalanceException(e.Message);
                }

                if (serverException.Message.Contains(BonusIsNotAvailable))
                {
                    return new BonusIsNotAvailableException(e.Message);
                }

                if (serverException.Message.Contains(TooManyRegistrationAttempts))
                {
                    return new TooManyRegistrationAttemptsException(e.Message);
                }

                return new AppException(serverException.Message);
            }

            return e;
        }
    }
}
