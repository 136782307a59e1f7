/*
 * Stores and reads company records, and the cardholders that belong to a company, through an
 * Entity Framework Core context, using AutoMapper to convert between entity rows and API data
 * objects. String filters and orderings are written against API object members and turned into
 * entity queries through the mapper configuration, so callers never name entity columns. The async
 * operations wrap their outcome in a StoreResult: Success, NotFound or Unchanged, Error for
 * database exceptions, or Fail for any other exception, each failure with a localized message that
 * is also logged. GetAll and LookupMembers return queries that have not run yet, so their errors
 * surface where the caller enumerates them and not as a StoreResult.
 */
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Flex.Authorization;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO.Compression;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Localization;
using Company = Flex.API.DataObjects.Company;

namespace Flex.API.Stores
{
    /// <summary>
    /// Every operation shares the single injected context, so entities loaded by DeleteAsync and
    /// UpdateAsync stay tracked by that context after the call returns.
    /// </summary>
    public class CompanyStore : ICompanyStore
    {
        /// <summary>
        /// SmartInspect session that receives the parameter values and exceptions logged by each
        /// operation.
        /// </summary>
        private readonly Gurock.SmartInspect.ISession<CompanyStore> _logger;
        /// <summary>
        /// Database context supplying the Companies and Personnels sets; also passed into
        /// projections as the "context" parameter.
        /// </summary>
        private readonly DraravanFusionModel              _context;
        /// <summary>
        /// Mapper whose ConfigurationProvider translates the dynamic where/orderBy strings and
        /// drives ProjectTo.
        /// </summary>
        private readonly IMapper                          _mapper;
        /// <summary>
        /// Formats the localized messages from a key plus named values such as operation, exception
        /// and param.
        /// </summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// Passed only into projections, under the "operatorRights" parameter name.
        /// </summary>
        private readonly IOperatorRightsStore            _operatorRights;

        public CompanyStore(Gurock.SmartInspect.ISession<CompanyStore>  logger,
                            DraravanFusionModel               context,
                            IMapper                          mapper,
                            ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore rightsStore)
        {
            _logger       = logger;
            _context      = context;
            _mapper       = mapper;
            _liquidLocalizer  = liquidLocalizer;
            // Sets the session level to Message, the level every log call in this class uses.
            _logger.Level = Level.Message;
            _operatorRights  = rightsStore;
        }

        #region Implementation of ICompanyStore

