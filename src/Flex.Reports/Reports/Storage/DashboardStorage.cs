/*
 * Gives the DevExpress dashboard control its dashboards from two sources. File dashboards are
 * configured in ReportOptions.Dashboards and read from the reports directory; they are read-only.
 * Database dashboards are FlexV2Reports rows with Type 0 that the current operator owns or that
 * are shared. Every dashboard passes through LoadDataSources on the way out, which points
 * per-operator tables at profile-specific names. On the way in it passes through SaveDataSources,
 * which undoes that renaming so stored XML keeps the base names. Access is checked against
 * _rightsStore's user id, profile name and rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DevExpress.DashboardCommon;
using DevExpress.DashboardWeb;
using DevExpress.DataAccess.Sql;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Privileges;
using Flex.Reports.Options;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using System.IO.Abstractions;
using Flex.Common.Services.Abstractions;

namespace Flex.Reports.Storage
{
    internal class DashboardStorage : IEditableDashboardStorage
    {
        private readonly ISession _logger;
        private readonly DraravanFusionModel _context;
        private readonly IOperatorRightsStore _rightsStore;
        private readonly IDirectoryService _directoryService;
        private readonly string _reportPath;
        private readonly IOptions<ReportOptions> _reportOptions;
        private readonly IOptions<SchemaOptions> _schemaOptions;

        /// <summary>
        /// Creates the reports directory if it is absent, so later file lookups combine paths under
        /// a directory that exists.
        /// </summary>
        public DashboardStorage(ISession<DashboardStorage> logger, DraravanFusionModel context, IOperatorRightsStore rightsStore, IOptions<ReportOptions> reportOptions, IOptions<SchemaOptions> schemaOptions, IDirectoryService directoryService)
        {
            _logger = logger;
            _context = context;
            _rightsStore = rightsStore;
            _reportOptions = reportOptions;
            _schemaOptions = schemaOptions;
            _directoryService = directoryService;
            _reportPath = directoryService.ReportsDirectory;
            if (!_directoryService.FileSystem.Directory.Exists(_reportPath))
            {
                _directoryService.FileSystem.Directory.CreateDirectory(_reportPath);
            }
        }

        public IEnumerable<DashboardInfo> GetAvailableDashboardsInfo()
        {
            // ToList runs the database query first; the DashboardInfo projection, including the
            // CanEdit check over the loaded Sharing rows, then runs in memory. Owners can always
            // edit; others can edit only through a Sharing entry for their profile with CanEdit
            // set.
            var dashboardsQuery = _context.FlexV2Reports.Include(p => p.Sharing).AsNoTracking()
                .Where(p => p.Type == 0 && (p.OperatorKey == _rightsStore.UserId || p.Shared == true))
                .ToList()
                .Select(p => new DashboardInfo { ID = new DashboardId { Id = p.UniqueKey, IsOwner = p.OperatorKey == _rightsStore.UserId, Type = p.Shared == true ? DashboardType.Shared : DashboardType.Operator, CanEdit = p.OperatorKey == _rightsStore.UserId || p.Sharing.Any(s => s.OperatorProfile == _rightsStore.ProfileName && s.CanEdit == true) }, Name = p.Name });

            // File dashboards with no UserRight are visible to everyone; they are never owned or
            // editable.
            var dashboardInfos = _reportOptions.Value.Dashboards.Where(p => !p.UserRight.HasValue || _rightsStore[p.UserRight.Value].HasPermission()).Select(p => new DashboardInfo { ID = new DashboardId { Id = p.UniqueId, IsOwner = false, Type = DashboardType.File, CanEdit = false }, Name = p.Name });

            // Both lists are merged and sorted together by name, so file and database dashboards
            // are interleaved.
            return dashboardsQuery.Concat(dashboardInfos).OrderBy(p => p.Name, new NaturalComparer());
        }

        public XDocument LoadDashboard(string dashboardId)
        {
            // The string id is converted through DashboardId's explicit conversion, which carries
            // both the Guid and the source type.
            var id = (DashboardId)dashboardId;

            if (id.Type == DashboardType.File)
            {
                var reportInfo = _reportOptions.Value.Dashboards.FirstOrDefault(p => p.UniqueId == id.Id);
                // An unknown id and a missing right both return null, so the caller cannot tell
                // them apart.
                if (reportInfo == null || (reportInfo.UserRight.HasValue && !_rightsStore[reportInfo.UserRight.Value].HasPermission()))
                {
                    return null;
                }

                var path = _directoryService.FileSystem.Path.Combine(_reportPath, reportInfo.Path);
                if (!_directoryService.FileSystem.File.Exists(path))
                {
                    return null;
                }

                var content = _directoryService.FileSystem.File.ReadAllText(path);
                return LoadDataSources(XDocument.Parse(content));
            }

            // An empty Guid cannot match a stored dashboard, so it returns null without querying
            // the database.
            if (id.Id == Guid.Empty)
            {
                return null;
            }

            var report = _context.FlexV2Reports.Include(p => p.Sharing).AsNoTracking().FirstOrDefault(p => p.UniqueKey == id.Id);
            if (report == null)
            {
                return null;
            }

            // Viewing a dashboard needs ownership or a Sharing entry for the operator's profile on
            // a shared row; unlike editing, CanEdit is not required.
            if (report.OperatorKey != _rightsStore.UserId && (report.Shared != true || !report.Sharing.Any(p => p.OperatorProfile == _rightsStore.ProfileName)))
            {
                return null;
            }

            var document = XDocument.Parse(report.Data);
            return LoadDataSources(document);
        }

        public void SaveDashboard(string dashboardId, XDocument dashboard)
        {
            var id = (DashboardId)dashboardId;

            // File dashboards are read-only, so saves to them are dropped without an error.
            if (id.Type == DashboardType.File)
            {
                return;
            }

            if (id.Id == Guid.Empty)
            {
                return;
            }

            // This query is tracked (no AsNoTracking), so assigning Data below is what SaveChanges
            // writes.
            var report = _context.FlexV2Reports.Include(p => p.Sharing).FirstOrDefault(p => p.UniqueKey == id.Id && p.Type == 0);
            if (report == null)
            {
                return;
            }

            // Same edit rule as CanEdit in GetAvailableDashboardsInfo: owner, or a shared row with
            // an editing Sharing entry for this profile.
            if (report.OperatorKey != _rightsStore.UserId && (report.Shared != true || !report.Sharing.Any(p => p.OperatorProfile == _rightsStore.ProfileName && p.CanEdit == true)))
            {
                return;
            }

            // Per-operator table names are reverted before storing, so the saved XML does not
            // depend on who saved it.
            report.Data = SaveDataSources(dashboard).ToString();

            try
            {
                // Failures are logged and rolled back, not rethrown, so the caller sees a normal
                // return.
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                _logger.LogException("Unable to save dashboard", e);
                _context.Rollback();
            }
        }

        public string AddDashboard(XDocument dashboard, string dashboardName)
        {
            if (!_rightsStore[UserRights.allow_addNewDashboards].HasPermission())
            {
                return null;
            }

            // New dashboards belong to the current operator and start unshared.
            var report = new FlexV2Report { UniqueKey = Guid.NewGuid(), OperatorKey = _rightsStore.UserId, Data = SaveDataSources(dashboard).ToString(), Name = dashboardName, Shared = false, Type = 0 };
            _context.FlexV2Reports.Add(report);

            try
            {
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                _logger.LogException("Unable to add dashboard", e);
                _context.Rollback();
            }

            // The DashboardId is returned as a string through its conversion operator and is built
            // even if SaveChanges failed above.
            return new DashboardId { Id = report.UniqueKey, Type = DashboardType.Operator };
        }

        /// <summary>
        /// Loads the XML into a Dashboard model and rewrites the table names in its SQL select
        /// queries. Non-select queries and non-SQL data sources are left untouched.
        /// </summary>
        private XDocument LoadDataSources(XDocument xmlDocument)
        {
            var setting = _schemaOptions.Value;

            var dashboard = new Dashboard();
            dashboard.LoadFromXDocument(xmlDocument);

            foreach (var dataSource in dashboard.DataSources.OfType<DashboardSqlDataSource>())
            {
                foreach (var sqlQuery in dataSource.Queries)
                {
                    var query = sqlQuery as SelectQuery;
                    if (query == null)
                    {
                        continue;
                    }

                    foreach (var table in query.Tables)
                    {
                        // The Tables list is checked first. A table listed there without
                        // PerOperator still falls through to the Views check below.
                        var tableSetting = setting.Tables.FirstOrDefault(p => p.Name == table.Name);
                        if (tableSetting != null && tableSetting.PerOperator)
                        {
                            // Example: table "Orders" with profile "Sales" becomes Name
                            // "Orders_Sales" with Alias "Orders", so the query keeps exposing the
                            // original name.
                            table.Alias = table.Name;
                            table.Name = table.Name + "_" + _rightsStore.ProfileName;
                        }
                        else
                        {
                            var viewSetting = setting.Views.FirstOrDefault(p => p.Name == table.Name);
                            if (viewSetting != null && viewSetting.PerOperator)
                            {
                                table.Alias = table.Name;
                                table.Name = table.Name + "_" + _rightsStore.ProfileName;
                            }
                        }
                    }
                }
            }

            return dashboard.SaveToXDocument();
        }

        /// <summary>
        /// Reverses LoadDataSources before a dashboard is stored.
        /// </summary>
        private XDocument SaveDataSources(XDocument xmlDocument)
        {
            var setting = _schemaOptions.Value;

            var dashboard = new Dashboard();
            dashboard.LoadFromXDocument(xmlDocument);

            foreach (var dataSource in dashboard.DataSources.OfType<DashboardSqlDataSource>())
            {
                foreach (var sqlQuery in dataSource.Queries)
                {
                    var query = sqlQuery as SelectQuery;
                    if (query == null)
                    {
                        continue;
                    }

                    foreach (var table in query.Tables)
                    {
                        // ActualName gives the alias set during load, so "Orders_Sales" aliased
                        // "Orders" finds the "Orders" setting. Tables take precedence over views.
                        var tableSetting = setting.Tables.FirstOrDefault(p => p.Name == table.ActualName) ??
                                                 setting.Views.FirstOrDefault(p => p.Name == table.ActualName);

                        // Only a name carrying the current profile's suffix is reverted. For
                        // example, "Orders_Sales" reverts only for profile "Sales". A table named
                        // for another profile is stored as is.
                        if (tableSetting != null && tableSetting.PerOperator && table.Name == tableSetting.Name + "_" + _rightsStore.ProfileName)
                        {
                            table.Alias = null;
                            table.Name = tableSetting.Name;
                        }
                    }
                }
            }

            return dashboard.SaveToXDocument();
        }

    }
}
