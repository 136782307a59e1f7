/*
 * Serves elevator hardware data over HTTP under api/v2: it lists floor groups and floors, and it
 * reads and updates the elevator profile of one credential. Each action hands its work to one
 * injected store and passes the store's result to CreateHttpResult. Any exception is logged and
 * returned as a JSend internal server error with a localized message. That message names Elevator
 * for the hardware lists and CredentialProfile for the profile calls. Every action runs inside a
 * TrackMethod scope at Message level, which wraps both the store call and the error handling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Hardware.ThyssenKrupp.DataObjects;
using Flex.Hardware.ThyssenKrupp.DataObjects.Preprocessors;
using Flex.Hardware.ThyssenKrupp.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Hardware.ThyssenKrupp.Controllers
{
    /// <summary>
    /// The ThyssenKrupp floors and floor groups, and the elevator profile of a credential.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class ThyssenKruppController : BaseController
    {
        /// <summary>
        /// The profile store serves both credential endpoints, while the floor-group store and the
        /// floor store each back one list endpoint.
        /// </summary>
        private readonly IThyssenKruppStore _store;
        private readonly IFloorGroupStore _floorGroupStore;
        private readonly IFloorStore _floorStore;
        private readonly ISession<ThyssenKruppController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <summary>
        /// All five dependencies arrive through the constructor, and none of the actions creates
        /// its own store or logger.
        /// </summary>
        public ThyssenKruppController(IThyssenKruppStore store, IFloorGroupStore floorGroupStore, IFloorStore floorStore, ISession<ThyssenKruppController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _floorGroupStore = floorGroupStore;
            _floorStore = floorStore;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Takes no input and returns whatever the floor-group store yields. CreateHttpResult turns
        /// the store's result into the HTTP response, so this action never picks a status itself.
        /// </summary>
        [HttpGet("hardware/thyssenkrupp/floorgroups")]
        public async Task<ActionResult<IEnumerable<FloorGroup>>> GetFloorGroupsAsync()
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    return CreateHttpResult(await _floorGroupStore.GetAllAsync());
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The exception is logged first. The same exception object is then passed both
                    // to the error response and to the localized template as its exception
                    // argument.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.Elevator, exception => ex]);
                }
            }
        }

        [HttpGet("hardware/thyssenkrupp/floors")]
        public async Task<ActionResult<IEnumerable<Floor>>> GetFloorsAsync()
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    return CreateHttpResult(await _floorStore.GetAllAsync());
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.Elevator, exception => ex]);
                }
            }
        }

        /// <summary>
        /// The :guid route constraint stops non-GUID path segments from matching this route, so
        /// uniqueKey always holds a parsed GUID here. The audit attribute marks this call as a
        /// Credential Read with the extra flag set, and the preprocess rule names
        /// OnGetProfileDetail.
        /// </summary>
        [HttpGet("credential/{uniqueKey:guid}/thyssenkrupp")]
        [FlexAudit(AuditArea.Credential, AuditAction.Read, true)]
        [Preprocess(Rule = typeof(ThyssenKruppPreprocess), Method = nameof(ThyssenKruppPreprocess.OnGetProfileDetail))]
        public async Task<ActionResult<CredentialProfile>> GetProfileAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    return CreateHttpResult(await _store.GetCredentialProfileDetails(uniqueKey));
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.CredentialProfile, exception => ex]);
                }
            }
        }

        /// <summary>
        /// The profile is bound from the request body, and the audit attribute marks the call as a
        /// Credential Update without the extra flag used on the read.
        /// </summary>
        [HttpPut("credential/{uniqueKey:guid}/thyssenkrupp")]
        [FlexAudit(AuditArea.Credential, AuditAction.Update)]
        [Preprocess(Rule = typeof(ThyssenKruppPreprocess), Method = nameof(ThyssenKruppPreprocess.OnUpdateProfileDetail))]
        public async Task<ActionResult<CredentialProfile>> UpdateProfileAsync(Guid uniqueKey, [FromBody] CredentialProfile profile)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The route key and the body go to the store as separate arguments; this
                    // action does not compare them.
                    return CreateHttpResult(await _store.UpdateCredentialProfileDetails(uniqueKey, profile));
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.CredentialProfile, exception => ex]);
                }
            }
        }
    }
}
