/*
 * Reads a keycard's elevator profile in two untracked queries. The first finds the keycard by its
 * unique key, and the second finds the floor whose number equals the keycard's EVal1. That floor
 * is attached to the keycard, and the combined object is mapped to a CredentialProfile.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.ThyssenKrupp.DataObjects;
using Flex.Localization;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using static Flex.Common.Stores.StoreOperationResult;
using static Flex.Localization.Localize;
using LogLevel = Gurock.SmartInspect.Level;

namespace Flex.Hardware.ThyssenKrupp.Stores
{
    public partial class ThyssenKruppStore
    {
        /// <summary>
        /// Reads the elevator part of a keycard's profile, as UpdateCredentialProfileDetails reads it
        /// back; an unknown keycard gives LogicalError, as the update does. The default floor is
        /// read on its own, since a keycard without one (EVal1 0, the "None" floor) has no floor row.
        /// </summary>
        public async Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey)
        {
            // The key is logged before any query runs, so a lookup that fails still leaves the key
            // in the log.
            _logger.LogGuid(LogLevel.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                // AsNoTracking keeps the keycard out of the change tracker, so the floor assigned
                // to it below only affects this in-memory object.
                var existing = await _context.Keycards.AsNoTracking().FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

                // Unlike the catch branches, this path returns without logging anything.
                if (existing == null)
                {
                    var message = _liquidLocalizer[NotFoundSingle, recordType => Localize.CredentialProfile, param => new { uniqueKey }];
                    return new StoreResult<CredentialProfile>(LogicalError, message);
                }

                // FirstOrDefault gives null when no floor has that number, and the mapper then
                // sees a null floor. If several floors share the number, whichever row the
                // database returns first is used.
                existing.ThyssenKruppFloor = await _context.TKEFloors.AsNoTracking().FirstOrDefaultAsync(p => p.FloorNo == existing.EVal1);
                return new StoreResult<CredentialProfile>(Success, _mapper.Map<CredentialProfile>(existing));
            }
            catch (SqlException ex)
            {
                // The key is also passed as a template parameter, so each error message can name
                // the keycard.
                var message = _liquidLocalizer[SqlGeneralError, operation => Retrieve, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);
                return new StoreResult<CredentialProfile>(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[GenericDatabaseError, operation => Retrieve, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);
                return new StoreResult<CredentialProfile>(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[GenericError, operation => Retrieve, exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);
                return new StoreResult<CredentialProfile>(ApplicationError, message);
            }
        }
    }
}
