/*
 * Reads and updates a keycard's elevator profile for the current operator. Both methods query
 * keycards through the tenant and credential-type filters tied to the operator's profile name, so
 * a keycard outside those filters is reported as Missing. An update maps the profile onto the
 * tracked keycard, stamps change details on it and its cardholder, saves, and then publishes a
 * DownloadCredentials notice. Exceptions from the queries, the save and the publish are turned
 * into a StoreResult carrying a localized message instead of being thrown.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Messages;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mitsubishi.DataObjects;
using Flex.Localization;
using Flex.Localization.Liquid;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Flex.Hardware.Mitsubishi.Stores.Abstraction;

namespace Flex.Hardware.Mitsubishi.Stores
{
    public class MitsubishiStore : IMitsubishiStore
    {
        private readonly IFlexAudit _audit;
        private readonly IMapper _mapper;
        private readonly IMediator _mediator;
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IOperatorRightsStore _operatorRights;

        public MitsubishiStore(
               ISession<MitsubishiStore> logger,
               DraravanFusionModel context,
               IMapper mapper,
               IMediator mediator,
               IFlexAudit audit,
               ILiquidStringLocalizer liquidLocalizer,
               IOperatorRightsStore operatorRights)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _mediator = mediator;
            _audit = audit;
            _logger.Level = Level.Message;
            this._liquidLocalizer = liquidLocalizer;
            _operatorRights = operatorRights;
        }

        public async Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                // ProjectTo turns the Keycard-to-CredentialProfile map into the query's select, so
                // the mapping runs in the database query rather than on a loaded entity.
                var result = await _context.Keycards
                    .AsNoTracking()
                    .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                    .ApplyCredentialTypeFilter(_context, _operatorRights.ProfileName)
                    .Where(p => p.UniqueKey == uniqueKey)
                    .ProjectTo<CredentialProfile>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();

                // Missing carries no message here, unlike the update path.
                if (result is null)
                    return new(StoreOperationResult.Missing);

                return new(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                // SqlException is a DbException, so it must be caught first; C# rejects these
                // catch clauses in the reverse order.
                string message = _liquidLocalizer[Localize.DatabaseError,
                    operation => Localize.DatabaseRecordNotFound,
                    exception => ex,
                    param => new { uniqueKey }];

                _logger.LogException(message, ex);

                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                // Other provider errors get the connection-error text but the same DatabaseError
                // result.
                string message = _liquidLocalizer[Localize.ConnectionError,
                    operation => Localize.DatabaseRecordNotFound,
                    exception => ex,
                    param => new { uniqueKey }];

                _logger.LogException(message, ex);

                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                // Any other exception becomes UnknownError rather than DatabaseError.
                string message = _liquidLocalizer[Localize.InternalError,
                    operation => Localize.DatabaseRecordNotFound,
                    exception => ex,
                    param => new { uniqueKey }];

                _logger.LogException(message, ex);

                return new(StoreOperationResult.UnknownError, message);
            }
        }

        public async Task<StoreResult<CredentialProfile>> UpdateCredentialProfileDetails(Guid uniqueKey, CredentialProfile profile)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
            _logger.LogObject(Level.Message, nameof(profile), profile);

            try
            {
                // Loads the keycard with tracking, because the profile is written onto that
                // instance and saved from it. SingleOrDefaultAsync throws if two visible keycards
                // share the key, which lands in the general catch as UnknownError.
                var existing = await _context.Keycards
                                             .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                                             .ApplyCredentialTypeFilter(_context, _operatorRights.ProfileName)
                                             .SingleOrDefaultAsync(p => p.UniqueKey == uniqueKey);

                if (existing is null)
                {
                    string noItemMessage = _liquidLocalizer[Localize.DatabaseRecordNotFound,
                        recordType => Localize.Credential,
                        param => new { uniqueKey, profile }];

                    return new(StoreOperationResult.Missing, noItemMessage);
                }
                else
                {
                    // The cardholder is found through the keycard's UserID under the
                    // cardholder-type filter. If it is filtered out or absent, the update stops as
                    // Missing, and the message's uniqueKey parameter carries that UserID.
                    Personnel? person = await _context.Personnels  
                                                      .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                                                      .ApplyCardholderTypeFilter(_context, _operatorRights.ProfileName)
                                                      .SingleOrDefaultAsync(p => p.UserID == existing.UserID);

                    if (person is null)
                    {
                        string noItemMessage = _liquidLocalizer[Localize.DatabaseRecordNotFound,
                            recordType => Localize.Cardholder,
                            param => new { uniqueKey = existing.UserID, profile }];

                        return new(StoreOperationResult.Missing, noItemMessage);
                    }

                    // Audit details are added before the change check, so they are added even when
                    // the result is Unchanged.
                    _audit.AddKeyItem(AuditKey.CredentialUniqueKey, uniqueKey);
                    _audit.AddTenant(person.TenantID);

                    // Map with a destination copies the profile onto the existing tracked keycard
                    // and returns it.
                    Keycard? updated = _mapper.Map(profile, existing);

                    // When StateOfEntry does not report Modified, nothing is stamped or saved, and
                    // the caller's own profile comes back as Unchanged.
                    if (updated is null || _context.StateOfEntry(updated) != EntityState.Modified)
                        return new(StoreOperationResult.Unchanged, profile);

                    // The cardholder was loaded without AsNoTracking, so under default tracking
                    // its stamp is saved by the same SaveChangesAsync call as the keycard.
                    person.LastChangeDate = DateTime.Now;
                    person.LastOperator = _operatorRights.Username;

                    updated.LastChangeDate = DateTime.Now;
                    updated.LastOperator = _operatorRights.Username;

                    await _context.SaveChangesAsync();

                    // The notice is published only after the save succeeds. If publishing throws,
                    // the saved change stays and the caller gets UnknownError.
                    await _mediator.Publish(new DownloadCredentials()
                    {
                        Reason = DownloadCredentials.Cause.CredentialUpdate,
                        Credentials = new[] { _mapper.Map<Credential>(updated) }
                    });

                    // The result is mapped back from the saved keycard, so the caller sees the
                    // values as stored, not as sent.
                    return new(StoreOperationResult.Success, _mapper.Map<CredentialProfile>(updated));
                }
            }
            catch (SqlException ex)
            {
                string message = _liquidLocalizer[Localize.DatabaseError,
                    operation => Localize.KeycardLastUpdated,
                    exception => ex,
                    param => new { uniqueKey, profile }];

                _logger.LogException(message, ex);

                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                string message = _liquidLocalizer[Localize.ConnectionError,
                    operation => Localize.KeycardLastUpdated,
                    exception => ex,
                    param => new { uniqueKey, profile }];

                _logger.LogException(message, ex);

                return new(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                string message = _liquidLocalizer[Localize.InternalError,
                    operation => Localize.KeycardLastUpdated,
                    exception => ex,
                    param => new { uniqueKey, profile }];

                _logger.LogException(message, ex);

                return new(StoreOperationResult.UnknownError, message);
            }
        }
    }
}
