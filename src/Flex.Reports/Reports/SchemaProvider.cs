/*
 * Restricts what the report and dashboard data source wizards can list and query to the tables,
 * views and procedures named in the "Schema" configuration section, and sends per-operator objects
 * to copies named with the operator's profile name as a suffix. SchemaProvider filters the schema
 * listings, and SchemaProviderFactory builds one per Create call. SelectQueryFilterService renames
 * per-operator tables and adds each table's configured row filter with the operator's values
 * filled in. SqlDataSourceWizardService, built by SqlDataSourceWizardServiceCreator, shows SQL
 * with the shared names but runs previews against the suffixed copies. It sends each preview's
 * filter through the context's query filter service. All of them read the signed-in operator from
 * IOperatorRightsStore.
 */
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Native.Web;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Web;
using DevExpress.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.DataAccess.Localization;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection;
using Flex.Reports.Options;
using Flex.Authorization;
using DevExpress.DashboardWeb.Native;
using Microsoft.Extensions.Configuration;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;

namespace Flex.Reports
{
    public class SchemaProvider : DBSchemaProviderEx
    {
        private readonly IConfiguration _configuration;
        private readonly IOperatorRightsStore _rightsStore;

        public SchemaProvider(IConfiguration configuration, IOperatorRightsStore rightsStore)
        {
            _configuration = configuration;
            _rightsStore = rightsStore;
        }

        /// <summary>
        /// Configuration is read on each call. A requested name that is a PerOperator table plus
        /// the profile suffix is swapped for its base name: with profile Sales, "Orders_Sales"
        /// becomes "Orders" when Orders has PerOperator set. Any other name passes as given.
        /// </summary>
        public override DBTable[] GetTables(SqlDataConnection connection, params string[] tableList)
        {
            var options = _configuration.GetSection("Schema").Get<SchemaOptions>();

            List<string> tables = new List<string>();

            foreach (var item in tableList)
            {
                var info = options.Tables.FirstOrDefault(p => p.Name + "_" + _rightsStore.ProfileName == item);

                tables.Add(info != null && info.PerOperator ? info.Name : item);
            }

            // Only tables whose name is in the mapped list, or that match a configured table
            // either plainly or with the profile suffix, are returned. With an empty request list
            // this leaves only configured tables.
            return base.GetTables(connection, tables.ToArray()).ToList().Where(item => tables.Contains(item.Name) || options.Tables.Any(p => p.Name == item.Name || item.Name == p.Name + "_" + _rightsStore.ProfileName)).ToArray();
        }

        public override DBTable[] GetViews(SqlDataConnection connection, params string[] viewList)
        {
            var options = _configuration.GetSection("Schema").Get<SchemaOptions>();

            // Unlike GetTables, the requested names are kept, and the base name of each suffixed
            // PerOperator view is added beside them, so both forms are asked for.
            List<string> views = new List<string>(viewList);

            foreach (var item in viewList)
            {
                var info = options.Views.FirstOrDefault(p => p.Name + "_" + _rightsStore.ProfileName == item);

                if (info != null && info.PerOperator)
                {
                    views.Add(info.Name);
                }
            }

            // The same name check as GetTables, applied to the configured views.
            return base.GetViews(connection, views.ToArray()).ToList().Where(item => views.Contains(item.Name) || options.Views.Any(p => p.Name == item.Name || item.Name == p.Name + "_" + _rightsStore.ProfileName)).ToArray();
        }

        public override DBStoredProcedure[] GetProcedures(SqlDataConnection connection, params string[] procedureList)
        {
            var options = _configuration.GetSection("Schema").Get<SchemaOptions>();

            // Procedures not listed under Schema:Procedures are dropped, whatever was requested.
            return base.GetProcedures(connection, procedureList).ToList().Where(item => options.Procedures.Any(p => p.Name == item.Name)).ToArray();
        }
    }

    /// <summary>
    /// Each Create call makes a new SchemaProvider that shares this factory's configuration and
    /// rights store.
    /// </summary>
    class SchemaProviderFactory : IDataSourceWizardDBSchemaProviderExFactory
    {
        private readonly IConfiguration _configuration;
        private readonly IOperatorRightsStore _rightsStore;

