/*
 * Reads and writes event data: event descriptions and groups, the transaction history of events,
 * and events sent to a site driver over MQTT. The read methods build deferred, untracked queries.
 * Optional dynamic where and orderBy strings are translated through the AutoMapper configuration,
 * and results are projected into data objects. The two insert methods allocate the next numeric
 * key themselves and turn database errors into localized StoreResult failures. Transaction queries
 * pass through ApplyFiltering with the caller's profile name, and their row counts are capped by
 * MaxEventCount.
 */
using System.Data.Common;
using System.Linq.DynamicLinq;
using AutoMapper.QueryableExtensions;
using Flex.API.Extensions;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Services.Abstractions;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Mqtt;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;
using AutoMapper;
using Flex.API.Enumerations;
using Flex.Authorization;
using Gurock.SmartInspect;
using LinqKit;
using EventDescription = Flex.Hardware.DataObjects.EventDescription;
using EventGroup = Flex.EntityFrameworkCore.EventGroup;

namespace Flex.Hardware.Stores
{
	public class EventStore : IEventStore
	{
		/// <summary>
		/// Upper bound on rows from GetRange, GetMostRecent and Get; larger requested counts are
		/// clamped down to it.
		/// </summary>
		private const int MaxEventCount = 200;

		private readonly IMapper _mapper;
		private readonly DraravanFusionModel _context;
		private readonly ISession<EventStore> _logger;
		private readonly ILiquidStringLocalizer _liquidLocalizer;
		private readonly IOperatorRightsStore _rightsStore;
		private readonly IFiltering _filtering;
		private readonly ITreeBuilderFilteredService _filteredService;
		private readonly IManagedMqttClient _client;

		public EventStore(ISession<EventStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore rightsStore, IFiltering filtering, ITreeBuilderFilteredService filteredService, IManagedMqttClient client)
		{
			_mapper = mapper;
			_logger = logger;
			_context = context;
			_liquidLocalizer = liquidLocalizer;
			_rightsStore = rightsStore;
			_filtering = filtering;
			_filteredService = filteredService;
			_client = client;
		}

		/// <summary>
		/// Combines the ID range and event-filter conditions with And. A negative sinceId adds no
		/// lower bound, so a range of (5, 0) gives just TransID &gt;= 5.
		/// </summary>
		private System.Linq.Expressions.Expression<Func<FlexV2Transaction, bool>> EventPredicateBuilder(long sinceId, long maxId, EventFilter[] filter)
		{
			var predicate = PredicateBuilder.New<FlexV2Transaction>();
			
			//1. Build the object level filters.
			if (sinceId >= 0)
				predicate.And(q => q.TransID >= sinceId);

			// A maxId of 0 or below leaves the range open at the top.
			if (maxId > 0)
				predicate.And(q => q.TransID <= maxId);

			if (filter is not null && filter.Length > 0)
			{
				// This query is not run here: it is composed into the predicate and runs as part
				// of the transaction query. It picks the EventTypeIndex values of descriptions
				// whose index is in filter.GroupIDs().
				var eventIds = _context.EventDescriptions
							.Where(q => filter.GroupIDs().Contains(q.EventTypeIndex))
							.Select(q => (int?)q.EventTypeIndex);
				predicate.And(q => eventIds.Contains(q.EventTypeIndex));
			}

			return predicate;
		}