        /// <summary>
        /// Counts companies matching an optional dynamic filter; a null or empty filter counts
        /// every company.
        /// </summary>
        public async Task<StoreResult<int>> CountAsync(string where = null)
        {
            _logger.LogString(Level.Message, nameof(where),   where);

            try
            {
                // No tracking is needed because the rows are only counted, never changed.
                IQueryable<EntityFrameworkCore.Company> records = _context.Companies.AsNoTracking();

                if (!string.IsNullOrEmpty(where))
                {
                    // The filter names members of the API Company, and the mapper configuration
                    // rewrites it against the entity, e.g. a condition on an API property becomes
                    // a condition on the column it maps from.
                    records = records.Where<EntityFrameworkCore.Company, Company>(_mapper.ConfigurationProvider, where);
                }

                int count = await records.CountAsync();

                return new StoreResult<int>(StoreOperationResult.Success, count);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so it has to be caught first; with the
                // broader catch placed first the narrower one would not compile. Both database
                // cases yield Error, while the final catch yields Fail.
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithSqlException, operation => Localize.Count, exception => ex];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.Error, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithDbException , operation => Localize.Count, exception => ex];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.Error, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_Failed              , operation => Localize.Count, exception => ex];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.Fail, message);
            }
        }

        /// <summary>
        /// Counts Personnel rows whose Company column equals uniqueId. The company itself is not
        /// checked, so an unknown id returns Success with a count of 0 and not NotFound.
        /// </summary>
        public async Task<StoreResult<int>> CardholderCountAsync(int uniqueId)
        {
            _logger.LogInt(Level.Message, nameof(uniqueId), uniqueId);

            try
            {
                var count = await _context.Personnels.Where(p => p.Company == uniqueId).CountAsync();
                return new StoreResult<int>(StoreOperationResult.Success, count);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithSqlException, operation => Localize.Count, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.Error, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithDbException , operation => Localize.Count, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.Error, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_Failed              , operation => Localize.Count, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.Fail, message);
            }
        }

        /// <summary>
        /// Removes a company and returns its last values mapped to the API type, or NotFound with a
        /// warning when no row has that id.
        /// </summary>
        public async Task<StoreResult<Company>> DeleteAsync(int uniqueId)
        {
            _logger.LogInt(Level.Message, nameof(uniqueId), uniqueId);

            try
            {
                // Loaded with tracking because Remove needs an entity the context tracks.
                // SingleOrDefaultAsync throws if two rows share the id, which lands in the Fail
                // branch.
                var record = await _context.Companies.SingleOrDefaultAsync(p => p.CompanyID == uniqueId);

                if (record == null)
                {
                    var warning = _liquidLocalizer[Localize.BaseStore_DeleteRecordAsync_UnableToFindRecord, recordType => Localize.Company, param => new { uniqueKey = uniqueId }];
                    return new StoreResult<Company>(StoreOperationResult.NotFound, warning);
                }
                
                _context.Companies.Remove(record);
                await _context.SaveChangesAsync();
                // Mapped after the save from the now-deleted entity, so the caller gets a copy of
                // what was removed.
                Company mapped = _mapper.Map<API.DataObjects.Company>(record);
                return new StoreResult<Company>(StoreOperationResult.Success, mapped);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithSqlException, operation => Localize.Delete, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithDbException , operation => Localize.Delete, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_Failed              , operation => Localize.Delete, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Fail, message);
            }
        }

        /// <summary>
        /// Builds, but does not run, a query over companies filtered and ordered by API Company
        /// members. Exceptions from bad filter strings or the database are not caught here.
        /// </summary>
        public IQueryable<Company> GetAll(string where = null, string orderBy = null)
        {
            _logger.LogString(Level.Message, nameof(where),   where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            IQueryable<EntityFrameworkCore.Company> records = _context.Companies.AsNoTracking();

            // The filter comes before the ordering and the projection, so it is evaluated against
            // entity columns in the database query.
            if (!string.IsNullOrEmpty(where))
            {
                records = records.Where<EntityFrameworkCore.Company, Company>(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
                records =  records.OrderBy<EntityFrameworkCore.Company, Company>(_mapper.ConfigurationProvider, orderBy);
            else
                records = records.OrderBy(p => p.Company1);

            // Values supplied to the projection by name; renaming a key disconnects it from any
            // mapping that reads a parameter with that name.
            var map = new Dictionary<string, object>
            {
                {"context", _context},
                {"operatorRights",_operatorRights}
            };
            return records.ProjectTo<Company>(_mapper.ConfigurationProvider,map);
        }

        /// <summary>
        /// Fetches one company projected to the API type, or NotFound with a null value and a
        /// warning when no row matches.
        /// </summary>
        public async Task<StoreResult<Company>> LookupAsync(int uniqueId)
        {
            _logger.LogInt(Level.Message, nameof(uniqueId), uniqueId);

            try
            {
                // Same projection parameters as GetAll, so a looked-up company is shaped the same
                // way as one from the list.
                var map = new Dictionary<string, object>
                {
                    {"context", _context},
                    {"operatorRights",_operatorRights}
                };

                // The projection runs inside the SQL query, so only mapped columns are read and no
                // entity is tracked. FirstOrDefaultAsync returns null when the id is missing.
                Company record = await _context.Companies.AsNoTracking()
                                                                .Where(p => p.CompanyID == uniqueId).ProjectTo<API.DataObjects.Company>(_mapper.ConfigurationProvider,map).FirstOrDefaultAsync();

                if (record == null)
                {
                    var warning = _liquidLocalizer[Localize.BaseStore_DeleteRecordAsync_UnableToFindRecord, recordType => Localize.Company, param => new { uniqueKey = uniqueId }];
                    return new StoreResult<Company>(StoreOperationResult.NotFound, null, warning);
                }

                return new StoreResult<Company>(StoreOperationResult.Success, record);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithSqlException, operation => Localize.Company, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithDbException , operation => Localize.Company, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_Failed              , operation => Localize.Company, exception => ex, param => new { uniqueId = uniqueId }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Fail, message);
            }
        }

        /// <summary>
        /// A null company throws ArgumentNullException before the try block, so that case reaches
        /// the caller as an exception and not as a StoreResult.
        /// </summary>
        public async Task<StoreResult<Company>> InsertAsync(Company company)
        {
            _ =  company == null ? throw new ArgumentNullException(nameof(company)) : true;

            try
            {
                // Maps the API object to a new entity, adds it and saves, then maps the saved
                // entity back so the result includes any values EF Core filled in during the save.
                var record = _mapper.Map<EntityFrameworkCore.Company>(company);
                _context.Companies.Add(record);
                await _context.SaveChangesAsync();
                Company mapped = _mapper.Map<Company>(record);
                return new StoreResult<Company>(StoreOperationResult.Success, mapped);
            }
            catch (DbUpdateException dbUpdateException)
            {
                // GetBaseException walks down to the innermost exception, normally the database
                // provider's own message, e.g. a constraint violation, and that text goes into the
                // message instead of the outer wrapper's.
                var error = dbUpdateException.GetBaseException().Message;
                var message = _liquidLocalizer[Localize.BaseStore_InsertAsync_FailedOnDbUpdateException, operation => Localize.Insert, exception => error, param => new {company}];
                _logger.LogException(message, dbUpdateException);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (SqlException ex)
            {
                // Reached only for SqlException or DbException thrown outside a DbUpdateException;
                // save failures that EF Core wraps are handled by the branch above.
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithSqlException, operation => Localize.Insert, exception => ex, param => new {company}];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithDbException , operation => Localize.Insert, exception => ex, param => new {company}];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_Failed              , operation => Localize.Insert, exception => ex, param => new {company}];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Fail, message);
            }
        }

        /// <summary>
        /// Copies the caller's values onto the stored company and saves only when something
        /// changed. A null company throws before the try block, after uniqueId has already been
        /// logged.
        /// </summary>
        public async Task<StoreResult<Company>> UpdateAsync(int uniqueId, Company company)
        {
            _logger.LogInt(Level.Message, nameof(uniqueId), uniqueId);

            _ = company == null ? throw new ArgumentNullException(nameof(company)) : true;

            try
            {
                // Loaded with tracking so the context can detect which properties the mapping
                // below alters.
                var record = await _context.Companies.SingleOrDefaultAsync(p => p.CompanyID == uniqueId);

                if (record == null)
                {
                    var warning = _liquidLocalizer[Localize.BaseStore_DeleteRecordAsync_UnableToFindRecord, recordType => Localize.Company, param => new { uniqueKey = uniqueId, company }];
                    return new StoreResult<Company>(StoreOperationResult.NotFound, warning);
                }

                // This overload copies onto the existing tracked entity instead of creating a new
                // one, so updated refers to the same instance as record.
                EntityFrameworkCore.Company updated = _mapper.Map(company, record);

                // When the context does not report the entry as Modified, nothing is saved and the
                // caller's own object comes back with Unchanged, not a mapped copy of the entity.
                if (_context.StateOfEntry(updated) != EntityState.Modified)
                {
                    return new StoreResult<Company>(StoreOperationResult.Unchanged, company);
                }

                await _context.SaveChangesAsync();
                // Mapped from the saved entity, so the result shows the stored values after the
                // update.
                Company mapped = _mapper.Map<API.DataObjects.Company>(updated);
                return new StoreResult<Company>(StoreOperationResult.Success, mapped);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithSqlException, operation => Localize.Update, exception => ex, param => new { uniqueId = uniqueId, company }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_FailedWithDbException , operation => Localize.Update, exception => ex, param => new { uniqueId = uniqueId, company }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Error, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize.CompanyStore_Insert_Failed              , operation => Localize.Update, exception => ex, param => new { uniqueId = uniqueId, company }];
                _logger.LogException(message, ex);
                return new StoreResult<Company>(StoreOperationResult.Fail, message);
            }
        }

        #endregion

        /// <summary>
        /// Returns a query that has not yet run of the cardholders of one company, filtered and
        /// ordered by CompanyMember members; without an order the names decide.
        /// </summary>
        public IQueryable<CompanyMember> LookupMembers(int uniqueId, string where = null, string orderBy = null)
        {
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            // The company condition is always applied first, so a where string can only narrow the
            // members of this one company and never reach another company's cardholders.
            IQueryable<Personnel> records = _context.Personnels.AsNoTracking().Where(p => p.Company == uniqueId);

            // The filter and orderBy strings use CompanyMember member names and are translated to
            // Personnel columns through the mapper configuration.
            if (!string.IsNullOrEmpty(where))
                records = records.Where<Personnel, CompanyMember>(_mapper.ConfigurationProvider, where);

            // ThenBy breaks ties, so two cardholders with the same last name are ordered by first
            // name.
            records = string.IsNullOrEmpty(orderBy)
                ? records.OrderBy(p => p.LastName).ThenBy(p => p.FirstName)
                : records.OrderBy<Personnel, CompanyMember>(_mapper.ConfigurationProvider, orderBy);

            // Unlike GetAll and LookupAsync, no parameter dictionary is passed, so the member
            // projection receives no context or operator rights.
            return records.ProjectTo<CompanyMember>(_mapper.ConfigurationProvider);
        }
    }
}
