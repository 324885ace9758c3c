using System.Data;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Used to create a data table conforming to a specific definition and load its contents, and to create new records
    /// </summary>
    public interface IDataTable
    {
        /// <summary>
        /// Table shaped to the adapter's definition. NewRow should create rows with that same
        /// schema.
        /// </summary>
        DataTable DataTable { get; }
        DataRow NewRow();

    }
}
