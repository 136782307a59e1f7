// Stand-in for Microsoft.EntityFrameworkCore.SqlServer's UseSqlServer: SQL Server can't be had here,
// so the context runs on EF Core's PostgreSQL provider (UseNpgsql). The SQL Server connection string
// is translated to Npgsql's form, and SqlServerStandInExtension adapts the model (store types,
// defaults) and the raw SQL the code sends.
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(
            this DbContextOptionsBuilder optionsBuilder,
            string connectionString,
            Action<SqlServerDbContextOptionsBuilder> sqlServerOptionsAction = null)
        {
            SqlServerDialect.UseSqlServerDateTimes();
            optionsBuilder.UseNpgsql(SqlServerDialect.TranslateConnectionString(connectionString),
                _ => sqlServerOptionsAction?.Invoke(new SqlServerDbContextOptionsBuilder(optionsBuilder)));

            var extension = optionsBuilder.Options.FindExtension<SqlServerStandInExtension>() ?? new SqlServerStandInExtension();
            ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);
            return optionsBuilder;
        }

        public static DbContextOptionsBuilder<TContext> UseSqlServer<TContext>(
            this DbContextOptionsBuilder<TContext> optionsBuilder,
            string connectionString,
            Action<SqlServerDbContextOptionsBuilder> sqlServerOptionsAction = null)
            where TContext : DbContext =>
            (DbContextOptionsBuilder<TContext>)UseSqlServer((DbContextOptionsBuilder)optionsBuilder, connectionString, sqlServerOptionsAction);
    }
}
