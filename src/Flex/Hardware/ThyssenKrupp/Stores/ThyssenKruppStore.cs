/*
 * Updates the credential-profile settings held on a Keycards row. It loads the keycard by unique
 * key and its owning Personnels row by UserID, then copies the profile's flags and values into the
 * keycard's EFlag and EVal columns. It saves only when StateOfEntry reports the keycard as
 * modified. Before saving it stamps both rows with the time and the operator. After saving it
 * publishes a DownloadCredentials update through MediatR and re-reads the profile to return it.
 * Exceptions are logged and returned as error results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Hardware.ThyssenKrupp.Stores.Abstraction;
using Gurock.SmartInspect;
using LogLevel = Gurock.SmartInspect.Level;
using static System.Guid;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using static Flex.Localization.Localize;
using Flex.Localization.Liquid;
using Microsoft.EntityFrameworkCore;
using static Microsoft.EntityFrameworkCore.EntityState;
using AutoMapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Localization;
using Flex.Common.Stores;
using static Flex.Common.Stores.StoreOperationResult;
using Flex.Audit;
using Flex.Authorization;
using System.Data.Common;
using Flex.Hardware.ThyssenKrupp.DataObjects;
using MediatR;
using Flex.API.DataObjects;
using Flex.API.Messages;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Flex.Hardware.ThyssenKrupp.Stores
{
    public partial class ThyssenKruppStore : IThyssenKruppStore
    {
        private readonly IFlexAudit _audit;
        private readonly IMapper _mapper;
        private readonly IMediator _mediator;
        private readonly DraravanFusionModel _context;
        private readonly ISession<ThyssenKruppStore> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IOperatorRightsStore _operatorRights;

        public ThyssenKruppStore(ISession<ThyssenKruppStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IFlexAudit audit, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
        {
            this._logger = logger;
            this._context = context;
            this._mapper = mapper;
            this._mediator = mediator;
            this._audit = audit;
            // The Message level matches the Message-level parameter logging done at the start of
            // the update.
            this._logger.Level = LogLevel.Message;
            this._liquidLocalizer = liquidLocalizer;
            _operatorRights = operatorRights;
        }

        public async Task<StoreResult<CredentialProfile>> UpdateCredentialProfileDetails(Guid uniqueKey, CredentialProfile profile)
        {
            _logger.LogGuid(LogLevel.Message, nameof(uniqueKey), uniqueKey);
            _logger.LogObject(LogLevel.Message, nameof(profile), profile);

            try
            {
                // SingleOrDefaultAsync throws if more than one keycard has this key, which ends in
                // the generic Exception handler as ApplicationError.
                var existing = await _context.Keycards.SingleOrDefaultAsync(p => p.UniqueKey == uniqueKey);
                
                if (existing == null)
                {
                    // A missing keycard returns LogicalError before anything is audited or
                    // changed.
                    var message = _liquidLocalizer[Localize.NotFoundSingle, recordType => Localize.CredentialProfile, param => new { uniqueKey, profile }];
                    return new StoreResult<CredentialProfile>(LogicalError, message);
                }

                // The owning person supplies the tenant for the audit entry and receives the
                // change stamps, so a keycard without one also returns LogicalError.
                var personnel = await _context.Personnels.SingleOrDefaultAsync(p => p.UserID == existing.UserID);
                if(personnel == null)
                {
                    var message = _liquidLocalizer[Localize.NotFoundSingle, recordType => Accessgroup, param => new { uniqueKey = existing.UserID, profile }];
                    return new StoreResult<CredentialProfile>(LogicalError, message);
                }

                // Audit keys are added only once both lookups have succeeded.
                _audit.AddKeyItem(AuditKey.Unique, uniqueKey);
                _audit.AddTenant(personnel.TenantID);

                // Map in the credential profile
                existing.EFlag1 = profile.Service1 == true;
                // Comparing each flag with true stores false for a null value as well as for
                // false.
                existing.EFlag2 = profile.Service2 == true;
                existing.EFlag3 = profile.Service3 == true;
                existing.EFlag4 = profile.Capture == true;
                existing.EFlag5 = profile.CodeBlue == true;
                existing.EFlag6 = profile.Express == true;
                // Front is stored as 1 and any other FloorSide as 2.
                existing.EVal2 = profile.FloorSide == Flex.Hardware.DataObjects.Enumerations.FloorSide.Front ? 1 : 2;
                // Missing values overwrite these columns with the type's default, 0 for numeric
                // types, rather than leaving them unchanged.
                existing.EVal3 = profile.WalkTime.GetValueOrDefault();
                existing.EVal4 = profile.CarPreference.GetValueOrDefault();
                existing.EVal5 = profile.SubGroup.GetValueOrDefault();

                // A null DefaultFloorKey leaves EVal1 untouched. Guid.Empty, the key of the "None"
                // entry from FloorStore.GetAllAsync, sets it to 0.
                if (profile.DefaultFloorKey.HasValue)
                {
                    if (profile.DefaultFloorKey == Empty)
                    {
                        existing.EVal1 = 0;
                    }
                    else
                    {
                        // The floor is read without tracking. If no floor has this key, EVal1
                        // keeps its old value and no error is returned.
                        var floor = await _context.TKEFloors.AsNoTracking().FirstOrDefaultAsync(p => p.UniqueKey == profile.DefaultFloorKey);
                        if (floor != null)
                        {
                            existing.EVal1 = floor.FloorNo;
                        }
                    }
                }

                // If the assignments above left the keycard unmodified, the caller's own profile
                // comes back with NoChanges, and nothing is stamped, saved or published.
                if (_context.StateOfEntry(existing) != Modified)
                {
                    return new StoreResult<CredentialProfile>(NoChanges, profile);
                }

                // The stamps come after the change check, so writing them cannot make an unchanged
                // profile look modified. Both rows get local time and the current operator's
                // username.
                personnel.LastChangeDate = DateTime.Now;
                personnel.LastOperator = _operatorRights.Username;
                existing.LastChangeDate = DateTime.Now;
                existing.LastOperator = _operatorRights.Username;
                // If the save throws, the publish below is never reached.
                await _context.SaveChangesAsync();
                // Only this one keycard, mapped to a Credential, is sent, with the Update cause.
                await _mediator.Publish(new DownloadCredentials() { Reason = DownloadCredentials.Cause.Update, Credentials = new[] { _mapper.Map<Credential>(existing) } });
                // Only the ReturnValue of the re-read is used, and the status returned is always
                // Success.
                var result = await GetCredentialProfileDetails(uniqueKey);
                var returnValue = result.ReturnValue;
                return new StoreResult<CredentialProfile>(Success, returnValue);
            }
            catch (SqlException ex)
            {
                // SqlException is caught before DbException, which it derives from. Each error
                // message carries the key and profile that were passed in.
                var message = _liquidLocalizer[SqlGeneralError, operation => Update, exception => ex, param => new { uniqueKey, profile }];
                this._logger.LogException(message, ex);
                return new StoreResult<CredentialProfile>(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[GenericDatabaseError, operation => Update, exception => ex, param => new { uniqueKey, profile }];
                this._logger.LogException(message, ex);
                return new StoreResult<CredentialProfile>(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[GenericError, operation => Update, exception => ex, param => new { uniqueKey, profile }];
                this._logger.LogException(message, ex);
                return new StoreResult<CredentialProfile>(ApplicationError, message);
            }
        }
    }
}
