/*
 * Defines the authentication failure types, all derived from AuthException and AppException.
 * RequestFacade.Execute treats SessionLost, InvalidInstall, Unauthorized and
 * TooManyRegistrationAttempts separately. InvalidVerificationCodeException and the base type fall
 * into its generic handler, which logs them and wraps them.
 */
namespace Flamingo.Common.Services.Auth
{
    public class AuthException : AppException
    {
        public AuthException(string message) : base(message)
        {
        }
    }

    public class SessionLostException : AuthException
    {
        public SessionLostException(string message) : base(message)
        {
        }
    }

    public class InvalidInstallException : AuthException
    {
        public InvalidInstallException(string message) : base(message)
        {
        }
    }

    public class UnauthorizedException : AuthException
    {
        public UnauthorizedException(string message) : base(message)
        {
        }
    }

    public class InvalidVerificationCodeException : AuthException
    {
        public InvalidVerificationCodeException(string message) : base(message)
        {
        }
    }

    public class TooManyRegistrationAttemptsException : AuthException
    {
        public TooManyRegistrationAttemptsException(string message) : base(message)
        {
        }
    }
}
