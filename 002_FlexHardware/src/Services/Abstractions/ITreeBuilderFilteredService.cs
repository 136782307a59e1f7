using Flex.API.DataObjects.ExtensionMethods;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.ExtensionMethods;
using Flex.Hardware.Services;
using Flex.Hardware.Stores.Abstraction;
using Flex.Mqtt.Abstractions;
using Flex.SignalR.Cache;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Flex.Extensions;
using Flex.Hardware.Interop;
using Flex.Hardware.Services.Abstractions;
using LinqKit;
using Flex.Auxiliary;
using Flex.Common.LinqKitCore;
using System.Linq.Expressions;
using Flex.Common.MicroORM.ExtensionMethods;
using Flex.Common.License;
using Flex.API.Security.Managers;
using Flex.Auxiliary.DataObjects;
using Z.EntityFramework.Plus;
using Flex.API.Stores;
using Flex.Common.DateTimeService;

namespace Flex.Hardware.Services.Abstractions
{
    /// <summary>
    /// Holds the hardware keys a filtered tree build may show, one list per hardware kind.
    /// </summary>
    public interface ITreeBuilderFilteredService
    {
        /// <summary>
        /// Initialize must run before the lists are read, since it fills them.
        /// </summary>
        Task Initialize();

        List<Guid> Controllers { get; set; }

        List<Guid> Doors { get; set; }

        List<Guid> MonitorPointGroups { get; set; }

        List<Guid> SubControllers { get; set; }

        List<Guid> TimeSchedules { get; set; }

        List<Guid> Inputs { get; set; }

        List<Guid> Outputs { get; set; }

        List<Guid> Readers { get; set; }

        /// <summary>
        /// Tells whether explicit filtering applies to the lists below.
        /// </summary>
        bool ExplicitFilteringEnabled { get; set; }
    }
}
