/*
 * Wraps one numeric phone number so it can be stored as a row.
 */
using Flamingo.Data.BL.Contracts;

namespace Flamingo.Data.BL
{
    public class PhoneNumber : BusinessEntityBase
    {
        public long Number { get; set; }
    }
}
