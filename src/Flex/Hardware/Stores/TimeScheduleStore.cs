/*
 * Reads time schedules from the database as detached data objects, scoped to the set they belong
 * to. Both CountAsync and GetAll take an optional set key. A non-empty key limits rows to
 * schedules whose TimeScheduleSetRecord has that UniqueKey. A null or empty key limits them to
 * rows whose TimeScheduleSet column is 0. Dynamic filter and sort strings are written against
 * DataObjects.TimeSchedule and mapped to the entity through the AutoMapper configuration.
 * CountAsync and LookupAsync return a StoreResult and turn failures into localized, logged error
 * results; GetAll returns an unexecuted query.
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
using System.Linq;
using System;
using Flex.Common.Stores;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Z.EntityFramework.Plus;
using FlexEFCore = Flex.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Flex.Hardware.Stores
{
    /// <summary>
	/// A <see langword="class" /> representing the DAL for the TimeSchedule table.
	/// </summary>
    public class TimeScheduleStore : ITimeScheduleStore {

		private readonly ISession<TimeScheduleStore>	_logger;
		private readonly DraravanFusionModel					_context;
		private readonly IMapper						_mapper;
		private readonly IMediator						_mediator;
		private readonly IOperatorRightsStore			_operatorRights;
		private readonly ILiquidStringLocalizer			_liquidLocalizer;
		private readonly IFlexAudit						_audit;
		
		public TimeScheduleStore(
            ISession<TimeScheduleStore>	logger,
			DraravanFusionModel				context,
			IMapper						mapper,
			IMediator					mediator,
			IOperatorRightsStore		operatorRights,
			ILiquidStringLocalizer		liquidLocalizer,
			IFlexAudit					audit) {
            _logger = logger;
			_context = context;
			_mapper = mapper;
			_mediator = mediator;
			_operatorRights = operatorRights;
            _logger.Level = Level.Message;
			_audit = audit;
			_liquidLocalizer = liquidLocalizer;
        }

		/// <summary>
		/// Counts schedules in the given set that also match the optional dynamic filter; unlike
		/// GetAll, the dynamic filter is applied before the set restriction, which gives the same
		/// rows because both are plain Where clauses.
		/// </summary>
		public async Task<StoreResult<int>> CountAsync(Guid? timeScheduleSet, string? where = null) {
			_logger.LogGuid(nameof(timeScheduleSet), timeScheduleSet);

			try {
				var query = _context.TimeSchedules.AsNoTracking();
				
				if (!string.IsNullOrEmpty(where)) {
					query = query.Where<FlexEFCore.TimeSchedule, DataObjects.TimeSchedule>(_mapper.ConfigurationProvider, where);
				}
				
				// Guid.Empty is treated exactly like null: passing either counts only rows with
				// TimeScheduleSet equal to 0, never all schedules.
				if (timeScheduleSet != null && timeScheduleSet != Guid.Empty) {
					// The match is on the related set's UniqueKey, not on the TimeScheduleSet
					// column itself.
					query = query
						.Include(p => p.TimeScheduleSetRecord)
						.Where(p => p.TimeScheduleSetRecord.UniqueKey == timeScheduleSet);
				}
				else {
					query = query.Where(p => p.TimeScheduleSet == 0);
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
		/// Builds the deferred query for schedules in one set, including their set record and
		/// intervals. Failures occur only when the caller enumerates it, and nothing here catches
		/// them.
		/// </summary>
		public IQueryable<DataObjects.TimeSchedule> GetAll(Guid? timeScheduleSet, string? where, string? orderBy) {
			_logger.LogGuid(Level.Message, nameof(timeScheduleSet), timeScheduleSet);
			_logger.LogString(Level.Message, nameof(where), where);
			_logger.LogString(Level.Message, nameof(orderBy), orderBy);

			var query = _context.TimeSchedules
				.Include(p => p.TimeScheduleSetRecord)
				.Include(p => p.Intervals)
				.AsNoTracking();
			
			// The same scoping rule as CountAsync applies: a null or empty set key selects only
			// rows whose TimeScheduleSet is 0.
			if (timeScheduleSet != null && timeScheduleSet != Guid.Empty) {
				query = query.Where(p => p.TimeScheduleSetRecord.UniqueKey == timeScheduleSet);
			}
			else {
				query = query.Where(p => p.TimeScheduleSet == 0);
			}
			
			if (!string.IsNullOrEmpty(where)) {
				query = query.Where<FlexEFCore.TimeSchedule, DataObjects.TimeSchedule>(_mapper.ConfigurationProvider, where);
			}

			if (!string.IsNullOrEmpty(orderBy)) {
				query = query.OrderBy<FlexEFCore.TimeSchedule, DataObjects.TimeSchedule>(_mapper.ConfigurationProvider, orderBy);
			}
			else {
				// The default sort is by Description when no orderBy string is given.
				query = query.OrderBy(p => p.Description);
			}

			// Projection to the data-object type is applied after all filtering and ordering on
			// the entity query.
			return query.ProjectTo<DataObjects.TimeSchedule>(_mapper.ConfigurationProvider);
		}

		/// <summary>
		/// Finds one schedule by UniqueKey in any set, since no set scoping is applied here,
		/// together with its set record and intervals.
		/// </summary>
		public async Task<StoreResult<DataObjects.TimeSchedule>> LookupAsync(Guid uniqueKey) {
			_logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

			try {
				var projectedObject = await _context.TimeSchedules
					.Include(p => p.TimeScheduleSetRecord)
					.Include(p => p.Intervals)
					.AsNoTracking()
					.Where(p => p.UniqueKey == uniqueKey)
					.ProjectTo<DataObjects.TimeSchedule>(_mapper.ConfigurationProvider)
					.FirstOrDefaultAsync(); // It's fine to exit the method and ignore the CancellationToken in this case.

				// Not finding the key is a normal DoesNotExist result with a localized message
				// that carries the key, not an error status.
				if(projectedObject == default) {
					var recordNotFound = _liquidLocalizer[Localize.RecordNotFound, recordType => Localize.TimeSchedule, recordId => uniqueKey];

					return new StoreResult<DataObjects.TimeSchedule>(StoreOperationResult.DoesNotExist, default(DataObjects.TimeSchedule), recordNotFound);
				}

				return new StoreResult<DataObjects.TimeSchedule>(StoreOperationResult.Success, projectedObject);
			}
			catch (SqlException sqlException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperationDatabase, operation => Localize.Lookup, exception => sqlException];

				_logger.LogException(persistenceErrorMessage, sqlException);

				return new StoreResult<DataObjects.TimeSchedule>(StoreOperationResult.PersistenceError, persistenceErrorMessage);
			}
			catch (DbException dbException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperation, operation => Localize.Lookup, exception => dbException];

				_logger.LogException(persistenceErrorMessage, dbException);

				return new StoreResult<DataObjects.TimeSchedule>(StoreOperationResult.PersistenceError, persistenceErrorMessage);
			}
			catch (Exception genericException) {
				var persistenceErrorMessage = _liquidLocalizer[Localize.UnableToPerformOperationNonDatabase, operation => Localize.Lookup, exception => genericException];

				_logger.LogException(persistenceErrorMessage, genericException);

				return new StoreResult<DataObjects.TimeSchedule>(StoreOperationResult.GeneralError, persistenceErrorMessage);
			}
		}
	}
}
