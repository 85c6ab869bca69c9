// Stand-in for System.Data.OracleClient, with only the members GaltaFen's OracleHelper and its
// callers use. The connection string is SQLite's ("Data Source=<file>"); the work is handed on to
// Mono.Data.Sqlite, where Oracle's ":name" binds work as they are.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OracleClient
{
    public sealed class OracleConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public OracleConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public void Open() { Inner.Open(); }

        public void Close() { Inner.Close(); }

        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection
    {
        private readonly SqliteParameterCollection inner;

        internal OracleParameterCollection(SqliteParameterCollection inner)
        {
            this.inner = inner;
        }

        public void AddRange(OracleParameter[] values)
        {
            foreach (var p in values)
            {
                inner.Add(new SqliteParameter(p.ParameterName, p.Value ?? DBNull.Value));
            }
        }
    }

    public sealed class OracleCommand
    {
        internal readonly SqliteCommand Inner;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            Connection = connection;
            Inner = new SqliteCommand(commandText, connection.Inner);
            Parameters = new OracleParameterCollection(Inner.Parameters);
        }

        public OracleConnection Connection { get; private set; }

        public OracleParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery() { return Inner.ExecuteNonQuery(); }

        public object ExecuteScalar() { return Inner.ExecuteScalar(); }

        public OracleDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new OracleDataReader(Inner.ExecuteReader(behavior));
        }
    }

    public sealed class OracleDataReader : IDisposable
    {
        private readonly SqliteDataReader inner;

        internal OracleDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public object this[string name] { get { return inner[name]; } }

        public bool Read() { return inner.Read(); }

        public void Dispose() { inner.Dispose(); }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            // The adapter's SelectCommand is the wrapped SqliteCommand, so filling a DataSet runs
            // directly on Mono.Data.Sqlite; in the real OracleDataAdapter, SelectCommand is the
            // OracleCommand that was passed in.
            SelectCommand = selectCommand.Inner;
        }
    }
}
