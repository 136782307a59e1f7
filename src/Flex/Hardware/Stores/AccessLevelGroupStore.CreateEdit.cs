/*
 * Creates and edits access level groups in the Entity Framework context and returns them as API
 * objects. Both paths resolve an optional default time schedule and accept only one from set 0.
 * They store its number in TSDefault and in the low bits of RightsMask, beneath the security level
 * shifted left by 20. Each path fills the audit area, action and key before SaveChangesAsync, then
 * maps the entity with AutoMapper. Create also hands the new group's items to the items executor
 * after saving. Failures are logged and returned as ModelError with a localized message.
 */
#region

using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Flex.API.Services;
using Flex.Audit;
using Flex.Hardware.DataObjects;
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
using DataObjects = Flex.Hardware.DataObjects;

#endregion

namespace Flex.Hardware.Stores;

public partial class AccessLevelGroupStore : Abstraction.IAccessLevelGroupStore, IAccessLevelRemover
{
  /// <summary>
  /// The request's SecurityLevel must have a value, because reading Value throws when it is null
  /// and that lands in the general catch as a ModelError. A missing UniqueKey is replaced by a new
  /// Guid.
  /// </summary>
  public async Task<Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>> Create(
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
        // A key that matches no schedule leaves the fallback number 1 in place, and nothing is
        // logged.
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
            // TimeSchedule1 is the schedule's number, the value kept in TSDefault and RightsMask;
            // the unique key is kept only for the returned object.
            defaultGroupTs = ts.TimeSchedule1;
            defaultGroupTsUniqueKey = ts.UniqueKey;
          }
        }
      }
      
      // RightsMask packs both values: a security level of value 3 with schedule 5 gives 3 << 20 =
      // 3145728, then OR 5 = 3145733. The two fields stay apart only while the schedule number is
      // below 1048576 (2^20).
      var accessLevelGroup = new EntityFrameworkCore.Group
      {
        UniqueKey = level.UniqueKey ?? Guid.NewGuid(),
        GroupName = level.Name,
        GroupDescription = level.Description,
        GroupType = GroupType.AccessLevelGroup,
        GroupID = 0,
        GroupOwnerMask = 0,
        GroupRestrictions = 0,
        SubGroupType = (int)Enumerations.AccessLevelType.Main,
        EscortCode = (int)(level.Escort ?? Enumerations.Escort.NotRequired),
        Activation = level.Activation ?? DefaultDateTime,
        Deactivation = level.Deactivation ?? DefaultDateTime,
        TSDefault = defaultGroupTs,
        RightsMask = (int)level.SecurityLevel!.Value << 20 | defaultGroupTs
      };
      // The group's key is assigned on the client above, so the audit entry can name it before the
      // row is saved.
      _audit.Area = AuditArea.Groups;
      _audit.Action = AuditAction.AccessLevelGroupCreate;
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
      // SqlException derives from DbException, so its catch must come first. Both database catches
      // return the localized error without the exception object.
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
      // Only this catch passes the exception itself into the result, beside the message.
      var error = _liquidLocalizer[Localize.BackendMessagingExceptionReadOperation, operation => "Creating Access Level"];
      _logger.LogException(error, exception);
      return new Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>(Common.Stores.StoreOperationResult.ModelError, error, exception);
    }
  }

  /// <summary>
  /// Changes the fields of an access level group that the request gives (a null field stays as it
  /// is); a key of no access level group gives NotFound.
  /// </summary>
  public async Task<Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>> Edit(Guid uniqueKey,
    DataObjects.EditAccessLevelGroup level)
  {
    try
    {
      // Filtering on GroupType means a key of another kind of group gives NotFound rather than an
      // edit.
      var group = await _context.Groups.FirstOrDefaultAsync(p => p.GroupType == GroupType.AccessLevelGroup && p.UniqueKey == uniqueKey);
      if (group == null)
      {
        return new Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>(Common.Stores.StoreOperationResult.NotFound,
          _liquidLocalizer[Localize.Message_CannotFindRecordWithParam, recordType => Localize.Sentence_RecordType, param => new { uniqueKey }]);
      }

      // As on Create, only a schedule of set 0 can be the group's default.
      var defaultGroupTs = group.TSDefault;
      var defaultGroupTsUniqueKey = Guid.Empty;
      if (level.DefaultTimeSchedule != null)
      {
        var ts = await _context.TimeSchedules.FirstOrDefaultAsync(p => p.UniqueKey == level.DefaultTimeSchedule);
        // Unlike Create, an unknown schedule or one from another set is dropped silently, and no
        // error is logged.
        if (ts != null && ts.TimeScheduleSet == 0)
        {
          defaultGroupTs = ts.TimeSchedule1;
          defaultGroupTsUniqueKey = ts.UniqueKey;
        }
      }

      // Without a new level, the current one is decoded from the stored RightsMask, so rebuilding
      // the mask below keeps it.
      var securityLevel = level.SecurityLevel ?? ((AccessLevelGroupRightsMask)group.RightsMask).Security;
      group.GroupName = level.Name ?? group.GroupName;
      group.GroupDescription = level.Description ?? group.GroupDescription;
      // The stored escort code is cast to the enum and back, so an absent Escort leaves the number
      // unchanged.
      group.EscortCode = (int)(level.Escort ?? (Enumerations.Escort)group.EscortCode);
      group.Activation = level.Activation ?? group.Activation;
      group.Deactivation = level.Deactivation ?? group.Deactivation;
      group.TSDefault = defaultGroupTs;
      // RightsMask is rebuilt on every edit, so a changed schedule also updates the low bits. For
      // example, level 2 with schedule 7 gives 2097152 OR 7 = 2097159.
      group.RightsMask = (int)securityLevel << 20 | defaultGroupTs;
      _audit.Area = AuditArea.Groups;
      _audit.Action = AuditAction.Edited;
      _audit.AddKeyItem(AuditKey.UniqueKey, group.UniqueKey);

      // The group was read with tracking, so the assignments above are what this call writes.
      await _context.SaveChangesAsync();
      var accessLevel = _mapper.Map<API.DataObjects.AccessLevelGroup>(group);
      // The mapped schedule key is always replaced, so it is Guid.Empty unless this request named
      // a schedule of set 0.
      accessLevel.DefaultTimeSchedule = defaultGroupTsUniqueKey;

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
      // As in Create, only this generic catch attaches the exception to the result.
      var error = _liquidLocalizer[Localize.BackendMessagingExceptionReadOperation, operation => "Editing Access Level"];
      _logger.LogException(error, exception);
      return new Common.Stores.StoreResult<API.DataObjects.AccessLevelGroup>(Common.Stores.StoreOperationResult.ModelError, error, exception);
    }
  }
}
