/*
 * Serves a credential's Mitsubishi elevator profile over HTTP: GET reads it and PUT replaces it,
 * both keyed by the credential's GUID and both handing the work to the injected store. The store's
 * StoreResult becomes the response through CreateHttpResult. Each action runs inside a
 * SmartInspect tracking scope. Any exception is logged and answered with a JSend 500 whose
 * localized text names the credential profile record type, so it is never rethrown to the
 * pipeline.
 */
using System;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Hardware.Mitsubishi.DataObjects;
using Flex.Hardware.Mitsubishi.DataObjects.Preprocessors;
using Flex.Hardware.Mitsubishi.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Hardware.Mitsubishi.Controllers
{
    /// <summary>
    /// The Mitsubishi elevator profile of a credential.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class MitsubishiController : BaseController
    {
        private readonly IMitsubishiStore _store;
        private readonly ISession<MitsubishiController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public MitsubishiController(IMitsubishiStore store, ISession<MitsubishiController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// The guid route constraint means a key that does not parse as a GUID matches no action
        /// here, so the store is only ever called with a well-formed key.
        /// </summary>
        [HttpGet("credential/{uniqueKey:guid}/mitsubishi")]
        [FlexAudit(AuditArea.Credential, AuditAction.Read, true)]
        [Preprocess(Rule = typeof(MitsubishiPreprocess), Method = nameof(MitsubishiPreprocess.OnGetProfileDetail))]
        public async Task<ActionResult<CredentialProfile>> GetProfileAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // Outcomes the store reports inside its StoreResult, rather than by throwing,
                    // are turned into the response here and never reach the catch below.
                    return CreateHttpResult(await _store.GetCredentialProfileDetails(uniqueKey));
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The exception goes both to the JSend helper and, as a template argument, to
                    // the localized message.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.CredentialProfile, exception => ex]);
                }
            }
        }

        [HttpPut("credential/{uniqueKey:guid}/mitsubishi")]
        [FlexAudit(AuditArea.Credential, AuditAction.Update)]
        [Preprocess(Rule = typeof(MitsubishiPreprocess), Method = nameof(MitsubishiPreprocess.OnUpdateProfileDetail))]
        public async Task<ActionResult<CredentialProfile>> UpdateProfileAsync(Guid uniqueKey, [FromBody] CredentialProfile profile)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // With ApiController, a body that fails binding or validation is answered with
                    // 400 before this method runs, so the store only receives a bound profile.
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
