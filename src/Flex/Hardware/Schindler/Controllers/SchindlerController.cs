/*
 * Exposes the Schindler interface settings and master groups as filterable lists, and a
 * credential's Schindler profiles for reading and replacing. The list actions pass optional where
 * and orderBy strings to the store, which returns an IQueryable. The query runs here with
 * ToListAsync and is wrapped in a JSend success. The profile actions work on whole collections
 * keyed by the credential's GUID and turn the store's StoreResult into the response. Every action
 * runs in a SmartInspect tracking scope, logs any exception and answers it with a localized JSend
 * 500.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Hardware.Schindler.DataObjects;
using Flex.Hardware.Schindler.DataObjects.Preprocessors;
using Flex.Hardware.Schindler.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Schindler.Controllers
{
    /// <summary>
    /// The Schindler interfaces' settings and master groups, and the profiles of a credential.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class SchindlerController : BaseController
    {
        private readonly ISchindlerStore _store;
        private readonly ISession<SchindlerController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public SchindlerController(ISchindlerStore store, ISession<SchindlerController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Both filter arguments are optional query-string values, and null means the store applies
        /// no filter or ordering of its own.
        /// </summary>
        [HttpGet("hardware/schindler/settings")]
        public async Task<ActionResult<List<Setting>>> GetSettingsAsync(string where = null, string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The store only builds the query, so this ToListAsync is where the database
                    // is hit. A failure caused by the where or orderBy text therefore surfaces
                    // inside this try.
                    return JSendOk(await _store.GetAllSettings(where, orderBy).ToListAsync());
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The list actions report their errors under the Elevator record type, whereas
                    // the credential actions below use CredentialProfile.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.Elevator, exception => ex]);
                }
            }
        }

        [HttpGet("hardware/schindler/mastergroups")]
        public async Task<ActionResult<List<MasterGroup>>> GetMasterGroupsAsync(string where = null, string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // Master groups follow the same build-then-execute path as the settings list,
                    // so any query error is caught here too.
                    return JSendOk(await _store.GetAllMasterGroups(where, orderBy).ToListAsync());
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.Elevator, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Unlike the single-profile Mitsubishi and Otis routes, this one returns every Schindler
        /// profile of the credential as a collection.
        /// </summary>
        [HttpGet("credential/{uniqueKey:guid}/schindler")]
        [FlexAudit(AuditArea.Credential, AuditAction.Read, true)]
        [Preprocess(Rule = typeof(SchindlerPreprocess), Method = nameof(SchindlerPreprocess.OnGetProfileDetail))]
        public async Task<ActionResult<IEnumerable<CredentialProfile>>> GetProfilesAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // A StoreResult the store reports without throwing is converted here, and only
                    // thrown exceptions go to the catch.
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
        /// The body is the whole collection of profiles for the credential and is passed to the
        /// store in one call.
        /// </summary>
        [HttpPut("credential/{uniqueKey:guid}/schindler")]
        [FlexAudit(AuditArea.Credential, AuditAction.Update)]
        [Preprocess(Rule = typeof(SchindlerPreprocess), Method = nameof(SchindlerPreprocess.OnUpdateProfileDetail))]
        public async Task<ActionResult<IEnumerable<CredentialProfile>>> UpdateProfilesAsync(Guid uniqueKey, [FromBody] IEnumerable<CredentialProfile> profiles)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // ApiController answers a body that will not bind or validate with 400 before
                    // this runs, so the store receives a bound collection.
                    return CreateHttpResult(await _store.UpdateCredentialProfileDetails(uniqueKey, profiles));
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
