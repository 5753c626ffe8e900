// A stand-in for the Sync Framework toolkit client, written for running the app here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Synchronization.ClientServices.Common;
using Newtonsoft.Json.Linq;
using SqliteConnection = SQLite.SQLiteConnection;

namespace Microsoft.Synchronization.ClientServices.SQLite
{
    /// <summary>
    /// A sync scope kept in a local SQLite file: one table per schema type, a
    /// &lt;Table&gt;_tracking table whose triggers mark local changes dirty, and a row in the
    /// scope_info table holding the configuration. SynchronizeAsync uploads the dirty rows and
    /// applies the server's changes (JSON over HTTP, see SyncProtocol).
    /// </summary>
    public abstract class SQLiteContext
    {
        internal const string ScopeInfoTable = "scope_info";

        // The text form sqlite-net (storeDateTimeAsTicks: false) writes and binds DateTime in, so
        // the tracking dates and LastSyncDate compare with the app's DateTime parameters.
        internal const string DateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffff";
        internal const string NowSql = "strftime('%Y-%m-%dT%H:%M:%f','now')";

        private readonly IReadOnlyList<TableInfo> tables;
        private readonly string scopeName;
        private readonly int uploadBatchSize;

        protected SQLiteContext(OfflineSchema schema, string scopeName, string databasePath, Uri serviceUri,
                                CookieContainer cookieContainer = null, int uploadBatchSize = -1)
        {
            if (schema == null) throw new ArgumentNullException(nameof(schema));
            if (string.IsNullOrEmpty(scopeName)) throw new ArgumentNullException(nameof(scopeName));
            if (string.IsNullOrEmpty(databasePath)) throw new ArgumentNullException(nameof(databasePath));

            this.scopeName = scopeName;
            this.uploadBatchSize = uploadBatchSize;
            DatabasePath = databasePath;
            ServiceUri = serviceUri;
            tables = schema.Collections.Select(TableInfo.For).ToList();
        }

        public Uri ServiceUri { get; private set; }

        public string DatabasePath { get; }

        /// <summary>Raised for each stage of SynchronizeAsync, on the thread running the sync.</summary>
        public event EventHandler<SyncProgressEventArgs> Progress;

        /// <summary>
        /// This scope's row of the scope_info table, read from the database on each get; null when
        /// the database, the table or the row does not exist (scope not provisioned).
        /// </summary>
        public SQLiteConfiguration Configuration
        {
            get
            {
                if (!File.Exists(DatabasePath))
                    return null;
                using (var conn = Open())
                    return ReadConfiguration(conn);
            }
        }

        /// <summary>Creates the scope's tables, tracking tables, triggers and scope row. Idempotent.</summary>
        public void CreateScope()
        {
            using (var conn = Open())
            {
                conn.RunInTransaction(() =>
                {
                    foreach (var table in tables)
                    {
                        if (table.Keys.Count == 0)
                            throw new InvalidOperationException("Type " + table.Name + " has no [PrimaryKey] property.");
                        conn.Execute(table.CreateTableSql());
                        conn.Execute(table.CreateTrackingSql());
                        foreach (var sql in table.CreateTriggersSql())
                            conn.Execute(sql);
                    }

                    conn.Execute("CREATE TABLE IF NOT EXISTS " + ScopeInfoTable +
                                 " (ScopeName varchar PRIMARY KEY NOT NULL, ServiceUri varchar, Anchor varchar, LastSyncDate datetime)");
                    conn.Execute("INSERT OR IGNORE INTO " + ScopeInfoTable + " (ScopeName, ServiceUri) VALUES (?, ?)",
                                 scopeName, ServiceUri?.ToString());
                });
            }
        }

        /// <summary>Sets the URI the sync talks to and stores it in the scope row (when provisioned).</summary>
        public void SetServiceUri(Uri uri)
        {
            ServiceUri = uri;
            if (!File.Exists(DatabasePath))
                return;
            using (var conn = Open())
            {
                if (Db.TableExists(conn, ScopeInfoTable))
                    conn.Execute("UPDATE " + ScopeInfoTable + " SET ServiceUri = ? WHERE ScopeName = ?", uri?.ToString(), scopeName);
            }
        }

        /// <summary>
        /// Uploads the dirty rows, downloads and applies the server's changes since the stored
        /// anchor. Throws InvalidOperationException when the scope is not provisioned and the
        /// WebException of a 401 answer; other failures are returned in the statistics' Error.
        /// </summary>
        public Task<CacheRefreshStatistics> SynchronizeAsync(NetworkCredential credentials, CancellationToken token = default)
        {
            return Task.Run(() => SyncAsync(credentials, token));
        }

