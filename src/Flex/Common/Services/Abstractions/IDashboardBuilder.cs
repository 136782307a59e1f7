using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.EntityFrameworkCore;

namespace Flex.Common.Services.Abstractions
{
    /// <summary>
    /// One kind of dashboard widget, built for the hardware types it names (or any, when MultiUse)
    /// from the operator's saved widget rows.
    /// </summary>
    public interface IDashboardBuilder
    {
        string Name { get; }

        string[] HardwareTypes { get; }

        bool MultiUse { get; }

        Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly);
    }

    /// <summary>
    /// A built widget: its name, its settings and its data, as the client reads them.
    /// </summary>
    public interface IDashboardWidget
    {
        string Name { get; }
    }

    public interface IDashboardBuilderExecutor
    {
        Task<IDashboardWidget> BuildWidgetAsync(string name, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly);

        Task<IEnumerable<IDashboardWidget>> BuildWidgetsAsync(string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly);
    }
}
