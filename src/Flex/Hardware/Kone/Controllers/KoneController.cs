/*
 * Exposes KONE elevator data over HTTP under api/v2: the floor group and call type lists, and the
 * call type setting of one credential, which is read and written through IKoneStore. Every action
 * runs inside a logger method-tracking scope, awaits one store call and hands its result to
 * CreateHttpResult. Any exception is logged and turned into a JSend internal server error whose
 * localized message names the affected record type. The two credential actions are also marked for
 * auditing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Hardware.Kone.DataObjects;
using Flex.Hardware.Kone.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Hardware.Kone.Controllers
{
    /// <summary>
    /// The KONE floor groups and call types, and the call type of a credential.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class KoneController : BaseController
    {
        /// <summary>
        /// Serves the credential profile actions, while the floor group and call type stores each
        /// back one list endpoint.
        /// </summary>
        private readonly IKoneStore _store;
        private readonly IFloorGroupStore _floorGroupStore;
        private readonly ICallTypeStore _callTypeStore;
        private readonly ISession<KoneController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public KoneController(IKoneStore store, IFloorGroupStore floorGroupStore, ICallTypeStore callTypeStore, ISession<KoneController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _floorGroupStore = floorGroupStore;
            _callTypeStore = callTypeStore;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        [HttpGet("hardware/kone/floorgroups")]
        public async Task<ActionResult<IEnumerable<FloorGroup>>> GetFloorGroupsAsync()
        {
            // The tracking scope spans both the try and the catch, so the exception log is
            // recorded within the tracked call.
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    return CreateHttpResult(await _floorGroupStore.GetAllAsync());
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The error text comes from the ApiError500 template, filled with Elevator as
                    // the record type and with the exception itself.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.Elevator, exception => ex]);
                }
            }
        }

        [HttpGet("hardware/kone/calltypes")]
        public async Task<ActionResult<IEnumerable<CallType>>> GetCallTypesAsync()
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    return CreateHttpResult(await _callTypeStore.GetAllAsync());
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.Elevator, exception => ex]);
                }
            }
        }

        /// <summary>
        /// The guid route constraint means a path segment that does not parse as a GUID never
        /// reaches this action.
        /// </summary>
        [HttpGet("credential/{uniqueKey:guid}/kone")]
        [FlexAudit(AuditArea.Credential, AuditAction.Read, true)]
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
                    // Credential failures name CredentialProfile rather than Elevator in the error
                    // message.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.CredentialProfile, exception => ex]);
                }
            }
        }

        [HttpPut("credential/{uniqueKey:guid}/kone")]
        [FlexAudit(AuditArea.Credential, AuditAction.Update)]
        public async Task<ActionResult<CredentialProfile>> UpdateProfileAsync(Guid uniqueKey, [FromBody] CredentialProfile profile)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The profile is bound from the JSON body and passed with the route key, and
                    // the store's result shapes the response.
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