        private async Task<CacheRefreshStatistics> SyncAsync(NetworkCredential credentials, CancellationToken token)
        {
            var clock = Stopwatch.StartNew();
            var stats = new CacheRefreshStatistics { StartTime = DateTime.Now };
            void Report(string stage) => Progress?.Invoke(this, new SyncProgressEventArgs(stage, clock.Elapsed));

            Report(SyncProgressStage.StartingSync);

            Report(SyncProgressStage.ReadingConfiguration);
            var config = Configuration;
            if (config == null)
                throw new InvalidOperationException("The scope '" + scopeName + "' is not provisioned: call CreateScope first.");
            if (ServiceUri == null)
                throw new InvalidOperationException("The scope '" + scopeName + "' has no service URI.");

            Report(SyncProgressStage.CheckingTables);
            using (var conn = Open())
            {
                foreach (var table in tables)
                {
                    if (!Db.TableExists(conn, table.Name) || !Db.TableExists(conn, table.TrackingName))
                        throw new InvalidOperationException("The scope '" + scopeName + "' is not provisioned: table " + table.Name + " or its tracking table is missing.");
                }
            }

            var protocol = new SyncProtocol(ServiceUri, credentials);
            try
            {
                await UploadAsync(protocol, stats, Report, token);

                token.ThrowIfCancellationRequested();
                Report(SyncProgressStage.DownloadingChanges);
                var response = await protocol.DownloadAsync(config.Anchor, token);
                stats.TotalChangeSetsDownloaded++;

                token.ThrowIfCancellationRequested();
                Report(SyncProgressStage.ApplyingChanges);
                ApplyDownload(response, config.Anchor, stats);
            }
            catch (WebException ex) when (SyncProtocol.IsUnauthorized(ex))
            {
                throw;
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                stats.Cancelled = true;
            }
            catch (Exception ex)
            {
                stats.Error = ex;
            }

            stats.EndTime = DateTime.Now;
            Report(SyncProgressStage.EndingSync);
            return stats;
        }

        private async Task UploadAsync(SyncProtocol protocol, CacheRefreshStatistics stats, Action<string> report, CancellationToken token)
        {
            List<LocalChange> changes;
            using (var conn = Open())
                changes = ReadDirtyRows(conn);

            // At least one batch, so the credentials are checked at the first call.
            int size = uploadBatchSize > 0 ? uploadBatchSize : Math.Max(1, changes.Count);
            for (int start = 0; start == 0 || start < changes.Count; start += size)
            {
                token.ThrowIfCancellationRequested();
                var batch = changes.Skip(start).Take(size).ToList();
                report(SyncProgressStage.UploadingChanges);

                var answer = await protocol.UploadAsync(batch.Select(c => c.ToJson()), token);
                stats.TotalChangeSetsUploaded++;
                stats.TotalUploads += (uint)batch.Count;
                stats.TotalSyncConflicts += (uint)(answer.Value<long?>("conflicts") ?? 0);

                using (var conn = Open())
                    conn.RunInTransaction(() => { foreach (var change in batch) ClearDirtyMark(conn, change); });
            }
        }

        private List<LocalChange> ReadDirtyRows(SqliteConnection conn)
        {
            var result = new List<LocalChange>();
            foreach (var table in tables)
            {
                var keyList = string.Join(", ", table.Keys.Select(k => Db.Quote(k.Name)));
                var tracked = Db.Query(conn, "SELECT " + keyList + ", Oem_IsTombStone, Oem_LastModifiedDate FROM " +
                                             Db.Quote(table.TrackingName) + " WHERE Oem_IsDirty = 1");
                foreach (var t in tracked)
                {
                    var change = new LocalChange
                    {
                        Table = table,
                        Keys = table.Keys.ToDictionary(k => k.Name, k => t[k.Name], StringComparer.OrdinalIgnoreCase),
                        LastModified = t["Oem_LastModifiedDate"],
                    };
                    if (!IsTrue(t["Oem_IsTombStone"]))
                    {
                        var keyValues = table.Keys.Select(k => change.Keys[k.Name]).ToArray();
                        change.Row = Db.Query(conn, "SELECT * FROM " + Db.Quote(table.Name) + " WHERE " + table.KeyWhere() + " LIMIT 1",
                                              keyValues).FirstOrDefault();
                    }
                    // A dirty mark whose row is gone travels as a delete.
                    change.Deleted = change.Row == null;
                    result.Add(change);
                }
            }
            return result;
        }

        private static void ClearDirtyMark(SqliteConnection conn, LocalChange change)
        {
            var args = change.Table.Keys.Select(k => change.Keys[k.Name]).Append(change.LastModified).ToArray();
            // Only when the row did not change again since it was read.
            var where = " WHERE " + change.Table.KeyWhere() + " AND Oem_LastModifiedDate IS ?";
            if (change.Deleted)
                conn.Execute("DELETE FROM " + Db.Quote(change.Table.TrackingName) + where, args);
            else
                conn.Execute("UPDATE " + Db.Quote(change.Table.TrackingName) + " SET Oem_IsDirty = 0" + where, args);
        }

