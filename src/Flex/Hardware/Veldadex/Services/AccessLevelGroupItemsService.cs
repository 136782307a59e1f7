/*
 * Adds, selects and removes the items of an access level group on a Veldadex system. It keeps the
 * database (through a new VeldadexContext per operation), the group XML files read over SFTP, and
 * the secondary peers in step with each other. Adding floor groups first checks whether an
 * elevator already uses those floors. Without force, the add stops with a 601 FlexException so the
 * front end can prompt the user. With force, the elevator's access levels or floor security are
 * changed first. Database changes run in explicit transactions, and a -1 from propagation to the
 * secondaries rolls them back. Three of the four public methods end by reading the group's XML
 * file again and returning those items.
 */
using AutoMapper;

using Gurock.SmartInspect;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

using Flex.API.DataObjects;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Extensions;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Extensions;
using Flex.Hardware.Services.Abstractions;
using Flex.Localization;
using Flex.Privileges.Enumerators;
using Flex.Templates.Localization;

using static Flex.Audit.AuditOp;
using static Flex.Common.Globals;
using static Flex.Common.Internal.PackedAddressExtensions;
using static Flex.Hardware.DataObjects.FilteringOptions;
using static Flex.Hardware.Globals;
using static Flex.Hardware.Veldadex.Globals;
using static Flex.Operators;

