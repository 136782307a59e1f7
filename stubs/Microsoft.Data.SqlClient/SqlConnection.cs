// Stand-in for Microsoft.Data.SqlClient's SqlConnection: takes the SQL Server connection string
// from settings, translates it to Npgsql's form and opens a PostgreSQL connection, which stands in
// for SQL Server on this machine. Failures to connect are thrown as SqlException.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlConnection : DbConnection
    {
        private readonly NpgsqlConnection _connection = new();
        private string _connectionString = string.Empty;

        static SqlConnection()
        {
            SqlServerDialect.UseSqlServerDateTimes();
        }

        public SqlConnection()
        {
        }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>The PostgreSQL connection the commands run on.</summary>
        internal NpgsqlConnection Connection => _connection;

        public override string ConnectionString
        {
            get => _connectionString;
            set
            {
                _connectionString = value ?? string.Empty;
                // Keywords with no Npgsql counterpart are dropped by the translation, where
                // SqlClient rejects an unknown keyword with ArgumentException; the getter still
                // returns the string as given.
                _connection.ConnectionString = SqlServerDialect.TranslateConnectionString(_connectionString);
            }
        }

        public override string Database => _connection.Database;

        public override string DataSource => _connection.DataSource;

        public override string ServerVersion => _connection.ServerVersion;

        public override ConnectionState State => _connection.State;

        /// <summary>
        /// Npgsql changes the database by closing and reopening the connection, so session state
        /// such as temporary tables is lost, unlike SqlClient.
        /// </summary>
        public override void ChangeDatabase(string databaseName) => _connection.ChangeDatabase(databaseName);

        public override void Open()
        {
            try
            {
                _connection.Open();
            }
            catch (NpgsqlException exception)
            {
                throw SqlException.From(exception);
            }
        }

        public override async Task OpenAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _connection.OpenAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (NpgsqlException exception)
            {
                throw SqlException.From(exception);
            }
        }

        public override void Close() => _connection.Close();

        public new SqlCommand CreateCommand() => new SqlCommand(null, this);

        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            _connection.BeginTransaction(isolationLevel);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _connection.Dispose();
            base.Dispose(disposing);
        }
    }
}
