/*
 * Serves report metadata at the site root, merging reports listed in ReportOptions with saved
 * reports from the database, and lets owners share, unshare or delete saved ones. Most actions
 * first convert the route or body id to a DashboardId. A configured report found in the options,
 * or an Owned-type id, then ends the request early with an empty success. Database changes go
 * ahead only when the report's OperatorKey equals the caller's UserId from the rights store. Reads
 * go through SendOk, which picks between a plain body and a JSend envelope based on a request
 * header.
 */
using System.Linq.Expressions;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.JSend.Mvc;
using Flex.EntityFrameworkCore;
using Flex.Reports.Options;
using Flex.Reports.Storage;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;

namespace Flex.Controllers
{
    [Route("")]
    public class DefaultController : JSendController
    {
        /// <summary>
        /// Supplies the caller's UserId and ProfileName for ownership and sharing filters, and
        /// per-right permission checks for configured reports.
        /// </summary>
        private readonly IOperatorRightsStore _rightsStore;
        /// <summary>
        /// Entity Framework context holding the FlexV2Reports and FlexV2ReportsSharings sets;
        /// updates rely on its change tracking.
        /// </summary>
        private readonly DraravanFusionModel _context;
        /// <summary>
        /// SmartInspect session used for method tracking and exception logging.
        /// </summary>
        private readonly Gurock.SmartInspect.ISession _session;
        private readonly ReportOptions _options;

        public DefaultController(IOperatorRightsStore rightsStore, DraravanFusionModel context, ISession<DefaultController> session, IOptions<ReportOptions> options)
        {
            _rightsStore = rightsStore;
            _context = context;
            _session = session;
            // The options value is read once here, so this controller instance keeps the report
            // list it was built with.
            _options = options.Value;
        }

        /// <summary>
        /// Returns one report's metadata; a configured report is answered from options, other
        /// report ids from the database, and non-report ids get an empty success.
        /// </summary>
        [AutoAuthorize]
        [HttpGet("{id}")]
        public async Task<IActionResult> GetReport(string id)
        {
            var dashboard = (DashboardId)id;
            
            if (dashboard.IsReport)
            {
                // A report id with no match in options is not an error; it falls through to the
                // database lookup below.
                var report = _options.Reports.FirstOrDefault(p => p.UniqueId == dashboard.Id);

                if (report != null)
                {
                    return SendOk(new
                    {
                        UniqueKey = report.UniqueId,
                        IsOwner = false,
                        Type = DashboardType.Owned,
                        CanEdit = false,
                        report.Name
                    });
                }
            }
            else
            {
                // Non-report ids end here with a null result, so the database query is reached
                // only for report ids absent from the options.
                return SendOk();
            }
            
            // Only rows whose Type is 1 and that the caller owns or that are marked shared are
            // visible. CanEdit is true for the owner, or when a sharing row for the caller's
            // ProfileName has CanEdit true; a shared report from another operator with no such row
            // yields IsOwner false and CanEdit false. A missing row gives a null result.
            var result = await _context.FlexV2Reports
                .AsNoTracking()
                .Where(p => (p.UniqueKey == dashboard.Id) && (p.Type == 1) && ((p.OperatorKey == _rightsStore.UserId) || (p.Shared == true)))
                .Select(p =>
                    new
                    {
                        UniqueKey = p.UniqueKey,
                        IsOwner = p.OperatorKey == _rightsStore.UserId,
                        Type = p.Shared == true ? DashboardType.Shared : DashboardType.Private,
                        CanEdit = p.OperatorKey == _rightsStore.UserId || p.Sharing.Any(s => s.OperatorProfile== _rightsStore.ProfileName && s.CanEdit == true),
                        Name = p.Name,
                    }).FirstOrDefaultAsync();

            return SendOk(result);
        }

