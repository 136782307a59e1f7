/*
 * Adds, edits and deletes the items of an access level group. Each public method follows the same
 * steps in order: it debug-logs its inputs and sets the audit area, action and group key. It then
 * loads the group row from the EF Core context, maps it to the API data object and hands it, with
 * the items, to the shared items executor. A missing group becomes a NotFound result, and any
 * exception becomes a DbFailure or Error result carrying a localized message. Four private helpers
 * read per-profile explicit filtering flags from scalar SQL functions.
 */
using AutoMapper;
using Flex.API;
using Flex.API.DataObjects;
using Flex.API.Services;
using Flex.Audit;
using Flex.Common.Extensions;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges.Enumerators;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Group = Flex.EntityFrameworkCore.Group;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Stores
{
    /// <inheritdoc />
    public partial class AccessLevelGroupStore : IAccessLevelGroupStore, IAccessLevelRemover
    {
        /// <inheritdoc />
        public async Task<StoreResult<IEnumerable<AccessLevelGroupItem>>> AddItems(Guid groupKey,
                                                                                   IEnumerable<AccessLevelGroupAddItem> items,
                                                                                   bool force)
        {
            // Every failure inside this block is returned as a StoreResult rather than thrown,
            // including failures raised by the items executor, so callers must inspect the
            // operation result.
            try
            {
                // Inputs are logged at Debug level before any database work, so they appear in the
                // log even when the lookup fails.
                _logger.LogGuid(Level.Debug, nameof(groupKey), groupKey);
                _logger.LogEnumerable(Level.Debug, nameof(items), items);
                _logger.LogBool(Level.Debug, nameof(force), force);
                // The audit context is filled in before the group lookup, so the area, action and
                // group key are already set when the method returns NotFound or fails later.
                _audit.Area = AuditArea.AccessLevel;
                _audit.Action = AuditAction.Edited;
                _audit.AddKeyItem(AuditKey.UNIQUEKEY, groupKey);
                // Only groups of type AccessLevel match. A key that belongs to a group of another
                // type yields null and therefore NotFound. If the key matched several rows, the
                // first row returned would be used.
                var group = await _context.Groups.FirstOrDefaultAsync(p => p.GroupType == GroupType.AccessLevel 
                                                                        && p.UniqueKey == groupKey);
                // The localized message is built from the record-type sentence, with an anonymous
                // object holding groupKey passed as the template parameter.
                if (group == null) return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.NotFound
                                                                                             , _liquidLocalizer[Localize.Message_CannotFindRecordWithParam
                                                                                                       , recordType => Localize.Sentence_RecordType
                                                                                                       , param => new { groupKey }]);
                // AutoMapper converts the tracked EF entity to the API AccessLevelGroup before
                // delegating. The force flag is passed to the executor unchanged for it to
                // interpret.
                var result = await _itemsExecutor.AddItems(_mapper.Map<AccessLevelGroup>(group), items, force);
                // The items the executor returns become the payload of a Success result.
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so this clause must stay ahead of the
                // DbException clause. Swapping them would not compile, because the later clause
                // would be unreachable.
                var localized = _liquidLocalizer[Localize.Error_AuditSqlException
                                                , operation => Localize.Operation_AddAccessLevelItem
                                                , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.DbFailure, localized);
            }
            catch (DbException ex)
            {
                // Catches provider exceptions other than SqlException and still reports them as
                // DbFailure, which keeps database problems distinct from general errors.
                var localized = _liquidLocalizer[Localize.Error_AuditDbException
                                                , operation => Localize.Operation_AddAccessLevelItem
                                                , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.DbFailure, localized);
            }
            catch (Exception ex)
            {
                // Anything else becomes a general Error result, and this clause passes a fixed
                // English operation name to the message template.
                var localized = _liquidLocalizer[Localize.Error_AuditGenericException
                                                , operation => "Adding Access Level Items"
                                                , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.Error, localized);
            }
        }
        /// <inheritdoc />
        public async Task<StoreResult<IEnumerable<AccessLevelGroupItem>>> EditItems(Guid groupKey,
                                                                                    IEnumerable<AccessLevelGroupAddItem> items)
        {
            // Follows the same steps as AddItems, except that there is no force flag and the
            // executor's EditItems is called. The lookup, the NotFound handling and the exception
            // mapping are the same.
            try
            {
                _logger.LogGuid(Level.Debug, nameof(groupKey), groupKey);
                _logger.LogEnumerable(Level.Debug, nameof(items), items);
                _audit.Area = AuditArea.AccessLevel;
                _audit.Action = AuditAction.Edited;
                _audit.AddKeyItem(AuditKey.UNIQUEKEY, groupKey);
                // The same type-and-key filter as AddItems applies, so editing items of a
                // non-access-level group returns NotFound.
                var group = await _context.Groups.FirstOrDefaultAsync(p => p.GroupType == GroupType.AccessLevel
                                                                        && p.UniqueKey == groupKey);
                if (group == null) return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.NotFound
                                                                                             , _liquidLocalizer[Localize.Message_CannotFindRecordWithParam
                                                                                                       , recordType => Localize.Sentence_RecordType
                                                                                                       , param => new { groupKey }]);
                // The executor receives the mapped group and the full item list, which has the
                // same AccessLevelGroupAddItem shape that AddItems accepts.
                var result = await _itemsExecutor.EditItems(_mapper.Map<AccessLevelGroup>(group), items);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                // This clause must come before the DbException catch for the same inheritance
                // reason as in AddItems.
                var localized = _liquidLocalizer[Localize.Error_AuditSqlException
                                                        , operation => Localize.Operation_EditAccessLevelItem
                                                        , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.DbFailure, localized);
            }
            catch (DbException ex)
            {
                var localized = _liquidLocalizer[Localize.Error_AuditDbException
                                                        , operation => Localize.Operation_EditAccessLevelItem
                                                        , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.DbFailure, localized);
            }
            catch (Exception ex)
            {
                // Unexpected exceptions map to Error rather than DbFailure, so callers can tell
                // database failures apart from other faults.
                var localized = _liquidLocalizer[Localize.Error_AuditGenericException
                                                , operation => "Editing Access Level Items"
                                                , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.Error, localized);
            }
        }
        /// <inheritdoc />
        public async Task<StoreResult<IEnumerable<AccessLevelGroupItem>>> DeleteItems(Guid groupKey,
                                                                                      IEnumerable<Guid> items)
        {
            // Items arrive here as plain Guids rather than add-item objects. The result type is
            // still the item collection the executor returns.
            try
            {
                _logger.LogGuid(Level.Debug, nameof(groupKey), groupKey);
                _logger.LogEnumerable(Level.Debug, nameof(items), items);
                _audit.Area = AuditArea.AccessLevel;
                _audit.Action = AuditAction.Edited;
                _audit.AddKeyItem(AuditKey.UNIQUEKEY, groupKey);
                // The group is resolved before anything is removed, so a wrong or non-access-level
                // key fails with NotFound and the executor is never called.
                var group = await _context.Groups.FirstOrDefaultAsync(p => p.GroupType == GroupType.AccessLevel
                                                                        && p.UniqueKey == groupKey);
                if (group == null) return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.NotFound
                                                                                             , _liquidLocalizer[Localize.Message_CannotFindRecordWithParam
                                                                                                       , recordType => Localize.Sentence_RecordType
                                                                                                       , param => new { groupKey }]);
                // The Guids are passed through as given, with no filtering or de-duplication in
                // this method.
                var result = await _itemsExecutor.DeleteItems(_mapper.Map<AccessLevelGroup>(group), items);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                // Clause order matters again here: SqlException is handled first because it is a
                // DbException subtype.
                var localized = _liquidLocalizer[Localize.Error_AuditSqlException
                                                , operation => Localize.Operation_DeleteAccessLevelItem
                                                , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.DbFailure, localized);
            }
            catch (DbException ex)
            {
                var localized = _liquidLocalizer[Localize.Error_AuditDbException
                                                 , operation => Localize.Operation_DeleteAccessLevelItem
                                                 , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.DbFailure, localized);
            }
            catch (Exception ex)
            {
                var localized = _liquidLocalizer[Localize.Error_AuditGenericException
                                                    , operation => "Removing Access Level Items"
                                                    , exception => ex];
                _logger.LogException(localized, ex);
                return new StoreResult<IEnumerable<AccessLevelGroupItem>>(StoreOperationResult.Error, localized);
            }
        }
        /// <summary>
        /// Calls the scalar SQL function FlexV2_OperatorExplicitFilterSet with the current operator
        /// profile name and reads the single IsSet column through the UseExplicitOperatorFiltering
        /// set.
        /// </summary>
        private async Task<bool> GetUseExplicitOperatorFiltering()
        {
            // FromSqlInterpolated sends ProfileName as a DbParameter rather than splicing it into
            // the SQL text. AsNoTracking keeps the one-off flag row out of the change tracker.
            var result = await _context.UseExplicitOperatorFiltering
                                       .FromSqlInterpolated($"SELECT [dbo].[FlexV2_OperatorExplicitFilterSet] ({_operatorRights.ProfileName}) AS IsSet")
                                       .AsNoTracking()
                                       .FirstOrDefaultAsync();
            // When no row comes back, the null-conditional falls through to false, so explicit
            // operator filtering is treated as off.
            return result?.IsSet ?? false;
        }
        /// <summary>
        /// Reads the tenant flag from FlexV2_TenantExplicitFilterSet in the same way as the
        /// operator flag, using the same profile name parameter.
        /// </summary>
        private async Task<bool> GetUseExplicitTenantFiltering()
        {
            var result = await _context.UseExplicitTenantFiltering
                                       .FromSqlInterpolated($"SELECT [dbo].[FlexV2_TenantExplicitFilterSet] ({_operatorRights.ProfileName}) AS IsSet")
                                       .AsNoTracking()
                                       .FirstOrDefaultAsync();
            // An empty result again reads as false, meaning no explicit tenant filtering.
            return result?.IsSet ?? false;
        }
        /// <summary>
        /// Runs the same operator filter function query as GetUseExplicitOperatorFiltering and
        /// returns the same IsSet flag, defaulting to false.
        /// </summary>
        private async Task<bool> ViewAccessAssignable()
        {
            var result = await _context.UseExplicitOperatorFiltering
                                       .FromSqlInterpolated($"SELECT [dbo].[FlexV2_OperatorExplicitFilterSet] ({_operatorRights.ProfileName}) AS IsSet")
                                       .AsNoTracking()
                                       .FirstOrDefaultAsync();
            return result?.IsSet ?? false;
        }
        /// <summary>
        /// Runs the same tenant filter function query as GetUseExplicitTenantFiltering and returns
        /// its IsSet flag, or false when no row is returned.
        /// </summary>
        private async Task<bool> ViewAccessTenantAssignable()
        {
            var result = await _context.UseExplicitTenantFiltering
                                       .FromSqlInterpolated($"SELECT [dbo].[FlexV2_TenantExplicitFilterSet] ({_operatorRights.ProfileName}) AS IsSet")
                                       .AsNoTracking()
                                       .FirstOrDefaultAsync();
            return result?.IsSet ?? false;
        }
        /// <summary>
        /// Holds a group's unique key together with its security level and a flag for whether the
        /// group can be assigned.
        /// </summary>
        private class InternalGroups
        {
            public Guid UniqueKey { get; set; }
            public SecurityLevel SecurityLevel { get; set; }
            public bool IsAssignable { get; set; }
        }
    }
}
