/*
 * Status store contract: add or update one or many statuses, then query them all or by type,
 * source system, hardware type, or key.
 */
using Flex.Hardware.Interop;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Flex.Hardware.Services.Abstractions
{
    public interface IStatusProvider
    {
        IEnumerable<Status> AddOrUpdate(Status status);

        IEnumerable<Status> AddOrUpdate(Status[] status);

        IEnumerable<Status> GetAll();

        IEnumerable<Status> GetAllByType(string filter);

        /// <summary>
        /// Takes the source system as a plain int rather than the SourceSystem enum.
        /// </summary>
        IEnumerable<Status> GetAllBySourceSystem(int sourceSystem);

        IEnumerable<Status> GetAllByHardwareType(string filter);

        /// <summary>
        /// parentKey is nullable, so a lookup may use the item's own key alone.
        /// </summary>
        IEnumerable<Status> GetByUniqueKey(Guid uniqueKey, Guid? parentKey);
    }
}
