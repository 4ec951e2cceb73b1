/*
 * Supplies a SQLiteConnection, the type FlamingoDB's constructor takes.
 */
using SQLite.Net;

namespace Flamingo.Data.DL
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