		public async Task<StoreResult<EventDescription>> InsertDescriptionAsync(EventDescription eventDescription)
		{
			_logger.LogObject(Level.Verbose, nameof(eventDescription), eventDescription);

			try
			{
				// The nullable cast makes Max return null on an empty table instead of throwing,
				// and null becomes 0.
				var nextId = _context.EventDescriptions
					            .AsNoTracking()
					            .Max(p => (int?)p.EventTypeIndex) ?? 0;

				// IDs start at 100: an empty table or a maximum of 57 gives 100, and a maximum of
				// 150 gives 151.
				nextId = nextId < 100 ? 100 : ++nextId;
				// The new ID is written onto the caller's object before saving, so it stays set
				// there even if the save fails.
				eventDescription.UniqueId = nextId;

				var record = _mapper.Map<Flex.EntityFrameworkCore.EventDescription>(eventDescription);
				_context.EventDescriptions.Add(record);
				await _context.SaveChangesAsync();

				// Mapped back from the saved entity, so the result reflects the row as stored.
				var result = _mapper.Map<DataObjects.EventDescription>(record);
				return new StoreResult<EventDescription>(StoreOperationResult.Success, result);
			}
			catch (DbUpdateException dbe)
			{
				// Only this handler passes the innermost exception's message text; the others pass
				// the exception object.
				var error = dbe.GetBaseException().Message;
				var liquidError =
					_liquidLocalizer[
						Localization.Localize.ServerError_DatabaseUpdateError,
						operation => Localize.ServerModel_Operation_Save,
						exception => error,
						param => new
						{
							eventDescription
						}];

				
				_logger.LogException(liquidError, dbe);
				return new StoreResult<EventDescription>(StoreOperationResult.Failure, liquidError);
			}
			catch (SqlException sqlE)
			{
				// SqlException derives from DbException, so this handler has to stay ahead of the
				// DbException one to be reached.
				var liquidError = _liquidLocalizer[
										Localization.Localize.ServerError_SqlExceptionError,
										operation => Localize.ServerModel_Operation_Save,
										exception => sqlE,
										param => new
										{
											eventDescription
										}];

				_logger.LogException(liquidError, sqlE);
				return new StoreResult<EventDescription>(StoreOperationResult.Failure, liquidError);
			}
			catch (DbException dbE)
			{
				var liquidError = _liquidLocalizer[
										Localization.Localize.ServerError_DataOperationError,
										operation => Localize.ServerModel_Operation_Save,
										exception => dbE,
										param => new
										{
											eventDescription
										}];

				//Log the error
				_logger.LogException(liquidError, dbE);

				return new StoreResult<EventDescription>(StoreOperationResult.Failure, liquidError);

			}
			catch (Exception e)
			{
				var liquidError = _liquidLocalizer[
										Localization.Localize.ServerError_GeneralError,
										operation => Localize.ServerModel_Operation_Save,
										exception => e,
										param => new
										{
											eventDescription
										}];

				//Log the error
				_logger.LogException(liquidError, e);

				// Unexpected exceptions report Error, while the database-related handlers above
				// report Failure.
				return new StoreResult<EventDescription>(StoreOperationResult.Error, liquidError);			
			}
		}

