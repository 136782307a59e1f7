/*
 * Renders the recent access events panel for a door item by passing this widget's Parent, the
 * item's unique key and the Isonas source system to DashboardRecentAccess.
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
[DataTemplate("9:Door", 3, Category = "HardwareTreeItemWidget", Component = typeof(RecentEventsIsonas))]
public class RecentEventsIsonas : WidgetItem, ITemplate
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
        builder.AddAttribute(3, "SourceSystem", SourceSystem.Isonas);
        builder.CloseComponent();
    }
}
