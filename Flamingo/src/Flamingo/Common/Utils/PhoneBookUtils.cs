using System.Collections.Generic;
using System.Linq;

namespace Flamingo.Common.Utils
{
    /// <summary>
    /// Differences between the phone list the server has and the current one.
    /// </summary>
    public static class PhoneBookUtils
    {
        public class PhoneBookDiff
        {
            public IList<long> OriginalPhonebook { get; set; }

            public IList<long> PhonesAdded { get; set; }

            public IList<long> PhonesRemoved { get; set; }
        }

        public static PhoneBookDiff GetPhonebookDiff(IList<long> cached, IList<long> current)
        {
            return new PhoneBookDiff
            {
                OriginalPhonebook = cached,
                PhonesAdded = current.Except(cached).ToList(),
                PhonesRemoved = cached.Except(current).ToList()
            };
        }

        /// <summary>
        /// The server has nothing yet, so every phone is added.
        /// </summary>
        public static PhoneBookDiff GetInitialPhonebookDiff(IList<long> phones)
        {
            return GetPhonebookDiff(new List<long>(), phones);
        }
    }
}
