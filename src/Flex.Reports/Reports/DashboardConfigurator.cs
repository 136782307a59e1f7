/*
 * Extends the DevExpress dashboard configurator so dashboards run in the current operator's
 * context. The constructor wires the state service, dashboard storage, a single in-memory SQL data
 * source, and the schema and connection providers. It also subscribes four event handlers.
 * Operator details from the rights store become dashboard parameters and are substituted into
 * per-table filter expressions read from the "Schema" configuration section. Each handler logs
 * entry and exit at Error level and always logs the exit through finally.
 */
using System;
using System.Linq;

using DevExpress.Data.Filtering;
using DevExpress.DataAccess;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Sql;
using DevExpress.DashboardCommon;
using DevExpress.DashboardWeb;
using DevExpress.DashboardWeb.Native;

using Flex.Authorization;
using Flex.Reports.CustomFunctions;
using Flex.Reports.Options;
using Gurock.SmartInspect;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

using ConnectionString = Flex.EntityFrameworkCore.Utils.ConnectionString;

namespace Flex.Reports
{
    internal class DashboardConfigurator : DevExpress.DashboardWeb.DashboardConfigurator
    {
        private readonly ISession _logger;
        private readonly IConfiguration _configuration;
        private readonly IOperatorRightsStore _rightsStore;

        public DashboardConfigurator(ISession<DashboardConfigurator> logger
            , IDashboardStateService stateService
            , IEditableDashboardStorage dashboardStorage, IConfiguration configuration
            , IOperatorRightsStore rightsStore 
            , IServiceProvider serviceProvider, ISqlDataSourceWizardServiceCreator serviceCreator)
        {
            _logger = logger;
            _configuration = configuration;
            _rightsStore = rightsStore;

            CriteriaOperator.RegisterCustomFunction(new FilterByTenantIdFunction());

            SetDashboardStateService(stateService);
            SetDashboardStorage(dashboardStorage);
            // Every dashboard sees one data source, "Flex Database", bound to the
            // DefaultConnection name that OnOptionsOnConfigureDataConnection later resolves.
            SetDataSourceStorage(CreateSqlDataSourceStorage());

            SetDBSchemaProvider(new SchemaProvider(configuration, rightsStore));
            SetConnectionStringsProvider(new ConnectionStringsProvider(configuration));

            CustomParameters += OnOptionsOnCustomParameters;
            ConfigureDataConnection += OnOptionsOnConfigureDataConnection;
            ConnectionError += OnOptionsOnConnectionError;
            CustomFilterExpression += OnOptionsOnCustomFilterExpression;

            // This is a safe cast. If the configurator does not implement the interface, the
            // wizard service creator is not set.
            var wizardCustomization = this as IDataSourceWizardCustomizationProvider;
            wizardCustomization?.SetSqlDataSourceWizardServiceCreator(serviceCreator);
        }

        private void OnOptionsOnCustomParameters(object sender, CustomParametersWebEventArgs args)
        {
            _logger.EnterMethod(Level.Error, "CustomParameters");

            try
            {
                // Each call adds the same five operator parameters. OperatorId is typed Guid and
                // the others string.
                args.Parameters.Add(new DashboardParameter("OperatorEmail", typeof(string), _rightsStore.Email));
                args.Parameters.Add(new DashboardParameter("OperatorName", typeof(string), _rightsStore.Name));
                args.Parameters.Add(new DashboardParameter("OperatorProfileName", typeof(string), _rightsStore.ProfileName));
                args.Parameters.Add(new DashboardParameter("OperatorAdminLevel", typeof(string), _rightsStore.AdminLevel));
                args.Parameters.Add(new DashboardParameter("OperatorId", typeof(Guid), _rightsStore.UserId));
            }
            finally
            {
                _logger.LeaveMethod(Level.Error, "CustomParameters");
            }
        }

