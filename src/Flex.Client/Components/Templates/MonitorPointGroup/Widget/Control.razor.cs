/*
 * Renders a dashboard widget of large buttons that change the mode of a hardware tree item. The
 * set of buttons depends on whether the item's type names a secured area. The component is
 * registered through DataTemplate for both monitor point groups and secured areas. Clicking a
 * button posts the camel-cased mode name to the monitor point group mode endpoint for the item's
 * unique key, then shows a toast with the outcome. Rendering and posting both read Data, so
 * DataContext must hold a HardwareTreeItem before the first render.
 */
using System.Net.Http;
using System.Threading.Tasks;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.Services.Abstractions;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Templates.MonitorPointGroup.Widget;


[Authorize]
[DataTemplate("0:MonitorPointGroup", 2, Component = typeof(Control), Category = "HardwareTreeItemWidget")]
[DataTemplate("0:SecuredArea", 2, Component = typeof(Control), Category = "HardwareTreeItemWidget")]
public class Control : WidgetItem, ITemplate
{
    [Parameter] public object DataContext { get; set; }

    /// <summary>
    /// Evaluates to null when DataContext is not a HardwareTreeItem, and neither BuildRenderTree
    /// nor ChangeMonitorPointGroupMode checks for that.
    /// </summary>
    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    #region Layout

    /// <summary>
    /// Each tuple pairs the mode sent to the server with its button caption, and the array order is
    /// the on-screen button order.
    /// </summary>
    private static readonly (ControlMPG Mode, string Text)[] SecuredAreaModes =
    {
        (ControlMPG.SecuredAreaArm, "Arm"),
        (ControlMPG.SecuredAreaDisarm, "Disarm"),
        (ControlMPG.SecuredAreaConditionallyArm, "Conditionally Arm"),
    };

    private static readonly (ControlMPG Mode, string Text)[] MonitorPointGroupModes =
    {
        (ControlMPG.Access, "Access"),
        (ControlMPG.Arm, "Arm"),
        (ControlMPG.Disarm, "Disarm"),
        (ControlMPG.ForceArm, "Force Arm"),
        (ControlMPG.StandardArm, "Standard Arm"),
        (ControlMPG.OverrideArm, "Override Arm"),
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MuuriGridItem>(0);
        builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
        builder.AddAttribute(2, "Id", "MonitorPointGroupControlWidget");
        builder.AddAttribute(3, "Title", "Control");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            // Any type string containing "SecuredArea" as a substring gets the three secured-area
            // modes, and every other type gets the six monitor point group modes.
            var modes = Data.Type.Contains("SecuredArea") ? SecuredAreaModes : MonitorPointGroupModes;

            content.OpenComponent<DxFormLayout>(5);
            content.AddAttribute(6, "CaptionPosition", CaptionPosition.Vertical);
            content.AddAttribute(7, "ChildContent", (RenderFragment)(layout =>
            {
                foreach (var (mode, text) in modes)
                {
                    layout.OpenComponent<DxFormLayoutItem>(8);
                    layout.AddAttribute(9, "ColSpanMd", 6);
                    layout.AddAttribute(10, "Template", ModeButton(mode, text));
                    layout.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The template ignores its context argument, and the closure captures mode and text so each
    /// button posts its own mode.
    /// </summary>
    private RenderFragment<object> ModeButton(ControlMPG mode, string text) => _ => button =>
    {
        button.OpenComponent<BlazorStrap.BSButton>(0);
        button.AddAttribute(1, "Size", BlazorStrap.Size.Large);
        button.AddAttribute(2, "Color", BlazorStrap.Color.Secondary);
        button.AddAttribute(3, "Class", "mt-2 btn-block");
        // Passing this as the receiver makes Blazor re-render this component once the handler's
        // task completes.
        button.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeMonitorPointGroupMode(mode)));
        button.AddAttribute(5, "ChildContent", (RenderFragment)(label => label.AddContent(0, text)));
        button.CloseComponent();
    };
    #endregion

    #region Action Methods

    private async Task ChangeMonitorPointGroupMode(ControlMPG mode)
    {
        var path = $"/api/v2/hardware/monitorpointgroup/{Data.UniqueKey}/mode";

        // Camelize turns a name like ForceArm into "forceArm", which becomes the request body.
        var result = await HttpClient.PostJSendAsync(path, mode.ToString().Camelize() ?? "");

        // Only the JSend status decides which toast is shown, and a failure shows the server's
        // message under a generic title.
        if (result.IsSuccess())
        {
            Mixins.DisplayToast($"Monitor Point Group mode changed successfully", null, SweetAlertIcon.Success);
        }
        else
        {
            Mixins.DisplayToast("Oops...", $"Something went wrong\r\n {result.Message}", SweetAlertIcon.Warning);
        }
    }
    #endregion

    #region Injections

    [Inject] private IAlertMixins Mixins { get; set; }
    [Inject] private HttpClient HttpClient { get; set; }
    [Inject] private ILogger<Control> Logger { get; set; }
    #endregion
}
