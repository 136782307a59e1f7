// Stand-in for Microsoft.EntityFrameworkCore.SqlServer's SqlServerDbContextOptionsBuilder: the
// relational options (CommandTimeout, MaxBatchSize, MigrationsAssembly, ...) of UseSqlServer's
// options action, applied to the PostgreSQL provider's options.
using Npgsql.EntityFrameworkCore.PostgreSQL.Infrastructure.Internal;

#pragma warning disable EF1001 // NpgsqlOptionsExtension is the provider's options: the builder only sets them

namespace Microsoft.EntityFrameworkCore.Infrastructure
{
    public class SqlServerDbContextOptionsBuilder
        : RelationalDbContextOptionsBuilder<SqlServerDbContextOptionsBuilder, NpgsqlOptionsExtension>
    {
        public SqlServerDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
            : base(optionsBuilder)
        {
        }
    }
}
