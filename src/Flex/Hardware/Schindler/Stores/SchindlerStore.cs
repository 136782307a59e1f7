/*
 * Reads and writes the Schindler copy of access cards and their profiles through the
 * DraravanFusionModel context. The two list methods return deferred, untracked queries over
 * settings and master groups. These queries are filtered and sorted by optional text expressions
 * and projected to DTOs through AutoMapper. UpdateCredentialProfileDetails looks up the keycard,
 * creates or refreshes its SchindlerCard, replaces all of its profile rows, and queues an
 * ExternalSystemDownload when the card or profiles count as changed. Both credential methods turn
 * SQL and database errors into Failed results and any other exception into SystemError, with a
 * localized message that is also logged.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.Core;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Schindler.DataObjects;
using Flex.Hardware.Schindler.Stores.Abstraction;
using Flex.Localization.Liquid;
using Flex.Localization;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;
using System.Linq.DynamicLinq;

namespace Flex.Hardware.Schindler.Stores
{
    /// <summary>
    /// Stores its data through the DraravanFusionModel context. Update writes the mirrored card and its
    /// profiles, then reads them back through GetCredentialProfileDetails.
    /// </summary>
    public class SchindlerStore : ISchindlerStore
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// Tracks the SchindlerCard and profile rows that UpdateCredentialProfileDetails changes,
        /// so both of its SaveChangesAsync calls write through this one context.
        /// </summary>
        private readonly DraravanFusionModel _context;
        private readonly ISession<SchindlerStore> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IOperatorRightsStore _operatorRights;

        public SchindlerStore(ISession<SchindlerStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
        {
            _logger = logger;

            _context = context;

            _mapper = mapper;

            // Sets the session level to Level.Message, the same level every parameter trace in
            // this class is logged at.
            _logger.Level = Level.Message;

            _liquidLocalizer = liquidLocalizer;

            _operatorRights = operatorRights;
        }

        /// <summary>
        /// Builds a deferred, untracked query, so nothing runs against the database until the
        /// caller enumerates it. The where and orderBy texts are applied with the mapper
        /// configuration, with SchindlerSetting as source and Setting as target type. A null or
        /// empty where returns every row, and a null or empty orderBy sorts by Name.
        /// </summary>
        public IQueryable<Setting> GetAllSettings(string? where = null, string? orderBy = null)
        {
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            IQueryable<SchindlerSetting> query = _context.SchindlerSettings
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
                query = query.Where<SchindlerSetting, Setting>(_mapper.ConfigurationProvider, where);

            query = string.IsNullOrEmpty(orderBy) ?
                query.OrderBy(p => p.Name) : query.OrderBy<SchindlerSetting, Setting>(_mapper.ConfigurationProvider, orderBy);

            return query.ProjectTo<Setting>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Same pattern as GetAllSettings, over SchindlerMasterGroups projected to MasterGroup;
        /// with no orderBy text the rows are sorted by GroupName.
        /// </summary>
        public IQueryable<MasterGroup> GetAllMasterGroups(string? where = null, string? orderBy = null)
        {
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            IQueryable<SchindlerMasterGroup> query = _context.SchindlerMasterGroups
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
                query = query.Where<SchindlerMasterGroup, MasterGroup>(_mapper.ConfigurationProvider, where);

            query = string.IsNullOrEmpty(orderBy) ?
                query.OrderBy(p => p.GroupName) : query.OrderBy<SchindlerMasterGroup, MasterGroup>(_mapper.ConfigurationProvider, orderBy);

            return query.ProjectTo<MasterGroup>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Looks the keycard up by UniqueKey, then projects its SchindlerCardsProfiles rows inside
        /// the query itself, so no entities are tracked.
        /// </summary>
        public async Task<StoreResult<IEnumerable<CredentialProfile>>> GetCredentialProfileDetails(Guid uniqueKey)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                var keyCard = await _context.Keycards.AsNoTracking()
                    .FirstOrDefaultAsync(s => s.UniqueKey == uniqueKey);

                // An unknown key is not an error here: it yields Success with an empty list,
                // whereas the update reports DoesNotExist for the same case.
                if (keyCard == null)
                {
                    return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.Success, Array.Empty<CredentialProfile>());
                }

                var profiles = await _context
                    .SchindlerCardsProfiles.AsNoTracking()
                    .Where(p => p.KeycardId == keyCard.KeycardID)
                    .Select(p => new CredentialProfile
                    {
                        InterfaceId = p.InterfaceId,
                        MasterGroup = p.MasterGroup,
                        ProfileName = p.ProfileName,
                        LastMasterGroup = p.LastMasterGroup,
                        Status = p.Status
                    })
                    .ToListAsync();

                return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.Success, profiles);
            } 
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so this handler must stay before the
                // DbException one or it would never be reached; both give Failed, while anything
                // else gives SystemError.
                var sqlExceptionMessage = _liquidLocalizer[Localize.SQLException, operation => Localize.GetSchindlerCredential, exception => ex, param => new { uniqueKey }];
                _logger.LogException(sqlExceptionMessage, ex);

                return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.Failed, sqlExceptionMessage);
            }
            catch (DbException ex)
            {
                var dbExceptionMessage = _liquidLocalizer[Localize.DbException, operation => Localize.GetSchindlerCredential, exception => ex, param => new { uniqueKey }];
                _logger.LogException(dbExceptionMessage, ex);

                return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.Failed, dbExceptionMessage);
            }
            catch (Exception ex)
            {
                var exceptionMessage = _liquidLocalizer[Localize.ExceptionWhenDoing , operation => Localize.GetSchindlerCredential, exception => ex, param => new { uniqueKey }];
                _logger.LogException(exceptionMessage, ex);

                return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.SystemError, exceptionMessage);
            }
        }

        /// <summary>
        /// Syncs the Schindler card row with the keycard, replaces its profiles with the given list
        /// and queues one download entry when anything counts as changed, committing in two saves.
        /// </summary>
        public async Task<StoreResult<IEnumerable<CredentialProfile>>> UpdateCredentialProfileDetails(Guid uniqueKey, IEnumerable<CredentialProfile> profiles)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
            _logger.LogArray(Level.Message, nameof(profiles), profiles);

            try
            {
                bool needsResync = false;

                // Loaded untracked with Personnel included, because a new card copies the person's
                // names and department.
                var keyCard = await _context.Keycards
                    .Include(p => p.Personnel)
                    .AsNoTracking()
                    .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

                if (keyCard == null)
                {
                    // A missing keycard returns DoesNotExist before anything is written.
                    var errorMessage = _liquidLocalizer[Localize.GetSchindlerCredential, recordType => Localize.Keycard, param => new { uniqueKey }];
                    return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.DoesNotExist, errorMessage);
                }

                var cardNumber = keyCard.KeyNumber;
                // The limit of eighteen nines lies below long.MaxValue (9223372036854775807), so
                // every Convert.ToInt64 of the key number below fits. For example,
                // 1000000000000000000 is rejected here, while 999999999999999999 converts
                // unchanged.
                if (cardNumber > 999999999999999999UL)
                {
                    return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.ValidationFailed, "Schindler credentials does not support card number this large.");
                }

                // Queried with tracking, so the in-place edits in the else branch are written by
                // the next SaveChangesAsync.
                var schindlerCard = await _context.SchindlerCards.FirstOrDefaultAsync(p => p.KeyCardId == keyCard.KeycardID);
                if (schindlerCard == null)
                {
                    // A new card always starts active with Status 1 and forces a resync.
                    // keyCard.UserID must have a value and Personnel must be present, since both
                    // are read directly; otherwise the throw lands in the general catch as
                    // SystemError.
                    schindlerCard = new SchindlerCard
                    {
                        KeyCardId = keyCard.KeycardID,
                        UserId = keyCard.UserID.Value,
                        Status = 1,
                        KeyNumber = Convert.ToInt64(keyCard.KeyNumber),
                        FacilityCode = keyCard.FacilityCode,
                        Active = true,
                        CredentialFormat = keyCard.CredentialFormat,
                        StartDate = keyCard.StartDate,
                        StopDate = keyCard.StopDate,
                        CreateDate = keyCard.CreateDate ?? DateTime.Now,
                        LastName = keyCard.Personnel.LastName,
                        FirstName = keyCard.Personnel.FirstName,
                        Department = keyCard.Personnel.Department,
                        LastUpdateDate = DateTime.Now
                    };

                    needsResync = true;

                    await _context.SchindlerCards.AddAsync(schindlerCard);
                }
                else
                {
                    // Any difference in these fields counts as a change. A StartDate or StopDate
                    // difference of even a fraction of a minute triggers a resync. A date that is
                    // set on only one side also counts as a change.
                    var cardUpdated = schindlerCard.Active != keyCard.Active
                                      || schindlerCard.FacilityCode != keyCard.FacilityCode
                                      || schindlerCard.KeyNumber != Convert.ToInt64(keyCard.KeyNumber)
                                      || schindlerCard.UserId != keyCard.UserID
                                      || schindlerCard.CredentialFormat != keyCard.CredentialFormat
                                      || schindlerCard.StartDate != keyCard.StartDate
                                      || schindlerCard.StopDate != keyCard.StopDate;

                    needsResync = cardUpdated;

                    // The tracked card is updated in place, as the Keycard map would fill it; its
                    // key (KeyCardId, UserId), navigations and CreateDate stay as stored.
                    if (needsResync)
                    {
                        // Status follows Active as 1 or 0 here, while a newly created card always
                        // starts at 1.
                        schindlerCard.Status = keyCard.Active ? 1 : 0;
                        schindlerCard.Active = keyCard.Active;
                        schindlerCard.KeyNumber = Convert.ToInt64(keyCard.KeyNumber);
                        schindlerCard.FacilityCode = keyCard.FacilityCode;
                        schindlerCard.CredentialFormat = keyCard.CredentialFormat;
                        schindlerCard.StartDate = keyCard.StartDate;
                        schindlerCard.StopDate = keyCard.StopDate;
                        schindlerCard.LastName = keyCard.Personnel?.LastName;
                        schindlerCard.FirstName = keyCard.Personnel?.FirstName;
                        schindlerCard.Department = keyCard.Personnel?.Department;
                        schindlerCard.LastUpdateDate = DateTime.Now;
                    }
                }

                // Commits the card before the profiles are touched, so a later throw in this
                // method leaves the card change saved while the profile rows and queue entry are
                // not.
                await _context.SaveChangesAsync();

                // check and see if it changed at all
                var originalSchindlerProfileCards = await _context.SchindlerCardsProfiles
                    .Where(p => p.KeycardId == keyCard.KeycardID)
                    .ToListAsync();

                // Every stored profile for the keycard is removed and the mapped list is added in
                // its place; both changes take effect only at the second SaveChangesAsync.
                if (originalSchindlerProfileCards.Any())
                {
                    _context.SchindlerCardsProfiles.RemoveRange(originalSchindlerProfileCards);
                }

                // Each mapped row is pointed at this keycard, whatever key the mapping left on it.
                var schindlerCardProfiles = _mapper.Map<List<SchindlerCardsProfile>>(profiles);
                foreach (var cp in schindlerCardProfiles)
                {
                    cp.KeycardId = keyCard.KeycardID;
                }

                await _context.SchindlerCardsProfiles.AddRangeAsync(schindlerCardProfiles);

                // Except compares using SchindlerCardsProfile's own equality, so whether an
                // unchanged row counts as the same depends on that type. Rows on either side that
                // the other side lacks force a resync; for example, no stored profiles and one
                // incoming profile make profilesAdded non-empty.
                var profilesModified = originalSchindlerProfileCards.Except(schindlerCardProfiles);
                var profilesAdded = schindlerCardProfiles.Except(originalSchindlerProfileCards);

                // The || chain short-circuits, so AnyMasterGroupModified runs only when both
                // Except results are empty.
                if (profilesModified.Any() || 
                    profilesAdded.Any() || 
                    AnyMasterGroupModified(originalSchindlerProfileCards, schindlerCardProfiles))
                {
                    needsResync = true;
                };

                // At most one queue entry is added per call, covering card and profile changes
                // alike. Processed starts at 0 and ProcessedDate at the common default date, and
                // SrcSystem comes from this namespace's Globals rather than Flex.Common.Globals.
                if (needsResync)
                {
                    // Add Download to Generic Queue
                    _context.ExternalSystemDownloads.Add(new ExternalSystemDownload
                    {
                        SrcSystem = Globals.SourceSystem,
                        KeycardId = schindlerCard.KeyCardId,
                        Processed = 0,
                        CreateDate = DateTime.Now,
                        ProcessedDate = Flex.Common.Globals.DefaultDateTime,
                        Operation = (int)DownloadOperation.Update,
                        GroupId = 0
                    });

                    // The entry is only added to the context at this point; the save that writes
                    // it follows.
                    _logger.LogMessage($"Schindler external download [Operation: {DownloadOperation.Update} - Credential Id - {uniqueKey}]");
                }

                // Writes the profile removals, additions and any queue entry together.
                await _context.SaveChangesAsync();

                // Re-reads through GetCredentialProfileDetails, so the result shows what was
                // saved, and a read error is reported under that method's operation name.
                return await GetCredentialProfileDetails(uniqueKey);
            }
            catch (SqlException ex)
            {
                // Same handler order as the read; the logged parameters here also include the
                // incoming profiles.
                var sqlExceptionMessage = _liquidLocalizer[Localize.SQLException, operation => Localize.UpdateSchindlerCredential, exception => ex, param => new { uniqueKey, profiles }];
                _logger.LogException(sqlExceptionMessage, ex);

                return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.Failed, sqlExceptionMessage);
            }
            catch (DbException ex)
            {
                var dbExceptionMessage = _liquidLocalizer[Localize.DbException, operation => Localize.UpdateSchindlerCredential, exception => ex, param => new { uniqueKey, profiles }];
                _logger.LogException(dbExceptionMessage, ex);

                return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.Failed, dbExceptionMessage);
            }
            catch (Exception ex)
            {
                var exceptionMessage = _liquidLocalizer[Localize.ExceptionWhenDoing, operation => Localize.UpdateSchindlerCredential, exception => ex, param => new { uniqueKey, profiles }];
                _logger.LogException(exceptionMessage, ex);

                return new StoreResult<IEnumerable<CredentialProfile>>(StoreOperationResult.SystemError, exceptionMessage);
            }
        }

        /// <summary>
        /// Returns true when an updated profile's MasterGroup differs from that of the stored
        /// profile with the same InterfaceId. Single needs exactly one stored profile for each
        /// updated InterfaceId; none or several throw InvalidOperationException, which the caller's
        /// general catch reports as SystemError before the second save.
        /// </summary>
        private bool AnyMasterGroupModified(List<SchindlerCardsProfile> original, List<SchindlerCardsProfile> updated)
        {
            var comparisons = updated.Where(cp => cp.MasterGroup != original.Single(p => p.InterfaceId == cp.InterfaceId).MasterGroup)
                .Select(cp => new { });

            return comparisons.Any();
        }
    }
}