        private void ApplyDownload(JObject response, string oldAnchor, CacheRefreshStatistics stats)
        {
            var changes = response["changes"] as JArray ?? new JArray();
            var anchorToken = response["anchor"];
            var anchor = anchorToken == null ? oldAnchor : (anchorToken.Type == JTokenType.Null ? null : anchorToken.ToString());

            using (var conn = Open())
            {
                var localColumns = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                uint applied = 0, errors = 0;
                conn.RunInTransaction(() =>
                {
                    foreach (var change in changes.OfType<JObject>())
                    {
                        var table = tables.FirstOrDefault(t => string.Equals(t.Name, (string)change["table"], StringComparison.OrdinalIgnoreCase));
                        if (table == null) { errors++; continue; }
                        if (!localColumns.TryGetValue(table.Name, out var columns))
                            localColumns[table.Name] = columns = Db.Columns(conn, table.Name);
                        if (ApplyChange(conn, table, columns, change)) applied++; else errors++;
                    }

                    conn.Execute("UPDATE " + ScopeInfoTable + " SET Anchor = ?, LastSyncDate = ? WHERE ScopeName = ?",
                                 anchor, DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture), scopeName);
                });
                stats.TotalDownloads += applied;
                stats.TotalSyncErrors += errors;
            }
        }

        private static bool ApplyChange(SqliteConnection conn, TableInfo table, List<string> columns, JObject change)
        {
            var row = change["row"] as JObject;
            var keys = change["keys"] as JObject ?? row;
            if (keys == null) return false;

            var keyValues = new object[table.Keys.Count];
            for (int i = 0; i < keyValues.Length; i++)
            {
                var prop = keys.Properties().FirstOrDefault(p => string.Equals(p.Name, table.Keys[i].Name, StringComparison.OrdinalIgnoreCase));
                if (prop == null || prop.Value.Type == JTokenType.Null) return false;
                keyValues[i] = Db.FromJson(prop.Value, table.Keys[i].IsBlob);
            }

            var where = " WHERE " + table.KeyWhere();
            conn.Execute("DELETE FROM " + Db.Quote(table.Name) + where, keyValues);

            bool deleted = change.Value<bool?>("deleted") ?? false;
            if (deleted || row == null)
            {
                conn.Execute("DELETE FROM " + Db.Quote(table.TrackingName) + where, keyValues);
                return true;
            }

            var names = new List<string>();
            var values = new List<object>();
            foreach (var prop in row.Properties())
            {
                var local = columns.FirstOrDefault(c => string.Equals(c, prop.Name, StringComparison.OrdinalIgnoreCase));
                if (local == null || names.Contains(local)) continue;
                names.Add(local);
                values.Add(Db.FromJson(prop.Value, table.IsBlobColumn(local)));
            }
            conn.Execute("INSERT INTO " + Db.Quote(table.Name) + " (" + string.Join(", ", names.Select(Db.Quote)) +
                         ") VALUES (" + string.Join(", ", names.Select(_ => "?")) + ")", values.ToArray());
            // The insert trigger marked the row dirty: it came from the server, so it is clean.
            conn.Execute("UPDATE " + Db.Quote(table.TrackingName) + " SET Oem_IsDirty = 0, Oem_IsTombStone = 0" + where, keyValues);
            return true;
        }

        private SQLiteConfiguration ReadConfiguration(SqliteConnection conn)
        {
            if (!Db.TableExists(conn, ScopeInfoTable))
                return null;
            var row = Db.Query(conn, "SELECT ScopeName, ServiceUri, Anchor, LastSyncDate FROM " + ScopeInfoTable + " WHERE ScopeName = ?", scopeName)
                        .FirstOrDefault();
            if (row == null)
                return null;

            var uri = row["ServiceUri"] as string;
            var date = DateTime.MinValue;
            if (row["LastSyncDate"] is string text)
                DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date);
            return new SQLiteConfiguration
            {
                ScopeName = (string)row["ScopeName"],
                ServiceUri = string.IsNullOrEmpty(uri) ? null : new Uri(uri),
                Anchor = row["Anchor"] as string,
                LastSyncDate = date,
            };
        }

        private SqliteConnection Open()
        {
            var conn = new SqliteConnection(DatabasePath, storeDateTimeAsTicks: false);
            conn.BusyTimeout = TimeSpan.FromSeconds(10);
            return conn;
        }

        private static bool IsTrue(object value)
        {
            return value is long l ? l != 0 : value is double d ? d != 0 : value is string s && s != "0" && s.Length > 0;
        }

        /// <summary>One dirty tracking row, with the row's current values unless deleted.</summary>
        private sealed class LocalChange
        {
            public TableInfo Table;
            public Dictionary<string, object> Keys;
            public Dictionary<string, object> Row;
            public bool Deleted;
            public object LastModified;

            public JObject ToJson()
            {
                var keys = new JObject();
                foreach (var k in Table.Keys)
                    keys[k.Name] = Db.ToJson(Keys[k.Name]);
                var json = new JObject { ["table"] = Table.Name, ["keys"] = keys, ["deleted"] = Deleted };
                if (!Deleted)
                {
                    var row = new JObject();
                    foreach (var pair in Row)
                        row[pair.Key] = Db.ToJson(pair.Value);
                    json["row"] = row;
                }
                return json;
            }
        }
    }
}
