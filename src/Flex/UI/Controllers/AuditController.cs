using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Services.Abstractions;
using Flex.Localization;
using Flex.Privileges;
using Flex.UI.DataObjects;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using AuditAction = Flex.Audit.AuditAction;

namespace Flex.UI.Controllers
{
    [AuthorizeForOnlyPrilaRio]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("ui/audit")]
    public class AuditController : BaseController
    {
        private readonly IAuditHistoryStore _store;
        private readonly DraravanFusionModel _context;
        private readonly Gurock.SmartInspect.ISession<AuditController> _logger;
        private readonly IFiltering _filtering;

        public AuditController(IAuditHistoryStore store, Gurock.SmartInspect.ISession<AuditController> logger, DraravanFusionModel context, IFiltering filtering)
        {
            _filtering = filtering;
            _store = store;
            _logger = logger;
            _context = context;
        }

        /// <summary>
        /// This endpoint returns a list of audits for a specified hardware.
        /// </summary>
        /// <param name="uniqueKey">This is the unique identifier for the hardware.</param>
        /// <param name="auditAction">(Optional) This is to filter for the specified audit actions.</param>
        /// <param name="page">(Optional) This is the specified page number for the paged results.</param>
        /// <param name="pageSize">(Optional) This is for the number of results to show for the specified page number.</param>
        [HttpGet]
        [Route("hardware/{uniqueKey:guid}", Name = "hardwareAuditGetPaged")]
        public async Task<IActionResult> HardwareAudits(Guid uniqueKey, [FromQuery] AuditAction[] auditAction, [FromQuery] int? page = null, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this))
            {
                // Audits are found through their detail rows: a detail named "HardwareKey" whose
                // value is this key's string form. The comparison is on text, so it depends on the
                // key being stored in the same format ToString produces. With no auditAction given,
                // every action is listed.
                IQueryable<Guid> query = from AD in _context.FlexV2AuditDetails.AsNoTracking()
                                         join A in _context.FlexV2Audits.AsNoTracking() on AD.UniqueKey equals A.UniqueKey
                                         where (!auditAction.Any() || auditAction.Contains((AuditAction)A.AuditAction)) && AD.Name == "HardwareKey" && AD.Value == uniqueKey.ToString()
                                         orderby A.AuditDateTime descending, AD.Index descending
                                         select A.UniqueKey;

                List<AuditDetails> auditList = new List<AuditDetails>();
                // If page is omitted, every matching audit is loaded and returned unpaged, and
                // pageSize is ignored. Each key then costs several store and database lookups, so
                // large histories are expensive here.
                if (!page.HasValue)
                {
                    List<Guid> auditListAllRaw = await query.ToListAsync();
                    foreach (Guid auditKey in auditListAllRaw)
                    {
                        // A key whose audit cannot be looked up yields null and is skipped, so the
                        // list can be shorter than the number of keys.
                        AuditDetails auditDetails = await AuditDetails(auditKey);
                        if (auditDetails != null)
                        {
                            auditList.Add(auditDetails);
                        }
                    }

                    return JSendOk(auditList);
                }

                // Paging is done on the key query, before the details are loaded. A page can
                // therefore hold fewer items than pageSize when some lookups return null, while
                // the totals still count every key.
                PagedResults<Guid> auditListRaw =
                    await CreatePagedResultsAsync(query, (int)page, pageSize, Url.Link("hardwareAuditGetPaged", new { }));
                foreach (Guid auditKey in auditListRaw.Data)
                {
                    AuditDetails auditDetails = await AuditDetails(auditKey);
                    if (auditDetails != null)
                    {
                        auditList.Add(auditDetails);
                    }
                }

                // The paging metadata is taken from the key results and the items from the loaded
                // details.
                PagedResults<AuditDetails> pagedResults = ExpandPagedResults(auditListRaw, auditList);
                return JSendPaged(pagedResults);
            }
        }

        /// <summary>
        /// This endpoint returns a list of audits for a specified cardholder.
        /// </summary>
        /// <param name="uniqueKey">This is the unique identifier for the cardholder.</param>
        /// <param name="auditAction">(Optional) This is to filter for the specified audit actions.</param>
        /// <param name="page">(Optional) This is the specified page number for the paged results.</param>
        /// <param name="pageSize">(Optional) This is for the number of results to show for the specified page number.</param>
        [HttpGet]
        [Route("cardholder/{uniqueKey:guid}", Name = "cardholderAuditGetPaged")]
        public async Task<IActionResult> CardHolderAudits(Guid uniqueKey, [FromQuery] IEnumerable<AuditAction> auditAction,
                                                          [FromQuery] int? page = null, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this))
            {
                // This is the same query as for hardware, keyed on the cardholder's key detail
                // (the stores record it as PersonnelUniqueKey).
                // Here auditAction is bound as an IEnumerable instead of an array, but the
                // filtering behaves the same way.
                IQueryable<Guid> query = from AD in _context.FlexV2AuditDetails.AsNoTracking()
                                         join A in _context.FlexV2Audits.AsNoTracking() on AD.UniqueKey equals A.UniqueKey
                                         where (!auditAction.Any() || auditAction.Contains((AuditAction)A.AuditAction)) && AD.Name == nameof(AuditKey.PersonnelUniqueKey) && AD.Value == uniqueKey.ToString()
                                         orderby A.AuditDateTime descending, AD.Index descending
                                         select A.UniqueKey;

                List<AuditDetails> auditList = new List<AuditDetails>();
                // Omitting page returns the full list. The three listing endpoints share this
                // structure, so a change to one usually needs the same change in the others.
                if (!page.HasValue)
                {
                    List<Guid> auditListAllRaw = await query.ToListAsync();
                    foreach (Guid auditKey in auditListAllRaw)
                    {
                        AuditDetails auditDetails = await AuditDetails(auditKey);
                        if (auditDetails != null)
                        {
                            auditList.Add(auditDetails);
                        }
                    }

                    return JSendOk(auditList);
                }

                PagedResults<Guid> auditListRaw =
                    await CreatePagedResultsAsync(query, (int)page, pageSize, Url.Link("cardholderAuditGetPaged", new { }));
                foreach (Guid auditKey in auditListRaw.Data)
                {
                    AuditDetails auditDetails = await AuditDetails(auditKey);
                    if (auditDetails != null)
                    {
                        auditList.Add(auditDetails);
                    }
                }

                PagedResults<AuditDetails> pagedResults = ExpandPagedResults(auditListRaw, auditList);
                return JSendPaged(pagedResults);
            }
        }

        /// <summary>
        /// This endpoint returns a list of audits for a specified credential.
        /// </summary>
        /// <param name="uniqueKey">This is the unique identifier for the credential.</param>
        /// <param name="auditAction">(Optional) This is to filter for the specified audit actions.</param>
        /// <param name="page">(Optional) This is the specified page number for the paged results.</param>
        /// <param name="pageSize">(Optional) This is for the number of results to show for the specified page number.</param>
        [HttpGet]
        [Route("credential/{uniqueKey:guid}", Name = "credentialAuditGetPaged")]
        public async Task<IActionResult> CredentialAudits(Guid uniqueKey, [FromQuery] AuditAction[] auditAction,
                                                          [FromQuery] int? page = null, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this))
            {
                // This is the same query as for hardware, keyed on the credential's key detail
                // ("CredentialKey", or Credential and KeycardKey as the API's stores record it).
                string[] credentialKeys = { "CredentialKey", nameof(AuditKey.Credential), nameof(AuditKey.KeycardKey) };
                IQueryable<Guid> query = from AD in _context.FlexV2AuditDetails.AsNoTracking()
                                         join A in _context.FlexV2Audits.AsNoTracking() on AD.UniqueKey equals A.UniqueKey
                                         where (!auditAction.Any() || auditAction.Contains((AuditAction)A.AuditAction)) && credentialKeys.Contains(AD.Name) && AD.Value == uniqueKey.ToString()
                                         orderby A.AuditDateTime descending, AD.Index descending
                                         select A.UniqueKey;

                List<AuditDetails> auditList = new List<AuditDetails>();
                // Omitting page returns the full list, as in the other two listing endpoints.
                if (!page.HasValue)
                {
                    List<Guid> auditListAllRaw = await query.ToListAsync();
                    foreach (Guid auditKey in auditListAllRaw)
                    {
                        AuditDetails auditDetails = await AuditDetails(auditKey);
                        if (auditDetails != null)
                        {
                            auditList.Add(auditDetails);
                        }
                    }

                    return JSendOk(auditList);
                }

                PagedResults<Guid> auditListRaw =
                    await CreatePagedResultsAsync(query, (int)page, pageSize, Url.Link("credentialAuditGetPaged", new { }));
                foreach (Guid auditKey in auditListRaw.Data)
                {
                    AuditDetails auditDetails = await AuditDetails(auditKey);
                    if (auditDetails != null)
                    {
                        auditList.Add(auditDetails);
                    }
                }

                PagedResults<AuditDetails> pagedResults = ExpandPagedResults(auditListRaw, auditList);
                return JSendPaged(pagedResults);
            }
        }

        /// <summary>
        /// This endpoint returns audit information for a specified audit.
        /// </summary>
        /// <param name="uniqueKey">This is the unique identifier for the audit.</param>
        [HttpGet]
        [Route("{uniqueKey:guid}")]
        public async Task<ActionResult<AuditDetails>> Details(Guid uniqueKey)
        {
            AuditDetails result = await AuditDetails(uniqueKey);
            // A null result covers any lookup outcome other than Success, and all of them are
            // reported as 404.
            return result == null ? NotFound() : (ActionResult)JSendOk(result);
        }

        /// <summary>
        /// This method returns the specified audit and its audit details as well as any child audits of the specified audit.
        /// </summary>
        /// <param name="uniqueKey">This is the unique key of the specified audit.</param>
        private async Task<AuditDetails> AuditDetails(Guid uniqueKey)
        {
            // Only a Success result continues. Every other store outcome is collapsed to null for
            // the callers.
            StoreResult<Flex.API.DataObjects.Audit> audit = await _store.LookupAsync(uniqueKey);
            if (audit.Result != Common.Stores.StoreOperationResult.Success)
            {
                return null;
            }

            // The results of these two lookups are used without checking their status, so only
            // ReturnValue is relied on.
            StoreResult<IEnumerable<AuditDetail>> details = await _store.LookupAuditDetailsAsync(uniqueKey);
            StoreResult<IEnumerable<AuditField>> fields = await _store.LookupAuditFieldsAsync(uniqueKey);

            // Scheduled-task details are split out here as (key, name) pairs. They are left out of
            // Details below, so each appears in only one list.
            List<(Guid uniqueKey, string)> auditTaskActions =
                details.ReturnValue
                       .Where(d => d.PropertyType == AuditPropertyTypeCode.ScheduledTask)
                       .Select(d => (d.UniqueKey, d.Name))
                       .ToList();

            /* Get child audits */
            Flex.EntityFrameworkCore.FlexV2Audit parentAudit = await _context.FlexV2Audits.Include(p => p.Children)
                                                                 .Where(p => p.UniqueKey == uniqueKey)
                                                                 .FirstOrDefaultAsync();
            // Each child is labelled as "<area> <action>" from its enum casts. A number with no
            // matching enum member is printed as the number itself. The query above returns null
            // if no FlexV2Audit row has this key, even when the store lookup succeeded.
            List<(Guid uniqueKey, string)> auditChildActions = parentAudit.Children.Select(c => (c.UniqueKey, $"{(AuditArea)c.AuditArea} {(AuditAction)c.AuditAction}"))
                                                                .ToList();

            // "Tenant" and "Time" are lifted into their own properties, and the first match wins
            // if there are duplicates. A missing entry gives an empty string, not null. These
            // names are also filtered out of Details below.
            string tenantId = details.ReturnValue.Any(d => d.Name == "Tenant") ? details.ReturnValue.FirstOrDefault(d => d.Name == "Tenant")?.Value : "";
            string auditActionTimeSpan = details.ReturnValue.Any(d => d.Name == "Time") ? details.ReturnValue.FirstOrDefault(d => d.Name == "Time")?.Value : "";

            // Details holds new AuditDetail copies whose names are title-cased by Humanizer for
            // display. A raw name such as "HardwareKey" becomes "Hardware Key", so clients must
            // not match on these names.
            AuditDetails auditDetails = new AuditDetails
            {
                Audit = audit.ReturnValue,
                TenantId = tenantId,
                AuditActionTimeSpan = auditActionTimeSpan,
                AuditChildActions = auditChildActions,
                AuditTaskActions = auditTaskActions,
                Fields = fields.ReturnValue.ToList(),
                Details = details.ReturnValue
                                 .Where(d => d.PropertyType != AuditPropertyTypeCode.ScheduledTask && d.Name != "Tenant" && d.Name != "Time")
                                 .Select(d => new AuditDetail
                                 {
                                     Name = d.Name.Humanize(LetterCasing.Title),
                                     PropertyType = d.PropertyType,
                                     UniqueKey = d.UniqueKey,
                                     Value = d.Value,
                                     Index = d.Index
                                 }).ToList()
            };

            return auditDetails;
        }
    }
}
