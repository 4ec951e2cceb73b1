// Stand-in for SQLite.Net-PCL: only the members that FlamingoDB and the BL classes use. The SQL
// goes to Microsoft.Data.Sqlite, every value as a parameter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SQLite.Net.Attributes
{
    [AttributeUsage(AttributeTargets.Property)] public class PrimaryKeyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public class AutoIncrementAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public class IndexedAttribute : Attribute { }
}

namespace SQLite.Net
{
    using SQLite.Net.Attributes;

    public class SQLiteConnection : IDisposable
    {
        private readonly SqliteConnection _connection;
        private SqliteTransaction _transaction;

        public SQLiteConnection(string databasePath)
        {
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databasePath }.ToString());
            _connection.Open();
        }

        // Columns are the public properties with a setter of any visibility.
        private static PropertyInfo[] Columns(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetSetMethod(true) != null).ToArray();

        private static PropertyInfo Key(Type type) => Columns(type).First(p => p.IsDefined(typeof(PrimaryKeyAttribute), true));

        private static string Quote(string name) => "\"" + name + "\"";

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(int) || type == typeof(long) || type == typeof(bool)) return "integer";
            if (type == typeof(DateTime)) return "bigint";
            return "varchar";
        }

        private static object ToDb(object value) => value switch
        {
            null => DBNull.Value,
            DateTime time => time.Ticks,
            bool flag => flag ? 1L : 0L,
            _ => value
        };

        private static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(DateTime)) return new DateTime(Convert.ToInt64(value));
            if (type == typeof(bool)) return Convert.ToInt64(value) != 0;
            return Convert.ChangeType(value, type);
        }

        private SqliteCommand Command(string sql, params object[] args)
        {
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = _transaction;
            for (var i = 0; i < args.Length; i++)
                command.Parameters.AddWithValue("@p" + i, ToDb(args[i]));
            return command;
        }

        private int Execute(string sql, params object[] args)
        {
            using (var command = Command(sql, args))
                return command.ExecuteNonQuery();
        }

        /// <summary>Creates the table, adds missing columns and indexes the [Indexed] ones.</summary>
        public int CreateTable<T>()
        {
            var type = typeof(T);
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var command = Command("select name from pragma_table_info(@p0)", type.Name))
            using (var reader = command.ExecuteReader())
                while (reader.Read()) existing.Add(reader.GetString(0));
            if (existing.Count == 0)
            {
                var columns = Columns(type).Select(p => Quote(p.Name) + " " + SqlType(p.PropertyType)
                    + (p.IsDefined(typeof(PrimaryKeyAttribute), true) ? " primary key" : "")
                    + (p.IsDefined(typeof(AutoIncrementAttribute), true) ? " autoincrement" : ""));
                Execute("create table " + Quote(type.Name) + " (" + string.Join(", ", columns) + ")");
            }
            else
            {
                foreach (var p in Columns(type).Where(p => !existing.Contains(p.Name)))
                    Execute("alter table " + Quote(type.Name) + " add column " + Quote(p.Name) + " " + SqlType(p.PropertyType));
            }
            foreach (var p in Columns(type).Where(p => p.IsDefined(typeof(IndexedAttribute), true)))
                Execute("create index if not exists " + Quote(type.Name + "_" + p.Name) + " on " + Quote(type.Name) + " (" + Quote(p.Name) + ")");
            return 0;
        }

        /// <summary>The rows of the table as objects, for LINQ.</summary>
        public IEnumerable<T> Table<T>() where T : class
        {
            var type = typeof(T);
            var columns = Columns(type);
            var rows = new List<T>();
            using (var command = Command("select " + string.Join(", ", columns.Select(p => Quote(p.Name))) + " from " + Quote(type.Name)))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    var row = (T)Activator.CreateInstance(type, true);
                    for (var i = 0; i < columns.Length; i++)
                        columns[i].SetValue(row, FromDb(reader.GetValue(i), columns[i].PropertyType));
                    rows.Add(row);
                }
            return rows;
        }

        public int Insert(object obj)
        {
            var type = obj.GetType();
            var key = Key(type);
            var auto = key.IsDefined(typeof(AutoIncrementAttribute), true);
            var columns = Columns(type).Where(p => !(auto && p == key)).ToArray();
            var count = Execute("insert into " + Quote(type.Name) + " (" + string.Join(", ", columns.Select(p => Quote(p.Name)))
                + ") values (" + string.Join(", ", columns.Select((p, i) => "@p" + i)) + ")",
                columns.Select(p => p.GetValue(obj)).ToArray());
            if (auto)
                using (var command = Command("select last_insert_rowid()"))
                    key.SetValue(obj, Convert.ChangeType(command.ExecuteScalar(), key.PropertyType));
            return count;
        }

        public int InsertAll(System.Collections.IEnumerable objects)
        {
            var count = 0;
            RunInTransaction(() =>
            {
                foreach (var obj in objects) count += Insert(obj);
            });
            return count;
        }

        public int Update(object obj)
        {
            var type = obj.GetType();
            var key = Key(type);
            var columns = Columns(type).Where(p => p != key).ToArray();
            return Execute("update " + Quote(type.Name) + " set " + string.Join(", ", columns.Select((p, i) => Quote(p.Name) + " = @p" + i))
                + " where " + Quote(key.Name) + " = @p" + columns.Length,
                columns.Select(p => p.GetValue(obj)).Append(key.GetValue(obj)).ToArray());
        }

        public int Delete<T>(object primaryKey)
        {
            return Execute("delete from " + Quote(typeof(T).Name) + " where " + Quote(Key(typeof(T)).Name) + " = @p0", primaryKey);
        }

        public int DeleteAll<T>()
        {
            return Execute("delete from " + Quote(typeof(T).Name));
        }

        /// <summary>Runs the action in one transaction; a nested call joins the outer one.</summary>
        public void RunInTransaction(Action action)
        {
            if (_transaction != null)
            {
                action();
                return;
            }
            _transaction = _connection.BeginTransaction();
            try
            {
                action();
                _transaction.Commit();
            }
            catch
            {
                _transaction.Rollback();
                throw;
            }
            finally
            {
                _transaction.Dispose();
                _transaction = null;
            }
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