        public SchemaProviderFactory(IConfiguration configuration, IOperatorRightsStore rightsStore)
        {
            _configuration = configuration;
            _rightsStore = rightsStore;
        }

        public IDBSchemaProviderEx Create()
        {
            return new SchemaProvider(_configuration, _rightsStore);
        }
    }

    class SelectQueryFilterService : ISelectQueryFilterService
    {
        private readonly IOptions<SchemaOptions> _options;
        private readonly IOperatorRightsStore _rightsStore;

        public SelectQueryFilterService(IOptions<SchemaOptions> options, IOperatorRightsStore rightsStore)
        {
            _options = options;
            _rightsStore = rightsStore;
            // Loads the operator's profile once, at construction, before CustomizeFilterExpression
            // reads ProfileName and the other operator values.
            _rightsStore.LoadProfileInfo();
        }

        /// <summary>
        /// Each table in the query is matched against the configuration by ActualName, tables
        /// before views. PerOperator tables are pointed at their profile copy, and each table with
        /// filtering on contributes its own parsed expression.
        /// </summary>
        public CriteriaOperator CustomizeFilterExpression(SelectQuery query, CriteriaOperator filterExpression)
        {
            var options = _options.Value;

            List<CriteriaOperator> filters = new List<CriteriaOperator>();

            foreach (var table in query.Tables)
            {
                var info = options.Tables.FirstOrDefault(p => p.Name == table.ActualName) ?? options.Views.FirstOrDefault(p => p.Name == table.ActualName);

                // The suffix check keeps a table that already points at its profile copy from
                // being suffixed twice. The original name becomes the alias while the table itself
                // reads the copy.
                if (info != null && info.PerOperator && table.Name != info.Name + "_" + _rightsStore.ProfileName)
                {
                    table.Alias = table.Name;
                    table.Name = table.Name + "_" + _rightsStore.ProfileName;
                }

                if (info != null && info.ApplyFiltering && !string.IsNullOrEmpty(info.Expression))
                {
                    CriteriaOperator criteria = CriteriaOperator.Parse(info.Expression, out OperandValue[] values);

                    foreach (OperandParameter parameter in values.OfType<OperandParameter>())
                    {
                        // Known operator placeholders get this operator's values, with
                        // OperatorName taking Username. Any other parameter keeps the value parsed
                        // from the expression.
                        parameter.Value = parameter.ParameterName switch
                        {
                            "OperatorEmail" => _rightsStore.Email,
                            "OperatorName" => _rightsStore.Username,
                            "OperatorProfileName" => _rightsStore.ProfileName,
                            "OperatorAdminLevel" => _rightsStore.AdminLevel,
                            "OperatorId" => _rightsStore.UserId,
                            _ => parameter.Value
                        };
                    }

                    // The incoming filter is ANDed into each table's entry, so with incoming
                    // filter f and two filtered tables the result is And(And(f, c1), And(f, c2)).
                    filters.Add(filterExpression is null ? criteria : CriteriaOperator.And(filterExpression, criteria));
                }
            }

            // When no table adds a filter, the incoming filter, null included, is returned
            // unchanged.
            if (!filters.Any())
            {
                return filterExpression;
            }

            return new GroupOperator(GroupOperatorType.And, filters);
        }
    }

    class SqlDataSourceWizardServiceCreator : ISqlDataSourceWizardServiceCreator
    {
        readonly IServiceProvider _serviceProvider;

        public SqlDataSourceWizardServiceCreator(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public ISqlDataSourceWizardService CreateSqlDataSourceWizardService(SqlDataSourceWizardServiceContext context)
        {
            // Returns a registered SqlDataSourceWizardService if one exists; otherwise builds one,
            // taking its constructor arguments from the service provider.
            return ActivatorUtilities.GetServiceOrCreateInstance<SqlDataSourceWizardService>(_serviceProvider);
        }
    }

    class SqlDataSourceWizardService : CoreReportDesignerSqlDataSourceWizardService
    {
        private readonly IOptions<SchemaOptions> _options;
        private readonly IOperatorRightsStore _rightsStore;

