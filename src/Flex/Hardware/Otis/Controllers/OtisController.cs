/*
 * Serves a credential's Otis elevator settings over HTTP, with GET reading the profile and PUT
 * replacing it by the credential's GUID. Both actions pass straight to the injected IOtisStore and
 * turn its StoreResult into the response. Each call is tracked in a SmartInspect scope. Exceptions
 * are logged and returned as a localized JSend 500 for the credential profile record type, so the
 * caller always gets a response.
 */
using System;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Hardware.Otis.DataObjects;
using Flex.Hardware.Otis.DataObjects.Preprocessors;
using Flex.Hardware.Otis.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Hardware.Otis.Controllers
{
    /// <summary>
    /// The Otis elevator settings of a credential.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class OtisController : BaseController
    {
        private readonly IOtisStore _store;
        private readonly ISession<OtisController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public OtisController(IOtisStore store, ISession<OtisController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// A path segment that is not a GUID fails the route constraint, so this action is not
        /// selected for it at all.
        /// </summary>
        [HttpGet("credential/{uniqueKey:guid}/otis")]
        [FlexAudit(AuditArea.Credential, AuditAction.Read, true)]
        [Preprocess(Rule = typeof(OtisPreprocess), Method = nameof(OtisPreprocess.OnGetProfileDetail))]
        public async Task<ActionResult<CredentialProfile>> GetProfileAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // Store outcomes carried in the StoreResult are mapped to a status by
                    // CreateHttpResult, while only thrown exceptions take the catch path.
                    return CreateHttpResult(await _store.GetCredentialProfileDetails(uniqueKey));
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.CredentialProfile, exception => ex]);
                }
            }
        }

        [HttpPut("credential/{uniqueKey:guid}/otis")]
        [FlexAudit(AuditArea.Credential, AuditAction.Update)]
        [Preprocess(Rule = typeof(OtisPreprocess), Method = nameof(OtisPreprocess.OnUpdateProfileDetail))]
        public async Task<ActionResult<CredentialProfile>> UpdateProfileAsync(Guid uniqueKey, [FromBody] CredentialProfile profile)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // ApiController rejects an unbindable or invalid body with 400 before this
                    // line, so the profile handed to the store has already bound.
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
