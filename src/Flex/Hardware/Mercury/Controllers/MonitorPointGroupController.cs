using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.API.DataObjects;
using Flex.Localization.Liquid;
using Flex.Localization;

namespace Flex.Hardware.Mercury.Controllers
{
    /// <summary>
    /// A controller for providing monitor point group maintenance
    /// related methods.
    /// </summary>
    ///
    [Microsoft.AspNetCore.Authorization.AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/mercury")]
    [Produces("application/json")]
    [ValidateModel]
    public class MonitorPointGroupController : BaseController
    {
        /// <summary>
        /// IMPGStore provides the query, count, lookup and trace operations for MPG records; the
        /// controller adds only paging, logging and error shaping.
        /// </summary>
        private readonly IMPGStore _store;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ISession<MonitorPointGroupController> _logger;

        /// <summary>
        /// Constructs an instance of a monitor point group controller.
        /// </summary>
        ///
        /// <param name="store">
        /// A reference to the monitor point group store that this controller
        /// will utilize for most of its methods.
        /// </param>
        public MonitorPointGroupController(IMPGStore store,
                                        ISession<MonitorPointGroupController> logger,
                                        ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // The session level is forced to Message on each construction, matching the Message
            // level used by every TrackMethod call in this controller.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        ///  Returns a count of monitorpointgroup records in a hardware Mercury controller.
        /// </summary>
        /// <param name="controllerKey">A unique key identifying a hardware Mercury controller.</param>
        /// <param name="where">Criteria to use in filtering records. The following fields may be used for filtering: <br />
        ///   alarmMaskInput<br />
        ///   alarmMaskTransition<br />
        ///   description<br />
        ///   drLineNumber<br />
        ///   drMonitorPointNumber<br />
        ///   groupFlags<br />
        ///   groupNumber<br />
        ///   numPoints<br />
        ///   trouble_MaskInput<br />
        ///   trouble_MaskTransition
        /// </param>
        /// <returns>
        /// Status 200
        /// Success. Returns the count of records in the hardware Mercury controller that match the filter criteria
        /// <br /> <br />
        /// Status 400
        /// Unable to count monitorpointgroup records because the hardware Mercury controller specified was not found.
        /// <br /> <br />
        /// Status 500
        /// Unable to count monitorpointgroup records because of a system error.
        ///
        /// </returns>
        [HttpGet("monitorpointgroups/count")]
        public async Task<ActionResult<int>> CountAsync(Guid? controllerKey, [FromQuery] string where = null)
        {
            // The catch sits inside the tracking scope, so exceptions are logged and turned into a
            // 500 response before the tracked method ends.
            using (_logger.TrackMethod(Level.Message, this, "CountAsync"))
            {
                try
                {
                    // controllerKey may be null and is passed through unchanged; the store's
                    // StoreResult decides between a count and the not-found response.
                    StoreResult<int> result = await _store.CountAsync(controllerKey, where);
                    return CreateHttpResult(result);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // Only controllerKey is placed in the message parameters; the where text that
                    // may have caused the failure is not included.
                    var errorMessage = _liquidLocalizer[Localize.RecordCountError, recordType => Flex.Localization.Localize.MonitorPointGroup, param => new { controllerKey }, exception => e];
                    // The endpoint has no route name and no audit attribute, unlike the list and
                    // lookup actions, so counts are not audited and cannot be targeted by
                    // Url.Link.
                    return this.JSendInternalServerError(e, errorMessage);
                }
            }
        }

        #region GetAll
        /// <summary>
        /// Returns a list of all hardware mercury controller monitor point groups.
        /// </summary>
        /// <returns>
        /// Status 200
        /// Success. The response will contain one monitor point group record for each monitor point group in the  hardware mercury controller.
        /// <br /> <br />
        /// Status 404
        /// No records found.  The hardware mercury controller specified did not contain any monitor point groups.
        /// <br /> <br />
        /// Status 500
        /// Unable to get monitor point group records because of a system error.
        /// <br /> <br />
        /// </returns>
        /// <param name="page">
        /// The 1 based page number. Used in conjunction with pageSize. A value of null indicates
        /// response shouldn't be paged.If null, all monitor point groups matching the filter criteria
        /// are returned without paging.
        /// </param>
        /// <param name="pageSize">
        /// The number of rows in the response. Used in conjunction with page. A value
        /// less than one will set a page size of one. Setting this value to
        /// integer.max will be interpreted as all rows.
        /// </param>
        /// <param name="where">
        /// Criteria to use in filtering Monitor Point Groups. The following fields may be used for filtering: <br />
        ///   alarmMaskInput<br />
        ///   alarmMaskTransition<br />
        ///   description<br />
        ///   drLineNumber<br />
        ///   drMonitorPointNumber<br />
        ///   groupFlags<br />
        ///   groupNumber<br />
        ///   numPoints<br />
        ///   trouble_MaskInput<br />
        ///   trouble_MaskTransition
        /// </param>
        /// <param name="orderBy">
        /// A list of one or more comma separated field names indicating the sort order of the response.
        /// A value of descending should follow a field name to indicate the field should be sorted
        /// in descending order. If the descending keyword is not specified an ascending order is assumed.
        /// </param>
        ///
        [HttpGet("monitorpointgroups", Name = "MonitorPointGroupsGetPaged")]
        [FlexAudit(AuditArea.HardwareMercury, AuditAction.Read, true)]
        public async Task<ActionResult<IEnumerable<MPG>>> GetAsync(Guid? controllerKey
                                                   , [FromQuery] int? page = 1
                                                   , [FromQuery] int pageSize = 10
                                                   , [FromQuery] string where = null
                                                   , [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // The store builds a deferred query; it runs only at ToListAsync or inside
                    // CreatePagedResultsAsync, so invalid filter or sort text fails within this
                    // try and returns a 500.
                    var monitorPointGroupsQuery = _store.GetAll(controllerKey
                                                                 , where
                                                                 , orderBy);
                    // page defaults to 1 when omitted, so a client gets unpaged output only by
                    // sending page explicitly as null, and then every matching group is loaded at
                    // once.
                    if (page == null)
                    {
                        // The name says sensors, but the list holds MPG records.
                        var sensors = await monitorPointGroupsQuery.ToListAsync();

                        return JSendOk(sensors);
                    }

                    // page.Value cannot be null here because the null case already returned. The
                    // link carries controllerKey, where and orderBy, so pageSize is not
                    // part of it unless the paging helper appends it.
                    var pagedMonitorPointGroups = await CreatePagedResultsAsync(monitorPointGroupsQuery
                                                                                 , page.Value
                                                                                 , pageSize
                                                                                 , Url.Link("MonitorPointGroupsGetPaged", new { controllerKey, where, orderBy }));

                    return JSendPaged(pagedMonitorPointGroups);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);

                    // The parameters object mirrors the inputs to GetAll so a failure message
                    // records the same filter and sort that built the query.
                    var errorMessage = _liquidLocalizer[Localize.RecordError, recordType => Flex.Localization.Localize.MonitorPointGroup, param => new { controllerKey, where, orderBy }, exception => e];
                    return this.JSendInternalServerError(e, errorMessage);
                }
            }
        }
        #endregion

        #region Get
        /// <summary>
        /// Returns a single hardware mercury monitor point group.
        /// </summary>
        /// <param name="uniqueKey">
        /// The unique key of the monitor point group to return.
        /// </param>
        /// <returns>
        /// Status 200
        /// Success.  The response will contain contain the monitor point group.
        /// <br /> <br />
        /// Status 400
        /// Unable to find a monitor point group for the unique key specified.
        /// <br /> <br />
        /// Status 500
        /// Unable to find a monitor point group for the unique key specified because of a
        /// system error.
        /// </returns>
        [HttpGet("monitorpointgroup/{uniqueKey:guid}", Name = "MonitorPointGroupGet")]
        [FlexAudit(AuditArea.HardwareMercury, AuditAction.Read)]
        public async Task<ActionResult<MPG>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // Lookup failure for an unknown key is reported by the StoreResult and mapped
                    // by CreateHttpResult; only unexpected exceptions reach the catch.
                    StoreResult<MPG> monitorPointGroup = await _store.LookupAsync(uniqueKey);

                    return CreateHttpResult(monitorPointGroup);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // The single-record error names the key through recordId instead of a param
                    // object.
                    var errorMessage = _liquidLocalizer[Localize.RecordError, recordType => Flex.Localization.Localize.MonitorPointGroup, recordId => uniqueKey, exception => e];
                    return this.JSendInternalServerError(e, errorMessage);
                }
            }
        }
        #endregion
        /// <summary>
        ///  Return a collection of all infoReady trace history  related to the monitor point group specified.
        ///  Asynchronous.
        /// </summary>
        ///
        /// <returns>
        /// 200 -  OK.  The request was processed successfully and one or more TraceHistory records was returned. <br />
        /// <br />
        /// 400 – Bad Request.  The device key specified did not match a device. <br />
        /// <br />
        /// 500 - InternalServerError.The request was not processed because of a system error.
        /// </returns>
        ///
        /// <remarks>
        ///  Returns all TraceHistory records
        /// <list>
        /// <listheader> The response will contain one TraceHistory record for each TraceHistory record represented
        /// by the unique key. </listheader>
        /// </list>
        /// </remarks>
        ///
        /// <param name="uniqueKey"> unique key identifying the monitor point group.</param>
        ///
        /// <param name="page">
        /// The 1 based page number. Used in conjunction with pageSize. Can be null. If null then all monitor point group values are returned without paging the response.
        /// </param>
        /// <param name="pageSize">
        /// The number of rows returned per page. Used in conjunction with page. If page is specified, values less than 1 will set the number of rows returned per page to 1 and values greater than integer.max
        /// will set the number of rows returned per page to integer.max.
        /// </param>
        /// <param name="where">
        /// A list of key value pairs indicating where conditions.
        /// </param>
        /// <param name="orderBy">
        /// A list of one or more comma separated field names indicating the order the response should be sorted. A value of descending should follow a field name to indicate the field should be sorted in descending order otherwise ascending order is assumed.
        /// </param>
        ///
        [HttpGet("monitorpointgroup/{uniqueKey:guid}/infoready/trace", Name = "MonitorPointGroupTrace")]
        [FlexAudit(AuditArea.HardwareMercuryMonitorPointGroupSoftwareTrace, AuditAction.Open)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync(Guid uniqueKey, [FromQuery] int? page = 1
                                                                            , [FromQuery] int pageSize = 10
                                                                            , [FromQuery] string where = null
                                                                            , [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "InfoReadyTraceHistoryAsync"))
            {
                try
                {
                    // The store narrows trace history to this monitor point group; where and
                    // orderBy then apply to TraceHistory fields.
                    IQueryable<TraceHistory> traceRecordQuery = _store.TraceHistory(uniqueKey, where, orderBy);

                    // An explicit null page loads the whole trace history for the group in one
                    // response, with no row limit applied here.
                    if (page == null)
                    {
                        var allTraceRecords = await traceRecordQuery.ToListAsync();

                        return JSendOk(allTraceRecords);
                    }

                    // uniqueKey is left out of the route values; Url.Link must pick it up from the
                    // current request's ambient route values to produce a usable
                    // MonitorPointGroupTrace link.
                    string uri = Url.Link("MonitorPointGroupTrace", new { where, orderBy });

                    // Paging bounds, including pageSize below one, are handled by
                    // CreatePagedResultsAsync, not checked here.
                    var pageOfLogRecords = await CreatePagedResultsAsync(traceRecordQuery, page.Value, pageSize, uri);

                    return JSendPaged(pageOfLogRecords);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // uniqueKey is not in the message parameters, so the group involved appears
                    // only through the exception passed to the localizer.
                    var errorMessage = _liquidLocalizer[Localize.RecordError, recordType => Flex.Localization.Localize.MonitorPointGroup, param => new { page, pageSize, where, orderBy }, exception => e];
                    return this.JSendInternalServerError(e, errorMessage);
                }
            }
        }
    }
}