        public SqlDataSourceWizardService(IOptions<SchemaOptions> options,
                                          IOperatorRightsStore rightsStore,
            SqlDataSourceWizardServiceContext dataSourceWizardServiceContext,
            ISqlDataSourceConnectionParametersPatcher connectionParametersPatcher,
            IConnectionProviderFactory connectionProviderFactory,
            IConfigConnectionStringProvider configurationConnectionStringProvider)
            : base(dataSourceWizardServiceContext, connectionParametersPatcher, connectionProviderFactory, configurationConnectionStringProvider)
        {
            _options = options;
            _rightsStore = rightsStore;
        }

        /// <summary>
        /// Produces the SQL shown in the wizard. Validation errors go into ErrorMessage instead of
        /// stopping the build, and the statement stays " " until SQL is generated.
        /// </summary>
        public override SelectStatementModel GetSelectStatement(SelectStatementRequest request)
        {
            SelectQuery selectQuery = Context.DataSourceSerializer.RestoreQuery(request.SqlQueryJSON) as SelectQuery;
            if (selectQuery == null)
            {
                return null;
            }
            SelectStatementModel selectStatementModel = new SelectStatementModel
            {
                SqlSelectStatement = " "
            };
            string errorMessage;
            if (!TryValidateSelectQuery(selectQuery, out errorMessage))
            {
                selectStatementModel.ErrorMessage = errorMessage;
            }
            using (SqlDataConnection sqlDataConnection = Context.DataSourceSerializer.RestoreConnection(request.ConnectionJSON))
            {
                OpenConnection(sqlDataConnection);
                
                // For a connection that is not a SQL data store, only XML support is checked, and
                // the model returns with the placeholder statement.
                if (!sqlDataConnection.GetPropertyValue<bool>("IsSqlDataStore"))
                {
                    try
                    {
                        QueryExecutor.EnsureXmlSupported(selectQuery);
                    }
                    catch (Exception ex)
                    {
                        ProcessException(ex, ex.Message);
                        throw;
                    }
                    return selectStatementModel;
                }

                var _options = this._options.Value;

                foreach (var table in selectQuery.Tables)
                {
                    var info = _options.Tables.FirstOrDefault(p => p.Name == table.ActualName) ?? _options.Views.FirstOrDefault(p => p.Name == table.ActualName);

                    // This matches tables whose name is exactly the profile copy of a PerOperator
                    // entry. Such tables go back to the shared name with no alias, so the shown
                    // SQL and the schema lookup use the shared name, not the operator's copy.
                    if (info != null && info.PerOperator && !(table.Name != info.Name + "_" + _rightsStore.ProfileName))
                    {
                        table.Alias = null;
                        table.Name = info.Name;
                    }
                }

                // The renaming above must come first, because the schema loads columns only for
                // the names now in the query.
                DBSchema dbSchema = GetDbSchema(sqlDataConnection, selectQuery);
                if (!TryValidateSelectQuery(selectQuery, out errorMessage, dbSchema))
                {
                    selectStatementModel.ErrorMessage = errorMessage;
                }
                try
                {
                    selectStatementModel.SqlSelectStatement = SqlQueryHelper.BuildSql(selectQuery, dbSchema, sqlDataConnection.GetPropertyValue<ISqlGeneratorFormatter>("SqlGeneratorFormatter"));
                    return selectStatementModel;
                }
                catch (Exception ex2)
                {
                    ProcessException(ex2, DataAccessLocalizer.GetString(DataAccessStringId.SqlDataSourceWizard_NoteSqlQueryGenerationErrorOccurred));
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs a limited preview. Validation here throws instead of filling an error message.
        /// </summary>
        public override DataPreviewModel GetDataPreview(SelectStatementRequest request)
        {
            SelectQuery selectQuery = Context.DataSourceSerializer.RestoreQuery(request.SqlQueryJSON) as SelectQuery;
            if (selectQuery == null)
            {
                return null;
            }
            int top = selectQuery.Top;
            // Top 0 and anything above 100 become 100. Top 500 gives at most 100 rows, while Top
            // 50 is kept.
            if (top > 100 || top == 0)
            {
                selectQuery.Top = 100;
            }
            ValidateSelectQuery(selectQuery);
            using (SqlDataConnection sqlDataConnection = Context.DataSourceSerializer.RestoreConnection(request.ConnectionJSON))
            {
                OpenConnection(sqlDataConnection);
                DBSchema dbSchema = GetDbSchema(sqlDataConnection, selectQuery);
                ValidateSelectQuery(selectQuery, dbSchema);
                var _options = this._options.Value;

                // Renaming comes after the schema load and validation, so those use the shared
                // names while execution reads the operator's copies. Tables are looked up by Name
                // here, not by ActualName as in GetSelectStatement.
                foreach (var table in selectQuery.Tables)
                {
                    var info = _options.Tables.FirstOrDefault(p => p.Name == table.Name) ?? _options.Views.FirstOrDefault(p => p.Name == table.Name);

                    if (info != null && info.PerOperator)
                    {
                        table.Alias = table.Name;
                        table.Name = table.Name + "_" + _rightsStore.ProfileName;
                    }
                }

                ColumnarData columnarData;
                try
                {
                    // The callback lets the context's query filter service rewrite the filter when
                    // the query runs.
                    columnarData = new QueryExecutor(sqlDataConnection, dbSchema, CustomizeQueryFilterCallback).Execute(selectQuery, true, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    // An AggregateException is unwrapped to its base exception before processing,
                    // and a failed preview returns null instead of throwing.
                    AggregateException aggregateException = ex as AggregateException;
                    if (aggregateException != null)
                    {
                        ex = aggregateException.GetBaseException();
                    }
                    ProcessException(ex, ex.Message);
                    return null;
                }
                return new DataPreviewModel
                {
                    DataPreviewJSON = Context.DataSourceSerializer.PackDataPreview(columnarData)
                };
            }
        }

        /// <summary>
        /// All tables and views are listed through a schema provider from the factory, but columns
        /// are loaded only for the tables and views named in the query.
        /// </summary>
        DBSchema GetDbSchema(SqlDataConnection connection, SelectQuery query)
        {
            IDBSchemaProviderEx dbSchemaProvider = Context.DBSchemaProviderFactory.Create();
            DBTable[] tables = dbSchemaProvider.GetTables(connection);
            DBTable[] views = dbSchemaProvider.GetViews(connection);
            HashSet<string> tableNameFilter = new HashSet<string>(query.Tables.Select((Table t) => t.Name));
            dbSchemaProvider.LoadColumns(connection, tables.Union(views).Where((DBTable t) => tableNameFilter.Contains(t.Name)).ToArray());
            return new DBSchema(tables, views);
        }

        void CustomizeQueryFilterCallback(SelectQuery query, ref CriteriaOperator filter)
        {
            filter = Context.QueryFilterService.CustomizeFilterExpression(query, filter);
        }

        void ValidateSelectQuery(SelectQuery query, DBSchema schema = null)
        {
            ValidateSelectQueryCore(query, schema, noThrow: false);
        }

        /// <summary>
        /// Validates against the schema when one is given, otherwise without it. A
        /// ValidationException is turned into a message and handed to ProcessException with the
        /// noThrow flag, whose result is returned. Success returns null.
        /// </summary>
        Exception ValidateSelectQueryCore(SelectQuery query, DBSchema schema, bool noThrow)
        {
            try
            {
                if (schema == null)
                {
                    query.Validate();
                }
                else
                {
                    query.Validate(schema);
                }
                return null;
            }
            catch (ValidationException ex)
            {
                string exceptionMessage = Context.ExceptionHandlerProxy.GetExceptionMessage(ex);
                return ProcessException(ex, exceptionMessage, noThrow);
            }
        }

        /// <summary>
        /// Runs validation without throwing and reports the outcome as a bool plus message.
        /// </summary>
        bool TryValidateSelectQuery(SelectQuery selectQuery, out string errorMessage, DBSchema schema = null)
        {
            try
            {
                Exception ex = ValidateSelectQueryCore(selectQuery, schema, noThrow: true);
                errorMessage = ex?.Message;
                return ex == null;
            }
            catch (Exception ex2)
            {
                // Any exception other than a ValidationException lands here. Its message comes
                // from the exception handler proxy, and since result is never null in this branch,
                // the method returns false.
                Exception result = ex2;
                errorMessage = Context.ExceptionHandlerProxy.GetExceptionMessage(ex2);
                return result == null;
            }
        }
    }
}
