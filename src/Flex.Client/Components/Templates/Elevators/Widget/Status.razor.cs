/*
 * Shows the live state of one hardware tree item in a dashboard grid tile, with an open or closed
 * door icon and a read-only mode field. The DataTemplate attribute ties it to the
 * HardwareTreeItemWidget category. DataContext must hold the HardwareTreeItem. Status updates
 * arrive through UpdateStatus, which picks the entry with the same Index, stores it in
 * HardwareStatus and requests a re-render. Both render methods read HardwareStatus and fall back
 * to defaults when it is null.
 */
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Flex.Client.Components.Templates.Elevators.Widget;

[Authorize]
[DataTemplate("0:Elevator", 1, Component = typeof(Status), Category = "HardwareTreeItemWidget")]
public class Status : WidgetItem, ITemplate, IHardwareStatus
{
    #region Services
    [Inject]
    private IJSRuntime Runtime { get; set; }

    [Inject]
    private ILogger<Status> Logger { get; set; }
    #endregion

    #region Parameters
    [Parameter]
    public object DataContext { get; set; }
    #endregion

    #region Data
    [Parameter]
    public Flex.Client.DataObjects.Hardware.Status HardwareStatus { get; set; }

    /// <summary>
    /// The HardwareTreeItem that is bound to this object.
    /// </summary>
    public HardwareTreeItem Data => DataContext as HardwareTreeItem;
    #endregion

    #region Rendering
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MuuriGridItem>(0);
        builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
        builder.AddAttribute(2, "Id", "DoorStatusWidget");
        builder.AddAttribute(3, "Title", "Status");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-2");
        // Only an explicit true gives the open icon. A null status, or a null or false value,
        // shows the closed door.
        bool active = HardwareStatus?["active"].WithDefault<bool?>(null) == true;
        if (active)
        {
            builder.AddMarkupContent(9, "<span><i class=\"fad fa-door-open fa-w-20 fa-3x\"></i></span>");
        }
        else
        {
            builder.AddMarkupContent(10, "<span><i class=\"fad fa-door-closed fa-w-20 fa-3x\"></i></span>");
        }
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "col");
        builder.OpenComponent<DxFormLayout>(13);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<DxFormLayoutItem>(15);
            layout.AddAttribute(16, "Caption", "Mode");
            layout.AddAttribute(17, "ColSpanMd", 12);
            // The template ignores its context argument and always draws RenderMode.
            layout.AddAttribute(18, "Template", (RenderFragment<object>)(context => RenderMode));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderMode(RenderTreeBuilder builder)
    {
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "input-icons");

        int mode = HardwareStatus?["mode"].WithDefault<int>(0) ?? 0;
        // Values above 256 carry an override flag, so 259 becomes 3 and reads "Locked (Override)".
        // Exactly 256 is not treated as an override and ends up as "Unknown".
        bool isOverride = mode > 256;
        if (isOverride)
            mode -= 256;
        string text = DoorModeToString(mode) + (isOverride ? " (Override)" : string.Empty);

        builder.OpenElement(21, "span");
        builder.AddAttribute(22, "class", "icon badge badge-pill badge-secondary");
        // The badge shows the mode after the 256 offset is removed, not the raw status value.
        builder.AddContent(23, mode);
        builder.CloseElement();

        builder.OpenComponent<DxTextBox>(24);
        builder.AddAttribute(25, "CssClass", "input-field");
        builder.AddAttribute(26, "ReadOnly", true);
        builder.AddAttribute(27, "Text", text);
        builder.CloseComponent();

        builder.CloseElement();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Check this in the status update for this template we have to do a little more work to set our data
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public override bool UpdateStatus(Flex.Client.DataObjects.Hardware.Status[] status)
    {
        // Data is DataContext cast to HardwareTreeItem, so DataContext must be one before any
        // update arrives.
        var item = status.FirstOrDefault(s => s.Index == this.Data.Index);
        if (item != null)
        {
            HardwareStatus = item;
            // InvokeAsync runs StateHasChanged through the component's dispatcher, so the
            // re-render is queued correctly even when the update comes in off the render context.
            InvokeAsync(this.StateHasChanged);
            // True tells the caller that a matching entry was found and applied. False leaves the
            // widget unchanged.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Converts the Door mode to a string
    /// </summary>
    /// <param name="value"></param>
    private string DoorModeToString(int value)
    {
        // The labels for 1 to 8 match those of the door mode combo box. 0, which RenderMode uses
        // when there is no status, reads "Unknown", as does any other number.
        switch (value)
        {
            case 1:
                return "Disabled";
            case 2:
                return "Unlocked";
            case 3:
                return "Locked";
            case 4:
                return "Facility Code";
            case 5:
                return "Credential Only";
            case 6:
                return "PIN Only";
            case 7:
                return "Credential AND PIN";
            case 8:
                return "Credential OR PIN";
        }
        return "Unknown";
    }
    #endregion
}
