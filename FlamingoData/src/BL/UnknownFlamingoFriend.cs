/*
 * Stores one numeric number as an indexed row in its own table.
 */
using Flamingo.Data.BL.Contracts;
using SQLite.Net.Attributes;

namespace Flamingo.Data.BL
{
    public class UnknownFlamingoFriend : BusinessEntityBase
    {
        [Indexed]
        public long Number { get; set; }
    }
}
