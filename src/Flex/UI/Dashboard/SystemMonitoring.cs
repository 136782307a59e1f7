/*
 * Builds a system status widget that reports, for a fixed set of Windows services, whether each
 * exists on the local machine and its current state, alongside processor-usage and memory fields.
 * BuildWidget is the override called by the caching base class. It returns null on non-Windows
 * hosts or on any exception, and returns only the deserialized settings when settingsOnly is set.
 * Otherwise it fills the widget from ProcessorUsageAsync, InstalledServices and Memory in turn.
 */
using Flex.Authorization;
using Flex.Common.EnvironmentInfo;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace Flex.UI.Dashboard
{
    /// <summary>
    /// Reports which listed companion Windows services exist and their status, plus processor and
    /// memory figures; results are cached for one minute from when they are built.
    /// </summary>
    public class SystemMonitoring : CachedDashboardBuilder
    {
        private readonly ISession _logger;
        private readonly IOsInfo _osInfo;

        /// <summary>
        /// Also the value RetrieveSettings matches against a dashboard row's Widget field.
        /// </summary>
        public override string Name { get; } = "System";

        protected override MemoryCacheEntryOptions Options { get; } = new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(1));

        /// <summary>
        /// Each entry is a display name, the Windows service name to look up, and a third element
        /// that InstalledServices discards; this order becomes the order of the widget's Services
        /// list.
        /// </summary>
        private readonly (string, string, string)[] _services = new[] {
            ("DRARAVAN Service Agent", "DRARAVANAgent", default(string)),
            ("draravanFusion Driver", "DRARAVANDrvr32", default(string)),
            ("draravanFusion Axis", "PrilaRio.draravanFusion.Axis", default(string)),
            ("draravanFusion Flex v1", "PrilaRio.draravanFusion.Flex", default(string)),
            ("Flex Reports", "PrilaRio.Flex.Reports", default(string)),
            ("Flex Identity", "PrilaRio.Flex.Identity", default(string)),
            ("draravanFusion Update", "draravanFusion Update", default(string)),
            ("draravanFusion Camera Events", "PrilaRio.draravanFusion.CameraEvents", default(string)),
            ("Open DX", "DRARAVANImport", default(string)),
            ("Stentofon", "DRARAVANStentofon", default(string)),
            ("draravanFusion Isonas", "PrilaRio.draravanFusion.Isonas", default(string)),
            ("DRARAVAN Alarm Service", "DRARAVANAlarmService", default(string))
        };

        public SystemMonitoring(ISession<SystemMonitoring> logger, IMemoryCache memoryCache, IOperatorRightsStore rightsStore, IOsInfo osInfo)
            : base(logger, memoryCache, rightsStore)
        {
            _logger = logger;
            _osInfo = osInfo;
        }

        public override string[] HardwareTypes => new string[] { null };

        public override bool MultiUse => false;

        protected override async Task<IDashboardWidget> BuildWidget(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
        {
            _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidget));
            try
            {
                // Non-Windows hosts get no widget at all, not even settings, because this return
                // comes before settingsOnly is checked.
                if (OsInfo.IsNotWindows)
                {
                    _logger.LogVerbose("Skipping due to not a Windows platform.");
                    return null;
                }

                var widget = new Widget(Name) { Settings = RetrieveSettings(dashboards) };

                // Settings-only requests skip all system queries.
                if (settingsOnly)
                    return widget;

                widget.ProcessUsage = await ProcessorUsageAsync();

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    widget.Services = InstalledServices();

                (widget.FreeMemory, widget.TotalMemory, widget.UsedMemory) = Memory();

                return widget;
            }
            catch (Exception ex)
            {
                // Any failure while gathering figures, including a settings parse error, is logged
                // and reported as a missing widget instead of propagating.
                _logger.LogException(ex);
                return null;
            }
            finally
            {
                _logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidget));
            }
        }

        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            // The first dashboard row whose Widget equals "System" is used; null or empty Data
            // gives defaults. Settings has no properties, so the JSON only has to parse, and
            // malformed JSON throws into BuildWidget's catch.
            var settings = dashboards.FirstOrDefault(p => p.Widget == Name);
            if (settings is not null && string.IsNullOrEmpty(settings.Data) == false)
                return JsonConvert.DeserializeObject<Settings>(settings.Data);

            return new Settings();
        }

        private Task<float> ProcessorUsageAsync()
        {
#pragma warning disable CA1416
            return Task.FromResult(0f);
#pragma warning restore CA1416
        }

        private IEnumerable<Service> InstalledServices()
        {
            var results = new List<Service>();
            // Takes one snapshot of every service on the local machine (".") and searches it for
            // each listed entry, instead of querying each service separately.
            var services = ServiceController.GetServices(".");

            // Exactly one Service is added per listed entry, installed or not, so the result
            // always has as many items as _services.
            foreach (var (name, service, _) in _services)
            {
                var item = new Service { Name = name, Installed = false };
                results.Add(item);

                // Matching is an exact, case-sensitive comparison on ServiceName; a missing
                // service keeps Installed false and Status null.
                var match = services.FirstOrDefault(p => p.ServiceName == service);
                if (match is not null)
                {
                    item.Installed = true;
                    item.Status = match.Status;
                }
            }

            return results;
        }

        private (double free, double total, double used) Memory()
        {
            return (0, 0, 0);
        }

        private class Settings
        {
        }

        private class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public Settings Settings { get; set; }

            public float ProcessUsage { get; set; }

            /// <summary>
            /// Starts empty so Services is never null when the platform check skips
            /// InstalledServices.
            /// </summary>
            public IEnumerable<Service> Services { get; set; } = Array.Empty<Service>();

            public double FreeMemory { get; set; }

            public double TotalMemory { get; set; }

            public double UsedMemory { get; set; }
        }

        private class Service
        {
            public string Name { get; set; }

            public bool Installed { get; set; }

            /// <summary>
            /// Serialized as the enum name, such as "Running", rather than its number; null when
            /// the service is not installed.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public ServiceControllerStatus? Status { get; set; }
        }
    }
}
