/*
 * Wraps one SQLite connection, obtained from the platform through DependencyService, for three
 * tables: sale order lines, authentication rows and a string-keyed cache. IDatabaseBaseModel types
 * go through the generic methods, which find rows by integer ID. CacheModel does not implement
 * that interface, so it has its own methods keyed by string. Every method except the constructor
 * holds one static lock while it uses the connection.
 */
using System.Collections.Generic;
using System.Linq;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Services;

using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX
{
    public class GlobalObritiaDatabase
    {
        /// <summary>
        /// Static, so every instance of this class shares it, whatever connection each instance
        /// holds.
        /// </summary>
        static object locker = new object();

        SQLiteConnection database;

        public GlobalObritiaDatabase()
        {
            // CreateTable only builds a table that is missing, so existing rows survive each
            // construction. This setup runs without the lock.
            database = DependencyService.Get<ISQLite>().GetConnection();
            database.CreateTable<SaleOrderModel>();
            database.CreateTable<AuthenticationModel>();
            database.CreateTable<CacheModel>();  
        }

        /// <summary>
        /// Dropping and recreating all three tables loses every order line, authentication row and
        /// cache entry.
        /// </summary>
        public void CleanDatabase()
        {
            lock (locker)
            {
                database.DropTable<SaleOrderModel>();
                database.DropTable<AuthenticationModel>();
                database.DropTable<CacheModel>();

                database.CreateTable<SaleOrderModel>();
                database.CreateTable<AuthenticationModel>();
                database.CreateTable<CacheModel>();
            }
        }

        public IEnumerable<T> GetRows<T>() where T : IDatabaseBaseModel, new()
        {
            lock (locker)
            {
                // ToList runs the query while the lock is held. Returning the lazy query would run
                // it later, outside the lock.
                return database.Table<T>().Select(i => i).ToList();
            }
        }

        public long GetRowCount<T>() where T : IDatabaseBaseModel, new()
        {
            lock (locker)
            {
                return database.Table<T>().Count();
            }
        }

        public T GetRow<T>(int id) where T : IDatabaseBaseModel, new()
        {
            lock (locker)
            {
                // Returns default(T), null for class types, when no row has this ID.
                return database.Table<T>().FirstOrDefault(x => x.ID == id);
            }
        }

        /// <summary>
        /// Inserts the row.
        /// </summary>
        /// <returns>The number of entries added to the database.</returns>
        /// <param name="item">Item.</param>
        public int InsertRow<T>(T item) where T : IDatabaseBaseModel
        {
            lock (locker)
            {
                // Returns the count of rows added, which is 1 on success. sqlite-net also writes
                // the new AutoIncrement key back into the item.
                return database.Insert(item);
            }
        }

        /// <summary>
        /// Updates the row.
        /// </summary>
        /// <returns>The row.</returns>
        /// <param name="item">Item.</param>
        public int UpdateRow<T>(T item) where T : IDatabaseBaseModel
        {
            lock (locker)
            {
                return database.Update(item);
            }
        }

        /// <summary>
        /// Updates the rows.
        /// </summary>
        /// <param name="items">Items.</param>
        public int UpdateRows<T>(T[] items, bool runInTransaction) where T : IDatabaseBaseModel
        {
            lock (locker)
            {
                // When runInTransaction is true, all updates commit or roll back together. The
                // result is the total number of rows updated.
                return database.UpdateAll(items, runInTransaction);
            }
        }

        /// <summary>
        /// Inserts or replace row.
        /// </summary>
        /// <returns>The or replace row.</returns>
        /// <param name="item">Item.</param>
        public int InsertOrReplaceRow<T>(T item) where T : IDatabaseBaseModel
        {
            lock (locker)
            {
                return database.InsertOrReplace(item);
            }
        }

        public int DeleteRow<T>(int id) where T : IDatabaseBaseModel
        {
            lock (locker)
            {
                // Deletes by primary key and returns 0 when no row has that ID.
                return database.Delete<T>(id);
            }
        }

        /// <summary>
        /// Cache Methods
        /// </summary>
        /// <returns>Cache Keys.</returns>
        public IEnumerable<string> GetCacheKeys()
        {
            lock (locker)
            {
                // Selecting only the Key column leaves Content unset in the mapped objects.
                // ToArray builds the result before the lock is released.
                return database.Query<CacheModel>("SELECT Key FROM [CacheModel]").Select(m => m.Key).ToArray();
            }
        }

        public CacheModel GetCache(string key)
        {
            lock (locker)
            {
                return database.Table<CacheModel>().FirstOrDefault(x => x.Key == key);
            }
        }

        public int InsertOrReplaceCache(CacheModel cache)
        {
            lock (locker)
            {
                // Key is the primary key, so an entry with an existing key replaces that row
                // instead of adding a second one.
                return database.InsertOrReplace(cache);
            }
        }

        public int DeleteCache(string key)
        {
            lock (locker)
            {
                return database.Delete<CacheModel>(key);
            }
        }
    }
}
