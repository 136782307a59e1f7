/*
 * Displays a time schedule's state in a grid card: a lightbulb icon showing whether it is active,
 * next to three read-only fields for the "active", "scanOverride" and "scanState" entries. Nothing
 * is fetched here. UpdateStatus picks the pushed status entry whose Index matches the bound tree
 * item, stores it in HardwareStatus and schedules a re-render. Until a matching entry arrives,
 * HardwareStatus is null, the icon shows the slashed bulb and every field reads "Unknown".
 */
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Microsoft.AspNetCore.Authorization;
using Newtonsoft.Json.Linq;

namespace Flex.Client.Components.Templates.TimeSchedules.Widget
{
    /// <summary>
    /// Registered under the "0:TimeSchedule" key in the HardwareTreeItemWidget category, and
    /// restricted to authorized users.
    /// </summary>
    [Authorize]
    [DataTemplate("0:TimeSchedule", 1, Component = typeof(Status), Category = "HardwareTreeItemWidget")]
    public class Status : WidgetItem, ITemplate, IHardwareStatus
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MuuriGridItem>(0);
            __builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            __builder.AddAttribute(2, "Id", "TimeScheduleStatusWidget");
            __builder.AddAttribute(3, "Title", "Status");
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
                __builder2.OpenElement(5, "div");
                __builder2.AddAttribute(6, "class", "row");
                __builder2.OpenElement(7, "div");
                __builder2.AddAttribute(8, "class", "col-2");
                // There are three icon cases. With no status the icon is an uncoloured slashed
                // bulb. A status whose "active" entry, read through WithDefault(false), is not
                // true gives a red bulb, and true gives a green lit bulb.
                if (HardwareStatus is not null)
                {
                    if (!HardwareStatus["active"].WithDefault(false))
                {
                    __builder2.AddMarkupContent(9, "<span><i class=\"fad fa-lightbulb fa-w-20 fa-3x text-danger\"></i></span>");
                }
                else
                {
                    __builder2.AddMarkupContent(10, "<span><i class=\"fad fa-lightbulb-on fa-w-20 fa-3x text-success\"></i></span>");
                }
                }
                else
                {
                    __builder2.AddMarkupContent(11, "<span><i class=\"fad fa-lightbulb-slash fa-w-20 fa-3x\"></i></span>");
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(12, "\r\n\r\n        ");
                __builder2.OpenElement(13, "div");
                __builder2.AddAttribute(14, "class", "col");
                // Every item in this layout is a read-only text box, so the shown values change
                // only when UpdateStatus supplies a new status.
                __builder2.OpenComponent<DevExpress.Blazor.DxFormLayout>(15);
                __builder2.AddAttribute(16, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                    __builder3.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(17);
                    __builder3.AddAttribute(18, "Caption", "Active");
                    __builder3.AddAttribute(19, "ColSpanMd", 12);
                    __builder3.AddAttribute(20, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)(context => __builder4 => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxTextBox>(21);
                        __builder4.AddAttribute(22, "ReadOnly", true);
                        // The text is chosen in two steps: a null status gives "Unknown",
                        // otherwise the "active" entry maps to "Yes" or "No". For example, a
                        // status with active true shows "Yes".
                        __builder4.AddAttribute(23, "Text", HardwareStatus is null ? "Unknown": HardwareStatus["active"].WithDefault(false) ? "Yes" : "No");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(24, "\r\n\r\n                ");
                    __builder3.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(25);
                    __builder3.AddAttribute(26, "Caption", "Override");
                    __builder3.AddAttribute(27, "ColSpanMd", 12);
                    __builder3.AddAttribute(28, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)(context => __builder4 => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxTextBox>(29);
                        __builder4.AddAttribute(30, "ReadOnly", true);
                        // Same mapping as the Active field, applied to the "scanOverride" entry.
                        __builder4.AddAttribute(31, "Text", HardwareStatus is null ? "Unknown": HardwareStatus["scanOverride"].WithDefault(false) ? "Yes" : "No");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(32, "\r\n\r\n                ");
                    __builder3.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(33);
                    __builder3.AddAttribute(34, "Caption", "Scanning");
                    __builder3.AddAttribute(35, "ColSpanMd", 12);
                    __builder3.AddAttribute(36, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)(context => __builder4 => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxTextBox>(37);
                        __builder4.AddAttribute(38, "ReadOnly", true);
                        // The "scanState" entry is also read as a bool through WithDefault(false),
                        // so this field can only show "Yes", "No" or, without a status, "Unknown".
                        __builder4.AddAttribute(39, "Text", HardwareStatus is null ? "Unknown": HardwareStatus["scanState"].WithDefault(false) ? "Yes" : "No");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Parameter] public object DataContext { get; set; }

        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Parameter] public Flex.Client.DataObjects.Hardware.Status HardwareStatus { get; set; }

        /// <inheritdoc/>
        public HardwareTreeItem? Data => DataContext as HardwareTreeItem;

        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Inject] private Microsoft.JSInterop.IJSRuntime Runtime { get; set; }
        [Microsoft.AspNetCore.Components.Inject] private Microsoft.Extensions.Logging.ILogger<Status> Logger { get; set; }

        /// <summary>
        /// Adopts the first status whose Index equals Data.Index and schedules a re-render, so the
        /// icon and all three fields refresh together, then returns true. With no match it keeps
        /// the old status and returns false.
        /// </summary>
        public override bool UpdateStatus(Flex.Client.DataObjects.Hardware.Status[] status)
        {
            var widget = status.FirstOrDefault(s => s.Index == Data.Index);
            if (widget is not null)
            {
                HardwareStatus = widget;
                InvokeAsync(StateHasChanged);
                return true;
            }
            return false;
        }
    }
}
