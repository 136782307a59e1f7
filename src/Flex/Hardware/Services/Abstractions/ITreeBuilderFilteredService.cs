/*
 * Holds, for one tree build, lists of GUID keys per hardware kind (controllers, doors, monitor
 * point groups, subcontrollers, time schedules, inputs, outputs and readers) plus an
 * ExplicitFilteringEnabled flag. Initialize is its only method and is asynchronous.
 */
using Flex.EntityFrameworkCore;
using Flex.Hardware.Services;
using Flex.Hardware.Stores.Abstraction;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Flex.Hardware.Interop;
using Flex.Hardware.Services.Abstractions;
using LinqKit;
using System.Linq.Expressions;
using Flex.Common.License;
using Z.EntityFramework.Plus;
using Flex.API.Stores;

namespace Flex.Hardware.Services.Abstractions
{
    public interface ITreeBuilderFilteredService
    {
        Task Initialize();

        /// <summary>
        /// Each list has a public setter, so any holder of the service can replace it outright, not
        /// just read it.
        /// </summary>
        List<Guid> Controllers { get; set; }

        List<Guid> Doors { get; set; }

        List<Guid> MonitorPointGroups { get; set; }

        List<Guid> SubControllers { get; set; }

        List<Guid> TimeSchedules { get; set; }

        List<Guid> Inputs { get; set; }

        List<Guid> Outputs { get; set; }

        List<Guid> Readers { get; set; }

        /// <summary>
        /// Kept as a separate flag beside the lists rather than derived from them.
        /// </summary>
        bool ExplicitFilteringEnabled { get; set; }
    }
}
