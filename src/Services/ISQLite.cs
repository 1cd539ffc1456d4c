using SQLite;

namespace Dorriro.MobApp.SYROLIX.Services
{
    /// <summary>
    /// Opens the platform's local database file.
    /// </summary>
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
