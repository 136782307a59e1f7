/*
 * Reads and updates a keycard's Kone call type link, but only for credentials and cardholders that
 * pass the current operator's profile filters. Both methods first find the keycard through tenant
 * and credential-type filters. They then find its cardholder through tenant and cardholder-type
 * filters, and answer RecordNotFound if either record is missing. The update replaces the
 * keycard's call type links. When the context has pending changes, it stamps both records with
 * time and operator, saves, and then publishes a DownloadCredentials change through MediatR.
 * Errors inside either method are caught and returned as a StoreResult with a localized, logged
 * message: DatabaseError for database exceptions, UnhandledException for the rest.
 */
using AutoMapper;
using Flex.API;
using Flex.API.DataObjects;
using Flex.API.Messages;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Kone.DataObjects;
using Flex.Hardware.Kone.Stores.Abstraction;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Mqtt;
using Flex.Privileges;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Microsoft.Data.SqlClient;
using Z.EntityFramework.Plus;

namespace Flex.Hardware.Kone.Stores
{
    public class KoneStore : IKoneStore
    {
        /// <summary>
        /// Audit entry for the update; it receives the credential key and the cardholder's tenant,
        /// and is aborted when the requested call type key is unknown.
        /// </summary>
        private readonly IFlexAudit _audit;
        private readonly IMapper _mapper;
        private readonly IMediator _mediator;
        private readonly DraravanFusionModel _context;
        private readonly ISession<KoneStore> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// Supplies ProfileName, which scopes every keycard and cardholder query here, and
        /// Username, which is written as LastOperator.
        /// </summary>
        private readonly IOperatorRightsStore _operatorRights;

        #region Constructor

