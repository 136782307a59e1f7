/*
 * Renders the recent access events panel for door and elevator items, which are registered under
 * two template keys, by passing Parent, the item's unique key and the Mercury source system to
 * DashboardRecentAccess.
 */
using Flex.Client.Components.Dashboard.Widgets;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Templates.Doors.Widget;

[Authorize]
[DataTemplate("0:Door", 3, Category = "HardwareTreeItemWidget", Component = typeof(RecentEvents))]
[DataTemplate("0:Elevator", 3, Category = "HardwareTreeItemWidget", Component = typeof(RecentEvents))]
public class RecentEvents : WidgetItem, ITemplate
{
    [Parameter]
    public object DataContext { get; set; }

    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DashboardRecentAccess>(0);
        builder.AddAttribute(1, "Parent", Parent);
        // Guid.Empty is passed when DataContext is not a HardwareTreeItem, so this parameter is
        // never null here.
        builder.AddAttribute(2, "HardwareUniqueKey", (Guid?)(Data?.UniqueKey ?? Guid.Empty));
        builder.AddAttribute(3, "SourceSystem", SourceSystem.Mercury);
        builder.CloseComponent();
    }
}
