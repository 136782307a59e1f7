#region

using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Flex.API.Services;
using Flex.API.Utils.Extensions;
using Flex.Audit;
using Flex.Authorization.Validation.CustomAttributes;
using Flex.Authorization.Validation.Messages;
using Flex.Common.Utils.Extensions;
using Flex.Hardware.Audits;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Access.Group.Abstraction;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using MQTTnet.Client;
using static Flex.Common.Globals;
using Enumerations = Flex.API.DataObjects.Enumerations;
using Privileges = Flex.Privileges.Enumerators.Access;
using DataObjects = Flex.Hardware.DataObjects;

#endregion

namespace Flex.Hardware.Stores;

public partial class AccessLevelGroupStore : Abstraction.IAccessLevelGroupStore, IAccessLevelRemover
{
  public async Task<Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>> CreateGroup(
    DataObjects.CreateAccessLevelGroup level, bool force=false)
  {
    try
    {
      _logger.LogGuid(Level.Verbose, "DefaultTimeSchedule", level.DefaultTimeSchedule);
      // Schedule number 1 is the fallback when no schedule is given, it is not found, or it
      // belongs to a non-zero set. In those cases the unique key stays Guid.Empty.
      var defaultGroupTs = 1;
      var defaultGroupTsUniqueKey = Guid.Empty;
      if (level.DefaultTimeSchedule != null)
      {
        var ts = await _context.TimeSchedules.FirstOrDefaultAsync(p => p.UniqueKey == level.DefaultTimeSchedule);
        if (ts != null)
        {
          // Only schedules in set 0 may be a group default. Any other schedule is logged and
          // ignored, and creation still goes on.
          if (ts.TimeScheduleSet != 0)
          {
            _logger.LogError($"Time schedule supplied to be used as the default time schedule is no part of the default time time schedule set. [Set: {ts.TimeScheduleSet}]");
          }
          else
          {
            defaultGroupTs = ts.TimeSchedule1;
            defaultGroupTsUniqueKey = ts.UniqueKey;
          }
        }
      }
      
      var accessLevelGroup = new EntityFrameworkCore.Group
      {
        UniqueKey = level.UniqueKey ?? Guid.NewGuid(),
        GroupName = level.Name,
        GroupDescription = level.Description,
        GroupType = (int)API.DataObjects.Enumerations.Group.AccessLevelGroup,
        GroupID = 0,
        GroupOwnerMask = 0,
        GroupRestrictions = 0,
        SubGroupType = (int)API.DataObjects.Enumerations.Group.AccessLevelSubGroup,
        EscortCode = (int)(level.Escort ?? Enumerations.Escort.NotRequired),
        Activation = level.Activation ?? DefaultDateTime,
        Deactivation = level.Deactivation ?? DefaultDateTime,
        TSDefault = defaultGroupTs,
        RightsMask = (int)level.SecurityLevel!.Value << 20 | defaultGroupTs
      };
      _audit.Area = AuditArea.Groups;
      _audit.Action = AuditAction.TimeScheduleGroupCreate;
      _audit.AddKeyItem(AuditKey.UniqueKey, accessLevelGroup.UniqueKey);

      await _context.Groups.AddAsync(accessLevelGroup);
      await _context.SaveChangesAsync();
      var accessLevel = _mapper.Map<API.DataObjects.AccessLevelGroup>(accessLevelGroup);
      // When the mapper yields no default schedule key, the key resolved above is used instead.
      // This may still be Guid.Empty.
      if (accessLevel.DefaultTimeSchedule == Guid.Empty)
      {
        accessLevel.DefaultTimeSchedule = defaultGroupTsUniqueKey;
      }
      // Items are added only after the group is saved. If adding them throws, the group stays
      // stored and the caller gets a ModelError.
      accessLevel.Items = await _itemsExecutor.AddItems(accessLevel, level.Items, force);

      return new Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>(Common.Stores.StoreOperationResult.Success, accessLevel);
    }
    catch (SqlException sqlException)
    {
      var error = _liquidLocalizer[Localize.BackendMessagingExceptionSQLException, operation => Localize.DatabaseOperation, exception => sqlException];
      _logger.LogException(error, sqlException);
      return new Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>(Common.Stores.StoreOperationResult.ModelError, error);
    }
    catch (DbException dbException)
    {
      var error = _liquidLocalizer[Localize.BackendMessagingExceptionDbException, operation => Localize.DatabaseOperation, exception => dbException];
      _logger.LogException(error, dbException);
      return new Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>(Common.Stores.StoreOperationResult.ModelError, error);
    }
    catch (Exception exception)
    {
      var error = _liquidLocalizer[Localize.BackendMessagingExceptionReadOperation, operation => "Creating Access Level"];
      _logger.LogException(error, exception);
      return new Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>(Common.Stores.StoreOperationResult.ModelError, error, exception);
    }
  }
}
