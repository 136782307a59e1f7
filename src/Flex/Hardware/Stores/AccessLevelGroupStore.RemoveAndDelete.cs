/*
 * Removes access-level groups from a credential, lists the available items and the items of an
 * access-level group, and deletes an access-level group, all through the database context shared
 * by the partial class. Each public method runs inside a try block and catches SqlException, then
 * any other DbException, then any exception. Each catch logs a localized message and returns a
 * DbError or Failure StoreResult instead of throwing. Removal filters the requested groups and
 * deletes the credential's links to them. It then queues external-system unassign rows, collects
 * panel levels, saves, and only then pushes the removal to the panels. Deletion checks operator
 * rights, audits, removes the group's items and the group, saves, then bulk-deletes links that
 * still point at the group.
 */
using AutoMapper;
using Flex.API.DataObjects;
using Flex.API.Services;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Flex.Privileges.Extensions;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using Z.EntityFramework.Plus;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Stores;

/// <inheritdoc cref="IAccessLevelGroupStore" />
public partial class AccessLevelGroupStore : IAccessLevelGroupStore, IAccessLevelRemover
{
    /// <summary>
    /// Removes the credential access levels.
    /// </summary>
    /// <param name="credentialKey">The credential unique key.</param>
    /// <param name="groupKeys">The credential access level keys.</param>
    public async Task<StoreResult<bool>> RemoveAccessLevelGroupsAsync(Guid credentialKey,
        List<Guid> groupKeys)
    {
        // Inputs are logged before any work, so failed calls still leave a trace of what was
        // requested.
        _logger.LogGuid(Level.Message, nameof(credentialKey), credentialKey);
        _logger.LogCollection(Level.Message, nameof(groupKeys), groupKeys);

        try
        {
            // The credential key is added to the audit before any lookup, so it is recorded even
            // when the call ends in NotFound or an error.
            _audit.AddKeyItem(AuditKey.Credential, credentialKey);

            var accessLevelsResult = await GetAll(() => CredentialAccessLevelsAsync(credentialKey), false);

            // Keeps only levels the operator may assign and whose key was requested, then switches
            // to numeric GroupIds for the later queries. Example: groupKeys {A, B}, where A is
            // assignable with GroupId 7 and B is not, gives removable = [7]. Requested keys that
            // are not on the credential are dropped silently.
            var removable = accessLevelsResult.ReturnValue
                .Where(p => p.CanAssign == true && groupKeys.Contains(p.UniqueKey))
                .Select(p => p.GroupId)
                .ToArray();

            // First throws if no keycard has this key, which lands in the general catch as Failure
            // rather than NotFound. The keycard is tracked, so the date change further down is
            // saved.
            var keyCard = _context.Keycards.First(p => p.UniqueKey == credentialKey);

            // This existence check spans links of every keycard, not just this one. An empty
            // removable array always counts 0 and returns NotFound.
            if (_context.PersonnelGroupAccessLevels.AsNoTracking()
                .Count(p => removable.Contains(p.GroupID)) == 0)
            {
                var message = _liquidLocalizer[Localize.RecordNotFound, new()
                {
                    { "recordType", Localize.Credential },
                    { "param", new { groupKeys } }
                }];
                return new(StoreOperationResult.NotFound, message);
            }

            // Links are loaded untracked and limited to this keycard. RemoveRange attaches them as
            // Deleted, so they are removed at the next SaveChangesAsync.
            var deleted = await _context.PersonnelGroupAccessLevels.AsNoTracking()
                .Where(p => p.KeyCardID == keyCard.KeycardID && removable.Contains(p.GroupID))
                .ToListAsync();

            _context.PersonnelGroupAccessLevels.RemoveRange(deleted);

            // This query is deferred and only runs at the ToList below. It matches on
            // removable, so groups filtered out for CanAssign are not included.
            var externalDownloads = _context.Groups
                .Where(p => removable.Contains(p.GroupID) && p.GroupType == (int)GroupType.Level && p.SubGroupType == 0)
                .Select(p => new ExternalSystemDownload()
                {
                    CreateDate = DateTime.Now,
                    GroupId = p.GroupID,
                    KeycardId = keyCard.KeycardID,
                    Operation = (int)Operations.Unassign,
                    SrcSystem = (int)SrcSys.Nimbus
                });

            // Collects the Schindler level groups that are not being removed. If the keycard keeps
            // no link to any of them, the block below queues a single Schindler unassign with
            // GroupId 0 for the whole keycard.
            List<int> otherSchindlerGroups = _context.Groups
                .Where(p => p.GroupType == (int)GroupType.Level
                    && p.External == (int)SrcSys.Schindler
                    && removable.Contains(p.GroupID) == false)
                .Select(p => p.GroupID)
                .ToList();

            // This query reads the database before the deletes above are saved, but
            // otherSchindlerGroups already excludes the removed groups, so the pending deletes do
            // not affect the result.
            if (_context.PersonnelGroupAccessLevels.Any(p => p.KeyCardID == keyCard.KeycardID && otherSchindlerGroups.Contains(p.GroupID)) == false)
            {
                await _context.ExternalSystemDownloads.AddAsync(new ExternalSystemDownload()
                {
                    CreateDate = DateTime.Now,
                    GroupId = 0,
                    KeycardId = keyCard.KeycardID,
                    Operation = (int)Operations.Unassign,
                    SrcSystem = (int)SrcSys.Schindler
                });
            }

            // ToList runs the deferred query now. It adds one Nimbus unassign row per removable
            // level group whose SubGroupType is 0.
            _context.ExternalSystemDownloads.AddRange(externalDownloads.ToList());

            // Gathers the hardware access levels behind each removed group;
            // RemoveCredentialFromPanel receives them after the save.
            var downloads = new List<RemovedLevels>();
            
            foreach (var id in removable)
            {
                // This makes one lookup per removed group, so cost grows with the number of groups
                // removed.
                var levels = await GetAccessLevelGroupLevelsAsync(id);
                
                foreach (var level in levels)
                {
                    // Every entry is flagged as a group level. Packed addresses the panel by site
                    // and controller, with the remaining address parts left at zero.
                    downloads.Add(new RemovedLevels()
                    {
                        Site = level.Site,
                        Controller = level.Controller,
                        Key = level.AccessLevelId,
                        IsGroup = true,
                        Name = level.Description,
                        Packed = PackedAddress.Encode(HardwareType.Panel, level.Site, level.Controller, 0, 0)
                    });
                }
            }

            // Setting the date in the same unit of work means the link deletes, download rows and
            // keycard update are saved together.
            keyCard.LastChangeDate = DateTime.Now;
            // rows counts every inserted, updated and deleted row from this save, including the
            // keycard change and the queued download rows.
            int rows = await _context.SaveChangesAsync();

            if (rows > 0)
            {
                // Panels are updated only after the database save reports changes. The second save
                // then persists any context changes made during the panel step.
                await RemoveCredentialFromPanel(keyCard, downloads.ToArray());
                await _context.SaveChangesAsync();
            }

            Credential result = _mapper.Map<Credential>(keyCard);

            return new(StoreOperationResult.Success, true);
        }
        catch (SqlException e)
        {
            // SqlException derives from DbException, so it must be caught first. Reordering the
            // catches would send SQL Server errors to the generic DbException message.
            var message = _liquidLocalizer[Localize.LogRecordOperationFailure, new()
            {
                { "operation", Localize.Remove},
                { "exception", e },
                { "param", new { credentialKey, groupKeys } }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.DbError, message);
        }
        catch (DbException e)
        {
            var message = _liquidLocalizer[Localize.LogDbOperationFailure, new()
            {
                { "operation", Localize.Remove},
                { "exception", e },
                { "param", new { credentialKey, groupKeys } }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.DbError, message);
        }
        catch (Exception e)
        {
            // Catches non-database failures, such as the InvalidOperationException from First when
            // the credential is missing.
            var message = _liquidLocalizer[Localize.LogOperationFailure, new()
            {
                { "operation", "Removing Access Level"},
                { "exception", e },
                { "param", new { credentialKey, groupKeys } }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.Failure, message);
        }
    }

    /// <inheritdoc cref="IAccessLevelGroupStore.GetAvailableItems" />
    public async Task<StoreResult<IEnumerable<AccessLevelGroupAvailableItem>>> GetAvailableItems()
    {
        try
        {
            // All listing logic lives in the items executor; this method only wraps its result and
            // translates failures.
            IEnumerable<AccessLevelGroupAvailableItem> result = await _itemsExecutor.GetAvailableItems();
            return new(StoreOperationResult.Success, result);
        }
        catch (SqlException e)
        {
            var message = _liquidLocalizer[Localize.LogRecordOperationFailure, new()
            {
                { "operation", Localize.Retrieve},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.DbError, message);
        }
        catch (DbException e)
        {
            var message = _liquidLocalizer[Localize.LogDbOperationFailure, new()
            {
                { "operation", Localize.Retrieve},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.DbError, message);
        }
        catch (Exception e)
        {
            string message = _liquidLocalizer[Localize.LogOperationFailure, new()
            {
                { "operation", "Retrieving Available Access Levels Items"},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            // Only this failure path passes the exception object into the StoreResult; the other
            // catches return the message alone.
            return new(StoreOperationResult.Failure, message, e);
        }
    }

    /// <inheritdoc cref="IAccessLevelGroupStore.GetItems(Guid)" />
    public async Task<StoreResult<IEnumerable<AccessLevelGroupItem>>> GetItems(Guid groupKey)
    {
        try
        {
            // The match requires GroupType Level, so a key belonging to any other group type
            // returns NotFound instead of an item list.
            Group group = await _context.Groups
                .FirstOrDefaultAsync(p => p.GroupType == (int)GroupType.Level && p.UniqueKey == groupKey);

            if (group == null)
            {
                var message = _liquidLocalizer[Localize.RecordNotFound, new()
                {
                    { "recordType", Localize.AccessLevelGroup },
                    { "param", new { groupKey } }
                }];
                return new(StoreOperationResult.NotFound, message);
            }

            // The executor receives the mapped API object, not the tracked entity.
            IEnumerable<AccessLevelGroupItem> items =
                await _itemsExecutor.GetItems(_mapper.Map<AccessLevelGroup>(group));
            return new(StoreOperationResult.Success, items);
        }
        catch (SqlException e)
        {
            var message = _liquidLocalizer[Localize.LogRecordOperationFailure, new()
            {
                { "operation", Localize.Retrieve},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.DbError, message);
        }
        catch (DbException e)
        {
            var message = _liquidLocalizer[Localize.LogDbOperationFailure, new()
            {
                { "operation", Localize.Retrieve},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.DbError, message);
        }
        catch (Exception e)
        {
            var message = _liquidLocalizer[Localize.LogOperationFailure, new()
            {
                { "operation", "Retrieving Access Levels"},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.Failure, message);
        }
    }

    /// <inheritdoc cref="IAccessLevelGroupStore.Delete" />
    public async Task<StoreResult<AccessLevelGroup>> Delete(Guid groupKey)
    {
        try
        {
            // The lookup uses the same Level-only filter as GetItems; a non-level key returns
            // NotFound.
            Group group = await _context.Groups
                .FirstOrDefaultAsync(p => p.GroupType == (int)GroupType.Level && p.UniqueKey == groupKey);

            if (group == null)
            {
                var message = _liquidLocalizer[Localize.RecordNotFound, new()
                {
                    { "recordType", Localize.AccessLevelGroup },
                    { "param", new { groupKey } }
                }];
                return new(StoreOperationResult.NotFound, message);
            }

            AccessLevelGroup result = _mapper.Map<AccessLevelGroup>(group);
            // Combines the Delete right with the group's own security level to pick the operator
            // right that must be held.
            UserRights securityLevel = UserRights.Delete.ToSecurityLevel(securityLevel: result.SecurityLevel);

            // The permission check runs before anything is audited or changed, so an Unauthorized
            // result leaves no side effects. This message is not localized.
            if (_operatorRights[securityLevel].HasPermission() == false)
            {
                var message = $"Operator can not make any changes to the access level group due to its security level [{securityLevel}]";
                return new(StoreOperationResult.Unauthorized, message);
            }

            // Audit area, action and key are set only once deletion is permitted.
            _audit.Area = AuditArea.AccessLevelGroup;
            _audit.Action = AuditAction.Delete;
            _audit.AddKeyItem(AuditKey.AccessLevel, group.UniqueKey);

            // Items are deleted through the executor before the group is removed. The returned
            // items are attached to the result so the caller sees what was removed.
            result.Items = await _itemsExecutor.Delete(result);
            _context.Groups.Remove(group);

            // The group removal is saved before the link cleanup below.
            await _context.SaveChangesAsync();

            // DeleteFromQueryAsync issues a direct delete of matching rows without loading them,
            // and it runs outside SaveChangesAsync.
            await _context.PersonnelGroupAccessLevels
                .Where(p => p.GroupID == group.GroupID)
                .DeleteFromQueryAsync();

            // Returns the snapshot mapped before deletion, together with the deleted items.
            return new(StoreOperationResult.Success, result);
        }
        catch (SqlException e)
        {
            var message = _liquidLocalizer[Localize.LogRecordOperationFailure, new()
            {
                { "operation", Localize.Delete},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.DbError, message);
        }
        catch (DbException e)
        {
            var message = _liquidLocalizer[Localize.LogDbOperationFailure, new()
            {
                { "operation", Localize.Delete},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.DbError, message);
        }
        catch (Exception e)
        {
            var message = _liquidLocalizer[Localize.LogOperationFailure, new()
            {
                { "operation", "Delete Access Level"},
                { "exception", e }
            }];
            _logger.LogException(message, e);
            return new(StoreOperationResult.Failure, message);
        }
    }
}
