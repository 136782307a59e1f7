using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;

namespace Flex.Hardware.Mercury.Stores.Abstraction
{
    /// <summary>
    /// The members of the Mercury monitor point groups.
    /// </summary>
    public interface IMPGDetailStore
    {
        Task<StoreResult<int>> CountAsync(Guid? mpgKey, string where = null);

        IQueryable<MPGDetail> GetAll(Guid? mpgKey, string where, string orderBy);
    }
}