        private void OnOptionsOnConfigureDataConnection(object sender, ConfigureDataConnectionWebEventArgs args)
        {
            _logger.EnterMethod(Level.Error, "ConfigureDataConnection");
            try
            {
                // Only DefaultConnection gets replacement parameters. Other names keep whatever
                // parameters the framework already resolved.
                if (args.ConnectionName != "DefaultConnection") 
                    return;

                // The connection string is rebuilt from configuration on every connection request.
                args.ConnectionParameters = new CustomStringConnectionParameters(ConnectionString.Build(_configuration, "DefaultConnection"));
            }
            finally
            {
                _logger.LeaveMethod(Level.Error, "ConfigureDataConnection");
            }
        }

        private void OnOptionsOnConnectionError(object sender, ConnectionErrorWebEventArgs args)
        {
            _logger.EnterMethod(Level.Error, "ConnectionError");
            try
            {
                // The arguments are only logged and not changed, so the framework's own error
                // handling still applies.
                _logger.LogString(Level.Error, "DashboardId", args.DashboardId);
                _logger.LogString(Level.Error, "DataSourceName", args.DataSourceName);
                _logger.LogString(Level.Error, "ConnectionName", args.ConnectionName);
                _logger.LogException(args.Exception);
            }
            finally
            {
                _logger.LeaveMethod(Level.Error, "ConnectionError");
            }
        }

        private void OnOptionsOnCustomFilterExpression(object sender, CustomFilterExpressionWebEventArgs args)
        {
            _logger.EnterMethod(Level.Error, "CustomFilterExpression");
            try
            {
                if (args == null) 
                    return;

                // The schema is read from configuration on each call, so configuration reloads are
                // seen without restarting.
                var schema = _configuration.GetSection("Schema").Get<SchemaOptions>();

                // Tables are searched before views, and the first entry whose name matches exactly
                // wins.
                var tableSchema = schema.Tables.FirstOrDefault(p => p.Name == args.TableName);
                if (tableSchema == null) 
                    tableSchema = schema.Views.FirstOrDefault(p => p.Name == args.TableName);

                // No filter is added when the table is not configured, filtering is off or the
                // expression is empty.
                if (tableSchema == null || !tableSchema.ApplyFiltering || string.IsNullOrEmpty(tableSchema.Expression)) 
                    return;

                // Parse collects the expression's named parameters into the out array, which the
                // loop fills in.
                var expression = CriteriaOperator.Parse(tableSchema.Expression, out var parameters);

                // A parameter whose name is an operator field gets the current operator's value.
                // For example, "[OwnerId] = ?OperatorId" has OperatorId set to
                // _rightsStore.UserId. Unrecognised names keep their parsed value.
                foreach (var param in parameters.OfType<OperandParameter>())
                {
                    object value;
                    switch (param.ParameterName)
                    {
                        case "OperatorEmail":
                            value = _rightsStore.Email;
                            break;
                        case "OperatorName":
                            // OperatorName here takes Username, whereas the dashboard parameters
                            // set OperatorName from Name.
                            value = _rightsStore.Username;
                            break;
                        case "OperatorProfileName":
                            value = _rightsStore.ProfileName;
                            break;
                        case "OperatorAdminLevel":
                            value = _rightsStore.AdminLevel;
                            break;
                        case "OperatorId":
                            value = _rightsStore.UserId;
                            break;
                        default:
                            value = param.Value;
                            break;
                    }

                    param.Value = value;
                }

                // An existing filter is kept and narrowed with AND. For example, [Status] = 1
                // becomes ([Status] = 1) And ([OwnerId] = ?OperatorId).
                args.FilterExpression = args.FilterExpression == null 
                    ? expression 
                    : CriteriaOperator.And(args.FilterExpression, expression);
            }
            finally
            {
                _logger.LeaveMethod(Level.Error, "CustomFilterExpression");
            }
        }

        static DataSourceInMemoryStorage CreateSqlDataSourceStorage()
        {
            var dataSource = new DashboardSqlDataSource("Flex Database", "DefaultConnection");
            // Client mode loads the data and processes it in the application rather than in the
            // database.
            dataSource.DataProcessingMode = DataProcessingMode.Client;

            var storage = new DataSourceInMemoryStorage();
            // Only the XML form is stored, under the same name the data source carries.
            storage.RegisterDataSource("Flex Database", dataSource.SaveToXml());

            return storage;
        }
    }
}