        /// <summary>
        /// Sets a saved report's Shared flag from the incoming Type; every early exit still answers
        /// Ok.
        /// </summary>
        [AutoAuthorize]
        [HttpPost("sharing")]
        [FlexAudit(AuditArea.Report, AuditAction.Edit)]
        public async Task<IActionResult> ChangeSharing([FromBody] DashboardId id)
        {
            if (id.IsReport)
            {
                var report = _options.Reports.FirstOrDefault(p => p.UniqueId == id.Id);

                if (report != null)
                {
                    return Ok();
                }
            }
            else if (id.Type == DashboardType.Owned)
            {
                return Ok();
            }

            // Both keys are checked because the lookup below matches a report by either Id or
            // UniqueKey.
            if (id.Id == Guid.Empty && id.UniqueKey == Guid.Empty)
            {
                return Ok();
            }
            
            // Tracked query (no AsNoTracking), so changing Shared below is saved by
            // SaveChangesAsync.
            var savedReport = _context.FlexV2Reports.FirstOrDefault(p => (p.UniqueKey == id.Id) || (p.UniqueKey == id.UniqueKey));

            if (savedReport == null)
            {
                return Ok();
            }

            if (savedReport.OperatorKey != _rightsStore.UserId)
            {
                return Ok();
            }

            // Any Type other than Shared, for example Private, clears the flag.
            savedReport.Shared = (id.Type == DashboardType.Shared);

            // Making a report private also deletes its sharing rows, matched by either key, in the
            // same save as the flag change.
            if (savedReport.Shared == false)
            {
                var sharing = await _context.FlexV2ReportsSharings
                    .Where(p => (p.Report == id.Id) || (p.Report == id.UniqueKey))
                    .ToListAsync();

                if (sharing.Any())
                {
                    _context.FlexV2ReportsSharings.RemoveRange(sharing);
                }
            }
            
            await _context.SaveChangesAsync();
            
            return Ok();
        }

        /// <summary>
        /// Lists every operator profile name, sorted, for use as sharing targets.
        /// </summary>
        [AutoAuthorize]
        [HttpGet("operatorProfiles")]
        public async Task<IActionResult> OperatorProfiles()
        {
            var profileNames = await _context.DRARAVANOperatorProfiles
                .OrderBy(p => p.OperatorProfileName).Select(p => p.OperatorProfileName).ToListAsync();

            return Ok(profileNames);
        }

        /// <summary>
        /// Returns the profiles a saved report is shared with, but only to its owner; anyone else
        /// gets an empty array rather than an error.
        /// </summary>
        [AutoAuthorize]
        [HttpGet("SharedWith/{id}")]
        [FlexAudit(AuditArea.Report, AuditAction.Read)]
        public async Task<IActionResult> ReportsSharedWith(string id)
        {
            var dashboard = (DashboardId)id;

            if (dashboard.IsReport)
            {
                var report = _options.Reports.FirstOrDefault(p => p.UniqueId == dashboard.Id);

                if (report != null)
                {
                    return Ok(Array.Empty<Sharing>());
                }
            }
            else if (dashboard.Type == DashboardType.Owned)
            {
                return Ok(Array.Empty<Sharing>());
            }
            
            if (dashboard.Id == Guid.Empty)
            {
                return Ok(Array.Empty<Sharing>());
            }
            
            // Ownership check: the report must exist and belong to the caller.
            var result = await _context.FlexV2Reports.AnyAsync(p => (p.UniqueKey == dashboard.Id) && (p.OperatorKey == _rightsStore.UserId));

            if (result == false)
            {
                return Ok(Array.Empty<Sharing>());
            }

            // Comparing with true means only a stored true gives CanEdit true.
            var sharing = await _context.FlexV2ReportsSharings
                .Where(p => (p.Report == dashboard.Id))
                .Select(p => new Sharing(){Name = p.OperatorProfile, CanEdit = p.CanEdit == true})
                .ToListAsync();
            
            return Ok(sharing);
        }

