/*
 * Keeps one lazily opened SQLite connection, shared by all entity types, behind a single static
 * lock. Every public call takes the lock and then goes through Connection. Connection opens the
 * database file on first use and creates a type's table the first time that type is seen in this
 * process. Reads load the whole table and filter it in memory. Delete removes the matched rows one
 * at a time. SaveOrUpdate and InsertOrReplace write with OR REPLACE.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;

namespace _jalmeVio.SQL
{
    /// <summary>
    /// The local SQLite database in the app's personal folder. Predicates run in memory, so they
    /// may use any C# expression; inserts replace a row with the same primary key.
    /// </summary>
    public static class Repository
    {
        private static readonly object gate = new object();
        /// <summary>
        /// Types whose table has been created during this run, so CreateTable runs once per type.
        /// </summary>
        private static readonly HashSet<Type> createdTables = new HashSet<Type>();
        private static SQLiteConnection connection;

        /// <summary>
        /// Touches connection and createdTables without locking, so callers must already hold gate.
        /// </summary>
        private static SQLiteConnection Connection(Type type)
        {
            if (connection == null)
            {
                connection = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "jalmeVio.db3"));
            }

            if (createdTables.Add(type))
            {
                connection.CreateTable(type);
            }

            return connection;
        }

        public static List<T> Find<T>() where T : new()
        {
            return Find<T>(_ => true);
        }

        public static List<T> Find<T>(Func<T, bool> predicate) where T : new()
        {
            lock (gate)
            {
                // ToList runs inside the lock, so the whole table is read before the lock is
                // released.
                return Connection(typeof(T)).Table<T>().Where(predicate).ToList();
            }
        }

        public static T FindOne<T>(Func<T, bool> predicate) where T : new()
        {
            // Gives default(T), which is null for classes, when nothing matches, and it still
            // reads the whole table.
            return Find(predicate).FirstOrDefault();
        }

        public static void Delete<T>(Func<T, bool> predicate) where T : new()
        {
            lock (gate)
            {
                var db = Connection(typeof(T));
                // The matches are copied to a list first so no row is deleted while the table
                // query is still being enumerated.
                foreach (var item in db.Table<T>().Where(predicate).ToList())
                {
                    db.Delete(item);
                }
            }
        }

        public static void DeleteAll<T>() where T : new()
        {
            lock (gate)
            {
                Connection(typeof(T)).DeleteAll<T>();
            }
        }

        public static void SaveOrUpdate<T>(IEnumerable<T> list)
        {
            lock (gate)
            {
                // The table comes from the static type T, not from the items' runtime types.
                Connection(typeof(T)).InsertAll(list, "OR REPLACE");
            }
        }

        public static void InsertOrReplace(object item)
        {
            lock (gate)
            {
                // Here the table comes from the runtime type, and a null item throws at GetType.
                Connection(item.GetType()).InsertOrReplace(item);
            }
        }
    }
}
