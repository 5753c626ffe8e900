// A stand-in for the Sync Framework toolkit client, written for running the app here.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SQLitePCL;
using SqliteConnection = SQLite.SQLiteConnection;

namespace Microsoft.Synchronization.ClientServices.SQLite
{
    /// <summary>
    /// Untyped reads over a sqlite-net connection (sqlite-net only maps rows to classes) and the
    /// conversion of stored values to and from JSON. Values stay as SQLite stores them: long,
    /// double, string, byte[] or null.
    /// </summary>
    internal static class Db
    {
        public static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        public static List<Dictionary<string, object>> Query(SqliteConnection conn, string sql, params object[] args)
        {
            var db = conn.Handle;
            int rc = raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt);
            if (rc != raw.SQLITE_OK)
                throw new InvalidOperationException("SQLite error " + rc + ": " + raw.sqlite3_errmsg(db).utf8_to_string() + " in " + sql);
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    int index = i + 1;
                    switch (args[i])
                    {
                        case null: raw.sqlite3_bind_null(stmt, index); break;
                        case long l: raw.sqlite3_bind_int64(stmt, index, l); break;
                        case int n: raw.sqlite3_bind_int64(stmt, index, n); break;
                        case double d: raw.sqlite3_bind_double(stmt, index, d); break;
                        case byte[] b: raw.sqlite3_bind_blob(stmt, index, b); break;
                        default: raw.sqlite3_bind_text(stmt, index, Convert.ToString(args[i], System.Globalization.CultureInfo.InvariantCulture)); break;
                    }
                }

                var rows = new List<Dictionary<string, object>>();
                while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                {
                    int count = raw.sqlite3_column_count(stmt);
                    var row = new Dictionary<string, object>(count, StringComparer.OrdinalIgnoreCase);
                    for (int c = 0; c < count; c++)
                    {
                        object value;
                        switch (raw.sqlite3_column_type(stmt, c))
                        {
                            case raw.SQLITE_INTEGER: value = raw.sqlite3_column_int64(stmt, c); break;
                            case raw.SQLITE_FLOAT: value = raw.sqlite3_column_double(stmt, c); break;
                            case raw.SQLITE_TEXT: value = raw.sqlite3_column_text(stmt, c).utf8_to_string(); break;
                            case raw.SQLITE_BLOB: value = raw.sqlite3_column_blob(stmt, c).ToArray(); break;
                            default: value = null; break;
                        }
                        row[raw.sqlite3_column_name(stmt, c).utf8_to_string()] = value;
                    }
                    rows.Add(row);
                }
                if (rc != raw.SQLITE_DONE)
                    throw new InvalidOperationException("SQLite error " + rc + ": " + raw.sqlite3_errmsg(db).utf8_to_string() + " in " + sql);
                return rows;
            }
            finally
            {
                raw.sqlite3_finalize(stmt);
            }
        }

        public static bool TableExists(SqliteConnection conn, string name)
        {
            return Query(conn, "SELECT name FROM sqlite_master WHERE type = 'table' AND name = ? COLLATE NOCASE", name).Count > 0;
        }

        public static List<string> Columns(SqliteConnection conn, string table)
        {
            return Query(conn, "PRAGMA table_info(" + Quote(table) + ")").Select(r => (string)r["name"]).ToList();
        }

        public static JToken ToJson(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case byte[] b: return new JValue(Convert.ToBase64String(b));
                default: return new JValue(value);
            }
        }

        public static object FromJson(JToken token, bool blob)
        {
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>() ? 1L : 0L;
                case JTokenType.String:
                    var text = token.Value<string>();
                    return blob ? Convert.FromBase64String(text) : text;
                default:
                    return token.ToString(Newtonsoft.Json.Formatting.None);
            }
        }
    }
}