		public async Task<StoreResult> SendEvent(Guid? site, SendEvent source)
		{
			// With no site given, the first driver by Site among those whose SiteEnabled flag is
			// true is used. If there is none, the event is not sent and NotFound is returned.
			if (site is null || site == Guid.Empty)
			{
				var driver = await _context.SiteDrivers
					.Where(p => p.SiteEnabled)
					.OrderBy(p => p.Site)
					.FirstOrDefaultAsync();

				if (driver is null)
				{
					var liquidError = _liquidLocalizer[
						Localization.Localize.ServerError_NoSiteSpecifiedAndNoEnabledSite,
						recordType => Localize.RelayRecord_SiteRecord_Title];

					return new StoreResult(
						StoreOperationResult.NotFound,
						liquidError);
				}

				// The chosen driver's UniqueKey becomes the target site, so site.Value is non-null
				// when the message is enqueued.
				site = driver.UniqueKey;
			}

			// The mapped message is the baseline; the lookups below overwrite individual fields
			// only when the stored record has a value.
			var target = _mapper.Map<InteropSendEvent>(source);

			// An unknown CredentialKey finds no record and leaves the mapped values unchanged.
			if (source.CredentialKey != null)
			{
				var record = await _context.Keycards
					.Where(p => p.UniqueKey == source.CredentialKey)
					.Include(p => p.Personnel)
					.FirstOrDefaultAsync();

				if (record is not null)
				{
					// An empty CardNumber on the keycard keeps whatever LargeCard came from the
					// source.
					if (!string.IsNullOrEmpty(record.CardNumber))
						target.LargeCard = record.CardNumber;

					if (record.KeyNumber.HasValue)
						target.CardNumber = record.KeyNumber;

					if (record.FacilityCode.HasValue)
						target.FacilityCode = record.FacilityCode;

					if (record.Personnel is not null)
					{
						target.UserId = record.Personnel.UserID;
					}
				}
			}

			// Runs after the keycard lookup, so a found cardholder's UserID replaces one taken
			// from the keycard's Personnel.
			if (source.CardholderKey != null)
			{
				var record = await _context.Personnels
					.Where(p => p.UniqueKey == source.CardholderKey)
					.Include(p => p.Keycards)
					.FirstOrDefaultAsync();

				if (record is not null)
				{
					target.UserId = record.UserID;

					// Names from the stored cardholder only fill gaps; names supplied by the
					// caller are kept.
					if (string.IsNullOrEmpty(target.FirstName))
						target.FirstName = record.FirstName;

					if (string.IsNullOrEmpty(target.LastName))
						target.LastName = record.LastName;
				}
			}

			// The calling client's ID decides the SystemId stamped on the message.
			var clientId = _rightsStore.ClientId;

			/* Workaround fix for client supplied system value */
			if (new string[]
				{
					"flex:client",
					"flex.draravan.web",
					"flex.companion.desktop",
					"flex.draravan.mobile",
					"flex.draravan.blazor"
				}.Contains(clientId))
			{
				target.SystemId = 4;
			}
			else
			{
				var system = await _context.FlexV2Clients
					.Where(p => p.ClientId == clientId)
					.FirstOrDefaultAsync();

				// A client with no FlexV2Clients row gets the same SystemId as the listed clients.
				target.SystemId = system?.SystemId ?? 4;
			}

			// Success only means the message was queued on the managed MQTT client, not that the
			// driver received it.
			await _client.EnqueueAsync(builder =>
				builder.SendDriverMessage(site.Value, target));

			return new StoreResult(
				StoreOperationResult.Success);
		}

		/// <summary>
		/// The where and orderBy strings are written against EventDescription data-object members
		/// and translated to entity members through the mapper configuration. With no orderBy, rows
		/// come back in ascending EventTypeIndex order.
		/// </summary>
		public IQueryable<EventDescription> Descriptions(string? where = null, string? orderBy = null)
		{
			_logger.LogString(Level.Verbose, nameof(where), where);
			_logger.LogString(Level.Verbose, nameof(orderBy), orderBy);

			var records = _context.EventDescriptions.AsNoTracking();
			if (!string.IsNullOrEmpty(where))
			{
				records = records.Where<Flex.EntityFrameworkCore.EventDescription, EventDescription>(
					_mapper.ConfigurationProvider,
					where);
			}

			records = !string.IsNullOrEmpty(orderBy) 
				? records.OrderBy<Flex.EntityFrameworkCore.EventDescription, EventDescription>(_mapper.ConfigurationProvider, orderBy) 
				: records.OrderBy(q => q.EventTypeIndex);

			return records
				.ProjectTo<EventDescription>(_mapper.ConfigurationProvider);
		}

		/// <summary>
		/// Works like Descriptions, except that with no orderBy the newest group numbers come first
		/// (descending Group).
		/// </summary>
		public IQueryable<DataObjects.EventGroup> Groups(string? where = null, string? orderBy = null)
		{
			_logger.LogString(Level.Verbose, nameof(where), where);
			_logger.LogString(Level.Verbose, nameof(orderBy), orderBy);

			var records = _context.EventGroups.AsNoTracking();
			if (!string.IsNullOrEmpty(where))
			{
				records = records.Where<EventGroup, DataObjects.EventGroup>(
					_mapper.ConfigurationProvider,
					where);
			}

			records = !string.IsNullOrEmpty(orderBy) 
				? records.OrderBy<EventGroup, DataObjects.EventGroup>(_mapper.ConfigurationProvider, orderBy) 
				: records.OrderByDescending(q => q.Group);

			return records
				.ProjectTo<DataObjects.EventGroup>(_mapper.ConfigurationProvider);
		}

