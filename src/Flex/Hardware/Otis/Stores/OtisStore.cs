/*
 * Reads and updates the profile settings stored on a Keycards record, and sees only records that
 * the current operator's profile may access through the tenant and type filters. A read projects
 * the record straight to CredentialProfile without tracking it. An update loads the tracked
 * keycard and its owning Personnels row, maps the incoming profile onto the keycard, stamps both
 * rows, saves them, and then publishes a DownloadCredentials notification. Every outcome,
 * including exceptions, is returned as a StoreResult with a status and, on failure, a localized
 * message that is also logged.
 */
using System.Data.Common;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Messages;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Otis.DataObjects;
using Flex.Hardware.Otis.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Otis.Stores;

public class OtisStore : IOtisStore
{
    private readonly IFlexAudit _audit;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;
    private readonly DraravanFusionModel _context;
    private readonly ISession<OtisStore> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly IOperatorRightsStore _operatorRights;

    public OtisStore(ISession<OtisStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IFlexAudit audit,
        ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _audit = audit;
        // Each instance forces its logger to Message level, so the Level.Message calls below are
        // the ones that record the key and profile.
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
        _operatorRights = operatorRights;
    }

    #region Implementation of IOtisStore

    public async Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

        try
        {
            // The filters run before the key match, so a record outside the operator's tenant or
            // credential type is reported as NotFound, not as a failure.
            var result = await _context
                .Keycards
                .AsNoTracking()
                .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                .ApplyCredentialTypeFilter(_context, _operatorRights.ProfileName)
                .Where(p => p.UniqueKey == uniqueKey)
                .ProjectTo<CredentialProfile>(_mapper.ConfigurationProvider)
                .FirstOrDefaultAsync();

            if (result == null)
            {
                return new StoreResult<CredentialProfile>(StoreOperationResult.NotFound);
            }

            return new StoreResult<CredentialProfile>(StoreOperationResult.Success, result);
        }
        catch (SqlException ex)
        {
            var message = _liquidLocalizer[Localize.FlexHardwareOtisErrorExceptionProcessMessages,
                operation => Localize.FlexHardwareOtisErrorRecordNotExistsModify,
                exception => ex,
                param => new { uniqueKey }
            ];

            _logger.LogException(message, ex);
            return new StoreResult<CredentialProfile>(StoreOperationResult.Failed, message);
        }
        catch (DbException ex)
        {
            var message = _liquidLocalizer[Localize.FlexHardwareOtisErrorDbExceptionProcessMessages,
                operation => Localize.FlexHardwareOtisErrorRecordNotExistsModify,
                exception => ex,
                param => new { uniqueKey }
            ];

            _logger.LogException(message, ex);
            return new StoreResult<CredentialProfile>(StoreOperationResult.Failed, message);
        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.FlexHardwareOtisErrorGeneralExceptionProcessMessages,
                operation => Localize.FlexHardwareOtisErrorRecordNotExistsModify,
                exception => ex,
                param => new { uniqueKey }
            ];

