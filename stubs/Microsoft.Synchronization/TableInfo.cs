// A stand-in for the Sync Framework toolkit client, written for running the app here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Synchronization.ClientServices.SQLite
{
    /// <summary>The table of one schema type: its columns, keys and provisioning SQL.</summary>
    internal sealed class TableInfo
    {
        internal sealed class Column
        {
            public string Name;
            public string SqlType;
            public bool IsKey;
            public bool IsAutoIncrement;
            public bool IsBlob;
        }

        public string Name { get; private set; }
        public string TrackingName => Name + "_tracking";
        public List<Column> Columns { get; } = new List<Column>();
        public List<Column> Keys => Columns.Where(c => c.IsKey).ToList();

        public static TableInfo For(Type type)
        {
            var info = new TableInfo { Name = type.Name };
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0
                    || p.GetGetMethod() == null || p.GetSetMethod() == null)
                    continue;
                var sqlType = SqlTypeOf(p.PropertyType, p.GetCustomAttribute<MaxLengthAttribute>());
                if (sqlType == null)
                    continue;
                info.Columns.Add(new Column
                {
                    Name = p.Name,
                    SqlType = sqlType,
                    IsKey = p.IsDefined(typeof(PrimaryKeyAttribute)),
                    IsAutoIncrement = p.IsDefined(typeof(AutoIncrementAttribute)),
                    IsBlob = p.PropertyType == typeof(byte[]),
                });
            }
            return info;
        }

        private static string SqlTypeOf(Type type, MaxLengthAttribute maxLength)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
                return maxLength != null ? "varchar(" + maxLength.Length + ")" : "varchar";
            if (type.IsEnum || type == typeof(bool) || type == typeof(byte) || type == typeof(sbyte)
                || type == typeof(short) || type == typeof(ushort) || type == typeof(int))
                return "integer";
            if (type == typeof(uint) || type == typeof(long) || type == typeof(ulong))
                return "bigint";
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                return "float";
            if (type == typeof(Guid))
                return "varchar(36)";
            if (type == typeof(DateTime))
                return "datetime";
            if (type == typeof(DateTimeOffset))
                return "bigint";
            if (type == typeof(byte[]))
                return "blob";
            return null;
        }

        public bool IsBlobColumn(string name)
        {
            return Columns.Any(c => c.IsBlob && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>"k1" = ? AND "k2" = ? (keys in declaration order).</summary>
        public string KeyWhere()
        {
            return string.Join(" AND ", Keys.Select(k => Db.Quote(k.Name) + " = ?"));
        }

        public string CreateTableSql()
        {
            var keys = Keys;
            bool rowIdKey = keys.Count == 1 && keys[0].IsAutoIncrement && keys[0].SqlType == "integer";
            var parts = Columns.Select(c => Db.Quote(c.Name) + " " + c.SqlType +
                                            (rowIdKey && c.IsKey ? " PRIMARY KEY AUTOINCREMENT NOT NULL" : "")).ToList();
            if (!rowIdKey && keys.Count > 0)
                parts.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(k => Db.Quote(k.Name))) + ")");
            return "CREATE TABLE IF NOT EXISTS " + Db.Quote(Name) + " (" + string.Join(", ", parts) + ")";
        }

        public string CreateTrackingSql()
        {
            var parts = Keys.Select(k => Db.Quote(k.Name) + " " + k.SqlType + " NOT NULL").ToList();
            parts.Add("Oem_IsTombStone INTEGER");
            parts.Add("Oem_IsDirty INTEGER");
            parts.Add("Oem_LastModifiedDate DATETIME");
            parts.Add("PRIMARY KEY (" + string.Join(", ", Keys.Select(k => Db.Quote(k.Name))) + ")");
            return "CREATE TABLE IF NOT EXISTS " + Db.Quote(TrackingName) + " (" + string.Join(", ", parts) + ")";
        }

        public IEnumerable<string> CreateTriggersSql()
        {
            var keyList = string.Join(", ", Keys.Select(k => Db.Quote(k.Name)));
            string Mark(string rowRef, int tombstone) =>
                "INSERT INTO " + Db.Quote(TrackingName) + " (" + keyList + ", Oem_IsTombStone, Oem_IsDirty, Oem_LastModifiedDate) VALUES (" +
                string.Join(", ", Keys.Select(k => rowRef + "." + Db.Quote(k.Name))) + ", " + tombstone + ", 1, " + SQLiteContext.NowSql + ")" +
                " ON CONFLICT (" + keyList + ") DO UPDATE SET Oem_IsTombStone = " + tombstone + ", Oem_IsDirty = 1, Oem_LastModifiedDate = " +
                SQLiteContext.NowSql + ";";
            var keysChanged = string.Join(" OR ", Keys.Select(k => "OLD." + Db.Quote(k.Name) + " IS NOT NEW." + Db.Quote(k.Name)));

            yield return "CREATE TRIGGER IF NOT EXISTS " + Db.Quote(Name + "_insert_trigger") + " AFTER INSERT ON " + Db.Quote(Name) +
                         " BEGIN " + Mark("NEW", 0) + " END";
            yield return "CREATE TRIGGER IF NOT EXISTS " + Db.Quote(Name + "_update_trigger") + " AFTER UPDATE ON " + Db.Quote(Name) +
                         " BEGIN " + Mark("NEW", 0) + " END";
            // An update that changes the key leaves a tombstone for the old key.
            yield return "CREATE TRIGGER IF NOT EXISTS " + Db.Quote(Name + "_rekey_trigger") + " AFTER UPDATE ON " + Db.Quote(Name) +
                         " WHEN " + keysChanged + " BEGIN " + Mark("OLD", 1) + " END";
            yield return "CREATE TRIGGER IF NOT EXISTS " + Db.Quote(Name + "_delete_trigger") + " AFTER DELETE ON " + Db.Quote(Name) +
                         " BEGIN " + Mark("OLD", 1) + " END";
        }
    }
}
