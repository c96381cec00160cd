// Stand-in for System.Data.SqlClient talking to SQL Server LocalDB (which Mono cannot reach):
// only what the plug-in calls. The database file named by AttachDbFilename is opened as a
// SQLite database through Mono.Data.Sqlite; T-SQL N'..' literals are read as plain strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;
        internal readonly List<SqlDataReader> Readers = new List<SqlDataReader>();
        readonly string file;

        public SqlConnection(string connectionString)
        {
            var parts = connectionString.Split(';').Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
            string name;
            parts.TryGetValue("AttachDbFilename", out name);
            file = (name ?? "").Replace('\\', '/');
            Inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, FailIfMissing = true }.ToString());
        }

        public void Open()
        {
            // A missing or unnamed file fails here with FileNotFoundException, whereas SqlClient
            // reports a failed connection as SqlException.
            if (file == "" || !File.Exists(file))
                throw new FileNotFoundException("Database file not found: " + file);
            Inner.Open();
        }

        public void Dispose()
        {
            foreach (SqlDataReader reader in Readers) reader.Dispose();
            Inner.Dispose();
        }
    }

    public class SqlCommand
    {
        readonly SqliteCommand inner;
        readonly SqlConnection connection;
        public SqlParameterCollection Parameters { get; }

        public SqlCommand(string sql, SqlConnection connection)
        {
            this.connection = connection;
            // The lookbehind keeps any N that follows a letter, digit, underscore or quote, so
            // only an N'..' literal that stands alone loses its N.
            inner = new SqliteCommand(Regex.Replace(sql, @"(?<![\w'])N'", "'"), connection.Inner);
            Parameters = new SqlParameterCollection(inner);
        }

        public SqlDataReader ExecuteReader()
        {
            var reader = new SqlDataReader(inner.ExecuteReader());
            connection.Readers.Add(reader);
            return reader;
        }
    }

    public class SqlParameterCollection
    {
        readonly SqliteCommand command;
        internal SqlParameterCollection(SqliteCommand command) { this.command = command; }

        public void AddWithValue(string parameterName, object value)
        {
            command.Parameters.AddWithValue(parameterName, value);
        }
    }

    public class SqlDataReader : IDisposable
    {
        readonly SqliteDataReader inner;
        internal SqlDataReader(SqliteDataReader inner) { this.inner = inner; }

        public bool Read() { return inner.Read(); }
        public object GetValue(int i) { return inner.GetValue(i); }
        public void Dispose() { inner.Dispose(); }
    }
}
