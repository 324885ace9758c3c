/*
 * Declares a read-only string Key for implementing types to expose.
 */
using System.Data.SqlServerCe;

namespace ZenroLin.Mobile.Controls
{
    public interface IHasKey
    {
        string Key { get; }
    }
}