        /// <summary>
        /// Adds or updates sharing rows for the listed profiles on a report the caller owns;
        /// profiles not in the body are left untouched.
        /// </summary>
        [AutoAuthorize]
        [HttpPost("SharedWith/{id}")]
        [FlexAudit(AuditArea.Report, AuditAction.Read)]
        public async Task<IActionResult> ShareReportWith(string id, [FromBody] Sharing[] sharing)
        {
            var dashboard = (DashboardId)id;
            
            if (dashboard.IsReport)
            {
                var report = _options.Reports.FirstOrDefault(p => p.UniqueId == dashboard.Id);

                if (report != null)
                {
                    return Ok();
                }
            }
            else if (dashboard.Type == DashboardType.Owned)
            {
                return Ok();
            }
            
            if (dashboard.Id == Guid.Empty)
            {
                return Ok();
            }
            
            var result = await _context.FlexV2Reports.AnyAsync(p => (p.UniqueKey == dashboard.Id) && (p.OperatorKey == _rightsStore.UserId));

            if (result == false)
            {
                return Ok();
            }
            
            foreach (var item in sharing)
            {
                // Upsert keyed by report and profile name: a missing row is added with a new
                // UniqueKey, an existing one only has CanEdit changed.
                var rs = await _context.FlexV2ReportsSharings
                    .FirstOrDefaultAsync(p => (p.Report == dashboard.Id) && (p.OperatorProfile == item.Name));

                if (rs == null)
                {
                    await _context.FlexV2ReportsSharings.AddAsync(new ()
                    {
                        UniqueKey = Guid.NewGuid(),
                        CanEdit = item.CanEdit,
                        OperatorProfile = item.Name,
                        Report = dashboard.Id,
                    });
                }
                else
                {
                    rs.CanEdit = item.CanEdit;
                }
            }
            
            // All adds and updates are saved together; an empty body still reaches this call with
            // nothing to write.
            await _context.SaveChangesAsync();
            
            return Ok();
        }

        /// <summary>
        /// Removes sharing rows for the named profiles on a report the caller owns; names with no
        /// row are skipped.
        /// </summary>
        [AutoAuthorize]
        [HttpDelete("SharedWith/{id}")]
        public async Task<IActionResult> UnshareReportWith(string id, [FromBody] string[] profiles)
        {
            var dashboard = (DashboardId)id;
            
            if (dashboard.IsReport)
            {
                var report = _options.Reports.FirstOrDefault(p => p.UniqueId == dashboard.Id);

                if (report != null)
                {
                    return Ok();
                }
            }
            else if (dashboard.Type == DashboardType.Owned)
            {
                return Ok();
            }
            
            if (dashboard.Id == Guid.Empty)
            {
                return Ok();
            }
            
            var result = await _context.FlexV2Reports.AnyAsync(p => (p.UniqueKey == dashboard.Id) && (p.OperatorKey == _rightsStore.UserId));

            if (result == false)
            {
                return Ok();
            }

            foreach (var item in profiles)
            {
                var rs = await _context.FlexV2ReportsSharings
                    .FirstOrDefaultAsync(p => (p.Report == dashboard.Id) && (p.OperatorProfile == item));

                if (rs != null)
                {
                    _context.FlexV2ReportsSharings.Remove(rs);
                }
            }
            
            // Removals are saved in one call after the loop.
            await _context.SaveChangesAsync();

            return Ok();
        }

        /// <summary>
        /// Route form of delete; converts the id and delegates to the body overload so both share
        /// the same checks.
        /// </summary>
        [AutoAuthorize]
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteReport(string id)
        {
            return await DeleteReport((DashboardId)id);
        }

