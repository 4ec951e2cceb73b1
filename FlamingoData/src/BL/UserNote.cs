/*
 * Stores a user note's text, creation time and colour string as a row.
 */
using System;
using Flamingo.Data.BL.Contracts;

namespace Flamingo.Data.BL
{
    public class UserNote : BusinessEntityBase
    {
        public string Text { get; set; }
        public DateTime CreationTime { get; set; }
        public string AssociatedColorHex { get; set; }
    }
}
