// Stand-in for the Smartscan server, for running and testing the app here (not the real server).
// Its store: one SQLite file with a generic Rows table (any scope table, rows kept as JSON), filled from
// seed.json when empty; uploaded documents go to a files/<tenant>/ folder beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

namespace SmartscanServer
{
    public class Store
    {
        private readonly object gate = new object();
        private readonly string connectionString;
        // Primary-key columns per table, from seed.json's "keys".
        private readonly Dictionary<string, string[]> keys = new Dictionary<string, string[]>(StringComparer.Ordinal);
        private long version;

        // Rows are kept as written, without escaping '+' or non-ASCII letters.
        public static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public string FilesFolder { get; }

        public Store(string dbPath, string seedPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            FilesFolder = Path.Combine(Path.GetDirectoryName(dbPath), "files");
            connectionString = new SqliteConnectionStringBuilder { DataSource = dbPath }.ToString();

            var seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            foreach (var pair in seed["keys"].AsObject())
                keys[pair.Key] = pair.Value.AsArray().Select(c => c.GetValue<string>()).ToArray();

            using var conn = Open();
            Execute(conn, null, @"CREATE TABLE IF NOT EXISTS Rows(Tbl TEXT NOT NULL, Key TEXT NOT NULL, TenantID INTEGER NULL,
                                    Version INTEGER NOT NULL, Deleted INTEGER NOT NULL, Json TEXT NOT NULL, PRIMARY KEY(Tbl, Key))");
            version = Convert.ToInt64(Scalar(conn, null, "SELECT COALESCE(MAX(Version), 0) FROM Rows"));
            if (version == 0)
            {
                using var tx = conn.BeginTransaction();
                foreach (var table in seed["tables"].AsObject())
                    foreach (var row in table.Value.AsArray().Select(r => r.AsObject()))
                    {
                        int? tenant = row.ContainsKey("TenantID") ? row["TenantID"].GetValue<int>() : null;
                        Put(conn, tx, table.Key, KeyOf(table.Key, null, row), tenant, false, row.ToJsonString(JsonOut));
                    }
                tx.Commit();
                Console.WriteLine($"Seeded {version} rows from {seedPath} into {dbPath}");
            }
        }

        public static int TenantOf(JsonObject user) => user["TenantID"].GetValue<int>();

