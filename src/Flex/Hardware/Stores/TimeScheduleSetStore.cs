/*
 * Reads time schedule sets from the database as detached data objects, one set at a time or as
 * counts and filtered lists. Filter and sort strings are written against the
 * DataObjects.TimeScheduleSet shape and turned into entity queries through the AutoMapper
 * configuration. CountAsync and LookupAsync run their query at once and return a StoreResult.
 * Database and other errors become a localized, logged message with an error status instead of an
 * exception. GetAll only builds the query and leaves running it to the caller.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Audit;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using System.Linq.DynamicLinq;
using System.Linq.Expressions;
using System.Linq;
using System;
using Flex.Common.Stores;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using FlexEFCore = Flex.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Flex.Hardware.Stores
{
    /// <summary>
	/// A <see langword="class" /> representing the DAL for the TimeScheduleSet table.
	/// </summary>
    public class TimeScheduleSetStore : ITimeScheduleSetStore {

		private readonly ISession<TimeScheduleSetStore>	_logger;
		private readonly DraravanFusionModel					_context;
		private readonly IMapper						_mapper;
		private readonly IMediator						_mediator;
		private readonly IOperatorRightsStore			_operatorRights;
		private readonly ILiquidStringLocalizer			_liquidLocalizer;
		private readonly IFlexAudit						_audit;
		
		public TimeScheduleSetStore(
            ISession<TimeScheduleSetStore>	logger,
			DraravanFusionModel					context,
			IMapper							mapper,
			IMediator						mediator,
			IOperatorRightsStore			operatorRights,
			ILiquidStringLocalizer			liquidLocalizer,
			IFlexAudit						audit) {
            _logger = logger;
			_context = context;
			_mapper = mapper;
			_mediator = mediator;
			_operatorRights = operatorRights;
            // The session's level is set here in the constructor, before any method below logs
            // through it.
            _logger.Level = Level.Message;
			_audit = audit;
			_liquidLocalizer = liquidLocalizer;
        }

		/// <summary>
		/// Counts rows that match the optional dynamic filter; with no filter every time schedule
		/// set is counted, and the result is wrapped as Success.
		/// </summary>
		public async Task<StoreResult<int>> CountAsync(string? where = null) {
			_logger.LogString(Level.Message, nameof(where), where);
			
			try {
				var query = _context.TimeScheduleSets.AsNoTracking();
				
				// A null or empty filter leaves the query unfiltered; otherwise the filter names
				// data-object members, which the mapper configuration turns into an entity
				// predicate.
				if (!string.IsNullOrEmpty(where)) {
					query = query.Where<FlexEFCore.TimeScheduleSet, DataObjects.TimeScheduleSet>(_mapper.ConfigurationProvider, where);
				}
				
				var itemCount = await query
					.CountAsync(); // It's OK to ignore the CancellationToken in this case.

				return new StoreResult<int>(StoreOperationResult.Success, itemCount);
			}
			catch (SqlException sqlException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperationDatabase, operation => Localize.Count, exception => sqlException];

				_logger.LogException(persistenceErrorMessage, sqlException);

				return new StoreResult<int>(StoreOperationResult.PersistenceError, persistenceErrorMessage);
			}
			catch (DbException dbException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperation, operation => Localize.Count, exception => dbException];

				_logger.LogException(persistenceErrorMessage, dbException);

				return new StoreResult<int>(StoreOperationResult.PersistenceError, persistenceErrorMessage);
			}
			catch (Exception genericException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperationNonDatabase, operation => Localize.Count, exception => genericException];

				_logger.LogException(persistenceErrorMessage, genericException);

				return new StoreResult<int>(StoreOperationResult.GeneralError, persistenceErrorMessage);
			}
		}

		/// <summary>
		/// Returns a deferred query with no error handling of its own, so database or filter errors
		/// surface where the caller enumerates or materializes it rather than as a StoreResult.
		/// </summary>
		public IQueryable<DataObjects.TimeScheduleSet> GetAll(string? where, string? orderBy) {
			_logger.LogString(Level.Message, nameof(where), where);
			_logger.LogString(Level.Message, nameof(orderBy), orderBy);

			var query = _context.TimeScheduleSets
				.Include(p => p.TimeSchedules)
				.AsNoTracking();

			if (!string.IsNullOrEmpty(where)) {
				query = query.Where<FlexEFCore.TimeScheduleSet, DataObjects.TimeScheduleSet>(_mapper.ConfigurationProvider, where);
			}

			if (!string.IsNullOrEmpty(orderBy)) {
				query = query.OrderBy<FlexEFCore.TimeScheduleSet, DataObjects.TimeScheduleSet>(_mapper.ConfigurationProvider, orderBy);
			}
			else {
				// With no orderBy, results are sorted by SetDescription so callers still get a
				// stable order.
				query = query.OrderBy(p => p.SetDescription);
			}

			// Projection to the data-object type happens last, after filtering and sorting on the
			// entity.
			return query.ProjectTo<DataObjects.TimeScheduleSet>(_mapper.ConfigurationProvider);
		}

		/// <summary>
		/// Finds the single set whose UniqueKey matches, projected to a data object, or reports
		/// DoesNotExist.
		/// </summary>
		public async Task<StoreResult<DataObjects.TimeScheduleSet>> LookupAsync(Guid uniqueKey) {
			_logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

			try {
				var projectedObject = await _context.TimeScheduleSets
					.Include(p => p.TimeSchedules)
					.AsNoTracking()
					.Where(p => p.UniqueKey == uniqueKey)
					.ProjectTo<DataObjects.TimeScheduleSet>(_mapper.ConfigurationProvider)
					.FirstOrDefaultAsync(); // It's fine to exit the method and ignore the CancellationToken in this case.

				// A missing row yields null from FirstOrDefaultAsync; it is returned as
				// DoesNotExist with a localized message naming the record type and key, not as an
				// error.
				if(projectedObject == default) {
					var recordNotFound = _liquidLocalizer[Localize.RecordNotFound, recordType => Localize.TimeScheduleSet, recordId => uniqueKey];

					return new StoreResult<DataObjects.TimeScheduleSet>(StoreOperationResult.DoesNotExist, default(DataObjects.TimeScheduleSet), recordNotFound);
				}

				return new StoreResult<DataObjects.TimeScheduleSet>(StoreOperationResult.Success, projectedObject);
			}
			catch (SqlException sqlException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperationDatabase, operation => Localize.Lookup, exception => sqlException];

				_logger.LogException(persistenceErrorMessage, sqlException);

				return new StoreResult<DataObjects.TimeScheduleSet>(StoreOperationResult.PersistenceError, persistenceErrorMessage);
			}
			catch (DbException dbException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperation, operation => Localize.Lookup, exception => dbException];

				_logger.LogException(persistenceErrorMessage, dbException);

				return new StoreResult<DataObjects.TimeScheduleSet>(StoreOperationResult.PersistenceError, persistenceErrorMessage);
			}
			catch (Exception genericException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperationNonDatabase, operation => Localize.Lookup, exception => genericException];

				_logger.LogException(persistenceErrorMessage, genericException);

				return new StoreResult<DataObjects.TimeScheduleSet>(StoreOperationResult.GeneralError, persistenceErrorMessage);
			}
		}
	}
}
