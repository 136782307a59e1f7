using Flex.Audit;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Flex.API.DataObjects;
using Gurock.SmartInspect;
using Flex.Localization.Liquid;
using Flex.Localization;

namespace Flex.Hardware.Mercury.Controllers
{
    /// <summary>
    /// A controller for providing input point
    /// related methods.
    /// </summary>
    ///
    [Microsoft.AspNetCore.Authorization.AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/mercury")]
    [Produces("application/json")]
    [ValidateModel]
    public class InputPointController : BaseController
    {
        /// <summary>
        /// Store that supplies every query and lookup in this controller; the controller itself
        /// never filters, sorts or pages in memory beyond what the store query returns.
        /// </summary>
        private readonly IInputPointStore _store;
        private readonly ISession<InputPointController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <summary>
        /// Constructs an instance of an input point controller.
        /// </summary>
        ///
        /// <param name="store">
        /// A reference to the inputpoint store that this controller
        /// will utilize for most of its methods.
        /// </param>
        public InputPointController(IInputPointStore store,
                                        ISession<InputPointController> logger,
                                        ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // The level is set on every construction, so each request's session logs at Message
            // level whatever level the injected session started with. TrackMethod below also uses
            // Message, so method entry and exit are recorded at this setting.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        ///  Returns a count of inputpoint records in a device.
        /// </summary>
        /// <param name="subControllerKey">A unique key identifying a device.</param>
        /// <param name="where">Criteria to use in filtering records. The following fields may be used for filtering: <br />
        /// trueInput <br />
        /// inputCode <br />
        /// node <br />
        /// description <br />
        /// logicBoard <br />
        /// ncSensorModuleInput1 <br />
        /// ncSensorModuleInput2 <br />
        /// silence <br />
        /// acknowledge <br />
        /// createSensorAlarm
        /// </param>
        /// <returns>
        /// Status 200
        /// Success. Returns the count of records in the device that match the filter criteria
        /// <br /> <br />
        /// Status 400
        /// Unable to count inputpoint records because the device specified was not found.
        /// <br /> <br />
        /// Status 500
        /// Unable to count inputpoint records because of a system error.
        ///
        /// </returns>
        [HttpGet("inputpoints/count", Name = "InputPointCount")]
        public async Task<ActionResult<int>> CountAsync(Guid? subControllerKey, [FromQuery] string where = null)
        {
            // The try sits inside the tracking scope, so the catch block's logging and error
            // response still happen before the method is marked as left.
            using (_logger.TrackMethod(Level.Message, this, "CountAsync"))
            {
                try
                {
                    // A null subControllerKey or where is passed to the store unchanged; the store
                    // decides whether that means all devices or no filter, and the StoreResult
                    // carries the not-found outcome that CreateHttpResult turns into a status.
                    StoreResult<int> result = await _store.CountAsync(subControllerKey, where);
                    return CreateHttpResult(result);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // Only subControllerKey goes into the message parameters, so a failure caused
                    // by a bad where string is not echoed in the localized text; the exception
                    // itself is passed along separately.
                    var errorMessage = _liquidLocalizer[Localize.RecordCountError, recordType => Flex.Localization.Localize.InputPoint, param => new { subControllerKey }, exception => e];
                    return this.JSendInternalServerError(e, errorMessage);
                }
            }
        }

        #region GetAll
        /// <summary>
        /// Returns a list of all device inputpoints.
        /// </summary>
        /// <returns>
        /// Status 200
        /// Success. The response will contain one inputpoint record for each inputpoint in the device.
        /// <br /> <br />
        /// Status 404
        /// No records found.  The device specified did not contain any inputpoints.
        /// <br /> <br />
        /// Status 500
        /// Unable to get inputpoint records because of a system error.
        /// <br /> <br />
        /// </returns>
        /// <param name="page">
        /// The 1 based page number. Used in conjunction with pageSize. A null value for page, indicates
        /// the response is not paged. If null, all rows matching the filter criteria are returned without paging.
        /// </param>
        /// <param name="pageSize">
        /// The number of rows in the response. Used in conjunction with page. A value
        /// less than one will set a page size of one. Setting this value to integer.max will be interpreted as all rows.
        /// </param>
        /// <param name="where">
        /// Criteria to use in filtering inputpoints.  The following fields may be used for filtering: <br />
        /// trueInput <br />
        /// inputCode <br />
        /// node <br />
        /// description <br />
        /// logicBoard <br />
        /// ncSensorModuleInput1 <br />
        /// ncSensorModuleInput2 <br />
        /// silence <br />
        /// acknowledge <br />
        /// createSensorAlarm
        /// </param>
        /// <param name="orderBy">
        /// A list of one or more comma separated field names indicating the sort order of the response.
        /// A value of descending should follow a field name to indicate the field should be sorted in
        /// descending order otherwise ascending order is assumed.
        /// </param>
        ///
        [HttpGet("inputpoints", Name = "InputPointGetPaged")]
        [FlexAudit(AuditArea.HardwareMercury, AuditAction.Read, true)]
        public async Task<ActionResult<IEnumerable<InputPoint>>> GetAsync(Guid? subControllerKey
                                                                            , [FromQuery] int? page = 1
                                                                            , [FromQuery] int pageSize = 10
                                                                            , [FromQuery] string where = null
                                                                            , [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // The store returns an unexecuted query; nothing reaches the database until
                    // ToListAsync or CreatePagedResultsAsync runs it, so filter or sort errors
                    // surface inside this try and end as a 500.
                    IQueryable<InputPoint> inputPointQuery = _store.GetAll(subControllerKey, where, orderBy);

                    // page defaults to 1, so an omitted page still pages; only an explicit null
                    // returns every matching row in one response, with no upper bound.
                    if (page == null)
                    {
                        // The variable names mention managed power supplies, but the list holds
                        // InputPoint rows from this controller's store.
                        var managedPowerSupplys = await inputPointQuery.ToListAsync();

                        return JSendOk(managedPowerSupplys);
                    }

                    // Only subControllerKey, where and orderBy go into the route values, so the base
                    // link for other pages does not carry pageSize; whatever the paging
                    // helper adds decides whether it survives page navigation.
                    string uri = Url.Link("InputPointGetPaged", new { subControllerKey, where, orderBy });

                    // page.Value is safe here because the null case returned above; clamping of
                    // pageSize and out-of-range pages is left to CreatePagedResultsAsync.
                    var pagedManagedPowerSupplys = await CreatePagedResultsAsync(inputPointQuery, page.Value, pageSize, uri);

                    return JSendPaged(pagedManagedPowerSupplys);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // The same RecordError key serves the list, the single record and the trace,
                    // so the parameters object is what tells the failures apart in the message.
                    var errorMessage = _liquidLocalizer[Localize.RecordError, recordType => Flex.Localization.Localize.InputPoint, param => new { subControllerKey, where, orderBy }, exception => e];

                    return this.JSendInternalServerError(e, errorMessage);
                }
            }
        }
        #endregion

        #region Get
        /// <summary>
        /// Returns a single inputpoint.
        /// </summary>
        /// <param name="uniqueKey">
        /// The unique key of the inputpoint to return.
        /// </param>
        /// <returns>
        /// Status 200
        /// Success.  The response will contain contain the inputpoint.
        /// <br /> <br />
        /// Status 400
        /// Unable to find a inputpoint record for the unique key specified.
        /// <br /> <br />
        /// Status 500
        /// Unable to find a inputpoint record for the unique key specified because of a
        /// system error.
        /// </returns>
        [HttpGet("inputpoint/{uniqueKey:guid}", Name = "InputPointGet")]
        [FlexAudit(AuditArea.HardwareMercury, AuditAction.Read)]
        public async Task<ActionResult<InputPoint>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // The variable is named for a monitor point group but holds the InputPoint
                    // lookup result; a missing key comes back through the StoreResult rather than
                    // as an exception.
                    StoreResult<InputPoint> monitorPointGroup = await _store.LookupAsync(uniqueKey);

                    return CreateHttpResult(monitorPointGroup);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // recordId is used here in place of a param object, since the single route key
                    // identifies the failing record.
                    var errorMessage = _liquidLocalizer[Localize.RecordError, recordType => Flex.Localization.Localize.InputPoint, recordId => uniqueKey, exception => e];
                    return this.JSendInternalServerError(e, errorMessage);
                }
            }
        }
        #endregion
        /// <summary>
        ///  Return a collection of all infoReady trace history  related to the inputpoint specified.
        ///  Asynchronous.
        /// </summary>
        ///
        /// <returns>
        /// 200 -  OK.  The request was processed successfully and one or more TraceHistory records was returned. <br />
        /// <br />
        /// 400 – Bad Request.  The inputpoint key specified did not match an inputpoint. <br />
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
        /// <param name="uniqueKey"> unique key identifying the inputpoint.</param>
        ///
        /// <param name="page">
        /// The 1 based page number. Used in conjunction with pageSize. Can be null. If null then all device values are returned without paging the response.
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
        [HttpGet("inputpoint/{uniqueKey:guid}/infoready/trace", Name = "InputPointTrace")]
        [FlexAudit(AuditArea.HardwareMercuryInputPointSoftwareTrace, AuditAction.Read)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync(Guid uniqueKey, [FromQuery] int? page = 1
                                                                                       , [FromQuery] int pageSize = 10
                                                                                       , [FromQuery] string where = null
                                                                                       , [FromQuery] string orderBy = null)
        {
            // The route key is a non-nullable Guid with a guid constraint, so a malformed key
            // never reaches this method; the routing layer rejects it first.
            using (_logger.TrackMethod(Level.Message, this, "InfoReadyTraceHistoryAsync"))
            {
                try
                {
                    // Trace history is filtered to the given input point by the store; where and
                    // orderBy apply to TraceHistory fields, not input point fields.
                    IQueryable<TraceHistory> traceRecordQuery = _store.TraceHistory(uniqueKey, where, orderBy);

                    if (page == null)
                    {
                        var allTraceRecords = await traceRecordQuery.ToListAsync();

                        return JSendOk(allTraceRecords);
                    }

                    // The route link is built from where and orderBy only; uniqueKey is a required
                    // route value of InputPointTrace and is not passed here, so the link depends
                    // on Url.Link filling it from the current request's ambient route values.
                    string uri = Url.Link("InputPointTrace", new { where, orderBy });

                    var pageOfLogRecords = await CreatePagedResultsAsync(traceRecordQuery, page.Value, pageSize, uri);

                    return JSendPaged(pageOfLogRecords);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // The message lists the paging inputs but not uniqueKey, so the failing input
                    // point appears only through the exception.
                    var errorMessage = _liquidLocalizer[Localize.RecordError, recordType => Flex.Localization.Localize.InputPoint, param => new { page, pageSize, where, orderBy }, exception => e];
                    return this.JSendInternalServerError(e, errorMessage);
                }
            }
        }
    }
}