		public async Task<StoreResult<DataObjects.EventGroup>> InsertGroupAsync(string description, int icon)
		{
			_logger.LogString(Level.Verbose, nameof(description), description);
			_logger.LogInt(Level.Verbose, nameof(icon), icon);

			try
			{
				// Uses the same scheme as descriptions: with existing groups 100 and 101, the new
				// group gets 102.
				var nextId = _context.EventGroups.Max(p => (int?)p.Group) ?? 0;
				nextId = nextId < 100 ? 100 : ++nextId;

				var record = new EventGroup
				{
					Group = nextId,
					GroupDescription = description,
					IconUsed = icon
				};

				_context.EventGroups.Add(record);
				await _context.SaveChangesAsync();

				var result = _mapper.Map<DataObjects.EventGroup>(record);
				return new StoreResult<DataObjects.EventGroup>(StoreOperationResult.Success, result);
			}
			catch (DbUpdateException dbe)
			{
				var error = dbe.GetBaseException().Message;
				var liquidError =
					_liquidLocalizer[
						Localization.Localize.ServerError_DatabaseUpdateError,
						operation => Localize.ServerModel_Operation_Save,
						exception => error,
						param => new
						{
							description,
							icon
						 }];
				
				_logger.LogException(liquidError, dbe);
				return new StoreResult<DataObjects.EventGroup>(StoreOperationResult.Failure, liquidError);
			}
			catch (SqlException sqlE)
			{
				var liquidError = _liquidLocalizer[
									Localization.Localize.ServerError_SqlExceptionError,
									operation => Localize.ServerModel_Operation_Save,
									exception => sqlE,
									param => new
									{
										description,
										icon
									}];
				
				_logger.LogException(liquidError, sqlE);
				return new StoreResult<DataObjects.EventGroup>(StoreOperationResult.Failure, liquidError);
			}
			catch (DbException dbE)
			{
				var liquidError = _liquidLocalizer[
									Localization.Localize.ServerError_DataOperationError,
									operation => Localize.ServerModel_Operation_Save,
									exception => dbE,
									param => new
									{
										description,
										icon
									}];
				
				_logger.LogException(liquidError, dbE);
				return new StoreResult<DataObjects.EventGroup>(StoreOperationResult.Failure, liquidError);

			}
			catch (Exception e)
			{
				var liquidError = _liquidLocalizer[
										Localization.Localize.ServerError_GeneralError,
										operation => Localize.ServerModel_Operation_Save,
										exception => e,
										param => new
										{
											description,
											icon
										}];
				
				_logger.LogException(liquidError, e);
				return new StoreResult<DataObjects.EventGroup>(StoreOperationResult.Error, liquidError);			}
		}

		/// <summary>
		/// The range goes through EventPredicateBuilder with no event filter, so a negative startId
		/// or a finishId of 0 or below drops that bound.
		/// </summary>
		public IQueryable<DataObjects.Event> GetRange(long startId, long finishId)
		{
			_logger.LogLong(Level.Verbose, nameof(startId), startId);
			_logger.LogLong(Level.Verbose, nameof(finishId), finishId);

			var validValues = _filtering.RetrieveOptionsAsync().GetAwaiter().GetResult();

			// Blocks until the filtered service is initialized, before the query that hands it to
			// ApplyFiltering is built.
			_filteredService.Initialize().GetAwaiter().GetResult();

			// Ordering by descending TransID before Take returns the 200 highest IDs in the range,
			// not the lowest.
			var query = _context.FlexV2Transactions
				            .AsNoTracking()
				            .Where(EventPredicateBuilder(startId, finishId, null))
							.ApplyFiltering(_filteredService, _rightsStore.ProfileName)
				            .OrderByDescending(q => q.TransID)
				            .Take(MaxEventCount);

			return query.ProjectTo<DataObjects.Event>(_mapper.ConfigurationProvider);

		}

