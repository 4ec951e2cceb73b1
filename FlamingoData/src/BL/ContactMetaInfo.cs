/*
 * Holds per-number contact data as a row: a friend flag, an optional last-use time and a colour
 * string.
 */
using System;
using Flamingo.Data.BL.Contracts;

namespace Flamingo.Data.BL
{
    public class ContactMetaInfo : BusinessEntityBase
    {
        public long Number { get; set; }

        public bool IsFlamingoFriend { get; set; }

        public DateTime? LastUsedTime { get; set; }

        public string AssoiciatedColorHex { get; set; }
    }
}
