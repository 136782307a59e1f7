/*
 * Collects, for the current filtering options, the unique keys of the time schedules, controllers,
 * doors, subcontrollers, monitor point groups, inputs, outputs and readers that remain after
 * ApplyFiltering with the operator rights store. Initialize fetches the options once, records
 * whether explicit operator or tenant filtering is on, then fills each public list in turn. The
 * lists stay null until Initialize has finished. Every query runs without change tracking and
 * returns only the UniqueKey column.
 */
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Services.Abstractions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Services
{
    public class TreeBuilderFilteredService : ITreeBuilderFilteredService
    {
        /// <summary>
        /// Holds null until Initialize assigns it; the same holds for each of the other key lists.
        /// </summary>
        public List<Guid> Controllers { get; set; }

        public List<Guid> Doors { get; set; }

        public List<Guid> MonitorPointGroups { get; set; }

        public List<Guid> SubControllers { get; set; }

        public List<Guid> TimeSchedules { get; set; }

        public List<Guid> Inputs { get; set; }

        public List<Guid> Outputs { get; set; }

        public List<Guid> Readers { get; set; }

        /// <summary>
        /// True when either explicit operator filtering or explicit tenant filtering is enabled in
        /// the retrieved options.
        /// </summary>
        public bool ExplicitFilteringEnabled { get; set; }

        /// <summary>
        /// Each Get method returns an unawaited query task over one entity set, filtered through
        /// the shared context and rights store, so it must be awaited before the next query starts
        /// on the same context.
        /// </summary>
        private Task<List<Guid>> GetTimeSchedules(Flex.Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            return _context.TimeSchedules
                .AsNoTracking()
                .ApplyFiltering(_context, _rightsStore, filteringOptions)
                .Select(p => p.UniqueKey).ToListAsync();
        }

        private Task<List<Guid>> GetControllers(Flex.Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            return _context.Controllers
                .AsNoTracking()
                .ApplyFiltering(_context, _rightsStore, filteringOptions)
                .Select(p => p.UniqueKey).ToListAsync();
        }

        private Task<List<Guid>> GetDoors(Flex.Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            return _context.Doors
                .AsNoTracking()
                .ApplyFiltering(_context, _rightsStore, filteringOptions)
                .Select(p => p.UniqueKey).ToListAsync();
        }

        private Task<List<Guid>> GetSubControllers(Flex.Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            return _context.Subcontrollers
                .AsNoTracking()
                .ApplyFiltering(_context, _rightsStore, filteringOptions)
                .Select(p => p.UniqueKey).ToListAsync();
        }

        private Task<List<Guid>> GetMonitorPointGroups(Flex.Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            return _context.MPGs
                .AsNoTracking()
                .ApplyFiltering(_context, _rightsStore, filteringOptions)
                .Select(p => p.UniqueKey).ToListAsync();
        }

        private Task<List<Guid>> GetInputs(Flex.Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            return _context.InputPoints
                .AsNoTracking()
                .ApplyFiltering(_context, _rightsStore, filteringOptions)
                .Select(p => p.UniqueKey).ToListAsync();
        }

        private Task<List<Guid>> GetOutputs(Flex.Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            return _context.OutputPoints
                .AsNoTracking()
                .ApplyFiltering(_context, _rightsStore, filteringOptions)
                .Select(p => p.UniqueKey).ToListAsync();
        }

        private Task<List<Guid>> GetReaders(Flex.Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            return _context.Readers
                .AsNoTracking()
                .ApplyFiltering(_context, _rightsStore, filteringOptions)
                .Select(p => p.UniqueKey).ToListAsync();
        }

        /// <summary>
        /// The same options object is passed to all eight queries, so every list reflects one
        /// snapshot of the filtering settings.
        /// </summary>
        public async Task Initialize()
        {
            var filteringOptions = await _filtering.RetrieveOptionsAsync();

            ExplicitFilteringEnabled = filteringOptions.ExplicitOperatorFiltering || filteringOptions.ExplicitTenantFiltering;

            // The queries are awaited one after another because they share one DbContext, which
            // does not allow concurrent operations; starting them together, for example with
            // Task.WhenAll, would throw.
            TimeSchedules = await GetTimeSchedules(filteringOptions);
            Controllers = await GetControllers(filteringOptions);
            Doors = await GetDoors(filteringOptions);
            SubControllers = await GetSubControllers(filteringOptions);
            MonitorPointGroups = await GetMonitorPointGroups(filteringOptions);
            Inputs = await GetInputs(filteringOptions);
            Outputs = await GetOutputs(filteringOptions);
            Readers = await GetReaders(filteringOptions);
        }

        /// <summary>
        /// The context, the rights store and the filtering source are kept as given and used only
        /// by Initialize and the Get methods.
        /// </summary>
        public TreeBuilderFilteredService(DraravanFusionModel context,
            IOperatorRightsStore rightsStore,
            IFiltering filtering)
        {
            _context = context;
            _rightsStore = rightsStore;
            _filtering = filtering;
        }

        private readonly DraravanFusionModel _context;
        private readonly IOperatorRightsStore _rightsStore;
        private readonly IFiltering _filtering;
    }
}