        public KoneStore(ISession<KoneStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IFlexAudit audit, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
        {
            this._logger = logger;
            this._context = context;
            this._mapper = mapper;
            this._mediator = mediator;
            this._audit = audit;
            // Sets the logging session to Message level, the level at which both methods log their
            // arguments.
            this._logger.Level = Level.Message;
            this._liquidLocalizer = liquidLocalizer;
            this._operatorRights = operatorRights;
        }
        #endregion

        /// <summary>
        /// Only CallType is read from profile. A null CallType leaves the links untouched, so the
        /// call normally ends with NothingModified.
        /// </summary>
        public async Task<StoreResult<CredentialProfile>> UpdateCredentialProfileDetails(Guid uniqueKey, CredentialProfile profile)
        {
            try
            {
                _logger.LogGuid(Level.Message, "uniqueKey", uniqueKey);
                _logger.LogObject(Level.Message, "profile", profile);

                // SingleOrDefaultAsync throws if more than one visible keycard has this key; that
                // lands in the generic catch as UnhandledException.
                var existing = await _context.Keycards.ApplyTenantFilter(_context, _operatorRights.ProfileName)
                    .ApplyCredentialTypeFilter(_context, _operatorRights.ProfileName)
                    .SingleOrDefaultAsync(p => p.UniqueKey == uniqueKey);

                if (existing == null)
                {
                    return new StoreResult<CredentialProfile>(StoreOperationResult.RecordNotFound, _liquidLocalizer[Localize.RecordNotFound, recordType => (Localize)EntityType.Credential, param => new { uniqueKey = uniqueKey, profile = profile }]);
                }

                // The cardholder is checked under its own filters. A visible credential whose
                // cardholder is filtered out still reports RecordNotFound, naming Personnel and
                // the keycard's UserID.
                var person = await _context.Personnels
                    .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                    .ApplyCardholderTypeFilter(_context, _operatorRights.ProfileName)
                    .SingleOrDefaultAsync(p => p.UserID == existing.UserID);

                if (person == null)
                {
                    return new StoreResult<CredentialProfile>(StoreOperationResult.RecordNotFound, _liquidLocalizer[Localize.RecordNotFound, recordType => (Localize)EntityType.Personnel, param => new { uniqueKey = existing.UserID, profile = profile }]);
                }

                // The audit gets its key and tenant only after both records are found and before
                // anything is changed.
                _audit.AddKeyItem(AuditKey.Credential, uniqueKey);
                _audit.AddTenant(person.TenantID);

                if (profile.CallType.HasValue)
                {
                    // Guid.Empty maps to 0 without a lookup, meaning a cleared call type; any
                    // other key maps to that call type's Id, or null when no row has it. For
                    // example, a key whose row has Id 7 gives 7, and an unknown key gives null.
                    int? calltype = profile.CallType == null || profile.CallType == Guid.Empty ? 0 : (await _context.KoneCallTypes.FirstOrDefaultAsync(p => p.UniqueKey == profile.CallType))?.Id;

                    if (calltype == null)
                    {
                        // Aborts the audit entry started above, since this path stores nothing.
                        _audit.Abort();
                        return new StoreResult<CredentialProfile>(StoreOperationResult.RecordNotFound, _liquidLocalizer[Localize.RecordNotFound, recordType => "Kone Call Type", param => new { uniqueKey = existing.UserID, profile = profile }]);
                    }

                    // The old links are removed through the change tracker, so the removal is
                    // stored together with the new link by SaveChangesAsync.
                    _context.KoneCardCallTypes.RemoveRange(await this._context.KoneCardCallTypes.Where(p => p.KeyCardId == existing.KeycardID).ToListAsync());

                    // After this, the keycard has exactly one link row, holding CallType 0 when
                    // the call type was cleared.
                    await _context.KoneCardCallTypes.AddAsync(new KoneCardCallType
                    {
                        KeyCardId = existing.KeycardID,
                        CallType = calltype.Value
                    });
                }

                // Checked before the timestamps below are set, because those assignments would
                // otherwise always count as a change.
                if (!this._context.HasChanges())
                {
                    return new StoreResult<CredentialProfile>(StoreOperationResult.NothingModified, profile);
                }

                // DateTime.Now gives local server time; both records get the same operator name.
                person.LastChangeDate = DateTime.Now;
                person.LastOperator = this._operatorRights.Username;
                existing.LastChangeDate = DateTime.Now;
                existing.LastOperator = this._operatorRights.Username;

                // The old link removals, the new link and both timestamp updates are written in
                // this one SaveChangesAsync call.
                await this._context.SaveChangesAsync();

                // Published only after the save, so the download carries the stored credential; if
                // publishing throws, the save stands but the caller gets UnhandledException.
                await _mediator.Publish(new DownloadCredentials
                {
                    Reason = DownloadCredentials.Cause.Change,
                    Credentials = new[] { _mapper.Map<Credential>(existing) }
                });

                // The result is the input profile passed through the mapper, not a re-read of the
                // stored link.
                return new StoreResult<CredentialProfile>(StoreOperationResult.Success, _mapper.Map<CredentialProfile>(profile));
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so its catch must come first for SQL
                // errors to get the SqlError message.
                string message = _liquidLocalizer[Localize.SqlError, operation => Localize.UpdateCredential, exception => ex, param => new { uniqueKey = uniqueKey, profile = profile }];

                _logger.LogException(message, ex);

                return new StoreResult<CredentialProfile>(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                string message = _liquidLocalizer[Localize.DbError, operation => Localize.UpdateCredential, exception => ex, param => new { uniqueKey = uniqueKey, profile = profile }];

                _logger.LogException(message, ex);

                return new StoreResult<CredentialProfile>(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                // Any other exception, including ones from the mediator or the mapper, is logged
                // and reported as UnhandledException.
                string message = _liquidLocalizer[Localize.UnhandledError, operation => Localize.UpdateCredential, exception => ex, param => new { uniqueKey = uniqueKey, profile = profile }];

                _logger.LogException(message, ex);

                return new StoreResult<CredentialProfile>(StoreOperationResult.UnhandledException, message);
            }
        }

        /// <summary>
        /// Read-only counterpart of the update: it changes no rows, adds nothing to the audit and
        /// publishes nothing.
        /// </summary>
        public async Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey)
        {
            try
            {
                _logger.LogGuid(Level.Message, "uniqueKey", uniqueKey);

                // Filtered as in UpdateCredentialProfileDetails: a credential or cardholder the
                // operator may not see reports RecordNotFound.
                var existing = await _context.Keycards.ApplyTenantFilter(_context, _operatorRights.ProfileName)
                    .ApplyCredentialTypeFilter(_context, _operatorRights.ProfileName)
                    .SingleOrDefaultAsync(p => p.UniqueKey == uniqueKey);

                if (existing == null)
                {
                    return new StoreResult<CredentialProfile>(StoreOperationResult.RecordNotFound, _liquidLocalizer[Localize.RecordNotFound, recordType => (Localize)EntityType.Credential, param => new { uniqueKey = uniqueKey }]);
                }

                var person = await _context.Personnels
                    .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                    .ApplyCardholderTypeFilter(_context, _operatorRights.ProfileName)
                    .SingleOrDefaultAsync(p => p.UserID == existing.UserID);

                if (person == null)
                {
                    return new StoreResult<CredentialProfile>(StoreOperationResult.RecordNotFound, _liquidLocalizer[Localize.RecordNotFound, recordType => (Localize)EntityType.Personnel, param => new { uniqueKey = existing.UserID }]);
                }

                // The stored call type's key; with none stored (or 0, as a cleared one is kept)
                // the empty key, which the update takes to clear it.
                var callType = await (from c in _context.KoneCardCallTypes
                                      join t in _context.KoneCallTypes on c.CallType equals t.Id
                                      where c.KeyCardId == existing.KeycardID
                                      select (Guid?)t.UniqueKey).FirstOrDefaultAsync();

                // Only CallType is filled in the returned profile; if several link rows exist,
                // FirstOrDefaultAsync picks one without any ordering.
                return new StoreResult<CredentialProfile>(StoreOperationResult.Success, new CredentialProfile { CallType = callType ?? Guid.Empty });
            }
            catch (SqlException ex)
            {
                string message = _liquidLocalizer[Localize.SqlError, operation => Localize.Retrieve, exception => ex, param => new { uniqueKey = uniqueKey }];

                _logger.LogException(message, ex);

                return new StoreResult<CredentialProfile>(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                string message = _liquidLocalizer[Localize.DbError, operation => Localize.Retrieve, exception => ex, param => new { uniqueKey = uniqueKey }];

                _logger.LogException(message, ex);

                return new StoreResult<CredentialProfile>(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                string message = _liquidLocalizer[Localize.UnhandledError, operation => Localize.Retrieve, exception => ex, param => new { uniqueKey = uniqueKey }];

                _logger.LogException(message, ex);

                return new StoreResult<CredentialProfile>(StoreOperationResult.UnhandledException, message);
            }
        }
    }
}
