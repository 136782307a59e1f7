/*
 * Extends the DevExpress report provider so that a report opened by an operator queries that
 * operator's own tables and views. After the base provider loads the report, it walks the report's
 * unique data sources. For select queries in SQL data sources, every table that the schema options
 * list as per-operator is renamed by appending an underscore and the operator's profile name.
 * Tables not listed, or not marked per-operator, are left unchanged.
 */
using System.Linq;
using System.Threading.Tasks;
using DevExpress.DataAccess.Sql;
using DevExpress.XtraReports.Native.Data;
using DevExpress.XtraReports.Services;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using Microsoft.Extensions.Options;
using Gurock.SmartInspect;
using Flex.Authorization;
using Flex.Reports.Options;

namespace Flex.Reports
{
	public class ReportProviderAsyncProxy : DevExpress.XtraReports.Web.Native.ClientControls.Services.ReportProviderAsyncProxy
	{
		private readonly ISession _logger;
		private readonly SchemaOptions _options;
		private readonly IOperatorRightsStore _rightsStore;

		public ReportProviderAsyncProxy(ISession<ReportProviderAsyncProxy> logger, ReportStorageWebExtension reportStorageWebExtension, AsyncModeSettings asyncModeSettings, IOptions<SchemaOptions> options, IOperatorRightsStore rightsStore) : base(reportStorageWebExtension, asyncModeSettings)
		{
			_logger = logger;
			_options = options.Value;
			_rightsStore = rightsStore;
		}

		public override async Task<XtraReport> GetReportAsync(string id, ReportProviderContext context)
		{
			var report = await base.GetReportAsync(id, context);
			var visitor = new UniqueDataSourceEnumerator();
			var dataSources = visitor.EnumerateDataSources(report, false);

			// https://github.com/DevExpress-Examples/XtraReports_how-to-adjust-queries-per-operator-is-online-mode-e4173
			foreach (var item in dataSources) {
				// Only SQL data sources carry queries that can be rewritten, so other data source
				// kinds pass through untouched.
				var dataSource = item as SqlDataSource;
				if (dataSource == null) {
					continue;
				}

				foreach (var query in dataSource.Queries) {
					var selectQuery = query as SelectQuery;
					if (selectQuery == null) {
						continue;
					}

					foreach (var table in selectQuery.Tables) {
						// Tables are checked before views, and a match as a per-operator table
						// skips the view lookup. Example: table Events with profile Admin becomes
						// Events_Admin. Its alias is set to Events, so the query still refers to
						// it under the original name.
						var tableSchema = _options.Tables.FirstOrDefault(p => p.Name == table.Name);
						if (tableSchema != null && tableSchema.PerOperator == true) {
							table.Alias = table.Name;
							table.Name += $"_{_rightsStore.ProfileName}";
							continue;
						}

						var viewSchema = _options.Views.FirstOrDefault(p => p.Name == table.Name);
						if (viewSchema != null && viewSchema.PerOperator == true) {
							table.Alias = table.Name;
							table.Name += $"_{_rightsStore.ProfileName}";
						}
					}
				}
			}

			return report;
		}
	}
}
