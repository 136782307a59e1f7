// Stand-in for what SQL Server does with the context's commands: raw T-SQL sent through EF Core
// (FromSqlRaw, FromSqlInterpolated, ExecuteSqlRaw, ...) is rewritten into PostgreSQL's form before
// it runs, and a PostgreSQL error is thrown as the SqlException SQL Server would give (inside
// DbUpdateException when it happens in SaveChanges, as with SQL Server).
using System.Data.Common;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Logging;
using Npgsql;

namespace Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal
{
    internal sealed class SqlServerCommandInterceptor : DbCommandInterceptor, IDbConnectionInterceptor
    {
        public static readonly SqlServerCommandInterceptor Instance = new();

        public override InterceptionResult<DbDataReader> ReaderExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result)
        {
            Rewrite(command);
            return result;
        }

        public override ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result, CancellationToken cancellationToken = default)
        {
            Rewrite(command);
            return ValueTask.FromResult(result);
        }

        public override InterceptionResult<int> NonQueryExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<int> result)
        {
            Rewrite(command);
            return result;
        }

        public override ValueTask<InterceptionResult<int>> NonQueryExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
        {
            Rewrite(command);
            return ValueTask.FromResult(result);
        }

        public override InterceptionResult<object> ScalarExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<object> result)
        {
            Rewrite(command);
            return result;
        }

        public override ValueTask<InterceptionResult<object>> ScalarExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<object> result, CancellationToken cancellationToken = default)
        {
            Rewrite(command);
            return ValueTask.FromResult(result);
        }

        public override void CommandFailed(DbCommand command, CommandErrorEventData eventData) =>
            Translate(eventData.Exception);

        public override Task CommandFailedAsync(DbCommand command, CommandErrorEventData eventData, CancellationToken cancellationToken = default)
        {
            Translate(eventData.Exception);
            return Task.CompletedTask;
        }

        // A failure EF Core expects (logged at Debug: the provider's own probe whether the database
        // exists) is left to the provider, which catches the PostgreSQL error itself.
        public void ConnectionFailed(DbConnection connection, ConnectionErrorEventData eventData)
        {
            if (eventData.LogLevel != LogLevel.Debug)
                Translate(eventData.Exception);
        }

        public Task ConnectionFailedAsync(DbConnection connection, ConnectionErrorEventData eventData, CancellationToken cancellationToken = default)
        {
            ConnectionFailed(connection, eventData);
            return Task.CompletedTask;
        }

        // EF Core's own SQL for PostgreSQL comes through unchanged: the rewrite touches only T-SQL forms.
        private static void Rewrite(DbCommand command) =>
            command.CommandText = SqlServerDialect.RewriteCommand(command.CommandText);

        private static void Translate(Exception exception)
        {
            if (exception is NpgsqlException npgsqlException)
                throw SqlException.From(npgsqlException);
        }
    }
}
