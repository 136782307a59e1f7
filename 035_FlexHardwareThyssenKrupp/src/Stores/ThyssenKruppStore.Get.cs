using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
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
        /// back; an unknown keycard gives LogicalError, as the update does.
        /// </summary>
        public async Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey)
        {
            _logger.LogGuid(LogLevel.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                var result = await _context.Keycards
                    .AsNoTracking()
                    .Where(p => p.UniqueKey == uniqueKey)
                    .ProjectTo<CredentialProfile>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();

                if (result == null)
                {
                    var message = _liquidLocalizer[NotFoundSingle, recordType => Localize.CredentialProfile, param => new { uniqueKey }];
                    return new StoreResult<CredentialProfile>(LogicalError, message);
                }

                return new StoreResult<CredentialProfile>(Success, result);
            }
            catch (SqlException ex)
            {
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
