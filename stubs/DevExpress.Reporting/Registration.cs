// Stand-in for DevExpress.AspNetCore.Reporting: the registration of the reporting services that the
// reports part configures, and the designer's data source wizard service that it extends.
using DevExpress.DataAccess.Native.Web;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Web;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace DevExpress.AspNetCore.Reporting
{
    public static class ReportingServiceCollectionExtensions
    {
        public static IServiceCollection ConfigureReportingServices(this IServiceCollection services, Action<ReportingConfigurationBuilder> configure)
        {
            configure(new ReportingConfigurationBuilder(services));
            services.TryAddSingleton(new AsyncModeSettings());
            return services;
        }
    }

    public class ReportingConfigurationBuilder
    {
        private readonly IServiceCollection _services;

        internal ReportingConfigurationBuilder(IServiceCollection services) => _services = services;

        public ReportingConfigurationBuilder UseAsyncEngine()
        {
            _services.AddSingleton(new AsyncModeSettings { Enabled = true });
            return this;
        }

        public ReportingConfigurationBuilder ConfigureQueryBuilder(Action<QueryBuilderConfigurationBuilder> configure)
        {
            configure(new QueryBuilderConfigurationBuilder(_services));
            return this;
        }

        public ReportingConfigurationBuilder ConfigureReportDesigner(Action<ReportDesignerConfigurationBuilder> configure)
        {
            configure(new ReportDesignerConfigurationBuilder(_services));
            return this;
        }
    }

    public class QueryBuilderConfigurationBuilder
    {
        private readonly IServiceCollection _services;

        internal QueryBuilderConfigurationBuilder(IServiceCollection services) => _services = services;

        public QueryBuilderConfigurationBuilder RegisterDataSourceWizardDBSchemaProviderExFactory<T>()
            where T : class, IDataSourceWizardDBSchemaProviderExFactory
        {
            _services.AddScoped<IDataSourceWizardDBSchemaProviderExFactory, T>();
            return this;
        }
    }

    public class ReportDesignerConfigurationBuilder
    {
        private readonly IServiceCollection _services;

        internal ReportDesignerConfigurationBuilder(IServiceCollection services) => _services = services;

        /// <summary>
        /// The connections that the designer offers; here they are always the provider's only.
        /// </summary>
        public ReportDesignerConfigurationBuilder RegisterDataSourceWizardConnectionStringsProvider<T>(bool overrideWebConfigConnections)
            where T : class, IDataSourceWizardConnectionStringsProvider
        {
            _services.AddScoped<IDataSourceWizardConnectionStringsProvider, T>();
            return this;
        }
    }
}

namespace DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services
{
    /// <summary>
    /// The designer's data source wizard service, on its context. Errors are wrapped with the
    /// message the user sees: thrown, or handed back where no throw is asked for.
    /// </summary>
    public abstract class CoreReportDesignerSqlDataSourceWizardService : ISqlDataSourceWizardService
    {
        protected CoreReportDesignerSqlDataSourceWizardService(
            SqlDataSourceWizardServiceContext context,
            ISqlDataSourceConnectionParametersPatcher connectionParametersPatcher,
            IConnectionProviderFactory connectionProviderFactory,
            IConfigConnectionStringProvider configConnectionStringProvider)
        {
            Context = context;
        }

        protected SqlDataSourceWizardServiceContext Context { get; }

        public abstract SelectStatementModel GetSelectStatement(SelectStatementRequest request);

        public abstract DataPreviewModel GetDataPreview(SelectStatementRequest request);

        protected void OpenConnection(SqlDataConnection connection) =>
            throw new NotSupportedException("The data source wizard does not connect in this stand-in.");

        protected Exception ProcessException(Exception exception, string message, bool noThrow = false)
        {
            var result = new InvalidOperationException(message, exception);
            if (noThrow)
                return result;

            throw result;
        }
    }
}
