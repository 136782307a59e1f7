using System;
using System.Collections.Generic;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Hardware.Interop;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using static Microsoft.AspNetCore.Http.StatusCodes;

namespace Flex.Hardware.Controllers
{
    /// <inheritdoc cref="BaseController" />
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    public class StatusController : BaseController
    {
        /// <summary>
        /// This controller has no store and no localizer, and it has no ValidateModel attribute.
        /// Its error responses therefore carry only the exception, with no localised text.
        /// </summary>
        private readonly ISession<StatusController> _logger;
        private readonly IStatusProvider _statusProvider;
        
        /// <inheritdoc cref="StatusController" />
        public StatusController(ISession<StatusController> logger, IStatusProvider statusProvider)
        {
            _logger = logger;
            _statusProvider = statusProvider;
        }

        /// <summary>Returns a collection of <see cref="Status" /> interop objects.</summary>
        /// <returns><see cref="ActionResult{T}"/>, where T is <see cref="Status"/></returns>
        /// <response code="200">A JSend success result with an array of <see cref="Status"/> objects</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        [HttpGet("status", Name = "GetAllStatus")]
        [ProducesResponseType(typeof(Status[]), Status200OK)]
        public ActionResult<IEnumerable<Status>> GetAll()
        {
            // Each status action uses the same pattern: a tracking scope, a call to the provider,
            // then JSendOk, or on failure a log entry and a 500.
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The provider is called synchronously, so a slow provider blocks the request
                    // thread for the length of the call.
                    var result = _statusProvider.GetAll();

                    // The provider's collection is returned as it stands. Whether an empty
                    // collection can come back depends on the provider, and this action does not
                    // check for it.
                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // This overload has no localised message, unlike the store-backed controllers,
                    // so the client gets only what the exception gives.
                    return JSendInternalServerError(ex);
                }
            }
        }

        /// <summary>Returns a collection of <see cref="Status" /> interop objects filtered by screen type as follows:
        /// <list type="bullet">
        /// <item>A refers to analog input points.</item>
        /// <item>A0 refers to analog input points where the reference temperature is ambient.</item>
        /// <item>D refers to digital input points.</item>
        /// <item>E refers to environmental status points.</item>
        /// <item>F refers to digital output points.</item>
        /// <item>H refers to 2x blocks combining the point type and alarm instructions.</item>
        /// <item>H1 refers to 2x H blocks collectively describing all NON-ALARM information.</item>
        /// <item>H2 refers to 2x H blocks collectively describing ALARM evacuation and broadcast information.</item>
        /// <item>H3 refers to 2x H blocks combining the zone address and abort indicators.</item>
        /// <item>H4 refers to 2x H blocks collectively describing ALARM sprinkler, hydrant and monitoring information.</item>
        /// <item>L refers to Lockout points.</item>
        /// <item>M refers to Input points.</item>
        /// <item>N refers to Control panel alternate meaning of A3, A4, A5, A6 points only.</item>
        /// <item>O refers to On-board zone strobe points ONLY.</item>
        /// </list>
        /// </summary>
        /// <param name="filter">Should return a response containing a subset of the available statuses.</param>
        /// <returns><see cref="ActionResult{T}"/>, where T is <see cref="Status"/></returns>
        /// <response code="200">A JSend success result with an array of <see cref="Status"/> objects</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        [HttpGet("status/{filter}/type", Name = "GetAllStatusByType")]
        [ProducesResponseType(typeof(Status[]), Status200OK)]
        public ActionResult<IEnumerable<Status>> GetAllByType(string filter)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The filter text comes from the route as it stands and is not checked against
                    // the screen types listed above. Any other value is left to the provider to
                    // handle.
                    var result = _statusProvider.GetAllByType(filter);

                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // Any error from the provider, including one caused by an unknown filter, ends
                    // here as a 500 rather than a 400.
                    return JSendInternalServerError(ex);
                }
            }
        }
        
        /// <summary>
        /// Returns a collection of <see cref="Status" /> interop objects filtered by a hardware type as follows:
        /// <list type="bullet">
        /// <item>
        /// <term>
        /// <strong>MonitorPoint</strong>
        /// </term>
        /// <description><![CDATA[One of the values:  A, A0, D, E, M, N, O.]]></description>
        /// </item>
        /// <item>
        /// <term>
        /// <strong>InputPoint</strong>
        /// </term>
        /// <description><![CDATA[One of the values:  A, A0, D, E.]]></description>
        /// </item>
        /// <item>
        /// <term>
        /// <strong>OutputPoint</strong>
        /// </term>
        /// <description>F</description>
        /// </item>
        /// <item>
        /// <term>
        /// <strong>OutputControlPoint</strong>
        /// </term>
        /// <description><![CDATA[One of the values:  B, F, H, H1, H2, H3, H4, L, N, O, T, U.]]></description>
        /// </item>
        /// </list>
        /// </summary>
        /// <param name="filter">Should return a response containing a subset of the available statuses.</param>
        /// <returns>An array of <see cref="Status" /> objects</returns>
        /// <response code="200">A JSend success result with an array of <see cref="Status"/> objects</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        [HttpGet("status/{filter}/hardwaretype", Name = "GetAllStatusByHardwareType")]
        [ProducesResponseType(typeof(Status[]), Status200OK)]
        public ActionResult<IEnumerable<Status>> GetAllByHardwareType(string filter)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The filter is passed on unchecked. Which hardware type names and code
                    // letters the provider accepts is decided there, not here.
                    var result = _statusProvider.GetAllByHardwareType(filter);

                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex);
                }
            }
        }
        
        /// <summary>Returns a collection of <see cref="Status" /> interop objects filtered by source system, where source system is resolved by a unique identifier filter.  E.g. Control Panel, or GraphQL, etc.</summary>
        /// <returns><see cref="ActionResult{T}"/>, where T is <see cref="Status"/></returns>
        /// <response code="200">A JSend success result with an array of <see cref="Status"/> objects</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        [HttpGet("status/{sourceSystem}/sourcesystem", Name = "GetAllStatusBySourceSystem")]
        [ProducesResponseType(typeof(Status[]), Status200OK)]
        public ActionResult<IEnumerable<Status>> GetAllBySourceSystem(int sourceSystem)
        {
            // The route segment is bound as an int. ASP.NET Core model binding sets a value that
            // cannot be parsed to 0, and without ValidateModel on this controller the action still
            // runs with that 0.
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The source system number goes to the provider as it arrives, with no range
                    // check.
                    var result = _statusProvider.GetAllBySourceSystem(sourceSystem);

                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex);
                }
            }
        }

        /// <summary>Returns a collection of <see cref="Status" /> interop objects filtered by a parent unique key.</summary>
        /// <returns><see cref="ActionResult{T}"/>, where T is <see cref="Status"/></returns>
        /// <response code="200">A JSend success result with an array of <see cref="Status"/> objects</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        [HttpGet("status/{uniqueKey:guid}/{parentKey:guid?}", Name = "GetStatusByUniqueKey")]
        [ProducesResponseType(typeof(Status[]), Status200OK)]
        public ActionResult<Status[]> GetByUniqueKey(Guid uniqueKey, Guid? parentKey)
        {
            // The parentKey segment is optional in the route, so it reaches the provider as null
            // when the URL carries only the unique key.
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // This action returns an array rather than an enumerable. The lookup by key
                    // can therefore still produce more than one status.
                    var result = _statusProvider.GetByUniqueKey(uniqueKey, parentKey);

                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex);
                }
            }
        }
    }
}
