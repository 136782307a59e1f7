/*
 * Reads and changes the access levels held by card credentials, and queues the controller commands
 * that carry each change to the hardware. Most write methods log their inputs, add audit keys,
 * stage added or removed access-level rows on the context, queue commands through context
 * extension methods, and call SaveChanges. The private AddAccessLevels overloads send plain,
 * door-based precision and copied levels through one routine. That routine attaches rows to the
 * destination card and returns one download per site and controller. Many write methods turn
 * exceptions into StoreResult failures with a localized message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Composite;
using Flex.API.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;
using Flex.API.Enumerations;
using Flex.API.Messages;
using Flex.API.Services;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.Privileges;
using FlashReflection;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Gurock.SmartInspect;
using MediatR;
using Flex.EntityFrameworkCore.Composites;
using Flex.Liquid;
using Microsoft.Extensions.Primitives;
using LinqKit;
using Flex.Localization;
using Flex.Localization.Liquid;
using System.Data.Common;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Flex.Audit;
using Flex.API.DataObjects.Settings;
using System.Linq.DynamicLinq;
using Z.EntityFramework.Plus;

namespace Flex.API.Stores
{
    public partial class CredentialStore : Abstraction.ICredentialStore
    {
        private readonly IFlexAudit _audit;
        /// <summary>
        /// The one context every method stages rows on; anything added or removed by a method stays
        /// pending until the next SaveChanges on this context.
        /// </summary>
        private readonly DraravanFusionModel _context;
        /// <summary>
        /// Passed, with _settings, as the parameter object of the HasAccessTo projection.
        /// </summary>
        private readonly ILiquidTemplateRender _liquid;
        /// <summary>
        /// Builds the localized text returned in failed results; each catch passes an operation
        /// name, the exception and, in most cases, an anonymous object holding the call's
        /// arguments.
        /// </summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ISession<CredentialStore> _logger;
        /// <summary>
        /// Its ConfigurationProvider is handed to the string filter and ordering helpers and to
        /// every ProjectTo, so those queries use the same maps as the direct Map calls.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Used only by SetUseLimitAsync to publish a notification.
        /// </summary>
        private readonly IMediator _mediator;
        /// <summary>
        /// Supplies the profile name passed to the SQL functions, the username stamped on updates,
        /// and the permission lookups; it is also passed to every command-queuing call.
        /// </summary>
        private readonly IOperatorRightsStore _operatorRights;
        /// <summary>
        /// Read by FilterTenantByPointAsync for the segregation flags, and passed into the
        /// HasAccessTo projection.
        /// </summary>
        private readonly ISettingsService _settings;
        /// <summary>
        /// Only RemoveAllAccessLevelsAsync uses this, to list the group assignments of a
        /// credential.
        /// </summary>
        private readonly IAccessLevelRemover _accessRemover;

        /// <summary>
        /// Stores its dependencies and raises the logger level; no query runs here.
        /// </summary>
        public CredentialStore(ISession<CredentialStore> logger,
                               DraravanFusionModel context,
                               IMapper mapper,
                               IMediator mediator,
                               IOperatorRightsStore operatorRights,
                               ILiquidStringLocalizer liquidLocalizer,
                               IFlexAudit audit,
                               ILiquidTemplateRender liquid,
                               ISettingsService settings,
                               // Given by the hardware part once it is registered; until then none.
                               IAccessLevelRemover accessRemover = null)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _mediator = mediator;
            _operatorRights = operatorRights;
            // This forces the logger to Message level for every instance, so the LogGuid and
            // LogCollection calls are recorded.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
            _audit = audit;
            _liquid = liquid;
            _settings = settings;
            // Stays null when the optional argument is left out.
            _accessRemover = accessRemover;
        }

        /// <summary>
        /// Returns both kinds of levels of one credential in one details object: plain levels
        /// through the operator security filter and precision levels by door. An unknown key gives
        /// Success with two empty lists, because both reads are filtered queries that return lists
        /// rather than single lookups.
        /// </summary>
        public async Task<StoreResult<CredentialAccessLevelDetails>> AccessLevelsAsync(Guid credentialKey)
        {
            _logger.LogGuid(Level.Message, nameof(credentialKey), credentialKey);

            try
            {
                // The credential key is added to the audit before the reads, so a failed lookup is
                // still tied to the credential.
                _audit.AddKeyItem(AuditKey.Credential, credentialKey);
                var credentialAccessLevels = new CredentialAccessLevelDetails
                {
                    CredentialAccessLevels = await CredentialAccessLevelsAsync(credentialKey)
                };

                // The two reads are awaited one after the other, because an Entity Framework
                // context does not allow overlapping queries.
                credentialAccessLevels.PrecisionAccessLevels = await PrecisionCredentialAccessLevelsAsync(credentialKey);

                return new StoreResult<CredentialAccessLevelDetails>(StoreOperationResult.Success, credentialAccessLevels);
            }
            catch (SqlException ex)
            {
                // Catch order matters: SqlException derives from DbException, so it must be caught
                // first. Any other exception is reported as ModelError, not DatabaseError.
                var operation = _liquidLocalizer[Localize.SqlException,
                    operation => Localize.Access,
                    exception => ex,
                    param => new { uniqueKey = credentialKey }];                

                // The exception is logged here and only the localized message travels back in the
                // result, so callers never see the exception object.
                _logger.LogException(operation, ex);

                return new StoreResult<CredentialAccessLevelDetails>(StoreOperationResult.DatabaseError, operation);
            }
            catch (DbException ex)
            {
                var operation = _liquidLocalizer[Localize.DbException,
                    operation => Localize.Access,
                    exception => ex,
                    param => new { uniqueKey = credentialKey }];

                _logger.LogException(operation, ex);

                return new StoreResult<CredentialAccessLevelDetails>(StoreOperationResult.DatabaseError, operation);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                    operation => Localize.Access,
                    exception => ex,
                    param => new { uniqueKey = credentialKey }];

                _logger.LogException(operation, ex);

                return new StoreResult<CredentialAccessLevelDetails>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Counts credentials after applying the optional string filter. With no catch here, a bad
        /// filter string or a database failure reaches the caller as an exception rather than as an
        /// error result.
        /// </summary>
        public async Task<StoreResult<int>> CountAsync(string where = null)
        {
            return new StoreResult<int>(StoreOperationResult.Success,
                await GetAccessibleCredential().LinqWhere(_mapper.ConfigurationProvider, where).CountAsync());
        }

        /// <summary>
        /// Reads the credential, removes its access-level rows, adds an audit key labelled with
        /// card number and facility code, and queues an issue command for the card before saving.
        /// </summary>
        public async Task<StoreResult<Credential>> DeleteAsync(Guid uniqueKey)
        {
            // A credential outside the operator's reach comes back as Success with a null value.
            // The accessor on the next lines then throws.
            var existing = await CleanupCredentialAndChildrenAsync(uniqueKey);
            // The StoreResult is compared with a status value; CleanupCredentialAndChildrenAsync
            // builds its result with Success in every case, so this branch runs whenever that call
            // returns.
            if (existing == StoreOperationResult.Success)
            {
                // The access-level rows are removed with a batch delete straight in the database,
                // outside the change tracker. They are gone even if the later SaveChanges fails.
                await _context.PersonnelAccessLevels.Where(p => p.Keycard.UniqueKey == existing.ReturnValue.UniqueKey).BatchDeleteAsync();

                // The audit label joins card number and facility code with a hyphen; card 1234 at
                // facility 56 gives 1234-56.
                _audit.AddKeyItem(AuditKey.Credential, existing.ReturnValue.UniqueKey, $"{existing.ReturnValue.CardNumber}-{existing.ReturnValue.FacilityCode}");

                // This looks up the credential's cardholder. If none exists, personnel is null and
                // the issue command line throws.
                var personnel = await _context.Personnels.FirstOrDefaultAsync(p => p.UniqueKey == existing.ReturnValue.PersonnelKey);

                // The site and controller arguments are 0 and the key number is null; the command
                // text carries the cardholder's name and user id, and the card is identified by
                // KeyCardID.
                await _context.AddDraravanIssueCommand(_operatorRights, $"Personnel change flags requested {personnel.FirstName} {personnel.LastName} {personnel.UserID}", 0, 0, null, existing.ReturnValue.KeyCardID);
                await _context.SaveChangesAsync();
            }
            // The value returned is the credential as read before its rows were removed.
            return existing;
        }

        /// <summary>
        /// Returns every accessible credential matching the duplicate predicate, mapped to data
        /// objects. The list can hold several credentials, because the PIN clause and the
        /// card-number clause may match different cards; an empty list means no clash was found.
        /// </summary>
        public async Task<StoreResult<IEnumerable<Credential>>> DoesExistAsync(ulong? cardNumber, int? facilityCode, string pinCode)
        {
            // The duplicate search only covers credentials this operator can access.
            var existing = await GetAccessibleCredential()
                                .Where(IsDuplicatePredicateBuilder(cardNumber, facilityCode, pinCode))
                                .AsNoTracking()
                                .ProjectTo<Credential>(_mapper.ConfigurationProvider, this).ToListAsync();

            return new StoreResult<IEnumerable<Credential>>(StoreOperationResult.Success, existing);
        }

        /// <summary>
        /// The status is Success even when nothing matches; the value is then null, so callers have
        /// to test the value, not the status.
        /// </summary>
        public async Task<StoreResult<Credential>> LookupAsync(Guid uniqueKey)
        {
            return new StoreResult<Credential>(StoreOperationResult.Success, 
                await (await SetCredentialBuilderQuery())
                    .Where(p => p.UniqueKey == uniqueKey)
                    .AsNoTracking()
                    .ProjectTo<Credential>(_mapper.ConfigurationProvider, this).FirstOrDefaultAsync());
        }

        /// <summary>
        /// Builds a query over the database function listing what a credential can reach for the
        /// current operator profile, and returns it without running it; rows are fetched only when
        /// the caller enumerates.
        /// </summary>
        public IQueryable<DataObjects.HasAccessTo> HasAccessTo(Guid credentialKey, string where = null, string orderBy = null)
        {
            _logger.LogGuid(Level.Message, nameof(credentialKey), credentialKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            // The audit key is added when the query is built, whether or not the caller ever
            // enumerates it.
            _audit.AddKeyItem(AuditKey.Credential, credentialKey);

            // FromSqlInterpolated turns the profile name and key into SQL parameters rather than
            // splicing them into the statement text.
            var hasAccessTo = _context.HasAccessTo
                                      .FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_HasAccessToByCredential({_operatorRights.ProfileName}, {credentialKey})")
                                      .AsNoTracking();

            // A null or empty where skips the filter entirely.
            if (!string.IsNullOrEmpty(where))
                hasAccessTo = hasAccessTo.Where<Flex.EntityFrameworkCore.Composites.HasAccessTo, DataObjects.HasAccessTo>(_mapper.ConfigurationProvider, where);

            // Without an ordering the rows come in ascending KeyCardID.
            hasAccessTo = !string.IsNullOrEmpty(orderBy) 
                          ? hasAccessTo.OrderBy<Flex.EntityFrameworkCore.Composites.HasAccessTo, DataObjects.HasAccessTo>(_mapper.ConfigurationProvider, orderBy) 
                          : hasAccessTo.OrderBy(p => p.KeyCardID);

            // Liquid and settings are passed as mapping parameters to the projection.
            return hasAccessTo.ProjectTo<DataObjects.HasAccessTo>(_mapper.ConfigurationProvider, new { liquid = _liquid, settings = _settings });
        }

        /// <summary>
        /// Adds each group's levels to the credential, folds the credential's precision levels into
        /// its stored rows, saves, and queues a download per group level. Unlike the other apply
        /// methods it has no catch, so a database error or a failed First reaches the caller as an
        /// exception.
        /// </summary>
        public async Task<StoreResult<bool>> ApplyAccessLevelGroupsAsync(Guid credentialKey, List<Guid> groupKeys)
        {
            _logger.LogGuid(Level.Message, nameof(credentialKey), credentialKey);
            _logger.LogCollection(Level.Message, nameof(groupKeys), groupKeys);

            // Counts added rows and schedule passes; its only use is to decide whether SaveChanges
            // runs.
            var accessLevelCount = 0;

            // An empty groupKeys list skips straight to the precision step.
            foreach (var groupKey in groupKeys)
            {
                // The filter on CredentialKey is composed on top of the function in SQL, so only
                // the group's rows tagged with this credential are read.
                var groupLevels = await _context.AccessLevelGroupLevels
                    .FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_AccessLevelsByGroupId]({groupKey})")
                    .AsNoTracking()
                    .Where(p => p.CredentialKey == credentialKey)
                    .ToListAsync();

                // A group level is added only if the card does not already hold the same site,
                // controller and access level. The existence check runs against the database, so
                // levels added earlier in this loop but not yet saved are not seen.
                foreach (var personnelAccessLevel in from accessLevel in groupLevels
                                                     where _context.PersonnelAccessLevels.Any(p => p.KeycardID == accessLevel.CredentialID && p.Site == accessLevel.Site && p.SSP == accessLevel.Controller && p.AccessLevel == accessLevel.AccessLevelId) == false
                                                     select new PersonnelAccessLevel
                                                     {
                                                         // The new row reuses the group row's UniqueKey, the
                                                         // credential id fills both PersonnelID and
                                                         // KeycardID, and the group description doubles as
                                                         // the AccessLevelGroup label. OperatorSSP takes the
                                                         // id of the first operator SSP on the same site and
                                                         // controller, or 0 when none exists.
                                                         UniqueKey = accessLevel.UniqueKey,
                                                         PersonnelID = accessLevel.CredentialID,
                                                         KeycardID = accessLevel.CredentialID,
                                                         Site = accessLevel.Site,
                                                         SSP = accessLevel.Controller,
                                                         AccessLevel = accessLevel.AccessLevelId,
                                                         Description = accessLevel.Description,
                                                         TotalCount = accessLevel.TotalCount,
                                                         AccessLevelGroup = accessLevel.Description,
                                                         TenantID = accessLevel.TenantID,
                                                         OperatorSSP = _context.FilterOperatorSSPs(accessLevel.CredentialKey, true).Any(p => p.SiteId == accessLevel.Site && p.SspId == accessLevel.Controller) 
                                                             ? _context.FilterOperatorSSPs(accessLevel.CredentialKey, true)
                                                                 .First(p => p.SiteId == accessLevel.Site && p.SspId == accessLevel.Controller).OperatorSSPId
                                                             : 0
                                                     })
                {
                    // Rows are only staged here; nothing reaches the database until the
                    // SaveChanges further down.
                    _context.PersonnelAccessLevels.Add(personnelAccessLevel);
                    accessLevelCount++;
                }
            }

            // The precision rows are read again and grouped per door, so each entry carries every
            // time schedule that door holds for this card.
            var precisionAccessLevels = await GetPrecisionAccessLevelsAsync(credentialKey);
            foreach (var precisionAccessLevel in precisionAccessLevels.PrecisionAccessLevels)
            {
                // This is a tracked query, not a list. Each Count, First and foreach below runs it
                // again, and rows staged by Add above are not in its results. Because tracking
                // hands back the same instances each time, edits made in the switch carry into the
                // schedule loops.
                var foundAccessLevels = _context.PersonnelAccessLevels.Where(p => p.Site == precisionAccessLevel.Site && p.SSP == precisionAccessLevel.Controller && p.Keycard.UniqueKey == precisionAccessLevel.CredentialKey);
                // Stays 0 unless the switch finds stored rows.
                var status = 0;
                // Count picks the branch: stored rows on this site, controller and card get their
                // room bits rewritten; with none, a new precision row is created.
                switch (foundAccessLevels.Count())
                {
                    case > 0:
                        {
                            // Both amounts come from the low 15 bits, selectedAmount from the
                            // first stored row and newAmount from the precision level. The same
                            // pair is then applied to every found row.
                            this.RoomCredentialCount(foundAccessLevels.First().AccessLevel, precisionAccessLevel.AccessLevel, out var selectedAmount, out var newAmount);
                            foreach (var accessLevel in foundAccessLevels)
                            {
                                // Bits 0-14 (mask 32767) hold the room amount. It is cleared and
                                // replaced with newAmount, and bit 15 (32768) is set when a
                                // selected amount exists. For example, 0x12345 & 32767 = 0x2345,
                                // which is subtracted before the new value is added.
                                var roomAmount = accessLevel.AccessLevel & 32767;
                                accessLevel.AccessLevel = accessLevel.AccessLevel - roomAmount;
                                if (selectedAmount > 0)
                                {
                                    accessLevel.AccessLevel = accessLevel.AccessLevel + 32768;
                                }
                                // Worked through: a stored 0x10005 with selectedAmount 5 and
                                // newAmount 3 becomes 0x10000, then 0x18000 once bit 15 is added,
                                // then 0x18003.
                                accessLevel.AccessLevel = accessLevel.AccessLevel + newAmount;
                                // Status is bits 8-17 of the updated level (mask 261632 divided by
                                // 256). It decides below whether the schedule or the timed-status
                                // branch runs. Only the last level in the loop sets it.
                                status = (accessLevel.AccessLevel & 261632) / 256;
                            }

                            // With 0x18003 the status is (0x18003 & 261632) / 256 = 0x180, that is
                            // 384, which sends this level to the else branch below.
                            break;
                        }
                    default:
                        {
                            // A status of 0 leaves the level value as read; the card, its tenant
                            // and the operator SSP are filled in on the next lines.
                            var keyCardPersonnelAccessLevel = PersonnelAccessLevelSetValues(precisionAccessLevel, 0);
                            // FirstAsync throws when no card has this key, and that exception
                            // leaves the method.
                            var keyCard = await _context.Keycards.FirstAsync(p => p.UniqueKey == precisionAccessLevel.CredentialKey);
                            keyCardPersonnelAccessLevel.Keycard = keyCard;
                            keyCardPersonnelAccessLevel.TenantID = keyCard.TenantID;
                            keyCardPersonnelAccessLevel.OperatorSSP = _context.FilterOperatorSSPs(precisionAccessLevel.CredentialKey, true).Any(p => p.SiteId == precisionAccessLevel.Site && p.SspId == precisionAccessLevel.Controller)
                                ? _context.FilterOperatorSSPs(precisionAccessLevel.CredentialKey, true)
                                    .First(p => p.SiteId == precisionAccessLevel.Site && p.SspId == precisionAccessLevel.Controller).OperatorSSPId
                                : 0;
                            _context.PersonnelAccessLevels.Add(keyCardPersonnelAccessLevel);
                            accessLevelCount++;
                            break;
                        }
                }

                // foundAccessLevels is still the query from the switch above. In the default
                // branch it may be empty, so the schedule loops change nothing, but
                // accessLevelCount still grows.
                if (status == 0)
                {
                    // Each schedule rewrites the low bits of every found row in turn, so with
                    // several schedules the last one processed sets each row's final low bits.
                    foreach (var timeSchedule in precisionAccessLevel.Timeschedules)
                    {
                        var scheduleMask = 0;

                        foreach (var accessLevel in foundAccessLevels)
                        {
                            switch (timeSchedule.AccessLevel)
                            {
                                // The time schedule id selects how many low bits are replaced:
                                // below 36 uses 8 bits (255), below 66 uses 13 bits (8191), and
                                // below 127 uses 15 bits (32767). An id of 127 or more ends the
                                // whole call with ModelError, after earlier group levels were
                                // already added to the context but not saved.
                                case < 36:
                                    scheduleMask = 255;
                                    break;
                                case < 66:
                                    scheduleMask = 8191;
                                    break;
                                case < 127:
                                    scheduleMask = 32767;
                                    break;
                                default:
                                    return new StoreResult<bool>(StoreOperationResult.ModelError);
                            }

                            // This overwrites the precision level's AccessLevel with the schedule
                            // id, and that value then becomes the new low bits of each found
                            // level.
                            precisionAccessLevel.AccessLevel = timeSchedule.AccessLevel;
                            var scheduleAmount = accessLevel.AccessLevel & scheduleMask;
                            // For schedule 40 the mask is 8191; a row holding 0x4000005 loses its
                            // low 5 and gains 40, ending at 0x4000028.
                            accessLevel.AccessLevel = accessLevel.AccessLevel - scheduleAmount + precisionAccessLevel.AccessLevel;
                        }

                        accessLevelCount++;
                    }
                }
                else
                {
                    // Each found row is given a running status that starts from the status read in
                    // the switch and changes with each schedule. The constants are used as they
                    // stand.
                    foreach (var accessLevel in foundAccessLevels)
                    {
                        var timeAmount = 200000 + 4000;
                        var timeStatusAccess = accessLevel.AccessLevel & timeAmount;
                        var timeStatus = (timeStatusAccess == 400 + 4000) ? 400 : 200000;
                        var timeScheduleStatus = status;

                        foreach (var timeSchedule in precisionAccessLevel.Timeschedules)
                        {
                            int alStatus;
                            // A read schedule adds 1 to the running status, masks with 404000, and
                            // rebuilds the level from its bits above 11 plus 1536.
                            if (timeSchedule.RSAccess == 1)
                            {
                                if (timeScheduleStatus == 0)
                                {
                                    timeScheduleStatus = 250;
                                }
                                timeScheduleStatus += 1;
                                alStatus = 404000;
                                timeStatus = 200000;
                                // Read access keeps everything above bit 12 (divide and multiply
                                // by 4096) and sets 1536 in the low bits before the status is
                                // applied.
                                accessLevel.AccessLevel = (accessLevel.AccessLevel / 4096 * 4096) + 1536;
                            }
                            else
                            {
                                // Other schedules add timeStatus to the running status; alStatus
                                // is that sum plus 4000, and it is used as a bit mask on the next
                                // lines.
                                if (timeScheduleStatus == 0)
                                {
                                    timeScheduleStatus = 1;
                                }
                                timeScheduleStatus += timeStatus;
                                alStatus = timeScheduleStatus + 4000;
                            }
                            // Only bits set in both the level and alStatus are removed before the
                            // running status is added. For 0x18600 with alStatus 404000 the shared
                            // bits come to 512, so the level becomes 0x18400 plus the running
                            // status.
                            var levelAmount = accessLevel.AccessLevel & alStatus;
                            accessLevel.AccessLevel = accessLevel.AccessLevel - levelAmount + timeScheduleStatus;
                            accessLevelCount++;
                        }
                    }
                }
            }

            // Saving only when something was added or changed avoids a round trip when every group
            // level already existed.
            if (accessLevelCount > 0)
            {
                await _context.SaveChangesAsync();
            }

            // Group levels are fetched again without the credential filter, so audit and download
            // entries are queued for every level in each group, highest packed address first.
            var appliedGroupLevels = new List<AccessLevelGroupLevel>();
            foreach (var groupKey in groupKeys)
            {
                appliedGroupLevels.AddRange(await _context.AccessLevelGroupLevels
                    .FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_AccessLevelsByGroupId]({groupKey})")
                    .AsNoTracking()
                    .ToListAsync());
            }

            // Sorting happens in memory, since appliedGroupLevels is already a list.
            foreach (var accessLevelsPerGroup in appliedGroupLevels.OrderByDescending(p => p.Packed))
            {
                // Each group level's own UniqueKey is recorded under the Credential audit key, one
                // entry per level.
                _audit.AddKeyItem(AuditKey.Credential, accessLevelsPerGroup.UniqueKey);
                // If the card is missing, audit keys are still added but no download is queued.
                var keyCard = await _context.Keycards.FirstOrDefaultAsync(p => p.UniqueKey == credentialKey);
                if (keyCard == null)
                {
                    continue;
                }

                // Each group level queues its own download of the card, so a group with several
                // levels queues several downloads even on one controller.
                await _context.AddCredentialDownload(_operatorRights, $"Added Access Level Group ({accessLevelsPerGroup.Description})/{accessLevelsPerGroup.AccessLevelId} to {accessLevelsPerGroup.Site}.{accessLevelsPerGroup.Controller}.AL{accessLevelsPerGroup.AccessLevelId}", keyCard);
            }
            // Success comes back whether or not any group existed or any level was added.
            return new StoreResult<bool>(StoreOperationResult.Success, true);
        }

        /// <summary>
        /// Attaches the plain and precision levels in the details object to the destination card,
        /// and saves them with one download command per site and controller.
        /// </summary>
        public async Task<StoreResult<bool>> ApplyCardAccessLevelsAsync(Guid destinationCredentialKey, CredentialAccessLevelDetails credentialAccessLevelDetails)
        {
            _logger.LogGuid(Level.Message, nameof(destinationCredentialKey), destinationCredentialKey);
            _logger.LogObject(Level.Message, nameof(credentialAccessLevelDetails), credentialAccessLevelDetails);

            try
            {
                // If the destination card does not exist, the returned list is empty and the call
                // still reports Success.
                var cardDownloads = AddAccessLevels(destinationCredentialKey, credentialAccessLevelDetails);

                // Download commands are added before the single SaveChanges, so the new levels and
                // their commands are saved together.
                await _context.InsertIssueCommands(_operatorRights, cardDownloads);

                await _context.SaveChangesAsync();

                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SqlException ex)
            {
                // The parameters object carries the whole details object into the message; the
                // other catches below do the same.
                var operation = _liquidLocalizer[Localize.SqlException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, cardAccessLevels = credentialAccessLevelDetails }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (DbException ex)
            {
                var operation = _liquidLocalizer[Localize.DbException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, cardAccessLevels = credentialAccessLevelDetails }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, cardAccessLevels = credentialAccessLevelDetails }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Grants precision access to the given doors under one time schedule, building packed
        /// precision levels and sending them through the same add path as plain levels.
        /// </summary>
        public async Task<StoreResult<bool>> ApplyPrecisionAccessLevelsAsync(Guid destinationCredentialKey, List<Guid> doors, int timeScheduleId)
        {
            _logger.LogGuid(Level.Message, nameof(destinationCredentialKey), destinationCredentialKey);
            _logger.LogCollection(Level.Message, nameof(doors), doors); 
            _logger.LogInt(Level.Message, nameof(timeScheduleId), timeScheduleId);


            List<CredentialDownload> cardDownloads;
            try
            {
                // Door keys that match no door are dropped by the query, so a list of unknown keys
                // adds nothing yet returns Success.
                cardDownloads = await AddAccessLevelsAsync(destinationCredentialKey, doors, timeScheduleId);

                await _context.InsertIssueCommands(_operatorRights, cardDownloads);

                await _context.SaveChangesAsync();

                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SqlException ex)
            {
                var operation = _liquidLocalizer[Localize.SqlException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, doors, timeScheduleId }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (DbException ex)
            {
                var operation = _liquidLocalizer[Localize.DbException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, doors, timeScheduleId }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, doors, timeScheduleId }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Adds the levels named by their description keys to the card and saves them with their
        /// download commands.
        /// </summary>
        public async Task<StoreResult<bool>> ApplyAccessLevelsAsync(Guid destinationCredentialKey, List<Guid> accessLevelKeys)
        {
            _logger.LogGuid(Level.Message, nameof(destinationCredentialKey), destinationCredentialKey);
            _logger.LogCollection(Level.Message, nameof(accessLevelKeys), accessLevelKeys);

            try
            {                
                // This overload matches the keys to descriptions and maps them to
                // CredentialAccessLevel before the shared add routine runs.
                var cardDownloads = AddAccessLevels(destinationCredentialKey, accessLevelKeys);

                await _context.InsertIssueCommands(_operatorRights, cardDownloads);

                await _context.SaveChangesAsync();

                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SqlException ex)
            {
                var operation = _liquidLocalizer[Localize.SqlException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, accessLevels = accessLevelKeys }];                

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (DbException ex)
            {
                var operation = _liquidLocalizer[Localize.DbException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, accessLevels = accessLevelKeys }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey = destinationCredentialKey, accessLevels = accessLevelKeys }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Copies the source credential's levels onto the destination; levels the destination
        /// already holds are skipped, and the source keeps all of its own.
        /// </summary>
        public async Task<StoreResult<bool>> CopyAccessLevelsAsync(Guid sourceCredentialKey, Guid destinationCredentialKey)
        {
            _logger.LogGuid(Level.Message, nameof(sourceCredentialKey), sourceCredentialKey);
            _logger.LogGuid(Level.Message, nameof(destinationCredentialKey), destinationCredentialKey);

            try
            {
                _audit.AddKeyItem(AuditKey.Credential, destinationCredentialKey);
                // The audit records the destination. The source's levels are read with the
                // operator's filters, so only levels visible to this operator are copied.
                var credentialAccessLevels = new CredentialAccessLevelDetails
                {
                    CredentialAccessLevels = await CredentialAccessLevelsAsync(sourceCredentialKey)
                };

                credentialAccessLevels.PrecisionAccessLevels = await PrecisionCredentialAccessLevelsAsync(sourceCredentialKey);

                // Plain and precision levels go through one AddAccessLevels call, so a single
                // download per site and controller covers both kinds.
                var cardDownloads = AddAccessLevels(destinationCredentialKey, credentialAccessLevels);

                await _context.InsertIssueCommands(_operatorRights, cardDownloads);

                await _context.SaveChangesAsync();

                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SqlException ex)
            {
                var operation = _liquidLocalizer[Localize.SqlException,
                                                 operation => Localize.Copy,
                                                 exception => ex,
                                                 param => new { sourceCredentialKey, destinationCredentialKey }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (DbException ex)
            {
                var operation = _liquidLocalizer[Localize.DbException,
                                                 operation => Localize.Copy,
                                                 exception => ex,
                                                 param => new { sourceCredentialKey, destinationCredentialKey }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                                                 operation => Localize.Copy,
                                                 exception => ex,
                                                 param => new { sourceCredentialKey, destinationCredentialKey }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Removes the selected plain levels from the card. Keys are compared with each level's
        /// UniqueKey, which the read query sets to the description's key when a description matches
        /// and to the row's own key otherwise.
        /// </summary>
        public async Task<StoreResult<bool>> RemoveAccessLevelsAsync(Guid credentialKey, List<Guid> accessLevels)
        {
            _logger.LogGuid(Level.Message, nameof(credentialKey), credentialKey);
            _logger.LogCollection(Level.Message, nameof(accessLevels), accessLevels);

            try
            {
                _audit.AddKeyItem(AuditKey.Credential, credentialKey);
                // When the operator lacks the right, the security filter yields no rows, so
                // nothing matches and the call saves nothing yet returns Success.
                var credentialAccessLevels = await CredentialAccessLevelsAsync(credentialKey);

                // First throws when the credential does not exist. The general catch turns that
                // into ModelError.
                var keyCard = _context.Keycards.First(p => p.UniqueKey == credentialKey);

                // Contains runs in memory here, since credentialAccessLevels is already a list.
                foreach (var item in credentialAccessLevels.Where(p => accessLevels.Contains(p.UniqueKey)))
                {
                    _audit.AddKeyItem(AuditKey.AccessLevel, item.UniqueKey);
                    // PALUniqueKey ties the listed level back to its stored row.
                    var personnelAccessLevel = _context.PersonnelAccessLevels.FirstOrDefault(p => p.UniqueKey == item.PALUniqueKey);
                    if (personnelAccessLevel != null)
                    {
                        _context.PersonnelAccessLevels.Remove(personnelAccessLevel);
                    }

                    // The audit text stays empty for a plain level that has no description with
                    // that level number.
                    var auditText = string.Empty;
                    if (item.PrecisionAccess)
                    {
                        // personnelAccessLevel may be null here if the PAL row was not found. In
                        // that case building the audit text throws, and the whole call returns
                        // ModelError.
                        auditText = $"Removed Precision Access for door {personnelAccessLevel.Site}.{personnelAccessLevel.SSP}.D{personnelAccessLevel.AccessLevel}";
                    }
                    else
                    {
                        var accessLevelDescription = _context.AccessLevelDescriptions.FirstOrDefault(p => p.AccessLevelID == item.AccessLevel);
                        if (accessLevelDescription != null)
                        {
                            auditText = $"Removed Access Level {personnelAccessLevel.Site}.{personnelAccessLevel.SSP}.AL{personnelAccessLevel.AccessLevel}";
                        }
                    }

                    // The delete command is queued only when the card keeps no row on the same site
                    // and controller. The database still holds the rows removed above (nothing is
                    // saved yet), so those staged for removal are skipped.
                    if (!_context.PersonnelAccessLevels.Where(p => p.Site == personnelAccessLevel.Site && p.SSP == personnelAccessLevel.SSP && p.KeycardID == personnelAccessLevel.KeycardID).AsEnumerable().Any(p => _context.StateOfEntry(p) != EntityState.Deleted))
                    {
                        // The direct delete targets the row's own site and controller, with the
                        // card's KeyNumber passed as states7.
                        await _context.AddDraravanDirectCommand(_operatorRights, auditText, personnelAccessLevel.Site, CommandCode.CardDeleteI64, 2, personnelAccessLevel.SSP, states7: keyCard.KeyNumber);
                    }

                    // An issue command is queued for every removed level, whether or not the
                    // delete above was queued; it takes site and controller from the listed level.
                    await _context.AddDraravanIssueCommand(_operatorRights, auditText, item.Site, item.Controller, keyCard.KeyNumber.GetValueOrDefault(), keyCard.KeycardID);
                }
                
                // One SaveChanges persists every removal made in the loop.
                await _context.SaveChangesAsync();

                return new StoreResult<bool>(StoreOperationResult.Success, true);                
            }
            catch (SqlException ex)
            {
                var operation = _liquidLocalizer[Localize.SqlException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey, credentialAccessLevels = accessLevels }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (DbException ex)
            {
                var operation = _liquidLocalizer[Localize.DbException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey, credentialAccessLevels = accessLevels }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey, credentialAccessLevels = accessLevels }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Follows the same flow as RemoveAccessLevelsAsync, but over the credential's precision
        /// levels, which are selected by door key.
        /// </summary>
        public async Task<StoreResult<bool>> RemovePrecisionAccessLevelsAsync(Guid credentialKey, List<Guid> doors)
        {
            _logger.LogGuid(Level.Message, nameof(credentialKey), credentialKey);
            _logger.LogCollection(Level.Message, nameof(doors), doors);

            try
            {
                _audit.AddKeyItem(AuditKey.Credential, credentialKey);
                // Precision levels are read without the operator security filter that the
                // plain-level read applies.
                var precisionAccessLevels = await PrecisionCredentialAccessLevelsAsync(credentialKey);

                var keyCard = _context.Keycards.First(p => p.UniqueKey == credentialKey);

                foreach (var item in precisionAccessLevels.Where(p => doors.Contains(p.UniqueKey)))
                {
                    _audit.AddKeyItem(AuditKey.AccessLevel, item.UniqueKey);
                    var personnelAccessLevel = _context.PersonnelAccessLevels.FirstOrDefault(p => p.UniqueKey == item.PALUniqueKey);
                    if (personnelAccessLevel != null)
                    {
                        _context.PersonnelAccessLevels.Remove(personnelAccessLevel);
                    }

                    var auditText = string.Empty;
                    // Every item read here has PrecisionAccess set, since the query keeps only
                    // such rows, so the precision wording is the one used.
                    if (item.PrecisionAccess)
                    {
                        auditText = $"Removed Precision Access for door {personnelAccessLevel.Site}.{personnelAccessLevel.SSP}.D{personnelAccessLevel.AccessLevel}";
                    }
                    else
                    {
                        var accessLevelDescription = _context.AccessLevelDescriptions.FirstOrDefault(p => p.AccessLevelID == item.AccessLevel);
                        if (accessLevelDescription != null)
                        {
                            auditText = $"Removed Access Level {personnelAccessLevel.Site}.{personnelAccessLevel.SSP}.AL{personnelAccessLevel.AccessLevel}";
                        }
                    }

                    // Same rule as in RemoveAccessLevelsAsync: a controller delete is queued only
                    // if the card keeps no row there, rows staged for removal not counted.
                    if (!_context.PersonnelAccessLevels.Where(p => p.Site == personnelAccessLevel.Site && p.SSP == personnelAccessLevel.SSP && p.KeycardID == personnelAccessLevel.KeycardID).AsEnumerable().Any(p => _context.StateOfEntry(p) != EntityState.Deleted))
                    {
                        await _context.AddDraravanDirectCommand(_operatorRights, auditText, personnelAccessLevel.Site, CommandCode.CardDeleteI64, 2, personnelAccessLevel.SSP, states7: keyCard.KeyNumber);
                    }

                    await _context.AddDraravanIssueCommand(_operatorRights, auditText, item.Site, item.Controller, keyCard.KeyNumber.GetValueOrDefault(), keyCard.KeycardID);
                }

                await _context.SaveChangesAsync();

                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SqlException ex)
            {
                var operation = _liquidLocalizer[Localize.SqlException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey, doors }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (DbException ex)
            {
                var operation = _liquidLocalizer[Localize.DbException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey, doors }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                    operation => Localize.Post,
                    exception => ex,
                    param => new { credentialKey, doors }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Removes every precision and plain level the operator may change and clears all group
        /// assignments, saves, and only then queues controller commands for what was removed.
        /// </summary>
        public async Task<StoreResult<bool>> RemoveAllAccessLevelsAsync(Guid credentialKey)
        {
            _logger.LogGuid(Level.Message, nameof(credentialKey), credentialKey);

            try
            {
                _audit.AddKeyItem(AuditKey.Credential, credentialKey);
                // Collects plain records of what was removed, so the commands can be built after
                // the first save.
                var personnelAccessLevels = new List<RemovedLevels>();

                // -- Get existing PRECISION ACCESS records
                var credentialPrecisionAccessLevels = await PrecisionCredentialAccessLevelsAsync(credentialKey);

                // -- Remove Precision Access the operator is permitted to change
                foreach (var item in credentialPrecisionAccessLevels)
                {
                    // Precision levels the operator lacks rights for, or which lie outside their
                    // tenant or SSP lists, are left in place.
                    var hasSecurityLevel = await OperatorHasSecurityLevelPermissionAsync(item.Site, item.Controller, (SecurityLevel)item.SecurityLevel);
                    if (hasSecurityLevel)
                    {
                        _audit.AddKeyItem(AuditKey.AccessLevel, item.UniqueKey);
                        var personnelAccess = _context.PersonnelAccessLevels
                                                      .Include(p => p.Keycard)
                                                      .FirstOrDefault(p => p.UniqueKey == item.PALUniqueKey && p.Keycard.UniqueKey == credentialKey);

                        if (personnelAccess != null)
                        {
                            // Packed encodes site and controller so that RemoveCredentialFromPanel
                            // can merge removals per controller; IsPrecision selects the audit
                            // wording.
                            personnelAccessLevels.Add(new RemovedLevels
                            {
                                Site = item.Site,
                                Controller = item.Controller,
                                Key = item.AccessLevel,
                                IsPrecision = true,
                                Name = item.Description,
                                Packed = PackedAddress.Encode(HardwareType.Server, item.Site, item.Controller)
                            });
                             
                            _context.PersonnelAccessLevels.Remove(personnelAccess);
                        }
                    }
                }

                // -- Get existing ACCESS records
                var credentialAccessLevels = await CredentialAccessLevelsAsync(credentialKey);

                // -- Remove Access Levels the operator is permitted to change
                foreach (var item in credentialAccessLevels)
                {
                    var hasSecurityLevel = await OperatorHasSecurityLevelPermissionAsync(item.Site, item.Controller, (SecurityLevel)item.SecurityLevel);
                    if (hasSecurityLevel)
                    {
                        _audit.AddKeyItem(AuditKey.AccessLevel, item.UniqueKey);
                        var personnelAccess = _context.PersonnelAccessLevels
                                                      .Include(p => p.Keycard)
                                                      .FirstOrDefault(p => p.UniqueKey == item.PALUniqueKey && p.Keycard.UniqueKey == credentialKey);

                        if (personnelAccess != null)
                        {
                            personnelAccessLevels.Add(new RemovedLevels
                            {
                                Site = item.Site,
                                Controller = item.Controller,
                                Key = item.AccessLevel,
                                Name = item.Description,
                                Packed = PackedAddress.Encode(HardwareType.Server, item.Site, item.Controller)
                            });

                            _context.PersonnelAccessLevels.Remove(personnelAccess);
                        }                                             
                    }
                }

                // Group levels are only recorded for controller commands here. Their rows go with
                // the PersonnelGroupAccessLevels removal below.
                var accessLevelGroups = await _accessRemover.GetAllAsync(credentialKey);

                foreach (var accessLevelGroup in accessLevelGroups.ReturnValue)
                {
                    _audit.AddKeyItem(AuditKey.AccessLevel, accessLevelGroup.UniqueKey);
                    // Each group's levels come from the same database function as in
                    // ApplyAccessLevelGroupsAsync, here without any credential filter.
                    var groupLevels = await GetAccessLevelGroupLevelsAsync(accessLevelGroup.GroupId);

                    foreach (var groupLevel in groupLevels)
                        personnelAccessLevels.Add(new RemovedLevels
                        {
                            Site = groupLevel.Site,
                            Controller = groupLevel.Controller,
                            Key = groupLevel.AccessLevelId,
                            IsGroup = true,
                            Name = groupLevel.Description,
                            Packed = PackedAddress.Encode(HardwareType.Server, groupLevel.Site, groupLevel.Controller)
                        });                    
                }

                // -- Get existing GROUP
                var groups = await (from pgal in _context.PersonnelGroupAccessLevels.AsNoTracking()
                                    join k in _context.Keycards.AsNoTracking() on pgal.KeyCardID equals k.KeycardID
                                    where k.UniqueKey == credentialKey
                                    select pgal).ToListAsync();

                // Entities read without tracking are attached in the Deleted state by RemoveRange,
                // so they are removed by key at the next save.
                _context.PersonnelGroupAccessLevels.RemoveRange(groups);
                
                // Read after the removals are staged and before the save; it is used only for the
                // panel commands.
                var keyCard = _context.Keycards.FirstOrDefault(p => p.UniqueKey == credentialKey);

                // Panel commands go out only if something was actually removed. The second save
                // persists the queued commands.
                var recordCount = await _context.SaveChangesAsync();

                // recordCount is the number of entries the first save wrote, so a credential with
                // nothing removed gets no panel commands.
                if (recordCount > 0)
                {
                    // keyCard may be null if the credential does not exist.
                    // RemoveCredentialFromPanel then throws on its first level.
                    await RemoveCredentialFromPanel(keyCard, personnelAccessLevels.ToArray());

                    await _context.SaveChangesAsync();
                }

                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (SqlException ex)
            {
                var operation = _liquidLocalizer[Localize.SqlException,
                                                 operation => Localize.Post,
                                                 exception => ex,
                                                 param => new { credentialKey }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (DbException ex)
            {
                var operation = _liquidLocalizer[Localize.DbException,
                                                 operation => Localize.Post,
                                                 exception => ex,
                                                 param => new { credentialKey }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.DatabaseError, operation);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                                                 operation => Localize.Post,
                                                 exception => ex,
                                                 param => new { credentialKey }];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Publishes the new limit and reports Success once the awaited publish has finished; no
        /// row is changed in this method itself.
        /// </summary>
        public async Task<StoreResult<bool>> SetUseLimitAsync(Guid credentialKey, int useLimit)
        {
            _logger.LogGuid(Level.Message, nameof(credentialKey), credentialKey);
            _logger.LogInt(Level.Message, nameof(useLimit), useLimit);

            try
            {
                // The use limit is handled by whatever MediatR notification handlers exist. Any
                // exception from them becomes ModelError.
                await _mediator.Publish(new CredentialSetUseLimit {CredentialKey = credentialKey, UseLimit = useLimit});

                return new StoreResult<bool>(StoreOperationResult.Success, true);
            }
            catch (Exception ex)
            {
                var operation = _liquidLocalizer[Localize.RestException,
                    operation => Localize.Synchronize,
                    exception => ex];

                _logger.LogException(operation, ex);

                return new StoreResult<bool>(StoreOperationResult.ModelError, operation);
            }
        }

        /// <summary>
        /// Turns door keys into precision levels for one time schedule, taking site and SSP from
        /// each door. The door id goes to bit 25 and the schedule id to bit 5; door 2 with schedule
        /// 10 gives 67108864 | 320 = 67109184.
        /// </summary>
        private async Task<List<CredentialDownload>> AddAccessLevelsAsync(Guid destinationCredentialKey, List<Guid> doors, int timeScheduleId)
        {
            List<PrecisionCredentialAccessLevel> accessLevels = await _context.Doors
                .AsNoTracking()
                .Where(d => doors.Contains(d.UniqueKey))
                .Select(d => new PrecisionCredentialAccessLevel
                {
                    DoorId = d.DoorID,
                    TimeScheduleId = timeScheduleId,
                    Site = d.Site,
                    Controller = d.SSP,
                    PrecisionAccess = true,
                    TemporaryUpgrade = false,
                    AccessLevel = (d.DoorID << 25) | (timeScheduleId << 5)
                })
                .ToListAsync();

            // Only PrecisionAccessLevels is set, so the plain-level branch of the shared overload
            // is skipped.
            return AddAccessLevels(destinationCredentialKey, new CredentialAccessLevelDetails { PrecisionAccessLevels = accessLevels } );
        }

        private List<CredentialDownload> AddAccessLevels(Guid destinationCredentialKey, List<Guid> accessLevels)
        {

            // Only levels with LevelStatus 0 are applied. Unknown or inactive keys are dropped
            // silently.
            var addedCredentialAccessLevels = _context.AccessLevelDescriptions
                    .AsNoTracking()
                    .Where(a => accessLevels.Contains(a.UniqueKey) && a.LevelStatus == 0);

            // Mapping the query enumerates it here, running it once.
            var mapAccessLevels = _mapper.Map<List<CredentialAccessLevel>>(addedCredentialAccessLevels);

            // Only CredentialAccessLevels is set, so the precision branch of the shared overload
            // is skipped.
            return AddAccessLevels(destinationCredentialKey, new CredentialAccessLevelDetails { CredentialAccessLevels = mapAccessLevels } );
        }

        /// <summary>
        /// Used by every apply and copy path. It stages new rows on the context and returns the
        /// downloads the caller turns into issue commands, leaving SaveChanges to the caller.
        /// </summary>
        private List<CredentialDownload> AddAccessLevels(Guid destinationCredentialKey, 
                                                         CredentialAccessLevelDetails credentialAccessLevelDetails)
        {
            var auditDownloads = new List<CredentialDownload>();

            // Each level is attached to the destination card. Levels the card already holds (same
            // site, controller and level) are skipped, as is everything when the card is missing.
            // Only the first audit text per site/controller becomes a download entry, so one
            // download covers each controller.
            void ProcessAccessLevel(Guid destination, PersonnelAccessLevel accessLevel)
            {
                // The card is looked up again for every level, not once per call.
                var keyCard = _context.Keycards.FirstOrDefault(p => p.UniqueKey == destination);

                if (keyCard == null) return;

                // The duplicate test queries the database, so two equal levels in one request are
                // both added.
                var duplicate = _context.PersonnelAccessLevels.Any(p => p.KeycardID == keyCard.KeycardID &&
                                                                        p.Site == accessLevel.Site &&
                                                                        p.SSP == accessLevel.SSP &&
                                                                        p.AccessLevel == accessLevel.AccessLevel);

                if (duplicate) return;

                // Setting the navigation and both keys binds the new row to the destination card,
                // whatever card it was mapped from.
                accessLevel.Keycard = keyCard;
                accessLevel.TenantID = keyCard.TenantID;
                accessLevel.KeycardID = keyCard.KeycardID;
                string auditText;
                if (accessLevel.PrecisionAccess)
                {
                    // Precision access packs the door id and time schedule into AccessLevel, and
                    // this unpacks them for the audit text. Mask 2113929216 keeps bits 25-30 and
                    // dividing by 33554432 (2^25) gives the door id. Mask 131040 keeps bits 5-16
                    // and dividing by 32 gives the schedule id. For example, AccessLevel (3 << 25)
                    // | (7 << 5) = 100663520 reads back as door 3 and schedule 7.
                    var doorId = (accessLevel.AccessLevel & 2113929216) / 33554432;
                    var timeScheduleId = (accessLevel.AccessLevel & 131040) / 32;
                    auditText = $"Added Precision Access {accessLevel.Site}.{accessLevel.SSP}.D{doorId} ({accessLevel.Site}.{accessLevel.SSP}.TS{timeScheduleId})";
                }
                else
                {
                    // First throws when no description matches this level number. That aborts the
                    // batch before SaveChanges, so nothing is saved.
                    var accessLevelDescription = _context.AccessLevelDescriptions.First(p => p.AccessLevelID == accessLevel.AccessLevel);
                    // The audit text shows SSPAccessLevel from the description rather than the
                    // stored AccessLevel value.
                    auditText = $"Added Access Level {accessLevel.Site}.{accessLevel.SSP}.AL{accessLevelDescription.SSPAccessLevel}";
                }

                // Later levels on the same site and controller still add rows but no new download,
                // so the download's audit text names only the first level there.
                if (!auditDownloads.Exists(q => q.Site == accessLevel.Site && q.SSP == accessLevel.SSP))
                {
                    auditDownloads.Add(new CredentialDownload
                    {
                        Site = accessLevel.Site,
                        SSP = accessLevel.SSP,
                        CardNumber = accessLevel.Keycard.KeyNumber,
                        CredentialId = accessLevel.KeycardID,
                        AuditText = auditText
                    });
                }                

                // The row is added after the audit step, so a throw from First above leaves this
                // level unstaged.
                _context.PersonnelAccessLevels.Add(accessLevel);
            }

            // Plain levels are handled before precision levels, so on a controller holding both,
            // the download's audit text comes from a plain level.
            if (credentialAccessLevelDetails.CredentialAccessLevels != null)
            {
                foreach (var accessLevel in credentialAccessLevelDetails.CredentialAccessLevels)
                {
                    var personnelAccessLevel = _mapper.Map<PersonnelAccessLevel>(accessLevel);
                    ProcessAccessLevel(destinationCredentialKey, personnelAccessLevel);
                }
            }

            if (credentialAccessLevelDetails.PrecisionAccessLevels != null)
            {
                foreach (var accessLevel in credentialAccessLevelDetails.PrecisionAccessLevels)
                {
                    var personnelAccessLevel = _mapper.Map<PersonnelAccessLevel>(accessLevel);
                    ProcessAccessLevel(destinationCredentialKey, personnelAccessLevel);
                }
            }            

            // The list is empty when no level was added.
            return auditDownloads;
        }

        /// <summary>
        /// Finds the card's precision rows by joining each one to the door its packed value names
        /// on the same site and SSP. Rows whose TempUpgrade is true are left out, while null counts
        /// as not upgraded.
        /// </summary>
        private async Task<List<PrecisionCredentialAccessLevel>> PrecisionCredentialAccessLevelsAsync(Guid credentialKey)
        {
            // A precision level names its door in bits 25-30 and its time schedule in bits 5-16.
            var getAccessLevelsTask = (from p in _context.PersonnelAccessLevels.AsNoTracking()
                                       join d in _context.Doors.AsNoTracking() on new { p.Site, p.SSP } equals new { d.Site, d.SSP }

                                       where d.DoorID == ((p.AccessLevel & 2113929216) / 33554432) &&
                                             p.PrecisionAccess && p.TempUpgrade != true &&
                                             p.Keycard.UniqueKey == credentialKey
                                       select new PrecisionCredentialAccessLevel
                                       {
                                           // UniqueKey is the door's key, which
                                           // RemovePrecisionAccessLevelsAsync matches door keys
                                           // against; PALUniqueKey keeps the row's own key for
                                           // finding the stored row.
                                           Site = p.Site,
                                           Controller = p.SSP,
                                           UniqueKey = d.UniqueKey,
                                           DoorId = d.DoorID,
                                           Description = d.Description,
                                           TimeScheduleId = ((p.AccessLevel & 131040) / 32),
                                           AccessLevel = p.AccessLevel,
                                           PrecisionAccess = p.PrecisionAccess,
                                           TemporaryUpgrade = p.TempUpgrade,
                                           PALUniqueKey = p.UniqueKey
                                       }).ToListAsync();

            return await getAccessLevelsTask;
        }

        /// <summary>
        /// Reads one card's plain levels, filters them for the operator, and maps them to data
        /// objects. The security filter is worked out once when the expression is built, so the
        /// whole list is either kept or empty.
        /// </summary>
        private async Task<List<CredentialAccessLevel>> CredentialAccessLevelsAsync(Guid credentialKey)
        {
            var accessLevels = await InternalCredentialAccessLevels
                                             .Where(p=> p.CredentialKey == credentialKey)
                                             .Where(FilterOperatorSecurityPoint<InternalCredentialAccessLevel>((SecurityLevel)135))
                                             .ToListAsync();

            return _mapper.Map<List<CredentialAccessLevel>>(accessLevels);
        }

        /// <summary>
        /// Returns true when the point lies outside the lists the operator's settings turn on,
        /// meaning it should be hidden; false lets it through.
        /// </summary>
        private async Task<bool> FilterTenantByPointAsync(int site, int controller)
        {
            // With no operator profile or no settings, nothing is filtered by point and the
            // permission check falls through to the user right alone.
            if (string.IsNullOrWhiteSpace(_operatorRights.ProfileName))
                return false;

            // Settings are fetched on every call, so RemoveAllAccessLevelsAsync fetches them once
            // per level it checks.
            var operatorSettings = await _settings
                .SettingsAsync();

            if (operatorSettings == null)
                return false;

            var filterByPoint = false;

            // This builds the packed controller address: the site is shifted to bit 25 (0x2000000)
            // and the controller to bit 17 (0x20000), with bit 0 set. Site 2, controller 3 gives
            // 0x4000000 | 0x60000 | 1 = 0x4060001. Tenant SSPs are OR-ed with 1 before the
            // comparison so both sides carry that bit.
            var address = site * 0x2000000 |
                          controller * 0x20000 |
                          1;

            // A null flag counts as off. With the tenant lists on, the point is filtered when none
            // of the operator's tenants has a TenantSSP matching the address.
            if (operatorSettings.Segregation.UseTenentSSPLists != null &&
                operatorSettings.Segregation.UseTenentSSPLists.Value)
                filterByPoint = !_context.TenantDetails
                    .Any(t => _context.DRARAVANOperatorTenants
                                  .Where(o => o.OperatorProfileName == _operatorRights.ProfileName)
                                  .Select(o => o.OperatorTenant).Contains(t.TenantID) &&
                              (t.TenantSSP | 1) == address);

            // When both list modes are on, this check overwrites the tenant result, so the
            // operator SSP list alone decides.
            if (operatorSettings.UseOperatorSSPLists != null &&
                operatorSettings.UseOperatorSSPLists.Value)
                filterByPoint = !_context.DRARAVANOperatorSSPs.Any(p =>
                    p.OperatorProfileName == _operatorRights.ProfileName && p.OperatorSSP == address);

            // Stays false when neither list mode is turned on.
            return filterByPoint;
        }

        /// <summary>
        /// Returns false when the site/controller point is outside the operator's tenant or SSP
        /// lists. Otherwise it returns whether the operator holds ChangeCardholder at the given
        /// security level.
        /// </summary>
        private async Task<bool> OperatorHasSecurityLevelPermissionAsync(int site, int controller, SecurityLevel securityLevel)
        {
            // The point filter is checked first; the rights lookup runs only for points the lists
            // allow.
            var filter = await FilterTenantByPointAsync(site, controller);

            if (filter)
                return false;

            var userRight = UserRights.ChangeCardholder
                                      .ToSecurityLevel(null, securityLevel);

            return _operatorRights[userRight].HasPermission();
        }

        /// <summary>
        /// Only reads: it maps the matching card, or null when none exists, and builds a Success
        /// result either way.
        /// </summary>
        private async Task<StoreResult<Credential>> CleanupCredentialAndChildrenAsync(Guid uniqueKey)
        {
            var existing = await GetAccessibleCredential()
                .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

            return new StoreResult<Credential>(StoreOperationResult.Success,
                                               _mapper.Map<DataObjects.Credential>(existing));
        }

        /// <summary>
        /// The predicate starts empty and each supplied value widens it. PIN and card number are
        /// OR-ed together, then the facility code is AND-ed across the whole result. When the card
        /// number is given, it is compared to KeyNumber when FCMode is 0 and to HotStamp otherwise.
        /// </summary>
        private static Expression<Func<Keycard, bool>> IsDuplicatePredicateBuilder(ulong? cardNumber, int? facilityCode, string pinCode)
        {
            // Starts an empty expression that the Or and And calls below extend.
            var duplicateFilter = PredicateBuilder.New<Keycard>();

            if (!string.IsNullOrEmpty(pinCode))
                duplicateFilter = duplicateFilter.Or(p => p.PIN2 == pinCode);

            // FCMode equal to WiegandNormal compares KeyNumber, a greater mode compares HotStamp,
            // and a mode below WiegandNormal matches neither field.
            if (cardNumber != null)
                duplicateFilter = duplicateFilter.Or(p => (p.FCMode == (int)HotStampModeType.WiegandNormal && p.KeyNumber == cardNumber) ||
                                                          (p.FCMode > (int)HotStampModeType.WiegandNormal && p.HotStamp == cardNumber));

            // If only a facility code is given, the predicate holds nothing but an AND on an empty
            // starting predicate. What that matches depends on LinqKit's default for a new
            // predicate.
            if (facilityCode != null)
                duplicateFilter = duplicateFilter.And(p => p.FacilityCode == facilityCode);

            // With a PIN, a card number and facility 10 all given, the result is (PIN2 match or
            // card match) and FacilityCode == 10.
            return duplicateFilter;
        }
        
        /// <summary>
        /// Only one command is sent per controller: levels with site or controller 0 are dropped,
        /// and the rest are deduplicated on the packed address. If the card has no levels left on
        /// that controller, a card delete plus an issue command are queued. Otherwise the card is
        /// downloaded again, so the controller keeps the remaining levels.
        /// </summary>
        private async Task RemoveCredentialFromPanel(Keycard keycard, params RemovedLevels[] removedLevels)
        {
            // OrderBy is stable and sorts by the same key DistinctBy uses, so the entry kept per
            // controller is the first one added: precision before plain, and plain before group.
            var distinctLevels = removedLevels.Where(p => p.Controller > 0 && p.Site > 0)
                .OrderBy(p => p.Packed)
                .DistinctBy(p => p.Packed);

            foreach (var item in distinctLevels)
            {
                string auditText;

                if (item.IsPrecision)
                    auditText = $"Removed Precision Access for door {item.Site}.{item.Controller}.D{item.Key}";
                else
                    auditText = item.IsGroup
                        ? $"Removed Access Level Group ({item.Name}) from {item.Site}.{item.Controller}"
                        : $"Removed Access Level {item.Site}.{item.Controller}.AL{item.Key}";

                // This is called after SaveChanges in RemoveAllAccessLevelsAsync, so the count
                // reflects the rows already removed.
                var personnelCount = _context.FlexV2KeyCardAccessLevelCount(keycard.UniqueKey, item.Site, item.Controller);
                if (personnelCount == 0)
                {
                    await _context.AddDraravanDirectCommand(_operatorRights, auditText, item.Site, CommandCode.CardDeleteI64, 2, item.Controller, states7: keycard.KeyNumber);
                    
                    await _context.AddDraravanIssueCommand(_operatorRights, auditText, item.Site, item.Controller, keycard.KeyNumber.GetValueOrDefault(), keycard.KeycardID);
                }
                else
                {
                    await _context.AddCredentialDownload(_operatorRights, auditText, keycard);
                }
            }
        }

        private Task<List<AccessLevelGroupLevel>> GetAccessLevelGroupLevelsAsync(int groupId)
        {
            // The group id goes in as a parameter of the table-valued function. The task is
            // returned unawaited for the caller to await.
            return _context.AccessLevelGroupLevels
                .FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_AccessLevelsByGroupId]({groupId})")
                .AsNoTracking()
                .ToListAsync();
        }

        /// <summary>
        /// The credentials that the operator may work on.
        /// </summary>
        private IQueryable<Keycard> GetAccessibleCredential() => _context.Keycards;

        /// <summary>
        /// The query that single credentials are read from.
        /// </summary>
        private Task<IQueryable<Keycard>> SetCredentialBuilderQuery() => Task.FromResult(GetAccessibleCredential());

        /// <summary>
        /// Returns a filtered, ordered projection of the credentials; the filter and ordering name
        /// Credential members. Without an ordering the newest card comes last.
        /// </summary>
        public IQueryable<Credential> GetAll(string where = null, string orderBy = null)
        {
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            var records = GetAccessibleCredential().AsNoTracking().LinqWhere(_mapper.ConfigurationProvider, where);

            records = string.IsNullOrEmpty(orderBy)
                ? records.OrderBy(p => p.KeycardID)
                : records.OrderBy<Keycard, Credential>(_mapper.ConfigurationProvider, orderBy);

            // Nothing runs until the caller enumerates; the store instance is passed as the
            // projection's parameter object.
            return records.ProjectTo<Credential>(_mapper.ConfigurationProvider, this);
        }

        /// <summary>
        /// The transactions of one credential, newest first unless an ordering is given.
        /// </summary>
        public IQueryable<DataObjects.TraceHistory> TraceHistory(Guid uniqueKey, string where = null, string orderBy = null)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
            _audit.AddKeyItem(AuditKey.Credential, uniqueKey);

            // The function is scoped by the operator profile, and the credential filter is
            // composed on top of it in SQL.
            var traceHistory = _context.TraceHistoryTransactions
                .FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
                .Where(t => t.CredentialKey == uniqueKey)
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
                traceHistory = traceHistory.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, DataObjects.TraceHistory>(_mapper.ConfigurationProvider, where);

            traceHistory = !string.IsNullOrEmpty(orderBy)
                ? traceHistory.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, DataObjects.TraceHistory>(_mapper.ConfigurationProvider, orderBy)
                : traceHistory.OrderByDescending(p => p.EventDateTime);

            // Unlike HasAccessTo, this projection passes no parameter object.
            return traceHistory.ProjectTo<DataObjects.TraceHistory>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Writes the given values over the credential; the card is downloaded again to its
        /// controllers. A credential that does not exist is NotFound.
        /// </summary>
        public async Task<StoreResult<Credential>> UpdateAsync(Guid uniqueKey, Credential credential)
        {
            // A tracked query, so the changes mapped onto the entity below are picked up by
            // SaveChanges.
            var keycard = await GetAccessibleCredential().FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);
            if (keycard == null)
                return new StoreResult<Credential>(StoreOperationResult.NotFound, uniqueKey.ToString());

            // Mapping into the existing instance updates the tracked entity in place instead of
            // creating a new one.
            _mapper.Map(credential, keycard);
            // Set after mapping, so the incoming object cannot override it.
            keycard.LastOperator = _operatorRights.Username;
            _audit.AddKeyItem(AuditKey.Credential, uniqueKey);

            await _context.AddCredentialDownload(_operatorRights, $"Credential updated {keycard.KeyNumber}", keycard);
            await _context.SaveChangesAsync();

            // The returned object is mapped from the entity after the save, so it shows the values
            // as stored.
            return new StoreResult<Credential>(StoreOperationResult.Success, _mapper.Map<Credential>(keycard));
        }

        /// <summary>
        /// Applies the access levels and then the precision levels of the request; the first
        /// failure ends the call.
        /// </summary>
        public async Task<StoreResult<bool>> ApplyBulkAccessLevelsAsync(Guid credentialKey, BulkAccessLevels bulkAccessLevels)
        {
            // A null or empty AccessLevels list skips the plain step.
            if (bulkAccessLevels.AccessLevels is { Count: > 0 })
            {
                var result = await ApplyAccessLevelsAsync(credentialKey, bulkAccessLevels.AccessLevels);
                // A failed plain step returns its own result, with its localized message, and the
                // precision levels are not tried.
                if (result != StoreOperationResult.Success)
                    return result;
            }

            // A request with no precision part passes this guard. When the plain step has already
            // saved, a precision failure returned here leaves those plain levels saved.
            if (bulkAccessLevels.PrecisionAccessLevels?.DoorKeys is { Count: > 0 })
            {
                return await ApplyPrecisionAccessLevelsAsync(credentialKey, bulkAccessLevels.PrecisionAccessLevels.DoorKeys,
                    bulkAccessLevels.PrecisionAccessLevels.TimeScheduleId);
            }

            return new StoreResult<bool>(StoreOperationResult.Success, true);
        }

        /// <summary>
        /// The credential's precision levels, one per door, each with the time schedules it holds.
        /// </summary>
        private async Task<PrecisionLevels> GetPrecisionAccessLevelsAsync(Guid credentialKey)
        {
            // Rows are grouped by site, controller and door. The group's first row supplies the
            // stored level value, and each row adds its schedule id as a Timeschedules entry; two
            // rows on door 4 with schedules 7 and 9 give one level whose Timeschedules hold 7 and
            // 9.
            var levels = await PrecisionCredentialAccessLevelsAsync(credentialKey);
            return new PrecisionLevels
            {
                PrecisionAccessLevels = levels.GroupBy(p => new { p.Site, p.Controller, p.DoorId })
                    .Select(p => new PrecisionLevel
                    {
                        Site = p.Key.Site,
                        Controller = p.Key.Controller,
                        AccessLevel = p.First().AccessLevel,
                        CredentialKey = credentialKey,
                        Timeschedules = p.Select(s => new PrecisionLevel { AccessLevel = s.TimeScheduleId }).ToList()
                    }).ToList()
            };
        }

        /// <summary>
        /// Holds the grouped precision levels for ApplyAccessLevelGroupsAsync; the list starts
        /// empty rather than null.
        /// </summary>
        private sealed class PrecisionLevels
        {
            public List<PrecisionLevel> PrecisionAccessLevels { get; set; } = new();
        }

        /// <summary>
        /// One class plays two roles: a door level with its schedules, and, inside Timeschedules, a
        /// schedule entry whose AccessLevel holds the schedule id.
        /// </summary>
        private sealed class PrecisionLevel
        {
            public int Site { get; set; }
            public int Controller { get; set; }
            /// <summary>
            /// For a door level this starts as the stored packed value; ApplyAccessLevelGroupsAsync
            /// overwrites it with each schedule id as it goes.
            /// </summary>
            public int AccessLevel { get; set; }
            public Guid CredentialKey { get; set; }
            /// <summary>1 when a schedule grants read (RS) access.</summary>
            public int RSAccess { get; set; }
            /// <summary>
            /// The schedule entries built in GetPrecisionAccessLevelsAsync set only AccessLevel, so
            /// their other members keep their defaults.
            /// </summary>
            public List<PrecisionLevel> Timeschedules { get; set; } = new();
        }

        /// <summary>
        /// The room amounts (bits 0-14) of a stored level and of a new one.
        /// </summary>
        private void RoomCredentialCount(int storedAccessLevel, int accessLevel, out int selectedAmount, out int newAmount)
        {
            // Stored 0x10005 and new 0x8003 give selectedAmount 5 and newAmount 3, since bit 15
            // and everything above it are dropped.
            selectedAmount = storedAccessLevel & 32767;
            newAmount = accessLevel & 32767;
        }

        /// <summary>
        /// A new precision row of the credential for one door, with the given status bits added.
        /// </summary>
        private static PersonnelAccessLevel PersonnelAccessLevelSetValues(PrecisionLevel level, int status) => new()
        {
            Site = level.Site,
            SSP = level.Controller,
            AccessLevel = level.AccessLevel + status,
            PrecisionAccess = true,
            UniqueKey = Guid.NewGuid()
        };

        /// <summary>
        /// Every access level row of every credential with its description and controller.
        /// </summary>
        private IQueryable<InternalCredentialAccessLevel> InternalCredentialAccessLevels =>
            from p in _context.PersonnelAccessLevels.AsNoTracking()
            join d in _context.AccessLevelDescriptions.AsNoTracking()
                on new { p.Site, p.SSP, Level = p.AccessLevel } equals new { d.Site, d.SSP, Level = d.AccessLevelID } into descriptions
            from d in descriptions.DefaultIfEmpty()
            join c in _context.Controllers.AsNoTracking() on new { p.Site, Controller = p.SSP } equals new { c.Site, Controller = c.Controller1 } into controllers
            from c in controllers.DefaultIfEmpty()
            select new InternalCredentialAccessLevel
            {
                // Description and controller are left joins, so a row without a match still
                // appears. The ternaries then fall back to the row's own key and level value, and
                // to Guid.Empty for a missing controller. CredentialKey comes through the Keycard
                // navigation, which CredentialAccessLevelsAsync filters on.
                PALUniqueKey = p.UniqueKey,
                Site = p.Site,
                Controller = p.SSP,
                TenantId = p.TenantID,
                AccessLevel = p.AccessLevel,
                PrecisionAccess = p.PrecisionAccess,
                TemporaryUpgrade = p.TempUpgrade,
                UpgradeDate = p.UpgDate,
                UpgradeDuration = p.UpgDuration,
                UniqueKey = d != null ? d.UniqueKey : p.UniqueKey,
                Activation = d.Activation,
                Deactivation = d.Deactivation,
                EscortCode = d.EscortCode,
                LevelStatus = d.LevelStatus,
                Description = d.Description,
                SSPAccessLevel = d != null ? d.SSPAccessLevel : p.AccessLevel,
                AccessLevelType = p.PrecisionAccess ? AccessLevelType.Precision : AccessLevelType.Legacy,
                RightsMask = d.RightsMask,
                PackedAddress = d.PackedAddress,
                ControllerKey = c != null ? c.UniqueKey : Guid.Empty,
                CredentialKey = p.Keycard.UniqueKey
            };

        /// <summary>
        /// Lets through the rows of every point when the operator may change cardholders at that
        /// security level, else none.
        /// </summary>
        private Expression<Func<T, bool>> FilterOperatorSecurityPoint<T>(SecurityLevel securityLevel)
        {
            // The permission is read once while the expression is built; the predicate returned
            // only yields that constant, so no member of T is read.
            var allowed = _operatorRights[UserRights.ChangeCardholder.ToSecurityLevel(null, securityLevel)].HasPermission();
            return p => allowed;
        }
    }
}
