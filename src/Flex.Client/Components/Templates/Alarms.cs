/*
 * Dashboard widget template for a hardware tree item: it wraps DashboardAlarms and passes it the
 * widget's Parent and the item's key. The DataTemplate attribute places it, at Order 4, among the
 * results DataTemplateAttribute.Find returns for the HardwareTreeItemWidget category.
 */
using Flex.Client.Components.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Templates;

[Authorize]
[DataTemplate(Order = 4, Component = typeof(Alarms), Category = "HardwareTreeItemWidget")]
public class Alarms : Flex.Client.Components.Framework.WidgetItem, ITemplate
{
    [Parameter] public object? DataContext { get; set; }

    public HardwareTreeItem? Data
    {
        get
        {
            return (DataContext as HardwareTreeItem);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DashboardAlarms>(0);
        builder.AddAttribute(1, "Parent", Parent);
        // Any DataContext that is not a HardwareTreeItem sends Guid.Empty.
        builder.AddAttribute(2, "HardwareUniqueKey", (Guid?)(Data?.UniqueKey ?? Guid.Empty));
        builder.CloseComponent();
    }
}
