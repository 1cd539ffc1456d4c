/*
 * Gives shared code, through the Xamarin.Forms dependency service, a SQLite connection to a fixed
 * database file in the app's personal folder.
 */
using System;
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.Droid;
using System.IO;
using SQLite;
using Dorriro.MobApp.SYROLIX.Services;

[assembly: Dependency(typeof(Dorriro.MobApp.SYROLIX.Droid.SQLite_Android))]

namespace Dorriro.MobApp.SYROLIX.Droid
{
    public class SQLite_Android : ISQLite
    {
        private const string DB_FILE_NAME = "ObritiaGlobalSQLite";
        public SQLite_Android() { }
        public SQLiteConnection GetConnection()
        {
            var documentsPath =  Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = Path.Combine(documentsPath, DB_FILE_NAME);
            // Opens a new connection on every call, and true stores DateTime values as ticks.
            var conn = new SQLiteConnection(path, true);

            // Return the database connection 
            return conn;
        }
    }
}
