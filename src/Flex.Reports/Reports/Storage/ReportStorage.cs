/*
 * Stores reports for the DevExpress report designer and viewer, using GUID strings as URLs. File
 * reports are configured in ReportOptions.Reports, read from the reports directory, gated by
 * UserRight and never writable. Database reports are FlexV2Reports rows with Type 1. GetUrls lists
 * both kinds and GetData returns the layout bytes. SetData and SetNewData store serialized layouts
 * in the database, creating or updating rows according to the operator's rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.ClientControls;
using DevExpress.XtraReports.Web.Extensions;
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
    internal class ReportStorage : ReportStorageWebExtension
    {
        private readonly ISession _logger;
        private readonly DraravanFusionModel _context;
        private readonly IOperatorRightsStore _rightsStore;
        private readonly IDirectoryService _directoryService;
        private readonly IOptions<ReportOptions> _options;
        private readonly string _reportPath;

        public ReportStorage(ISession<ReportStorage> logger, DraravanFusionModel context, IOperatorRightsStore rightsStore, IDirectoryService directoryService, IOptions<ReportOptions> options)
        {
            _logger = logger;
            _context = context;
            _rightsStore = rightsStore;
            _directoryService = directoryService;
            _options = options;
            _reportPath = directoryService.ReportsDirectory;
            if (!_directoryService.FileSystem.Directory.Exists(_reportPath))
            {
                _directoryService.FileSystem.Directory.CreateDirectory(_reportPath);
            }
        }

        public override bool CanSetData(string url)
        {
            if (!Guid.TryParse(url, out var uniqueId))
            {
                // A non-GUID URL throws here rather than returning false.
                throw new FaultException($"Url is not a valid format for a guid '{url}'.");
            }
            // Only ids not claimed by a configured file report may be written.
            return !_options.Value.Reports.Any(p => p.UniqueId == uniqueId);
        }

        public override bool IsValidUrl(string url)
        {
            return Guid.TryParse(url, out _);
        }

        public override Task<byte[]> GetDataAsync(string url)
        {
            return base.GetDataAsync(url);
        }

        public override byte[] GetData(string url)
        {
            if (!Guid.TryParse(url, out var uniqueId))
            {
                throw new FaultException($"Could not find report '{url}'.");
            }

            // Configured file reports are checked before the database, so a configured id wins
            // over a database row with the same key.
            var reportInfo = _options.Value.Reports.FirstOrDefault(p => p.UniqueId == uniqueId);
            if (reportInfo != null)
            {
                if (!reportInfo.UserRight.HasValue || _rightsStore[reportInfo.UserRight.Value].HasPermission())
                {
                    var reportFilePath = _directoryService.FileSystem.Path.Combine(_reportPath, reportInfo.Path);
                    if (!_directoryService.FileSystem.File.Exists(reportFilePath))
                    {
                        throw new FaultException($"Could not find report '{reportFilePath}'.");
                    }

                    return _directoryService.FileSystem.File.ReadAllBytes(reportFilePath);
                }

                // A missing right throws with the right's name rather than returning empty data.
                throw new FaultException($"User does not have rights to view this report '{reportInfo.UserRight}'.");
            }

            // Unlike dashboards, any shared Type 1 row can be read; no Sharing entry for the
            // profile is required.
            var report = _context.FlexV2Reports.AsNoTracking().FirstOrDefault(p => p.Type == 1 && p.UniqueKey == uniqueId && (p.OperatorKey == _rightsStore.UserId || p.Shared == true));
            if (report != null)
            {
                // Layouts are stored as text and handed back as UTF-8 bytes, matching how SetData
                // decodes them.
                return Encoding.UTF8.GetBytes(report.Data);
            }

            throw new FaultException($"Could not find report '{url}'.");
        }

        public override Task<Dictionary<string, string>> GetUrlsAsync()
        {
            return base.GetUrlsAsync();
        }

        public override Dictionary<string, string> GetUrls()
        {
            var xreports = _options.Value.Reports.Where(p => !p.UserRight.HasValue || _rightsStore[p.UserRight.Value].HasPermission()).ToDictionary(p => p.UniqueId.ToString(), p => p.Name);
            var reports = _context.FlexV2Reports.AsNoTracking().Where(p => p.Type == 1 && (p.OperatorKey == _rightsStore.UserId || p.Shared == true)).ToList().ToDictionary(p => p.UniqueKey.ToString(), p => p.Name);

            // A GUID present in both the configured and the database lists makes this ToDictionary
            // throw ArgumentException.
            return xreports.Concat(reports).ToDictionary(p => p.Key, p => p.Value);
        }

        public override Task SetDataAsync(XtraReport report, string url)
        {
            return base.SetDataAsync(report, url);
        }

        public override void SetData(XtraReport report, string url)
        {
            // Non-GUID URLs are ignored without an error.
            if (!Guid.TryParse(url, out var uniqueKey))
            {
                return;
            }

            // The layout is serialized to XML in memory and stored as a UTF-8 string.
            using var stream = new System.IO.MemoryStream();
            report.SaveLayoutToXml(stream);
            var data = Encoding.UTF8.GetString(stream.ToArray());

            // This lookup is tracked so changes to the existing row are saved. Sharing is loaded
            // for the edit check below.
            var existingReport = _context.FlexV2Reports.Include(p => p.Sharing).FirstOrDefault(p => p.Type == 1 && p.UniqueKey == uniqueKey);
            if (existingReport == null)
            {
                // Creating a report requires the same right that AddDashboard checks.
                if (!_rightsStore[UserRights.allow_addNewDashboards].HasPermission())
                {
                    throw new System.Security.SecurityException("Operator does not have permission to create a custom dashboard. [AddCustomReports]");
                }
                _context.FlexV2Reports.Add(new FlexV2Report { UniqueKey = uniqueKey, Data = data, Name = report.DisplayName, OperatorKey = _rightsStore.UserId, Shared = false, Type = 1 });
            }
            else
            {
                // Edit rule: owner, or a shared row with a Sharing entry for this profile that has
                // CanEdit set.
                var canEdit = existingReport.OperatorKey == _rightsStore.UserId ||
                              (existingReport.Shared == true && existingReport.Sharing.Any(s => s.OperatorProfile == _rightsStore.ProfileName && s.CanEdit == true));
                if (!canEdit)
                {
                    throw new System.Security.SecurityException("Operator does not have permission to modify this report.");
                }
                existingReport.Name = report.DisplayName;
                existingReport.Data = data;
            }
            // Unlike DashboardStorage, save failures propagate to the caller.
            _context.SaveChanges();
        }

        public override string SetNewData(XtraReport report, string defaultUrl)
        {
            // A fresh GUID makes SetData take its create path, and the GUID becomes the new
            // report's URL.
            var uniqueKey = Guid.NewGuid().ToString();

            SetData(report, uniqueKey);
            return uniqueKey;
        }
    }
}