		public IQueryable<DataObjects.Event> GetMostRecent(Guid? uniqueKey, int count = MaxEventCount)
		{
			_logger.LogInt(Level.Verbose, nameof(count), count);

			// Clamps the count: 500 becomes 200, 0 or -5 becomes 20, and 50 stays 50.
			count = count > MaxEventCount ? MaxEventCount : count <= 0 ? 20 : count;

			var validValues = _filtering.RetrieveOptionsAsync().GetAwaiter().GetResult();

			_filteredService.Initialize().GetAwaiter().GetResult();

			// With a key, only transactions whose HdwUniqueKey matches are returned. Without one,
			// the newest transactions across all hardware are returned.
			var query = uniqueKey is not null ? _context.FlexV2Transactions
				            .AsNoTracking()
				            .Where(p => p.HdwUniqueKey == uniqueKey)
							.ApplyFiltering(_filteredService, _rightsStore.ProfileName)
				            .OrderByDescending(q => q.TransID)
				            .Take(count) :
				            _context.FlexV2Transactions
					            .AsNoTracking()
								.ApplyFiltering(_filteredService, _rightsStore.ProfileName)
					            .OrderByDescending(q => q.TransID)
					            .Take(count);

			return query.ProjectTo<DataObjects.Event>(_mapper.ConfigurationProvider);
		}

		/// <summary>
		/// With the defaults, the range is TransIDs 1 to 200, unfiltered, newest first, up to 200
		/// rows, for the Mercury source system.
		/// </summary>
		public IQueryable<DataObjects.Event> Get(long startId = 1, long finishId = 200, EventFilter[]? filter = null, string? where = null, string? orderBy = null, int count = 200, SourceSystem sourceSystem = SourceSystem.Mercury)
		{
			_logger.LogLong(Level.Verbose, nameof(startId), startId);
			_logger.LogLong(Level.Verbose, nameof(finishId), finishId);
			_logger.LogObject(Level.Verbose, nameof(filter), filter);
			_logger.LogString(Level.Verbose, nameof(where), where);
			_logger.LogString(Level.Verbose, nameof(orderBy), orderBy);
			_logger.LogInt(Level.Verbose, nameof(count), count);
			_logger.LogString(Level.Verbose, nameof(sourceSystem), sourceSystem.ToString());

			// Uses the same clamp as GetMostRecent, so the count stays between 1 and 200.
			count = count > MaxEventCount ? MaxEventCount : count <= 0 ? 20 : count;

			var validValues = _filtering.RetrieveOptions();

			_filteredService.Initialize().GetAwaiter().GetResult();

			// Unlike GetRange and GetMostRecent, this method passes sourceSystem through to
			// ApplyFiltering.
			var query = _context.FlexV2Transactions
				            .AsNoTracking()
				            .Where(EventPredicateBuilder(startId, finishId, filter))
							.ApplyFiltering(_filteredService, _rightsStore.ProfileName, sourceSystem);

			// The dynamic where is applied on top of the ID range, event filter and access
			// filtering. It is written against Event data-object members.
			if (!string.IsNullOrEmpty(where))
			{
				query = query.Where<FlexV2Transaction, DataObjects.Event>(
					_mapper.ConfigurationProvider,
					where);
			}

			// A caller-supplied orderBy replaces the default descending TransID order entirely.
			query = !string.IsNullOrEmpty(orderBy) 
				? query.OrderBy<FlexV2Transaction, DataObjects.Event>(_mapper.ConfigurationProvider, orderBy) 
				: query.OrderByDescending(q => q.TransID);

			// Take comes after ordering, so count selects the first rows in whichever order was
			// chosen. For example, an ascending orderBy returns the oldest matching events.
			query = query.Take(count);

			return query
				.ProjectTo<DataObjects.Event>(_mapper.ConfigurationProvider);
		}
	}
}
