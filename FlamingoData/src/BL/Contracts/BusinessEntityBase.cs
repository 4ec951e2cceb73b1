using SQLite.Net.Attributes;

namespace Flamingo.Data.BL.Contracts
{
    /// <summary>
    /// Base for every stored entity. ID 0 means the row is not inserted yet, which SaveItem relies
    /// on.
    /// </summary>
    public abstract class BusinessEntityBase : IBusinessEntity
    {
        #region Constructor
        protected BusinessEntityBase()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        ///     ID of the object in the db.  This is an auto-incremented Id field.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        #endregion
    }
}
