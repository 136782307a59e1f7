// Stand-in for the SQL Server provider's own services: an options extension that UseSqlServer adds
// beside the PostgreSQL provider. It registers the convention that turns the model's SQL Server
// store types and defaults into PostgreSQL's, and the interceptor that rewrites raw T-SQL and
// throws PostgreSQL errors as SqlException.
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.SqlServer.Metadata;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal
{
    internal sealed class SqlServerStandInExtension : IDbContextOptionsExtension
    {
        private DbContextOptionsExtensionInfo _info;

        public DbContextOptionsExtensionInfo Info => _info ??= new ExtensionInfo(this);

        public void ApplyServices(IServiceCollection services)
        {
            services.AddScoped<IConventionSetPlugin, ConventionSetPlugin>();
            services.AddSingleton<IInterceptor>(SqlServerCommandInterceptor.Instance);
        }

        public void Validate(IDbContextOptions options)
        {
        }

        private sealed class ConventionSetPlugin : IConventionSetPlugin
        {
            // First among the finalizing conventions, so the provider maps the PostgreSQL store types.
            public ConventionSet ModifyConventions(ConventionSet conventionSet)
            {
                conventionSet.ModelFinalizingConventions.Insert(0, new SqlServerStoreTypeConvention());
                return conventionSet;
            }
        }

        private sealed class ExtensionInfo : DbContextOptionsExtensionInfo
        {
            public ExtensionInfo(IDbContextOptionsExtension extension)
                : base(extension)
            {
            }

            public override bool IsDatabaseProvider => false;

            public override string LogFragment => "using SQL Server stand-in ";

            public override int GetServiceProviderHashCode() => 0;

            public override bool ShouldUseSameServiceProvider(DbContextOptionsExtensionInfo other) => other is ExtensionInfo;

            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo) =>
                debugInfo["SqlServer:StandIn"] = "1";
        }
    }
}