namespace Flex.Hardware.Veldadex.Services
{
    public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
    {
        /// <summary>
        /// Runs in a fixed order: elevator check, optional forced removal from elevators, then
        /// lookup of the selected floors, population and building of the result. If an elevator
        /// uses a requested floor group and force is false, the method writes nothing and throws.
        /// With force, a failed removal gets one more try after the file content is reloaded.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> AddAsync(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items, bool force)
        {
            MethodTracker tracker = new (kioskTracer);

            // Verify first if a floor in floor group is assigned to an elevator.
            var methodStep = "Verify if floor is assigned to an elevator";
            tracker.WriteVariableValuesExtra(methodStep);
            // The elevator lookup is keyed by the UniqueKey of each requested item. An empty
            // result skips the whole elevator block.
            ElevatorFloorGroup[] elevatorsFound = await FloorGroupUsedByElevatorExt(items.Select(s => s.UniqueKey));
            if (elevatorsFound.Length > 0)
            {
                // Force is enabled.
                if (force)
                {
                    // Remove all access levels under active elevators that has the floor that is being assigned.
                    bool removed = await RemoveAccessLevelsUnderElevatorsAsync(accessLevelGroup, elevatorsFound);
                    // A failed first removal is not fatal. The group is maintained and propagated
                    // again through ReloadTheFileContent, and then the same removal is tried a
                    // second time.
                    if (!removed)
                    {
                        // Something is wrong, re-download file
                        bool reloaded = await ReloadTheFileContent(accessLevelGroup);
                        // The two failure messages differ so the logs show whether the failure
                        // came before or after the fresh data was loaded.
                        if (!reloaded)
                        {
                            throw new FlexException(500, "Removing floor from elevator failed");
                        }

                        // try more
                        removed = await RemoveAccessLevelsUnderElevatorsAsync(accessLevelGroup, elevatorsFound);
                        if (!removed)
                        {
                            throw new FlexException(500, "Removing floor from elevator failed, loaded fresh data");
                        }
                    }
                }
                else
                {

                    // Notify front-end to prompt the user to let them know an elevator is using the floors.
                    var elevatorNames = elevatorsFound.Select(s => $"{s.GroupName} ({s.GroupDisplayName})").ToArray();
                    // Code 601, not 500, marks this as a condition the user can resolve. Each
                    // elevator is listed as "GroupName (GroupDisplayName)" and the entries are
                    // joined by commas, for example "A1 (Lobby),B2 (Garage)".
                    throw new FlexException(601, $"Floor is in use by elevator {string.Join(',', elevatorNames)}");
                }
            }

            // Returns selected access levels grouped by floors on site + controller. 
            methodStep = $"Check selected access levels: {accessLevelGroup.Name}";
            tracker.WriteVariableValues(methodStep, accessLevelGroup);
            // The null-forgiving operators assume the group has a name. FindFloors looks the
            // floors up by that name.
            var selectedAccessLevels = await FindFloors(accessLevelGroup!.Name!);
            // Grouping on an anonymous Site plus Controller key lets floors that share a site and
            // a controller be handled as one unit by PopulateAccessLevels.
            var siteControllerSelectedAccessLevels = selectedAccessLevels.GroupBy(s => new { s.Site, s.Controller });

            // Returns access level group items, that are all non access level groups / floor groups.
            var accessLevelGroupItems = await GetAccessLevelGroupItems(accessLevelGroup);

            methodStep = $"Add access level group items: {Name}";
            tracker.WriteMethodStep(methodStep);
            // Gets the site/controller groupings, the items already in the group (read before this
            // call) and the requested items.
            await PopulateAccessLevels(siteControllerSelectedAccessLevels, accessLevelGroupItems, items);

            methodStep = "Generate access level group items to return";
            tracker.WriteVariableValuesExtra(methodStep);
            // The returned items are built from the selected floors and the group items, both read
            // before PopulateAccessLevels ran.
            return await GenerateAccessLevelGroupItems(selectedAccessLevels, accessLevelGroupItems);
        }

        /// <summary>
        /// Handles elevator items. A conflict is a selected floor whose ParentKey matches an item's
        /// UniqueKey, whose security level differs from the item's, and whose level is resident or
        /// higher. With no conflicts, the current items are returned without checking elevators at
        /// all. Elevators are looked at only when a conflict exists.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> AddAsync(AccessLevelGroup accessLevelGroup, IEnumerable<ElevatorAccessLevelGroupItem> items, bool force)
        {
            MethodTracker tracker = new (kioskTracer);

            var methodStep = $"Check selected access level: {accessLevelGroup.Name}";
            tracker.WriteVariableValues(methodStep, accessLevelGroup);
            var selectedAccessLevels = await FindFloors(accessLevelGroup!.Name!);

            // Access levels that have conflicting security access for floor group. 
            var conflictSecurityLevels = selectedAccessLevels.Join(items, c => c.ParentKey, i => i.UniqueKey, (selectedAccessLevel, item) => new { selectedAccessLevel, item })
                .Where(w => w.selectedAccessLevel.SecurityLevel != w.item.SecurityLevel && w.selectedAccessLevel.SecurityLevel.SecurityLevelIsResidentOrHigher());

            // If there are no access level with conflicting security access, return.
            if (conflictSecurityLevels.Count() == 0) return await GetAccessLevelGroupItems(accessLevelGroup);

            // Check if the floor is assigned to any elevator.
            ElevatorFloorGroup[] elevatorsFound = await FloorGroupUsedByElevatorExt(items.Select(s => s.UniqueKey));
            // With force, each elevator's task file is rewritten so that conflicting floors take
            // the level derived from this group's permission. Without force, a 601 is thrown as in
            // the other AddAsync.
            if (elevatorsFound.Length > 0)
            {
                // Force is enabled, it will change secuirty settings for floors under elevators.
                if (force)
                {
                    // Elevators are handled one at a time, and any failure throws a 500. Elevators
                    // already handled before the failure keep their rewritten, replicated and
                    // pushed files.
                    foreach (var elevator in elevatorsFound)
                    {
                        if (elevator != null)
                        {
                            string groupName = $"{elevator.GroupName}";

                            (string site, string controller) = groupName.GetAccessLevelGroupNameParts();
                            // The site and the controller come from the parts of the elevator's
                            // group name, and they address the admin commands below.
                            var admin = new AdminController.ControllerCommand(site, controller);

                            var folderPath = GetPath(PathType.Task);
                            var filePath = Path.Combine(folderPath, $"{groupName}.xml");

                            // access level group
                            var membersOfGroup = SftpClient.Instance.LoadFileString(filePath);
                            // The task file named after the elevator group is read as a list of
                            // TaskAccessLevelGroup.
                            List<TaskAccessLevelGroup?> accessLevelGroups = FileUtils<List<TaskAccessLevelGroup>>.FromXmlString(membersOfGroup);

                            var accessLevelGroupItemsDoc = new AccessLevelGroupItemsDocument(this, groupName);
                            // An empty list skips the security update and the hub replication. The
                            // push to the site below still runs, because it sits outside this
                            // block.
                            if (accessLevelGroups.Count > 0)
                            {
                                foreach (TaskAccessLevelGroup item in accessLevelGroups)
                                {
                                    try
                                    {
                                        // Level Spec
                                        accessLevelGroupItemsDoc.AddMembers(item.GroupName, item.GroupComment!);
                                    }
                                    catch (Exception ex)
                                    {
                                        // One member that cannot be added is logged and rethrown,
                                        // so that elevator and all later ones are not updated.
                                        await MpcLogger.LogErrorAsync($"User {accessLevelGroup}, Failed to update Access Level Group Item {items}", ex).ConfigureAwait(false);
                                        throw;
                                    }
                                }

                                // Each conflict is a pair of a floor and an optional controller
                                // floor.
                                var conflicts = accessLevelGroupItemsDoc.ConflictingSecurityWith(conflictSecurityLevels);
                                // All conflicting floors get the same level, converted from the
                                // permission of the group being edited.
                                var newSecurityLevel = accessLevelGroup.Permission.ConvertToSecurityLevel();

                                // Loop all conflicing floors and change security permission under elevator.
                                foreach (var (floor, controllerFloor) in conflicts)
                                {
                                    accessLevelGroupItemsDoc.Update(floor, newSecurityLevel);
                                    // A null controllerFloor means only the floor entry is
                                    // updated.
                                    if (controllerFloor != null) accessLevelGroupItemsDoc.Update(controllerFloor, newSecurityLevel);
                                }

                                // Save the file
                                accessLevelGroupItemsDoc.Save();

                                // Task.Run(...).Result waits for the hub replication reply before
                                // the outcome is read.
                                var usPart = Task.Run(() => admin.HubReplicateFile()).Result;
                                // Only the text before the first tab is compared. For example, a
                                // reply of "X\tdetail" becomes "X". A reply with no tab is used
                                // whole.
                                var table = usPart.IndexOf('\t');
                                if (usPart.IndexOf('\t') > -1)
                                {
                                    usPart = usPart[..table];
                                }

                                // Success is an exact match on Success, or any reply that contains
                                // HubOnline. Every other reply, including the listed failure
                                // outcomes, gives false.
                                var success = usPart switch
                                {
                                    HubReplicateFileOutcome.Success => true,
                                    string s when s.Contains(HubReplicateFileOutcome.HubOnline) => true,
                                    HubReplicateFileOutcome.FailedToSend => false,
                                    string s when s.Contains(HubReplicateFileOutcome.NotResponding) => false,
                                    HubReplicateFileOutcome.NoResponse => false,
                                    string s when s.Contains(HubReplicateFileOutcome.CheckVeldadex) => false,
                                    _ => false
                                };

                                if (!success)
                                {
                                    // The trimmed reply goes into the exception so the user sees
                                    // the hub's own outcome text.
                                    throw new FlexException(500, $"Failed to replicate file to hub, message returned from Veldadex: {usPart}.");
                                }
                            }

                            // Push file to the site.
                            var withSecurityPart = Task.Run(() => admin.PushFile()).Result;
                            // The push reply is trimmed at the first tab in the same way as the
                            // hub reply.
                            var securityTable = withSecurityPart.IndexOf('\t');
                            if (withSecurityPart.IndexOf('\t') > -1)
                            {
                                withSecurityPart = withSecurityPart[..securityTable];
                            }

                            // Any reply that contains PushFileOutcome.Success counts as success.
                            // The StartsWith test is already covered by Contains. All other
                            // replies give false.
                            var saSuccess = withSecurityPart switch
                            {
                                string s when (s.StartsWith(PushFileOutcome.Success) || s.Contains(PushFileOutcome.Success)) => true,
                                PushFileOutcome.FailedToSend => false,
                                string s when s.Contains(PushFileOutcome.NotResponding) => false,
                                PushFileOutcome.NoResponse => false,
                                string s when s.Contains(PushFileOutcome.CheckVeldadex) => false,
                                _ => false
                            };

                            if (!saSuccess)
                            {
                                // Replication to the hub has already succeeded at this point, so a
                                // push failure leaves the hub updated but the site not.
                                throw new FlexException(500, $"Failed to push file to site, message from Veldadex: {withSecurityPart}");
                            }
                        }
                    }
                }
                else
                {
                    // Notify front-end to prompt the user to let them know an elevator is using the floors.
                    var elevatorNames = elevatorsFound.Select(s => $"{s.GroupName} ({s.GroupDisplayName})").ToArray();
                    // The parentheses hold "s" unless exactly one item was passed in. The
                    // elevators are listed the same way as in the other AddAsync.
                    throw new FlexException(601, $"Floor({(items.Count() == 1 ? "" : "s")}) is in use by elevator {string.Join(',', elevatorNames)}");
                }
            }

            // Reads the group's XML file again, so the caller sees the items as stored rather than
            // as requested.
            return await GetAccessLevelGroupItems(accessLevelGroup);
        }

        /// <summary>
        /// All new access levels are written inside one transaction. An item whose UniqueKey
        /// already exists as an access level of this group is skipped. Any exception rolls back
        /// every item saved so far and turns into a 500 carrying the collected error messages.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> SelectAsync(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAvailableItem> items)
        {
            MethodTracker tracker = new (kioskTracer);

            var methodStep = "Begin transaction";
            tracker.WriteVariableValuesExtra(methodStep);
            await using var dbContext = new VeldadexContext();
            await using var transaction = await dbContext.Database.BeginTransactionAsync();
            try
            {
                foreach (var item in items)
                {
                    // The check runs on the same context that saved the earlier items, against
                    // both the item key and the group key.
                    var accessLevelExists = await dbContext.VeldadexAccessLevels
                        .AnyAsync(access =>
                            access.UniqueKey == item.UniqueKey
                            && access.AccessLevelGroup.UniqueKey == accessLevelGroup.UniqueKey);

                    // Skipping keeps an existing selection from being added a second time under
                    // the same group.
                    if (accessLevelExists) continue;

                    // Add option.
                    var addOption = new VeldadexAccessLevel(accessLevelGroup.UniqueKey);
                    // The option pairs an item detail with a parent detail. The detail id is
                    // (addOption.Id + 1) * 1000, so an Id of 0 gives 1000 and an Id of 4 gives
                    // 5000. The parent takes the item's ParentKey cast to int, the security level
                    // converted to a clearance, and a menu derived from the option's permission.
                    addOption.Add(new( 
                        new(
                            (addOption.Id + 1) * 1000,
                            item.UniqueKey,
                            KioskType,
                            item.Description
                        ),
                        new((int)item.ParentKey!,
                            accessLevelGroup.UniqueKey,
                            KioskType,
                            item.SecurityLevel.SecurityLevelToClearance()
                        )
                        {
                            Menu = addOption.Permission.PropagateAccessLevelGroupOptionToMenu()
                        }
                    ));

                    // Update database.
                    EntityEntry<VeldadexAccessLevel> accessLevelEntry = dbContext.Update(addOption);

                    // Save to database.
                    await SaveToDatabase(dbContext, new[] { accessLevelEntry });
                }

                // End transaction.
                await transaction.CommitAsync();
            }
            catch (Exception ex)
            {
                // The messages are collected once and used for the log, the tracker and the thrown
                // exception.
                var msg = ex.GetErrorMessages();

                // Log error.
                methodStep = $"Failed to save new options to Access Level Group {accessLevelGroup.Name} - error: {msg}";
                await MpcLogger.LogErrorAsync(methodStep, ex).ConfigureAwait(false);
                tracker.WriteVariableValuesExtra(methodStep);

                // End transaction.
                await transaction.RollbackAsync();

                // Return
                throw new FlexException(500, msg);
            }

            // Runs only after a commit, because the catch always throws.
            return await GetAccessLevelGroupItems(accessLevelGroup);
        }

        /// <summary>
        /// Removes items in two passes. Items with a DoorKey are removed in one batch by that key.
        /// Each remaining item is matched against the group's current items, either by packed
        /// address or by parent key. Any failed removal throws a 500, and removals that already
        /// finished stay in place.
        /// </summary>
        public async Task<IEnumerable<AccessLevelGroupItem>> RemoveAsync(AccessLevelGroup accessLevelGroup, IEnumerable<ItemsToDelete> itemsToDelete)
        {
            MethodTracker tracker = new (kioskTracer);

            // Remove floors that are part of floor group.
            var methodStep = "Remove floors by floor group";
            // The DoorKey values become the keys passed to RemoveAccessLevels.
            var kioskKeys = itemsToDelete
                .Where(w => w.DoorKey!.HasValue)
                .Select(s => s.DoorKey!.Value)
                .ToArray();
            if (kioskKeys.Length > 0)
            {
                // RemoveAccessLevels also returns false when no access level group has this name,
                // so a missing group ends here with a 500.
                if (!await RemoveAccessLevels(accessLevelGroup.Name, kioskKeys))
                {
                    throw new FlexException(500, $"Failed to remove access levels from access level group {accessLevelGroup.Name}");
                }
            }

            // Remove floors with packed addresses or floor group name.
            methodStep = "Selecting floors to remove by packed address";
            // Because foundItems is read once, the remaining items are matched against the state
            // left after the DoorKey pass.
            tracker.WriteVariableValues(methodStep, accessLevelGroup);
            // This list is read once, after the DoorKey removals and before the per-item removals,
            // and it is used to match the remaining items.
            var foundItems = await GetAccessLevelGroupItems(accessLevelGroup);
            // Items that have a DoorKey were handled above, so only the items without one are
            // matched here.
            foreach (var item in itemsToDelete.Where(item => item.DoorKey == null))
            {
                var matchedItems = default(IEnumerable<AccessLevelGroupItem>);
                // Both null and -1 mean the item carries no packed address. For example, an item
                // with PackedAddress -1 is matched by ParentKey == UniqueKey instead.
                var usingPackedAddress = item.PackedAddress != null && item.PackedAddress != -1;

                // Use packed address.
                if (usingPackedAddress)
                {
                    // A group item with no packed address never matches this test.
                    matchedItems = foundItems.Where(w => w.PackedAddress.HasValue && w.PackedAddress.Value == item.PackedAddress!.Value);
                }
                else
                {
                    // Use parent key.
                    matchedItems = foundItems.Where(w => w.ParentKey == item.UniqueKey);
                }

                // Remove access level.
                var matchedKeys = matchedItems.Select(m => m.UniqueKey).ToArray();
                // An item that matches nothing is skipped quietly, with no call and no error.
                if (matchedKeys.Length > 0)
                {
                    if (!await RemoveAccessLevels(accessLevelGroup.Name, matchedKeys))
                    {
                        throw new FlexException(500, $"Failed to remove access levels from access level group {accessLevelGroup.Name}");
                    }
                }
            }

            // The returned list is read after all removals, so it reflects what is actually
            // stored.
            return await GetAccessLevelGroupItems(accessLevelGroup);
        }

        /// <summary>
        /// Works in three stages. First it deletes, in a transaction, the level floor groups homed
        /// on the elevators' RaUids and on the home floors' RaUids. Then it collects the
        /// TaskAccessLevel and TaskAccessLevelGroup entries from every XML file in the task folder.
        /// Last it runs the system operation for the elevator group names. A database error throws
        /// a 500. An empty collection or a failed system operation returns false, which lets the
        /// caller reload and retry.
        /// </summary>
        private async Task<bool> RemoveAccessLevelsUnderElevatorsAsync(AccessLevelGroup accessLevelGroup, IEnumerable<ElevatorFloorGroup> elevatorsFound)
        {
            // Begin transaction.
            await using var dbContext = new VeldadexContext();
            await using var transaction = await dbContext.Database.BeginTransactionAsync();
            try
            {
                MethodTracker tracker = new (kioskTracer);
                var methodStep = "Begin transaction: remove access levels under elevators";
                tracker.WriteVariableValuesExtra(methodStep);

                // Remove access level groups from database.
                var homeRaUids = ExtendedOperations.HomeFloors.Values.Select(s => s.RaUid).ToArray();
                // Elevators without an RaUid are dropped. The home floors' RaUids are always
                // added, so their level floor groups are deleted as well.
                var raUids = elevatorsFound.Select(s => s.RaUid).Where(w => w != null).ToArray();
                var totalRaUids = raUids.Concat(homeRaUids).ToArray();
                var removeLevelGroups = await dbContext.VeldadexLevelFloorGroups
                    .Where(w => totalRaUids.Contains(w.HomingLevelUniqueKey))
                    .ToListAsync();

                // Rows are matched on HomingLevelUniqueKey against the combined RaUid list.
                dbContext.VeldadexLevelFloorGroups.RemoveRange(removeLevelGroups);
                await SaveToDatabase(dbContext);

                // Commit transaction.
                await transaction.CommitAsync();
            }
            catch (Exception ex)
            {
                var msg = ex.GetErrorMessages();

                // Fatal: database error.
                await MpcLogger.LogFatalAsync(
                    $"Admin attempted to SELECT access for Kiosk.AccessLevelsUsedByElevatorExt(elevatorRaUid: {(string.IsNullOrWhiteSpace(accessLevelGroup.ElevatorRaUid) ? "no elevator" : accessLevelGroup.ElevatorRaUid)})",
                    ex)
                    .ConfigureAwait(false);

                // Rollback transaction.
                await transaction.RollbackAsync();

                // Return
                throw new FlexException(500, msg);
            }
            finally
            {
                // Dispose transaction
                await transaction.DisposeAsync();
            }

            // Verify if there is an elevator access level group under the task folder.
            var groupsLevels = new List<TaskAccessLevelGroup?>();
            var floorLevels = new List<TaskAccessLevel>();
            // These names tell the system operation which elevator groups to change. The file scan
            // below is not filtered by them.
            string[] groupNames = elevatorsFound.Select(s =>$"{s.GroupName}").ToArray();
            string groupFolder = GetPath(PathType.Task);

            var filePath = Path.Combine(groupFolder);
            // Every XML file in the task folder is read, not only the files of the found
            // elevators.
            var foundFiles = SftpClient.Instance.GetEnumerator(filePath).Where(s => s.EndsWith(FileExtension.Xml));

            foreach (var file in foundFiles)
            {
                try
                {
                    // Each file's content is deserialized twice, once as task access levels and
                    // once as task access level groups.
                    var fileContent = SftpClient.Instance.LoadFileString(file);
                    var taskLevels = FileUtils<List<TaskAccessLevel>?>.FromXmlString(fileContent);
                    if (taskLevels is not null)
                    {
                        floorLevels.AddRange(taskLevels);
                    }

                    var taskGroups = FileUtils<List<TaskAccessLevelGroup>>.FromXmlString(fileContent);
                    groupsLevels.AddRange(taskGroups);
                }
                catch (InvalidOperationException ex)
                {
                    await MpcLogger.LogErrorAsync(ex.Message, ex).ConfigureAwait(false);
                    // A file that cannot be read or parsed is logged and rethrown, and this ends
                    // the whole method.
                    throw;
                }
                catch (Exception ex)
                {
                    await MpcLogger.LogErrorAsync(ex.Message, ex).ConfigureAwait(false);
                    throw;
                }
            }

            // No task access levels in any file means there is nothing to change. False is
            // returned, and the database deletion above stays committed.
            if (floorLevels.Count == 0)
            {
                await MpcLogger.LogErrorAsync($"No Elevator found. Remove access levels under elevators({string.Join(',', elevatorsFound.Select(s => s.GroupName))} - found {floorLevels.Count}).").ConfigureAwait(false);
                return false;
            }

            // Exceptions from the system operation are logged, not thrown, so they leave this flag
            // false and the method returns false.
            bool operationCompleted = false;
            try
            {
                var systemOperation = new SystemOperation(this);
                // The technical login comes before the system operation whenever no token exists
                // yet.
                if (!ProTokenExists)
                {
                    await TechnicalLogin().ConfigureAwait(false);
                }

                // Save file.
                operationCompleted = await systemOperation.RemoveAccessLevelGroupsUnderElevators(groupNames, floorLevels);
            }
            catch (InvalidOperationException ioe)
            {
                await MpcLogger.LogErrorAsync($"Error on 'RemoveAccessLevelsFromElevators': {ioe.Message}").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The inner exception's message is logged when there is one, because it tends to
                // carry the underlying cause.
                await MpcLogger.LogErrorAsync($"Error on 'RemoveAccessLevelsFromElevators': {(ex != null && ex.InnerException != null ? ex.InnerException.Message : ex!.Message)}").ConfigureAwait(false);
            }

            if (!operationCompleted)
            {
                await MpcLogger.LogErrorAsync($"Failed to remove Access Level Group item from elevators({string.Join(',', elevatorsFound.Select(s => s.GroupName))}).").ConfigureAwait(false);
                return false;
            }

            // Return
            return true;
        }

        /// <summary>
        /// Returns false only when maintenance succeeds and propagation to the secondaries then
        /// fails. When maintenance itself reports false, the method still returns true.
        /// </summary>
        private async Task<bool> ReloadTheFileContent(AccessLevelGroup accessLevelGroup)
        {
            // Continue access level group maintenance.
            var maintenanceCompleted = await MaintenanceAccessLevelGroup(accessLevelGroup);
            if (maintenanceCompleted)
            {
                // If we succeeded and are in tandem, propagate change to the secondary peers. 
                maintenanceCompleted &= await PropagateAccessLevelGroupToSecondaries(accessLevelGroup.Name, accessLevelGroup.RaUid);
                if (!maintenanceCompleted)
                {
                    await MpcLogger.LogErrorAsync($"User {accessLevelGroup}, Failed to update the access level group for the secondaries.").ConfigureAwait(false);
                    return false;
                }
            }

            // Return
            return true;
        }

        /// <summary>
        /// Returns an array the same length as floorGroups. Slots that are null, or that belong to
        /// groups not among the requested items, are copied unchanged. For a requested group, the
        /// first floor whose ParentKey equals the group key supplies the description and the
        /// security level. If the LOR level is lower than that level or is lockdown, the group's
        /// LOR is raised to Resident, the slot is set, and a client message task is queued. The
        /// other branches only log and do not assign the slot, so it stays null.
        /// </summary>
        private async Task<VeldadexFloorGroup?[]> FilterOutGroupFloorsPerSecurityRule(IGrouping<CommonValues<int?, int?>, MapItem> floors, VeldadexFloorGroup?[] floorGroups, IEnumerable<AccessLevelGroupAddItem> groups)
        {
            var result = new VeldadexFloorGroup[floorGroups.Length];
            // Null groups are joined on Guid.Empty and then filtered out. What is left is the keys
            // of floor groups that were also requested.
            var floorGroupKeys = groups.Join(floorGroups, l => l.UniqueKey, r => r == null ? Guid.Empty : r.UniqueKey, (left, right) => right!).Where(w => w != null).Select(s => s.UniqueKey).ToArray();
            for (var i = 0; i < floorGroups.Length; i++)
            {
                VeldadexFloorGroup? floorGroup = floorGroups[i];
                if (floorGroup == null)
                {
                    result[i] = floorGroup!;
                    continue;
                }

                if (!floorGroupKeys.Contains(floorGroup.UniqueKey))
                {
                    result[i] = floorGroup!;
                    continue;
                }

                // The null-forgiving operators assume the grouping holds a floor whose ParentKey
                // is this group's key.
                var description = floors.FirstOrDefault(f => f.ParentKey == floorGroup.UniqueKey)!.Description;
                var floorSecurityLevel = floors.FirstOrDefault(f => f.ParentKey == floorGroup.UniqueKey)!.SecurityLevel;
                if (floorSecurityLevel == null)
                {
                    continue;
                }

                // Log message
                var groupMessage = ErrorMessages.GetErrorMessage($"{floorGroup.Name}");
                AppLanguages currentLanguage = LanguageFromCookie();
                // The message looked up by the group name is localized to the language taken from
                // the request cookie.
                var accessLevelMessage = ErrorMessages.GetErrorMessage(groupMessage, currentLanguage);

                if (floorGroup.LOR!.SecurityLevelIsLowerOrLockdown(floorSecurityLevel))
                {
                    await MpcLogger.LogInfoAsync(
                            $"Changing LOR floor group {floorGroup.Name} {floorGroup.LOStart}-{floorGroup.LOEnd} inside {floorGroup.SiteController} to Resident due to rule.")
                        .ConfigureAwait(false);
                    // The group name and its site-controller are passed in to fill the localized
                    // message.
                    accessLevelMessage = Modify(accessLevelMessage!, $"{accessLevelMessage}", new object[] { floorGroup.Name, floorGroup.SiteController });
                    // The client-message markup uses the localized text as its title and shows the
                    // same Resident rule text that is logged above.
                    var floorGroupTaskMessage = $"<client-message title='{accessLevelMessage}' icon='info'>Changing LOR floor group {floorGroup.Name} {floorGroup.LOStart}-{floorGroup.LOEnd} inside {floorGroup.SiteController} to Resident due to rule.</client-message>";

                    floorGroup.UpdateLorSecurityLevelToResident();
                    // The packed address is built from the numeric site, the controller and the
                    // LOStart floor. int.Parse throws on a value that is not numeric.
                    var floorGroupPackedAddress = PackedAddress.Create(
                        (System.UInt16)int.Parse(floorGroup.Site),
                        (System.Byte)int.Parse(floorGroup.Controller),
                        (System.Byte)((int)floorGroup.LOStart!)
                    );
                    result[i] = floorGroup;

                    // The queued task carries the client-message markup built above.
                    AddTask(floorGroupTaskMessage);
                    continue;
                }

                // Here the LOR stays as it is, and only the log text depends on whether it is
                // higher than the floor's level.
                if (floorGroup.LOR!.SecurityLevelIsHigher(floorSecurityLevel))
                {
                    await MpcLogger.LogInfoAsync($"User {description} added floor {floors.Key.Site}, LOR floor {floorGroup.LOStart}-{floorGroup.LOEnd}").ConfigureAwait(false);
                }
                else
                {
                    await MpcLogger.LogInfoAsync($"User {description} added floor {floors.Key.Site}, LOR floor {floorGroup.LOStart}-{floorGroup.LOEnd} will remain unchanged").ConfigureAwait(false);
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the floor groups whose UniqueKey matches a requested item. Keys with no match are
        /// simply absent. A load failure is logged and gives null instead of throwing.
        /// </summary>
        private async Task<IEnumerable<VeldadexFloorGroup>?> GetFloorGroupsAsync(IEnumerable<AccessLevelGroupAddItem> groups)
        {
            try
            {
                var groupKeys = groups.Select(gr => gr.UniqueKey).ToArray();

                await using var veldadexFloorGroup = new VeldadexContext();
                return await veldadexFloorGroup.VeldadexFloorGroups.Where(fg => groupKeys.Contains(fg.UniqueKey!)).ToListAsync();
            }
            catch (Exception ex)
            {
                await MpcLogger.LogErrorAsync($"Failed to load floor groups with unique keys {string.Join(',', groups.Select(s => s.UniqueKey))}", ex).ConfigureAwait(false);
                return null;
            }
        }
        /// <summary>
        /// Each matched level is removed and saved before it is propagated to the secondaries, and
        /// all removals are committed at the end. A -1 from propagation rolls back the removals and
        /// ends the method with false.
        /// </summary>
        private async Task<bool> DeleteLevelsFromFloorGroupsAsync(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> groups)
        {
            await using var dbContext = new VeldadexContext();
            await using var transaction = await dbContext.Database.BeginTransactionAsync();
            try
            {
                foreach (var group in groups)
                {
                    // Include loads the owning access level group with each level. Levels are
                    // matched on their item detail key and the group key.
                    var matchedLevels = dbContext.VeldadexAccessLevels.Include(i => i.AccessLevelGroup)
                        .Where(w => w.ItemDetail!.Key == group.UniqueKey
                            && w.AccessLevelGroup!.UniqueKey == accessLevelGroup.UniqueKey)
                        .ToList();

                    for (int i = 0; i < matchedLevels.Count; i++)
                    { 
                        var accessLevel = matchedLevels[i];
                        dbContext.VeldadexAccessLevels.Remove(accessLevel);

                        // Save to database.
                        await SaveToDatabase(dbContext);

                        // Propagate change to the secondary peers. 
                        var removeAccessLevelGroupId = await PropagateRemoveAccessLevelGroupOptionToSecondaries(accessLevelGroup.UniqueKey, accessLevel.UniqueKey);
                        // A -1 from propagation rolls back every removal made so far in this
                        // transaction, including earlier groups.
                        if (removeAccessLevelGroupId == -1)
                        {
                            await transaction.RollbackAsync();
                            await MpcLogger.LogErrorAsync($"User {accessLevelGroup}, Failed to update the access level group for the primary when removing {group.UniqueKey}.").ConfigureAwait(false);
                            return false;
                        }
                    }
                }

                await transaction.CommitAsync();
                return true;
            }
            catch (Exception ex)
            {
                await MpcLogger.LogErrorAsync($"Error on 'DeleteLevelsFromFloorGroup', unexpected error for access level group {accessLevelGroup.Name}", ex).ConfigureAwait(false);
                await transaction.RollbackAsync();
                return false;
            }
        }

        /// <summary>
        /// Returns the level floor groups homed on the given RaUid, leaving out the group named
        /// "Home". Site and Controller are parsed with int.Parse, so a value that is not numeric
        /// throws. Any exception is wrapped in a 500 that carries the RaUid and the exception's
        /// message, source, stack trace and inner message.
        /// </summary>
        private async Task<ElevatorFloorGroup[]> FloorGroupsUsedByElevatorAsync(string raUid)
        {
            await using var dbContext = new VeldadexContext();
            await using var localTransaction = await dbContext.Database.BeginTransactionAsync();
            try
            {
                // The RaUid is compared with the string form of HomingLevelUniqueKey, so it has to
                // use that same text format to match.
                var macthedGroups = dbContext.VeldadexLevelFloorGroups.Where(fg => fg.HomingLevelUniqueKey.ToString() == raUid && fg.Name != "Home").ToList();
                if (macthedGroups.Count == 0)
                {
                    // An empty array means the RaUid homes no elevator floor groups.
                    return Array.Empty<ElevatorFloorGroup>();
                }

                var groups = new ElevatorFloorGroup[macthedGroups.Count];
                for (var i = 0; i < macthedGroups.Count; i++)
                {
                    groups[i] = new ElevatorFloorGroup() { Site = int.Parse(macthedGroups[i].Site!), Controller = int.Parse(macthedGroups[i].Controller!), GroupName = macthedGroups[i].Name, RaUid = macthedGroups[i].HomingLevelUniqueKey };
                }

                return groups;
            }
            catch (Exception ex)
            {
                throw new FlexException(500, "Error next floor group check line 6832" + raUid + ex.Message + ex.Source + ex.StackTrace + (ex.InnerException != null ? ex.InnerException.Message : string.Empty));
            }
        }


        /// <summary>
        /// Looks up one floor group per item, and a missing one becomes a null entry. The list
        /// therefore has one entry per item and is empty only when no items are given. In that case
        /// every floor group in the floor group file is loaded instead, and null is returned when
        /// the file gives no list. Any exception is logged and rethrown as a 500.
        /// </summary>
        private async Task<VeldadexFloorGroup[]?> GetFloorGroups(IEnumerable<AccessLevelGroupAddItem> items)
        {
            string filePath = GroupUtils.GetFloorGroupFilepath();
            string fileContent = "";

            await using var dbContext = new VeldadexContext();
            await using var transaction = await dbContext.Database.BeginTransactionAsync();
            try
            {
                List<VeldadexFloorGroup>? floorGroups = items.Select(select => dbContext.VeldadexFloorGroups.FirstOrDefault(fg => fg.UniqueKey == select.UniqueKey)).ToList();
                if (floorGroups == null || !floorGroups.Any())
                {
                    floorGroups = new();
                    // The floor group file is read from the default SFTP path given by GroupUtils.
                    fileContent = await SftpClient.Instance.LoadFileStringFromDefaultPath(filePath);
                    var foundFloorGroups = FileUtils<List<VeldadexFloorGroup>?>.FromXmlString(fileContent);
                    if (foundFloorGroups == null)
                    {
                        return null;
                    }

                    floorGroups.AddRange(foundFloorGroups);
                }

                return floorGroups.ToArray();
            }
            catch (Exception ex)
            {
                await MpcLogger.LogErrorAsync("In VeldadexAccessLevelGroupItemsController.FindFloors.  " + ex.GetErrorMessages()).ConfigureAwait(false);
                throw new FlexException(500, ex.GetErrorMessages());
            }
        }

        /// <summary>
        /// Returns false without any change when the named access level group is not found. The
        /// database removal is committed after each key is propagated to the secondaries; a -1
        /// from any of them rolls back the removal and makes the method return false.
        /// </summary>
        private async Task<bool> RemoveAccessLevels(string? accessLevelGroup, IEnumerable<Guid> accessLevelKeys)
        {
            // The access level group is looked up by name first. A null means there is nothing to
            // remove from, so the method returns false before it opens a transaction.
            var accessLevel = GetAccessLevel(accessLevelGroup);
            if (accessLevel is null)
            {
                return false;
            }
            
            // The context and the transaction are created without using statements and are
            // disposed in the finally block.
            var dbContext = new VeldadexContext();
            var transaction = dbContext.Database.BeginTransaction();
            try
            {
                // Declare variables.
                MethodTracker tracker = new (kioskTracer);
                var methodStep = "Begin transaction: find access levels to remove";
                tracker.WriteVariableValuesExtra(methodStep);

                // Find access levels to remove.
                var foundAccessLevels = await dbContext.VeldadexAccessLevels
                    .Where(access =>
                        accessLevel.UniqueKey == access.AccessLevelGroup!.UniqueKey
                        && accessLevelKeys.Contains(access.ItemDetail!.Key))
                    .ToListAsync();

                // Remove access levels.
                if (foundAccessLevels.Count > 0)
                {
                    methodStep = "Remove access levels from database inside transaction";
                    tracker.WriteVariableValuesExtra(methodStep);
                    // All matched levels are removed and saved together. Keys that match nothing
                    // are still propagated below.
                    dbContext.VeldadexAccessLevels.RemoveRange(foundAccessLevels);

                    // Save to database.
                    await SaveToDatabase(dbContext);
                }

                // Check if we are in tandem, propagate changes to the secondary peers. 
                foreach (var accessLevelKey in accessLevelKeys)
                {
                    // Each requested key is propagated to the secondaries, whether or not it was
                    // found in the database here.
                    var removeOption = await PropagateRemoveAccessLevelGroupOptionToSecondaries(accessLevel.UniqueKey, accessLevelKey);
                    if (removeOption == -1)
                    {
                        methodStep = "Failed to remove option from peers. Transaction rollback.";
                        tracker.WriteVariableValuesExtra(methodStep);
                        // The rollback undoes the saved removal, so the primary keeps the levels
                        // when any secondary fails.
                        transaction.Rollback();

                        tracker.WriteVariableValuesExtra(methodStep);
                        await MpcLogger.LogErrorAsync($"Transaction failed, admin {null} {methodStep}").ConfigureAwait(false);
                        return false;
                    }
                }

                // Got here, commit the changes.
                transaction.Commit();
                tracker.WriteVariableValuesExtra(methodStep);
            }
            catch (Exception ex)
            {
                // Any exception is logged with the group's name and RaUid and then rolled back,
                // and the method returns false instead of throwing.
                await MpcLogger.LogErrorAsync($"Error on 'RemoveAccessLevel', unexpected error for access level group {accessLevel.Name} (RaUid: {accessLevel.RaUid})", ex).ConfigureAwait(false);

                transaction.Rollback();
                return false;
            }
            finally
            {
                transaction.Dispose();
                await dbContext.DisposeAsync();
            }

            return true;
        }

        /// <summary>
        /// Reads the group's XML file, named from the group's string form plus ".xml", from the
        /// default SFTP path. It parses the file into the items document, translates the group
        /// entries into the cookie language, and returns them.
        /// </summary>
        private async Task<IEnumerable<AccessLevelGroupItem>> GetAccessLevelGroupItems(AccessLevelGroup? accessLevelGroup)
        {
            MethodTracker tracker = new (kioskTracer);
            var methodStep = $"Getting items from group {accessLevelGroup}";
            tracker.WriteVariableValues(methodStep, accessLevelGroup);
            var accessLevelGroupItemsDoc = new AccessLevelGroupItemsDocument(this, accessLevelGroup);

            methodStep = "Load file";
            tracker.WriteMethodStep(methodStep);
            var content = await SftpClient.Instance.LoadFileStringFromDefaultPath($"{accessLevelGroup}.xml");
            accessLevelGroupItemsDoc.Parse(content);

            // Use current language
            AppLanguages locale = LanguageFromCookie();

            methodStep = "Translate groups";
            tracker.WriteMethodStep(methodStep);
            // ToList fixes the items into one list, so the translation is applied to the same list
            // that is returned.
            var items = accessLevelGroupItemsDoc.Items.ToList();
            accessLevelGroupItemsDoc.TranslateGroups(items, locale);

            tracker.WriteVariableValuesExtra("Completed");
            return items;
        }
    }
}
