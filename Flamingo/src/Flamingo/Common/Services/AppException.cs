using System;

namespace Flamingo.Common.Services
{
    /// <summary>
    /// An error the server reported; ServiceUtils maps known codes to its subclasses.
    /// </summary>
    public class AppException : Exception
    {
        public AppException(string message) : base(message)
        {
        }
    }
}
