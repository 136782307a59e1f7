/*
 * Declares read access to host-based macros, either all of them or those of one type. Both calls
 * are asynchronous and return the list inside a StoreResult.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Liquid;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace Flex.API.Stores.Abstraction
{

    /// <summary>
    /// What the controllers and the other stores ask of the hostbasedmacro store.
    /// </summary>
    public interface IHostBasedMacroStore
    {
        Task<StoreResult<IEnumerable<DataObjects.HostBasedMacro>>> GetAll();

        /// <summary>
        /// The type comes from DataObjects.Enumerations.HostBasedMacroType.
        /// </summary>
        Task<StoreResult<IEnumerable<DataObjects.HostBasedMacro>>> ByType(DataObjects.Enumerations.HostBasedMacroType type);
    }
}
