using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;

namespace Flex.Hardware.Mercury.Stores.Abstraction
{
    /// <summary>
    /// The Mercury monitor point groups, optionally of one controller, with their trace history.
    /// </summary>
    public interface IMPGStore
    {
        Task<StoreResult<int>> CountAsync(Guid? controllerKey, string where = null);

        IQueryable<MPG> GetAll(Guid? controllerKey, string where, string orderBy);

        Task<StoreResult<MPG>> LookupAsync(Guid uniqueKey);

        IQueryable<Flex.API.DataObjects.TraceHistory> TraceHistory(Guid? mpgKey, string where, string orderBy);
    }
}