            _logger.LogException(message, ex);
            return new StoreResult<CredentialProfile>(StoreOperationResult.UnknownError, message);
        }
    }

    public async Task<StoreResult<CredentialProfile>> UpdateCredentialProfileDetails(Guid uniqueKey, CredentialProfile profile)
    {
        _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
        _logger.LogObject(Level.Message, nameof(profile), profile);

        try
        {
            // This query is tracked on purpose, because the mapping below changes this entity and
            // the context must detect those changes to save them. SingleOrDefaultAsync throws if
            // two rows match, and that exception ends up in the general catch as UnknownError.
            var existing = await _context.Keycards
                .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                .ApplyCredentialTypeFilter(_context, _operatorRights.ProfileName)
                .SingleOrDefaultAsync(p => p.UniqueKey == uniqueKey);

            if (existing == null)
            {
                var message = _liquidLocalizer[Localize.FlexHardwareOtisErrorRecordNotExistsModify,
                    recordType => Localize.FlexCoreTermApiKey,
                    param => new { uniqueKey, profile }
                ];

                return new StoreResult<CredentialProfile>(StoreOperationResult.NotFound, message);
            }

            // The owning cardholder is looked up through the keycard's UserID under the
            // cardholder-type filter. If that row is hidden or missing, the update stops with
            // NotFound even though the keycard exists.
            var key = await _context.Personnels
                .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                .ApplyCardholderTypeFilter(_context, _operatorRights.ProfileName)
                .SingleOrDefaultAsync(p => p.UserID == existing.UserID);

            if (key == null)
            {
                const Localize localize = Localize.FlexHardwareOtisErrorRecordNotExistsModify;
                var message = _liquidLocalizer[localize,
                     recordType => Localize.HardwareOtisTermPersonnel,
                     param => new { uniqueKey = existing.UserID, profile }
                ];

                return new StoreResult<CredentialProfile>(StoreOperationResult.NotFound, message);
            }

            // The audit entries are added before any change is saved, so they also exist on the
            // NoChangesMade path.
            _audit.AddKeyItem(AuditKey.ApiKeyID, uniqueKey);
            _audit.AddTenant(key.TenantID);

            // The map writes the profile fields into the tracked entity instead of creating a
            // copy. The entity state afterwards shows whether any value actually changed.
            var updated = _mapper.Map(profile, existing);

            // When nothing differs, nothing is saved, no notification is sent, and the caller's
            // own profile is returned unchanged.
            if (updated == null ||
                _context.StateOfEntry(updated) != EntityState.Modified)
            {
                return new StoreResult<CredentialProfile>(StoreOperationResult.NoChangesMade, profile);
            }

            // Both the cardholder and the keycard are stamped with the same operator and local
            // time, so one SaveChangesAsync call persists them together.
            key.LastChangeDate = DateTime.Now;
            key.LastOperator = _operatorRights.Username;
            updated.LastChangeDate = DateTime.Now;
            updated.LastOperator = _operatorRights.Username;
            await _context.SaveChangesAsync();

            // The publish happens only after a successful save, so handlers receive the credential
            // as stored. A failure thrown by a handler is caught below, even though the data is
            // already saved.
            await _mediator.Publish(new DownloadCredentials
            {
                Reason = DownloadCredentials.Cause.Modify,
                Credentials = new[] {_mapper.Map<Credential>(updated)}
            });

            // The result is mapped back from the saved entity, so it shows the stored values and
            // not just the request.
            return new StoreResult<CredentialProfile>(StoreOperationResult.Success, _mapper.Map<CredentialProfile>(updated));
        }
        catch (SqlException ex)
        {
            var message = _liquidLocalizer[Localize.FlexHardwareOtisErrorExceptionProcessMessages,
                operation => Localize.FlexHardwareOtisErrorProcessingOtisUpdateProfile,
                exception => ex,
                param => new { uniqueKey, profile }
            ];

            _logger.LogException(message, ex);
            return new StoreResult<CredentialProfile>(StoreOperationResult.Failed, message);
        }
        catch (DbException ex)
        {
            var message = _liquidLocalizer[Localize.FlexHardwareOtisErrorDbExceptionProcessMessages,
                operation => Localize.FlexHardwareOtisErrorProcessingOtisUpdateProfile,
                exception => ex,
                param => new { uniqueKey, profile }
            ];

            _logger.LogException(message, ex);
            return new StoreResult<CredentialProfile>(StoreOperationResult.Failed, message);
        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.FlexHardwareOtisErrorGeneralExceptionProcessMessages,
                operation => Localize.FlexHardwareOtisErrorProcessingOtisUpdateProfile,
                exception => ex,
                param => new { uniqueKey, profile }
            ];

            _logger.LogException(message, ex);
            return new StoreResult<CredentialProfile>(StoreOperationResult.UnknownError, message);
        }
    }


    #endregion
}
