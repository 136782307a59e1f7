/*
 * Renders a grid-tile status widget for a hardware tree item, showing a thumbs-up icon when the
 * item's current status reports online as true and a thumbs-down icon otherwise. The tree item
 * arrives as DataContext, and status arrays passed to UpdateStatus supply the entry whose Index
 * matches it, which becomes HardwareStatus and triggers a re-render.
 */
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Components.Framework;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Flex.Client.Components.Templates.Doors.Widget;

[Authorize, DataTemplate("13:Gateway", 1, Component = typeof(StatusEngageGateway), Category = "HardwareTreeItemWidget")]
public class StatusEngageGateway : WidgetItem, ITemplate, IHardwareStatus
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MuuriGridItem>(0);
        __builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
        __builder.AddAttribute(2, "Id", "DoorStatusWidget");
        __builder.AddAttribute(3, "Title", "Status");
        __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate (RenderTreeBuilder __builder2)
        {
            __builder2.OpenElement(5, "div");
            __builder2.AddAttribute(6, "class", "row");
            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "col-2");
            // A null HardwareStatus short-circuits the whole chain to null, so the thumbs-down
            // branch renders. Any other result that is not exactly true lands there too.
            if (HardwareStatus?["online"].WithDefault<bool?>() == true)
            {
                __builder2.AddMarkupContent(9, "<span><i class=\"fas fa-thumbs-up fa-w-20 fa-3x\"></i></span>");
            }
            else
            {
                __builder2.AddMarkupContent(10, "<span><i class=\"fas fa-thumbs-down fa-w-20 fa-3x\"></i></span>");
            }
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        );
        __builder.CloseComponent();
    }

    [Parameter] public object DataContext { get; set; }

    [Parameter] public DataObjects.Hardware.Status HardwareStatus { get; set; }

    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    /// <summary>
    /// Data.Index is read for each entry, so DataContext must be a HardwareTreeItem by the time
    /// statuses arrive. When no entry matches, it returns false and leaves HardwareStatus as it
    /// was.
    /// </summary>
    public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
    {
        var found = status.FirstOrDefault(s => s.Index == Data.Index);

        if (found == null)
            return false;

        HardwareStatus = found;

        // StateHasChanged goes through InvokeAsync because this method can be called outside the
        // renderer's dispatcher. The task is not awaited, so true is returned before the re-render
        // happens.
        InvokeAsync(StateHasChanged);

        return true;
    }

    [Inject] private IJSRuntime Runtime { get; set; }

    [Inject] private ILogger<Status> Logger { get; set; }
}
