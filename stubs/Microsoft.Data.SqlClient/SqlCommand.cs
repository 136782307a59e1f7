// Stand-in for Microsoft.Data.SqlClient's SqlCommand: keeps the T-SQL as the code gives it and
// hands it on to Npgsql after SqlServerDialect.RewriteCommand has turned what PostgreSQL reads
// differently ([dbo].[Name], dbo.Name, GETDATE(), ...) into PostgreSQL's form. PostgreSQL errors are
// thrown as SqlException.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlCommand : DbCommand
    {
        private readonly NpgsqlCommand _command = new();
        private SqlConnection _connection;

        public SqlCommand()
        {
        }

        public SqlCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public SqlCommand(string cmdText, SqlConnection connection)
            : this(cmdText)
        {
            _connection = connection;
        }

        /// <summary>The command text as given (T-SQL); it is rewritten only when it runs.</summary>
        public override string CommandText { get; set; } = string.Empty;

        public override int CommandTimeout
        {
            get => _command.CommandTimeout;
            set => _command.CommandTimeout = value;
        }

        public override CommandType CommandType
        {
            get => _command.CommandType;
            set => _command.CommandType = value;
        }

        /// <summary>
        /// This is false until set, while SqlClient's SqlCommand reports true by default.
        /// </summary>
        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get => _command.UpdatedRowSource;
            set => _command.UpdatedRowSource = value;
        }

        public new SqlConnection Connection
        {
            get => _connection;
            set => _connection = value;
        }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set => _connection = (SqlConnection)value;
        }

        protected override DbParameterCollection DbParameterCollection => _command.Parameters;

        protected override DbTransaction DbTransaction
        {
            // SqlClient refuses to run a command on a connection with a pending local transaction
            // unless Transaction is set to it; no such check is made here.
            get => _command.Transaction;
            set => _command.Transaction = (NpgsqlTransaction)value;
        }

        public override void Cancel() => _command.Cancel();

        public override void Prepare() => Run(() => { Bind().Prepare(); return 0; });

        public override int ExecuteNonQuery() => Run(() =>
        {
            var result = Bind().ExecuteNonQuery();
            // SQL Server has no extensions: a script that adds one (citext) makes its types known
            // to the connections that were opened before.
            if (CommandText.Contains("CREATE EXTENSION", StringComparison.OrdinalIgnoreCase))
                _connection.Connection.ReloadTypes();
            return result;
        });

        public override Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken) =>
            RunAsync(() => Bind().ExecuteNonQueryAsync(cancellationToken));

        public override object ExecuteScalar() => Run(() =>
        {
            using NpgsqlDataReader reader = Bind().ExecuteReader();
            return reader.Read() ? SqlServerDialect.CatalogValue(CommandText, reader.GetName(0), reader.GetValue(0)) : null;
        });

        public override Task<object> ExecuteScalarAsync(CancellationToken cancellationToken) => RunAsync(async () =>
        {
            await using NpgsqlDataReader reader = await Bind().ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
            return await reader.ReadAsync(cancellationToken).ConfigureAwait(false)
                ? SqlServerDialect.CatalogValue(CommandText, reader.GetName(0), reader.GetValue(0))
                : null;
        });

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) =>
            Run(() => Bind().ExecuteReader(behavior));

        protected override async Task<DbDataReader> ExecuteDbDataReaderAsync(CommandBehavior behavior, CancellationToken cancellationToken) =>
            await RunAsync(() => Bind().ExecuteReaderAsync(behavior, cancellationToken)).ConfigureAwait(false);

        protected override DbParameter CreateDbParameter() => new SqlParameter();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _command.Dispose();
            base.Dispose(disposing);
        }

        private NpgsqlCommand Bind()
        {
            _command.Connection = _connection?.Connection;
            _command.CommandText = SqlServerDialect.RewriteCommand(CommandText);
            return _command;
        }

        private static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (NpgsqlException exception)
            {
                throw SqlException.From(exception);
            }
        }

        private static async Task<T> RunAsync<T>(Func<Task<T>> action)
        {
            try
            {
                return await action().ConfigureAwait(false);
            }
            catch (NpgsqlException exception)
            {
                throw SqlException.From(exception);
            }
        }
    }
}
