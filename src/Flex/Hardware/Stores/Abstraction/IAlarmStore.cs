/*
 * Declares alarm lookups and four operator actions, each of which takes an alarm number plus
 * dispatch text and returns a StoreResult of bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.Stores;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The pending alarms and the operator's answers to them.
    /// </summary>
    public interface IAlarmStore
    {
        Task<StoreResult<DataObjects.Alarm>> GetAsync(int uniqueId);

        /// <summary>
        /// Unlike GetAsync, this returns a bare sequence rather than a StoreResult, and count
        /// defaults to 200.
        /// </summary>
        Task<IEnumerable<DataObjects.Alarm>> GetAllAsync(Guid? uniqueKey, int count = 200);

        Task<StoreResult<bool>> AcknowledgeAsync(int alarmId, string dispatchText);

        Task<StoreResult<bool>> ClearAllAsync(int alarmId, string dispatchText);

        Task<StoreResult<bool>> ClearAsync(int alarmId, string dispatchText);

        Task<StoreResult<bool>> DismissAsync(int alarmId, string dispatchText);
    }
}
