/*
 * Each public method hands its work to Run, which waits on a one-slot semaphore, opens a new
 * DuckDB connection, creates both tables on this instance's first call and then runs the work.
 * Query records move between the queries table and aeQueryRecord by reflection over QueryColumns.
 * Reads set each non-null column's property by its name, and writes read the properties into
 * positional '?' parameters in the same order. Values always travel as parameters; only the fixed
 * column names are joined into the SQL.
 */
using DuckDB.NET.Data;

namespace PririTia
{
    /// <summary>
    /// The program's data in one DuckDB file in the data folder: the key/value rows of the account
    /// store and the saved queries. Calls run one at a time, each on a connection of its own.
    /// </summary>
    public class aeDatabaseService
    {
        // The stored columns of a query record; FilePath identifies the record.
        private static readonly string[] QueryColumns = { "FilePath", "Name", "Folder", "ScheduleType", "ScheduleTime", "LastRun", "Status", "AeQvWB", "Category", "Function", "Pivot", "Arrange", "Filter", "Sort", "Top", "WriteToTextFile" };

        private readonly string connectionString;
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Set only after both CREATE statements succeed, so a failed first call tries them again
        /// on the next one.
        /// </summary>
        private bool created;

        public aeDatabaseService(string folder)
        {
            Directory.CreateDirectory(folder);
            connectionString = "Data Source=" + Path.Combine(folder, "data.duckdb");
        }

        /// <summary>Every key/value row.</summary>
        public Task<Dictionary<string, string>> AeY3zB()
        {
            return Run(connection =>
            {
                var rows = new Dictionary<string, string>();
                using (var command = Command(connection, "SELECT key, value FROM keyvalues"))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read()) rows[reader.GetString(0)] = reader.IsDBNull(1) ? null : reader.GetString(1);
                }
                return rows;
            });
        }

        /// <summary>Inserts the row, or updates its value when the key is there.</summary>
        public Task Ae4y8xX(string key, string value)
        {
            // Replacing works because key is the primary key of the table that Run creates.
            return Run(connection => Execute(connection, "INSERT OR REPLACE INTO keyvalues (key, value) VALUES (?, ?)", key, value));
        }

        /// <summary>Deletes the row of the key.</summary>
        public Task AeVV8q(string key)
        {
            return Run(connection => Execute(connection, "DELETE FROM keyvalues WHERE key = ?", key));
        }

        /// <summary>Every saved query.</summary>
        public Task<List<aeQueryRecord>> Ae9y8gk()
        {
            return Run(connection =>
            {
                var records = new List<aeQueryRecord>();
                using (var command = Command(connection, "SELECT " + string.Join(", ", QueryColumns.Select(Quoted)) + " FROM queries"))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var record = new aeQueryRecord();
                        for (int i = 0; i < QueryColumns.Length; i++)
                        {
                            // Each QueryColumns entry must name a property of aeQueryRecord
                            // exactly. A null column leaves its property at its default, so a null
                            // LastRun reads back as DateTime.MinValue.
                            if (!reader.IsDBNull(i)) typeof(aeQueryRecord).GetProperty(QueryColumns[i]).SetValue(record, reader.GetValue(i));
                        }
                        records.Add(record);
                    }
                }
                return records;
            });
        }

        /// <summary>Stores a new query record.</summary>
        public Task Ae9y5q9q(aeQueryRecord record)
        {
            // Nothing checks for an existing FilePath, and the queries table has no key, so a
            // second insert with the same FilePath adds a second row.
            string sql = "INSERT INTO queries (" + string.Join(", ", QueryColumns.Select(Quoted)) + ") VALUES (" + string.Join(", ", QueryColumns.Select(_ => "?")) + ")";
            return Run(connection => Execute(connection, sql, Values(record, QueryColumns)));
        }

        /// <summary>Writes the record over the stored one with its FilePath.</summary>
        public Task AeYK5x(aeQueryRecord record)
        {
            // FilePath is skipped because it comes first in QueryColumns. The 15 other values fill
            // the SET marks, and the appended FilePath fills the WHERE mark, giving 16 parameters
            // in all.
            string[] columns = QueryColumns.Skip(1).ToArray();
            string sql = "UPDATE queries SET " + string.Join(", ", columns.Select(column => Quoted(column) + " = ?")) + " WHERE \"FilePath\" = ?";
            return Run(connection => Execute(connection, sql, Values(record, columns).Append(record.FilePath).ToArray()));
        }

        /// <summary>Deletes the stored record with the record's FilePath.</summary>
        public Task Ae0b8gj(aeQueryRecord record)
        {
            return Run(connection => Execute(connection, "DELETE FROM queries WHERE \"FilePath\" = ?", record.FilePath));
        }

        private static string Quoted(string column) => "\"" + column + "\"";

        private static object[] Values(aeQueryRecord record, string[] columns)
        {
            return columns.Select(column => typeof(aeQueryRecord).GetProperty(column).GetValue(record)).ToArray();
        }

        private static DuckDBCommand Command(DuckDBConnection connection, string sql, params object[] values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            // Parameters bind by position to the '?' marks in order; null becomes DBNull.Value so
            // it is stored as SQL NULL.
            foreach (object value in values) command.Parameters.Add(new DuckDBParameter(value ?? DBNull.Value));
            return command;
        }

        private static int Execute(DuckDBConnection connection, string sql, params object[] values)
        {
            // Returns the number of rows affected; the callers in this class discard it.
            using (var command = Command(connection, sql, values)) return command.ExecuteNonQuery();
        }

        private async Task<T> Run<T>(Func<DuckDBConnection, T> work)
        {
            // Has no cancellation token, so a caller waits as long as the work ahead of it takes;
            // the work itself runs synchronously while holding the gate.
            await gate.WaitAsync();
            try
            {
                using (var connection = new DuckDBConnection(connectionString))
                {
                    connection.Open();
                    if (!created)
                    {
                        Execute(connection, "CREATE TABLE IF NOT EXISTS keyvalues (key VARCHAR PRIMARY KEY, value VARCHAR)");
                        // LastRun is the only TIMESTAMP column, matching the record's only
                        // DateTime property; every other column is VARCHAR.
                        Execute(connection, "CREATE TABLE IF NOT EXISTS queries (" + string.Join(", ", QueryColumns.Select(column => Quoted(column) + (column == "LastRun" ? " TIMESTAMP" : " VARCHAR"))) + ")");
                        created = true;
                    }
                    return work(connection);
                }
            }
            finally
            {
                // Released in finally, so work that throws does not leave the gate taken and block
                // every later call.
                gate.Release();
            }
        }
    }
}
