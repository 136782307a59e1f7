/*
 * Registers the reporting and dashboard services in the container. It binds the "Schema" and
 * "Reports" configuration sections to options and adds scoped Flex types in place of the
 * DevExpress interfaces they implement. It also adds a hosted schema monitor, registers the tenant
 * filter function with both expression registries and configures the reporting engine. The static
 * connection-provider configuration is set before reporting services are configured, because the
 * provider's parameterless constructor reads it.
 */
using DevExpress.AspNetCore;
using DevExpress.AspNetCore.Reporting;
using DevExpress.DashboardWeb;
using DevExpress.DashboardWeb.Native;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Web;
using DevExpress.XtraReports.Expressions;
using DevExpress.XtraReports.Services;
using DevExpress.XtraReports.Web.Extensions;

using Flex.Reports;
using Flex.Reports.CustomFunctions;
using Flex.Reports.Options;
using Flex.Reports.Storage;
using DevExpress.Data.Filtering;
using Microsoft.Extensions.Configuration;

namespace Microsoft.Extensions.DependencyInjection
{
    public static partial class IServiceCollectionExtension
    {
        public static IServiceCollection AddFlexReports(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddDevExpressControls();

            services.AddOptions<SchemaOptions>().Bind(configuration.GetSection("Schema"));
            services.AddOptions<ReportOptions>().Bind(configuration.GetSection("Reports"));

            services.AddScoped<IFiltering, Filtering>();

            services.AddScoped<IDashboardStateService, DashboardStateService>();
            services.AddScoped<IEditableDashboardStorage, DashboardStorage>();

            // Resolving the DevExpress base type yields the Flex subclass. Being scoped, each
            // scope re-runs its constructor wiring and gets that scope's rights store.
            services.AddScoped<DevExpress.DashboardWeb.DashboardConfigurator, Flex.Reports.DashboardConfigurator>();

            services.AddScoped<ISelectQueryFilterService, SelectQueryFilterService>();

            services.AddScoped<ReportStorageWebExtension, ReportStorage>();
            services.AddScoped<IReportProviderAsync, ReportProviderAsyncProxy>();

            services.AddScoped<IDBSchemaProviderEx, SchemaProvider>();
            services.AddScoped<IDataSourceWizardDBSchemaProviderExFactory, SchemaProviderFactory>();

            services.AddScoped<ISqlDataSourceWizardServiceCreator, SqlDataSourceWizardServiceCreator>();

            services.AddHostedService<SchemaMonitorService>();

            // One registration goes into the report expression registry and one into the criteria
            // registry. The dashboard configurator's constructor adds the criteria one again on
            // every construction.
            CustomFunctions.Register(new FilterByTenantIdFunction());
            CriteriaOperator.RegisterCustomFunction(new FilterByTenantIdFunction());

            // This must be assigned before any ConnectionStringsProvider is created with its
            // parameterless constructor, or that instance holds a null configuration.
            ConnectionStringsProvider.Configuration = configuration;
            services.ConfigureReportingServices(configurator =>
            {
                configurator.UseAsyncEngine();
                configurator.ConfigureQueryBuilder(builder =>
                {
                    builder.RegisterDataSourceWizardDBSchemaProviderExFactory<SchemaProviderFactory>();
                });
                configurator.ConfigureReportDesigner(designer =>
                {
                    // The designer's connection list comes from ConnectionStringsProvider rather
                    // than the DI registrations above.
                    designer.RegisterDataSourceWizardConnectionStringsProvider<ConnectionStringsProvider>(true);
                });
            });

            return services;
        }
    }
}
