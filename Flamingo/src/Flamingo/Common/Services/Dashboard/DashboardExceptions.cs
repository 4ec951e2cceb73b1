/*
 * Two AppException subclasses that carry only the server's message; callers tell them apart by
 * type.
 */
namespace Flamingo.Common.Services.Dashboard
{
    public class NotEnoughBalanceException : AppException
    {
        public NotEnoughBalanceException(string message) : base(message)
        {
        }
    }

    public class BonusIsNotAvailableException : AppException
    {
        public BonusIsNotAvailableException(string message) : base(message)
        {
        }
    }
}
