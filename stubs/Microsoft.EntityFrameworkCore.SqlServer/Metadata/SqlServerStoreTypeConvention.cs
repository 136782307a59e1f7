// Stand-in for the SQL Server provider's store types: the model is written for SQL Server
// (HasColumnType("nvarchar(50)"), HasDefaultValueSql("getdate()"), ...), and this convention turns
// each column's store type, default and computed SQL into PostgreSQL's before the PostgreSQL
// provider maps and creates them. SQL Server compares text case-insensitively; the code relies on
// that (names, profiles, e-mail addresses), so text columns become citext.
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace Microsoft.EntityFrameworkCore.SqlServer.Metadata
{
    internal sealed class SqlServerStoreTypeConvention : IModelFinalizingConvention
    {
        // a rowversion is made by the server on insert; PostgreSQL has no such type, so it gets random bytes
        private const string RowVersionDefault = "decode(md5(random()::text || clock_timestamp()::text), 'hex')";

        public void ProcessModelFinalizing(IConventionModelBuilder modelBuilder, IConventionContext<IConventionModelBuilder> context)
        {
            var model = (IMutableModel)modelBuilder.Metadata;
            bool usesCitext = false;
            foreach (IMutableEntityType entityType in model.GetEntityTypes())
            {
                foreach (IMutableProperty property in entityType.GetDeclaredProperties())
                {
                    string sqlServerType = property.GetColumnType();
                    string storeType = sqlServerType == null ? null : SqlServerDialect.MapStoreType(sqlServerType);
                    Type clrType = property.GetValueConverter()?.ProviderClrType ?? property.ClrType;
                    clrType = Nullable.GetUnderlyingType(clrType) ?? clrType;

                    if (clrType == typeof(string) && (storeType == null || storeType == "text" || storeType.StartsWith("varchar", StringComparison.Ordinal)))
                    {
                        storeType = "citext";
                        usesCitext = true;
                    }
                    if (storeType != sqlServerType)
                        property.SetColumnType(storeType);

                    string defaultSql = property.GetDefaultValueSql();
                    if (defaultSql != null)
                    {
                        property.SetDefaultValueSql(SqlServerDialect.MapDefault(defaultSql,
                            isBoolean: storeType == "boolean" || (storeType == null && clrType == typeof(bool)),
                            isDateTime: storeType?.StartsWith("timestamp", StringComparison.Ordinal) ?? clrType == typeof(DateTime)));
                    }
                    else if (sqlServerType != null && sqlServerType.Trim().ToLowerInvariant() is "timestamp" or "rowversion")
                    {
                        property.SetDefaultValueSql(RowVersionDefault);
                    }

                    string computedSql = property.GetComputedColumnSql();
                    if (computedSql != null)
                        property.SetComputedColumnSql(SqlServerDialect.RewriteCommand(computedSql));
                }
            }

            if (usesCitext)
                model.GetOrAddPostgresExtension(null, "citext", null);
        }
    }
}
