/*
 * Stores one cached contact entry as a table row: SystemId, name, three phone strings, a label and
 * whether an image exists.
 */
using Flamingo.Data.BL.Contracts;

namespace Flamingo.Data.BL
{
    public class CachedContact : BusinessEntityBase
    {
        public string SystemId { get; set; }

        public string Name { get; set; }

        public string PhoneE164 { get; set; }

        public string PhoneDisplayNumber { get; set; }

        public string PhoneLabel { get; set; }

        public bool HasImage { get; set; }
    }
}
