namespace Flamingo.Data.BL.Contracts
{
    /// <summary>
    /// Constraint for the FlamingoDB generic helpers, which read and compare ID.
    /// </summary>
    public interface IBusinessEntity
    {
        /// <summary>
        ///     ID of the object in the db.  This is an auto-incremented Id field.
        /// </summary>
        int ID { get; set; }
    }
}