        /// <summary>
        /// Deletes a saved report owned by the caller together with its sharing rows.
        /// </summary>
        [AutoAuthorize]
        [HttpDelete]
        public async Task<IActionResult> DeleteReport([FromBody] DashboardId dashboard)
        {
            using (_session.TrackMethod(Level.Verbose, this, nameof(DeleteReport)))
            {
                // Any exception is logged and the caller still receives Ok, so a failed delete is
                // not visible in the response.
                try
                {
                    if (dashboard.IsReport)
                    {
                        var report = _options.Reports.FirstOrDefault(p => p.UniqueId == dashboard.Id);

                        if (report != null)
                        {
                            return Ok();
                        }
                    }
                    else if (dashboard.Type == DashboardType.Owned)
                    {
                        return Ok();
                    }

                    if (dashboard.Id == Guid.Empty)
                    {
                        return Ok();
                    }
                    
                    var savedReport = await _context.FlexV2Reports
                        .FirstOrDefaultAsync(p => (p.UniqueKey == dashboard.Id) && (p.OperatorKey == _rightsStore.UserId));

                    if (savedReport == null)
                    {
                        return Ok();
                    }
                    
                    // Sharing rows are removed before the report and both go out in the single
                    // SaveChangesAsync below.
                    var sharing = await _context.FlexV2ReportsSharings
                        .Where(p => (p.Report == dashboard.Id))
                        .ToListAsync();

                    if (sharing.Any())
                    {
                        _context.FlexV2ReportsSharings.RemoveRange(sharing);
                    }
                    
                    _context.FlexV2Reports.Remove(savedReport);
                    
                    await _context.SaveChangesAsync();
                }
                catch (Exception exception)
                {
                    _session.LogException(exception);
                }

                return Ok();
            }
        }

        /// <summary>
        /// Lists every report visible to the caller: configured reports the caller has rights for,
        /// plus saved reports the caller owns or that are shared.
        /// </summary>
        [AutoAuthorize]
        [HttpGet("")]
        public async Task<IActionResult> GetReports([FromServices] DevExpress.XtraReports.Web.Extensions.ReportStorageWebExtension storage)
        {
            try
            {
                // A configured report without UserRight is shown to everyone; one with a right is
                // shown only when the rights store reports permission. ToList runs this filter in
                // memory before projecting.
                var paths = _options.Reports
                    .Where(p => p.UserRight.HasValue ? _rightsStore[p.UserRight.Value].HasPermission() : true)
                    .ToList()
                    .Select(p => new {UniqueKey = p.UniqueId, IsOwner = false, Type = DashboardType.Owned, CanEdit = false, p.Name});

                // Same projection as GetReport. Its property names, types and order must match the
                // options projection above, or the two anonymous types differ and Concat will not
                // compile.
                var result = await _context.FlexV2Reports
                    .AsNoTracking()
                    .Where(p => (p.Type == 1 && ((p.OperatorKey == _rightsStore.UserId) || (p.Shared == true))))
                    .Select(p =>
                        new
                        {
                            UniqueKey = p.UniqueKey,
                            IsOwner = p.OperatorKey == _rightsStore.UserId,
                            Type = p.Shared == true ? DashboardType.Shared : DashboardType.Private,
                            CanEdit = p.OperatorKey == _rightsStore.UserId || p.Sharing.Any(s => s.OperatorProfile== _rightsStore.ProfileName && s.CanEdit == true),
                            Name = p.Name,
                        }).ToListAsync();

                // Both lists are merged and ordered by Name using NaturalComparer.
                return SendOk(paths.Concat(result).OrderBy(p => p.Name, new NaturalComparer()));
            }
            catch (Exception exception)
            {
                _session.LogException(exception);
            }

            // Reached only after a logged exception; answers a JSend success with no data.
            return JSendOk();
        }

        /// <summary>
        /// Answers with the bare result when the request carries a DevExpress header equal to
        /// "report", otherwise wraps it in a JSend success envelope.
        /// </summary>
        private IActionResult SendOk(object result = null)
        {
            if (Request.Headers.ContainsKey("DevExpress") && Request.Headers.TryGetValue("DevExpress", out var header) && header == "report")
            {
                return Ok(result);
            }

            return this.JSendOk<object>(result);
        }

        /// <summary>
        /// One sharing entry: an operator profile name and whether that profile may edit the
        /// report.
        /// </summary>
        public class Sharing
        {
            public string Name { get; set; }
            public bool CanEdit { get; set; }
        }
    }
}
