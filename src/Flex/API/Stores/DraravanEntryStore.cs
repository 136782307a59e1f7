/*
 * Serves and changes lookup entries that share one table, each limited to a category string. The
 * four Get methods turn a fixed category into its stored text and pass it, with caller-supplied
 * filter and sort text, to one shared query builder that returns a deferred, untracked projection.
 * InsertAsync numbers a new entry one above the category's highest EntryNumber, and DeleteAsync
 * removes the first entry whose text matches. Both log their inputs and turn failures into a
 * StoreResult carrying a localized message rather than throwing.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Threading.Tasks;

namespace Flex.API.Stores
{
    /// <summary>
    /// Keeps the lookup entries for departments, locations, sites and titles in one table. Each row
    /// is told apart by its DRARAVANFieldName category text, and every query and change here is limited
    /// to one category.
    /// </summary>
    public class DraravanEntryStore: IDraravanEntryStore
    {
        #region Private Fields

        /// <summary>
        /// Shared database context. The reads here are untracked, while InsertAsync and DeleteAsync
        /// change it and save.
        /// </summary>
        private readonly DraravanFusionModel _context;
        private readonly ISession<DraravanEntryStore> _logger;
        private readonly IMapper _mapper;
        /// <summary>
        /// Builds localized error and result messages from templates, filled with the operation
        /// name, the exception and the inputs.
        /// </summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        #endregion

        #region Constructors

        public DraravanEntryStore(ISession<DraravanEntryStore> logger, IMapper mapper, DraravanFusionModel context, ILiquidStringLocalizer liquidLocalizer)
        {
            _logger = logger;
            _mapper = mapper;
            _context = context;
            _liquidLocalizer = liquidLocalizer;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the query without running it: rows of the given category, optionally filtered and
        /// sorted by text written against the data object, then projected. Callers enumerate it
        /// later, so database errors surface at that point, outside any catch in this class.
        /// </summary>
        private IQueryable<DraravanEntry> GetRequestedDraravanEntries(string where, string orderBy, string category)
        {
            // Both strings are logged as given, including when they are null or empty.
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            // The category filter is applied first, so caller filter text can only narrow rows
            // within that category. AsNoTracking keeps these read-only rows out of the context's
            // change tracker.
            var query = _context.DRARAVANEntries.Where(p => p.DRARAVANFieldName == category).AsNoTracking();

            // The filter text uses the member names of the DraravanEntry data object. The mapper
            // configuration translates it into entity terms so it still runs in the database.
            if (!string.IsNullOrEmpty(where))
                query = query.Where<EntityFrameworkCore.DRARAVANEntry, DataObjects.DraravanEntry>(_mapper.ConfigurationProvider, where);

            // Without sort text, entries come back ordered by their stored text value.
            query = string.IsNullOrEmpty(orderBy)
                                ? query.OrderBy(p => p.DraravanFieldData)
                                : query.OrderBy<EntityFrameworkCore.DRARAVANEntry, DataObjects.DraravanEntry>(_mapper.ConfigurationProvider, orderBy);

            // AutoMapper folds the projection into the query's select, so the data objects are
            // built from the mapped columns rather than from loaded entities.
            return query.ProjectTo<DraravanEntry>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// These strings must match the DRARAVANFieldName values stored in the table exactly. Changing
        /// one would hide that category's existing rows.
        /// </summary>
        private static string DraravanEntryCategoryToString(DraravanEntryCategory category) =>
                                                                    category switch
                                                                    {
                                                                        DraravanEntryCategory.Department => "Emp Department",
                                                                        DraravanEntryCategory.Location => "Emp Location",
                                                                        DraravanEntryCategory.Site => "Site",
                                                                        DraravanEntryCategory.Title => "Emp Title",
                                                                        _ => string.Empty
                                                                    };

        #endregion
        #region Public Methods

        /// <summary>
        /// Each of the four getters differs only in the category text it passes.
        /// </summary>
        public IQueryable<DraravanEntry> GetDepartments(string where, string orderBy) => GetRequestedDraravanEntries(where, orderBy, DraravanEntryCategoryToString(DraravanEntryCategory.Department));

        public IQueryable<DraravanEntry> GetLocations(string where, string orderBy) => GetRequestedDraravanEntries(where, orderBy, DraravanEntryCategoryToString(DraravanEntryCategory.Location));

        public IQueryable<DraravanEntry> GetSites(string where, string orderBy) => GetRequestedDraravanEntries(where, orderBy, DraravanEntryCategoryToString(DraravanEntryCategory.Site));

        public IQueryable<DraravanEntry> GetTitles(string where, string orderBy) => GetRequestedDraravanEntries(where, orderBy, DraravanEntryCategoryToString(DraravanEntryCategory.Title));

        /// <summary>
        /// Adds an entry to the category under the next number, returning the saved entry or a
        /// failure result.
        /// </summary>
        public async Task<StoreResult<DraravanEntry>> InsertAsync(string description, DraravanEntryCategory category)
        {
            _logger.LogString(Level.Message, nameof(description), description);
            _logger.LogObject(Level.Message, nameof(category), category);

            try
            {
                var draravanEntryCategory = DraravanEntryCategoryToString(category);

                // Finds the row with the highest EntryNumber in this category. For example, if the
                // largest is 7 the new Key is 8; with no rows yet in the category, Key starts at
                // 1.
                var lastRecord = await _context.DRARAVANEntries.Where(p => p.DRARAVANFieldName == draravanEntryCategory)
                                                          .OrderByDescending(p => p.EntryNumber)
                                                          .FirstOrDefaultAsync();

                // The data object is built first and then mapped to the entity, so the mapper
                // configuration decides which columns Category, Value and Key fill.
                var record = new DataObjects.DraravanEntry
                {
                    Category = draravanEntryCategory,
                    Value = description,
                    Key = lastRecord is not null
                                        ? lastRecord.EntryNumber + 1
                                        : 1
                };

                var draravanEntry = _mapper.Map<DRARAVANEntry>(record);

                _context.Add(draravanEntry);
                // Nothing is written until this call, and a failure here lands in the catch blocks
                // below.
                await _context.SaveChangesAsync();

                // The entity is mapped back after saving, so the returned object reflects the
                // entity as it stands after SaveChangesAsync.
                return new(StoreOperationResult.Success, _mapper.Map<DataObjects.DraravanEntry>(draravanEntry));
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so it must be caught first. It reports a
                // failed database operation, while other DbException types below report a
                // connection error.
                var occurrence = _liquidLocalizer[Localize.ErrorDatabaseOperation, operation => Localize.DraraVanEntryRecord, exception => ex, param => new { description, entryCategory = category }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.DatabaseError, occurrence);
            }
            catch (DbException ex)
            {
                var occurrence = _liquidLocalizer[Localize.ErrorDatabaseConnection, operation => Localize.DraraVanEntryRecord, exception => ex, param => new { description, entryCategory = category }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.DatabaseError, occurrence);
            }
            catch (Exception ex)
            {
                // Any other exception yields Exceptional instead of DatabaseError, so callers can
                // tell database faults from the rest.
                var occurrence = _liquidLocalizer[Localize.ErrorUnhandledOperation, operation => Localize.DraraVanEntryRecord, exception => ex, param => new { description, entryCategory = category }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.Exceptional, occurrence);
            }
        }

        /// <summary>
        /// Removes one entry found by category and exact text. If several entries share the text,
        /// only the first one the database returns is removed.
        /// </summary>
        public async Task<StoreResult<DraravanEntry>> DeleteAsync(string description, DraravanEntryCategory category)
        {
            _logger.LogString(Level.Message, nameof(description), description);
            _logger.LogObject(Level.Message, nameof(category), category);

            try
            {
                var draravanEntryCategory = DraravanEntryCategoryToString(category);

                var record = await _context.DRARAVANEntries.FirstOrDefaultAsync(p => p.DRARAVANFieldName == draravanEntryCategory &&
                                                                                               p.DraravanFieldData == description);

                // No matching row yields NullReference with a message instead of an exception, and
                // nothing is saved.
                if (record is null)
                    return new(StoreOperationResult.NullReference, _liquidLocalizer[Localize.InvalidRecordToDelete, recordType => Localize.DraraVanEntryRecord]);

                // Mapped before removal so the caller still receives the deleted entry's values.
                var result = _mapper.Map<DataObjects.DraravanEntry>(record);


                _context.Remove(record);
                await _context.SaveChangesAsync();

                return new(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                var occurrence = _liquidLocalizer[Localize.ErrorDatabaseOperation, operation => Localize.DraraVanEntryRecord, exception => ex, param => new { description, entryCategory = category }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.DatabaseError, occurrence);
            }
            catch (DbException ex)
            {
                var occurrence = _liquidLocalizer[Localize.ErrorDatabaseConnection, operation => Localize.DraraVanEntryRecord, exception => ex, param => new { description, entryCategory = category }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.DatabaseError, occurrence);
            }
            catch (Exception ex)
            {
                // Uses the same three-way error mapping as InsertAsync, with the same inputs
                // attached to the message.
                var occurrence = _liquidLocalizer[Localize.ErrorUnhandledOperation, operation => Localize.DraraVanEntryRecord, exception => ex, param => new { description, entryCategory = category }];

                _logger.LogException(occurrence, ex);

                return new(StoreOperationResult.Exceptional, occurrence);
            }
        }

        #endregion
    }
}
