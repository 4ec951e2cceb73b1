/*
 * An outgoing message text paired with a numeric recipient number.
 */
using Flamingo.Data.BL.Contracts;

namespace Flamingo.Data.BL
{
    public class OutgoingMessage : BusinessEntityBase
    {
        public string Message { get; set; }

        public long To { get; set; }
    }
}