        /// <summary>The active user with this name (case-insensitive) and password, or null.</summary>
        public JsonObject FindUser(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || password == null)
                return null;
            lock (gate)
            {
                using var conn = Open();
                using var cmd = Command(conn, null, "SELECT Json FROM Rows WHERE Tbl = 'User' AND Deleted = 0");
                using var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    var user = JsonNode.Parse(reader.GetString(0)).AsObject();
                    if (string.Equals(Text(user["UserName"]), userName, StringComparison.OrdinalIgnoreCase)
                        && Truthy(user["IsActive"]) && Passwords.Check(password, user))
                        return user;
                }
                return null;
            }
        }

        /// <summary>Stores each change under a new version; returns how many were applied.</summary>
        public int Upload(int tenant, JsonArray changes)
        {
            lock (gate)
            {
                using var conn = Open();
                using var tx = conn.BeginTransaction();
                var applied = 0;
                foreach (var change in changes.OfType<JsonObject>())
                {
                    var table = Text(change["table"]);
                    var row = change["row"] as JsonObject;
                    var keyValues = change["keys"] as JsonObject;
                    if (string.IsNullOrEmpty(table) || (row == null && keyValues == null))
                        continue;
                    var key = KeyOf(table, keyValues, row);

                    JsonObject old = null;
                    using (var cmd = Command(conn, tx, "SELECT TenantID, Json FROM Rows WHERE Tbl = $t AND Key = $k", ("$t", table), ("$k", key)))
                    using (var reader = cmd.ExecuteReader())
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0) && reader.GetInt32(0) != tenant)
                                continue; // another tenant's row: left alone
                            old = JsonNode.Parse(reader.GetString(1)).AsObject();
                        }

                    if (row != null && row.ContainsKey("TenantID"))
                        row["TenantID"] = tenant;
                    var basis = row ?? old;
                    int? rowTenant = basis == null || basis.ContainsKey("TenantID") ? tenant : null;
                    var json = (row ?? old ?? keyValues).ToJsonString(JsonOut);
                    Put(conn, tx, table, key, rowTenant, Truthy(change["deleted"]), json);
                    applied++;
                }
                tx.Commit();
                return applied;
            }
        }

        /// <summary>Every row of the tenant (or shared) changed after the anchor, in version order.</summary>
        public string Download(int tenant, long anchor)
        {
            lock (gate)
            {
                using var conn = Open();
                using var stream = new MemoryStream();
                using (var w = new Utf8JsonWriter(stream))
                {
                    w.WriteStartObject();
                    w.WriteString("anchor", version.ToString());
                    w.WriteStartArray("changes");
                    using var cmd = Command(conn, null, @"SELECT Tbl, Key, Deleted, Json FROM Rows
                                                          WHERE Version > $a AND (TenantID = $t OR TenantID IS NULL)
                                                          ORDER BY Version", ("$a", anchor), ("$t", tenant));
                    using var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        w.WriteStartObject();
                        w.WriteString("table", reader.GetString(0));
                        w.WritePropertyName("keys");
                        w.WriteRawValue(reader.GetString(1));
                        w.WriteBoolean("deleted", reader.GetInt64(2) != 0);
                        w.WritePropertyName("row");
                        w.WriteRawValue(reader.GetString(3));
                        w.WriteEndObject();
                    }
                    w.WriteEndArray();
                    w.WriteEndObject();
                }
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        // Canonical key: a JSON object of the key columns in the table's key order, Guids in lowercase "d" form.
        private string KeyOf(string table, JsonObject keyValues, JsonObject row)
        {
            var columns = keys.TryGetValue(table, out var known) ? known
                : (keyValues ?? new JsonObject()).Select(p => p.Key).OrderBy(k => k, StringComparer.Ordinal).ToArray();
            var key = new JsonObject();
            foreach (var column in columns)
            {
                var value = keyValues?[column] ?? row?[column];
                var text = value is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
                key[column] = text != null && Guid.TryParse(text, out var g) ? g.ToString("d") : value?.DeepClone();
            }
            return key.ToJsonString(JsonOut);
        }

        private void Put(SqliteConnection conn, SqliteTransaction tx, string table, string key, int? tenant, bool deleted, string json)
        {
            version++;
            Execute(conn, tx, @"INSERT INTO Rows(Tbl, Key, TenantID, Version, Deleted, Json) VALUES($t, $k, $n, $v, $d, $j)
                                ON CONFLICT(Tbl, Key) DO UPDATE SET TenantID = excluded.TenantID, Version = excluded.Version,
                                    Deleted = excluded.Deleted, Json = excluded.Json",
                ("$t", table), ("$k", key), ("$n", tenant), ("$v", version), ("$d", deleted ? 1 : 0), ("$j", json));
        }

        internal static string Text(JsonNode node) => node is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

        // Booleans come as 0/1 (sqlite-net's storage) or true/false.
        internal static bool Truthy(JsonNode node) =>
            node is JsonValue v && (v.TryGetValue<bool>(out var b) ? b : v.TryGetValue<long>(out var n) && n != 0);

        private SqliteConnection Open()
        {
            var conn = new SqliteConnection(connectionString);
            conn.Open();
            return conn;
        }

        private static SqliteCommand Command(SqliteConnection conn, SqliteTransaction tx, string sql, params (string, object)[] args)
        {
            var cmd = conn.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = sql;
            foreach (var (name, value) in args)
                cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return cmd;
        }

        private static void Execute(SqliteConnection conn, SqliteTransaction tx, string sql, params (string, object)[] args)
        {
            using var cmd = Command(conn, tx, sql, args);
            cmd.ExecuteNonQuery();
        }

        private static object Scalar(SqliteConnection conn, SqliteTransaction tx, string sql)
        {
            using var cmd = Command(conn, tx, sql);
            return cmd.ExecuteScalar();
        }
    }
}
