/*
 * Tree builder contract: an integer Order and BuildTreeAsync, which takes a filter set, a flatten
 * flag, a hardware type, a key, and the raw query collection, and returns HardwareTreeItem values.
 */
using Flex.API.Hubs;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Hardware.Services.Abstractions;

namespace Flex.Hardware.Services.Abstractions
{
    public interface ITreeBuilderService
    {
        int Order { get; }

        Task<IEnumerable<HardwareTreeItem>> BuildTreeAsync(HashSet<string> filter, bool flatten, string hardwareType, Guid uniqueKey, IQueryCollection query);
    }
}
