/*
 * Declares event reads and inserts. The writes (InsertDescriptionAsync, InsertGroupAsync and
 * SendEvent) are async and return a StoreResult. The reads return IQueryable, so callers can add
 * filters before the query runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Flex.API.Enumerations;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The events (transactions), their descriptions and groups, and the events sent to a site's driver.
    /// </summary>
    public interface IEventStore
    {
        Task<StoreResult<EventDescription>> InsertDescriptionAsync(EventDescription eventDescription);

        Task<StoreResult> SendEvent(Guid? site, SendEvent source);

        IQueryable<EventDescription> Descriptions(string? where = null, string? orderBy = null);

        IQueryable<EventGroup> Groups(string? where = null, string? orderBy = null);

        Task<StoreResult<EventGroup>> InsertGroupAsync(string description, int icon);

        IQueryable<Event> GetRange(long startId, long finishId);

        IQueryable<Event> GetMostRecent(Guid? uniqueKey, int count = 200);

        /// <summary>
        /// With no arguments this covers ids 1 to 200, returns at most 200 rows and uses
        /// SourceSystem.Mercury; filter, where and orderBy are optional.
        /// </summary>
        IQueryable<Event> Get(long startId = 1, long finishId = 200, EventFilter[]? filter = null, string? where = null, string? orderBy = null, int count = 200, SourceSystem sourceSystem = SourceSystem.Mercury);
    }
}
