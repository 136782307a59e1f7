/*
 * Serves read-only InfoReady report queries over HTTP under api/v2. The reports are trace history
 * for a record and for doors, elevators, input points, output points, monitor point groups and
 * time schedules, plus who has access to a door, who lacks it and door access level usage. Every
 * action follows one path: it asks the injected store for an EF Core query built from the key(s)
 * and the where and orderBy strings. It then either runs that query whole when page is null, or
 * hands it, with page, pageSize and a link back to the same route, to the base controller's paging
 * helper. Each action runs inside a logging method scope and turns any exception into a logged,
 * localized internal-server-error response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.SignalR;
using Flex.Common.Mvc;

using Flex.API.DataObjects;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Common.JSend.Mvc;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.Controllers
{
    /// <summary>
    /// The class-level attributes apply to every action below, so all routes share the api/v2
    /// prefix, and ApiController attribute routing means each action is reached only through its
    /// own HttpGet template.
    /// </summary>
    [AutoAuthorize, ApiController, Route("api/v2"), Produces("application/json"), ValidateModel]
    public class InfoReadyReportController : BroadcastController<IInfoReadyReportHubClient>
    {
        #region Private Fields
        /// <summary>
        /// Supplies every report query; its results are awaited with EF Core's ToListAsync, so they
        /// are queryables that reach the database only when awaited inside the try blocks below.
        /// </summary>
        private readonly IInfoReadyReportStore _store;
        /// <summary>
        /// Builds the failure message text in each catch block from a localization snippet plus the
        /// record type, request arguments and exception.
        /// </summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// Logging session typed to this controller; every action opens a method-tracking scope on
        /// it and logs caught exceptions to it.
        /// </summary>
        private readonly ISession<InfoReadyReportController> _logger;
        /// <summary>
        /// Single level shared by the session setting in the constructor and by every TrackMethod
        /// call, so tracked entries and the session agree.
        /// </summary>
        private const Gurock.SmartInspect.Level Level = Gurock.SmartInspect.Level.Message;
        #endregion

        #region Constructors
        public InfoReadyReportController(IInfoReadyReportStore store, ISession<InfoReadyReportController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            this._store = store;
            this._logger = logger;
            // Set here so the session is at Message level before any action opens a tracking scope
            // with the same level.
            this._logger.Level = Level;
            this._liquidLocalizer = liquidLocalizer;
        }
        #endregion

        #region Actions: Infoready
        #region GET: Trace History
        /// <summary>
        /// The route Name here must equal the string passed to Url.Link below; Url.Link returns
        /// null when no route by that name can be generated, and that null would be passed to the
        /// paging helper as the base URL.
        /// </summary>
        [HttpGet("infoready/trace", Name = "InfoReadyTrace"), ProducesResponseType(typeof(TraceHistory[]), 200), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync([FromQuery] Guid? uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            // The using scope closes on every exit path, including the early unpaged return and
            // the error return, so each call is tracked from entry to exit.
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyTraceHistoryAsync)))
            {
                try
                {
                    // Only builds the query; because execution is deferred, database errors
                    // surface at the awaits below, which is why they sit inside the try.
                    var traceHistory = _store.TraceHistory(uniqueKey, where, orderBy);

                    // A missing page query value binds to the default of 1, so paging is the usual
                    // path; only a page that binds as null returns every matching row in one
                    // response.
                    if (!page.HasValue)
                    {

                        // Runs the whole query with no Skip or Take, so the response size is
                        // bounded only by the store's filter.
                        var rows = await traceHistory.ToListAsync();

                        return JSendOk(rows);
                    }

                    // The link carries where and orderBy together with uniqueKey, and in the actions
                    // below sourceSystem or parentKey, so they are present in the base URL handed to
                    // the paging helper.
                    var url = Url.Link("InfoReadyTrace", new { uniqueKey, where, orderBy });

                    // The paging helper receives the still-unexecuted query, so it can apply the
                    // page window to that query; for example page 3 with pageSize 10 describes
                    // rows 21 to 30.
                    var results = await CreatePagedResultsAsync(traceHistory, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    // Logged before the response is built, so the full exception reaches the log
                    // even though the client only gets the JSend error body.
                    this._logger.LogException(ex);

                    // The error message carries the record type, the failing page, pageSize, where
                    // and orderBy, and the exception, so a client or log reader can see which
                    // request arguments failed.
                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }
    #endregion

    #region GET: Door Trace History
        /// <summary>
        /// Unlike the first trace action, this one declares no ProducesResponseType, so its
        /// response type is described only by the ActionResult signature.
        /// </summary>
        [HttpGet("infoready/doors/trace", Name = "InfoReadyDoorTrace"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyDoorTraceHistoryAsync([FromQuery] Guid? uniqueKey, [FromQuery] int sourceSystem, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyDoorTraceHistoryAsync)))
            {
                try
                {
                    // uniqueKey is read with .Value, so a request without it throws
                    // InvalidOperationException here, and the catch turns that into an
                    // internal-server-error response rather than a validation error.
                    var traceHistory = _store.DoorTraceHistory(uniqueKey.Value, sourceSystem, where, orderBy);

                    if (!page.HasValue)
                    {

                        var rows = await traceHistory.ToListAsync();

                        return JSendOk(rows);
                    }

                    // sourceSystem joins the link's route values so every page link repeats the
                    // same source-system filter as the current request.
                    var url = Url.Link("InfoReadyDoorTrace", new { uniqueKey, sourceSystem, where, orderBy });

                    var results = await CreatePagedResultsAsync(traceHistory, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    // Uses the same failure snippet and record type as the general trace action.
                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

    #endregion

    #region GET: Who Has Access To Door
        /// <summary>
        /// The guid constraint means a path segment that does not parse as a GUID does not match
        /// this route at all, so the action is never entered for it.
        /// </summary>
        [HttpGet("infoready/door/access/{uniqueKey:guid}", Name = "WhoHasAccessToDoor"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<DoorAccess>>> InfoReadyWhoHasAccessToDoorAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyWhoHasAccessToDoorAsync)))
            {
                try
                {
                    // Filters by the door's key from the path plus the optional where and orderBy;
                    // the query runs in the awaits below.
                    var doorAccess = _store.WhoHasAccessToDoor(uniqueKey, where, orderBy);

                    if (!page.HasValue)
                    {

                        // Unpaged branch: all access rows for the door are loaded in one call.
                        var rows = await doorAccess.ToListAsync();

                        return JSendOk(rows);
                    }

                    // The link is built from where and orderBy as route values.
                    var url = Url.Link("WhoHasAccessToDoor", new { where, orderBy });

                    var results = await CreatePagedResultsAsync(doorAccess, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    // The error message names InfoReadyTrace as the record type here, as in the
                    // trace actions.
                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }
    #endregion

    #region GET: Who Does Not Have Access To Door
        /// <summary>
        /// Same shape as the access report above, but over the store's no-access query and with its
        /// own route name for link building.
        /// </summary>
        [HttpGet("infoready/door/noaccess/{uniqueKey:guid}", Name = "WhoDoesNotHaveAccessToDoor"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<DoorNoAccess>>> InfoReadyWhoDoesNotHaveAccessToDoorAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyWhoDoesNotHaveAccessToDoorAsync)))
            {
                try
                {
                    // The query comes from WhoDoesNotHaveAccessToDoor and is shaped like the
                    // access query, with the door key, where and orderBy.
                    var doorAccess = _store.WhoDoesNotHaveAccessToDoor(uniqueKey, where, orderBy);

                    if (!page.HasValue)
                    {

                        var rows = await doorAccess.ToListAsync();

                        return JSendOk(rows);
                    }

                    var url = Url.Link("WhoDoesNotHaveAccessToDoor", new { where, orderBy });

                    // Paged through the same base helper as every other action, with this route's
                    // link as the base URL.
                    var results = await CreatePagedResultsAsync(doorAccess, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

    #endregion
#region GET: Door Access Level Usage
        /// <summary>
        /// The route name DoorAccessLevelUsage must match the Url.Link call below, as with the
        /// other actions.
        /// </summary>
        [HttpGet("infoready/door/accesslevelusage/{uniqueKey:guid}", Name = "DoorAccessLevelUsage"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<DoorAccessLevelUsage>>> InfoReadyDoorAccessLevelUsageAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyDoorAccessLevelUsageAsync)))
            {
                try
                {
                    // Returns a query of access-level usage rows for the door identified by the
                    // path GUID.
                    var accessLevelUsage = _store.DoorAccessLevelUsage(uniqueKey, where, orderBy);

                    if (!page.HasValue)
                    {

                        // Runs the full query when page is null; otherwise the paged branch below
                        // runs it.
                        var accessLevelUsages = await accessLevelUsage.ToListAsync();

                        return JSendOk(accessLevelUsages);
                    }

                    var url = Url.Link("DoorAccessLevelUsage", new { where, orderBy });

                    var results = await CreatePagedResultsAsync(accessLevelUsage, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    // Failure is reported with the shared trace record type and the request's
                    // paging and filter arguments.
                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

        #endregion
        #region GET: Elevators Trace History
        /// <summary>
        /// The elevator trace takes an optional uniqueKey from the query string, not the path, so
        /// the same route serves requests with or without a key.
        /// </summary>
        [HttpGet("infoready/elevators/trace", Name = "InfoReadyElevatorsTrace"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyElevatorsTraceHistoryAsync([FromQuery] Guid? uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyElevatorsTraceHistoryAsync)))
            {
                try
                {
                    // uniqueKey is passed on as nullable, so how a missing key filters is left to
                    // the store's ElevatorTraceHistory.
                    var traceHistory = _store.ElevatorTraceHistory(uniqueKey, where, orderBy);

                    if (!page.HasValue)
                    {

                        var rows = await traceHistory.ToListAsync();

                        return JSendOk(rows);
                    }

                    // Each page link keeps uniqueKey, where and orderBy so following it repeats
                    // the same elevator filter.
                    var url = Url.Link("InfoReadyElevatorsTrace", new { uniqueKey, where, orderBy });

                    var results = await CreatePagedResultsAsync(traceHistory, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

        #endregion

        #region GET: InputPoints Trace History
        /// <summary>
        /// Input point trace endpoint; same query-string parameters and defaults as the other trace
        /// actions.
        /// </summary>
        [HttpGet("infoready/inputpoints/trace", Name = "InfoReadyInputPointsTrace"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyInputPointsTraceHistoryAsync([FromQuery] Guid? uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyInputPointsTraceHistoryAsync)))
            {
                try
                {
                    // uniqueKey stays nullable here as well; the store's InputPointTraceHistory
                    // decides how a missing key filters.
                    var traceHistory = _store.InputPointTraceHistory(uniqueKey, where, orderBy);

                    if (!page.HasValue)
                    {

                        var rows = await traceHistory.ToListAsync();

                        return JSendOk(rows);
                    }

                    // Page links repeat the key and filter so successive pages come from the same
                    // input point query.
                    var url = Url.Link("InfoReadyInputPointsTrace", new { uniqueKey, where, orderBy });

                    var results = await CreatePagedResultsAsync(traceHistory, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

        #endregion
        #region GET: OutputPoints Trace History
        /// <summary>
        /// Output point trace endpoint, laid out like the input point endpoint above.
        /// </summary>
        [HttpGet("infoready/outputpoints/trace", Name = "InfoReadyOutputPointsTrace"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyOutputPointsTraceHistoryAsync([FromQuery] Guid? uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyOutputPointsTraceHistoryAsync)))
            {
                try
                {
                    // The store's OutputPointTraceHistory receives the nullable key unchanged.
                    var traceHistory = _store.OutputPointTraceHistory(uniqueKey, where, orderBy);

                    if (!page.HasValue)
                    {

                        var rows = await traceHistory.ToListAsync();

                        return JSendOk(rows);
                    }

                    // Page links carry the key and filter as route values for consecutive pages.
                    var url = Url.Link("InfoReadyOutputPointsTrace", new { uniqueKey, where, orderBy });

                    var results = await CreatePagedResultsAsync(traceHistory, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

        #endregion
        #region GET: MonitorPointGroups Trace History
        /// <summary>
        /// The route name InfoReadyMPGTrace is the name Url.Link uses below; the path itself says
        /// monitorpointgroups.
        /// </summary>
        [HttpGet("infoready/monitorpointgroups/trace", Name = "InfoReadyMPGTrace"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyMonitorPointGroupsTraceHistoryAsync([FromQuery] Guid? uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyMonitorPointGroupsTraceHistoryAsync)))
            {
                try
                {
                    // The monitor point group query is built from the optional key, where and
                    // orderBy, and runs in the awaits below.
                    var traceHistory = _store.MonitorPointGroupTraceHistory(uniqueKey, where, orderBy);

                    if (!page.HasValue)
                    {

                        var rows = await traceHistory.ToListAsync();

                        return JSendOk(rows);
                    }

                    // Uses the short route name, which must stay in step with the Name in the
                    // HttpGet attribute above.
                    var url = Url.Link("InfoReadyMPGTrace", new { uniqueKey, where, orderBy });

                    var results = await CreatePagedResultsAsync(traceHistory, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

        #endregion

        #region GET: TimeSchedules Trace History
        /// <summary>
        /// This trace takes two optional keys from the query string, uniqueKey and parentKey, both
        /// passed on to the store.
        /// </summary>
        [HttpGet("infoready/timeschedules/trace", Name = "InfoReadyTimeSchedulesTrace"), FlexAudit(AuditArea.InfoReadyServiceReports, AuditAction.InfoReadServiceReportsTraceView)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTimeSchedulesTraceHistoryAsync([FromQuery] Guid? uniqueKey, [FromQuery] Guid? parentKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (this._logger.TrackMethod(Level, this, nameof(InfoReadyTimeSchedulesTraceHistoryAsync)))
            {
                try
                {
                    // Both keys are nullable and reach the store unchanged, so how either
                    // combination filters is decided by TimeScheduleTraceHistory.
                    var traceHistory = _store.TimeScheduleTraceHistory(uniqueKey, parentKey, where, orderBy);

                    if (!page.HasValue)
                    {

                        var rows = await traceHistory.ToListAsync();

                        return JSendOk(rows);
                    }

                    // parentKey is carried in the paging link, in the same way as uniqueKey.
                    var url = Url.Link("InfoReadyTimeSchedulesTrace", new { uniqueKey, parentKey, where, orderBy });

                    // The paging helper gets the base link with both keys, so later pages keep the
                    // same schedule and parent filter.
                    var results = await CreatePagedResultsAsync(traceHistory, page.Value, pageSize, url);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex);

                    // The error message lists page, pageSize, where and orderBy but not the keys;
                    // the keys still reach the log through the logged exception only if it
                    // mentions them.
                    return JSendInternalServerError(exception: ex, message: _liquidLocalizer[Localize.LocalizationSnippet_Failed, recordType => Localize.InfoReadyTrace, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }
        #endregion
        #endregion
    }
}
