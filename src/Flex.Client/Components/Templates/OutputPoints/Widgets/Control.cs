/*
 * Renders a grid card for an output point holding a single Mode toggle, and posts mode changes to
 * the server. Status is pushed in through UpdateStatus, which picks the entry whose Index matches
 * the bound tree item, stores it in HardwareStatus and requests a re-render so the toggle follows
 * the entry's "active" flag. Flipping the toggle calls Mode, which posts the chosen mode for the
 * item's UniqueKey and shows a success or warning toast depending on the response.
 */
using BlazorStrap;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Templates.OutputPoints.Widgets
{
    /// <summary>
    /// Authorize limits the component to authorized users; DataTemplate registers it under the
    /// "0:Output" key in the HardwareTreeItemWidget category.
    /// </summary>
    [Authorize]
    [DataTemplate("0:Output", 2, Component = typeof(Control), Category = "HardwareTreeItemWidget")]
    public class Control : WidgetItem, ITemplate, IHardwareStatus
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The integer arguments are fixed sequence numbers that Blazor's renderer uses to
            // match frames between renders, so each call site keeps its own constant number.
            __builder.OpenComponent<MuuriGridItem>(0);
            __builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            __builder.AddAttribute(2, "Id", "OutputControlWidget");
            __builder.AddAttribute(3, "Title", "Control");
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
                __builder2.OpenComponent<DevExpress.Blazor.DxFormLayout>(5);
                __builder2.AddAttribute(6, "CaptionPosition", (DevExpress.Blazor.CaptionPosition)(DevExpress.Blazor.CaptionPosition.Horizontal));
                __builder2.AddAttribute(7, "ColSpanMd", "12");
                __builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                    __builder3.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(9);
                    __builder3.AddAttribute(10, "Caption", "Mode");
                    __builder3.AddAttribute(11, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)(context => __builder4 => {
                        // The toggle's bool value is true only when a status is present and its
                        // "active" entry, read through WithDefault(false), is not true; before any
                        // status arrives it is false. The callback inverts the new value before
                        // calling Mode, so a toggle value of false requests mode true and a value
                        // of true requests mode false.
                        __Blazor.Flex.Client.Components.Templates.OutputPoints.Widgets.Control.TypeInference.CreateToggle_0<bool>(__builder4, 12, 13, "w-100", 14, "Activate", 15, "Deactive", 16, BlazorStrap.Color.Secondary, 17, BlazorStrap.Color.Primary, 18, HardwareStatus is not null && !HardwareStatus["active"].WithDefault(false), 19, new System.Action<bool>(async(p) => 
                                {
                                    await Mode(!p);
                                }
                            ));
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Parameter] public object DataContext { get; set; }

        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Parameter] public DataObjects.Hardware.Status HardwareStatus { get; set; }

        /// <inheritdoc/>
        public HardwareTreeItem? Data => DataContext as HardwareTreeItem;

        /// <summary>
        /// Maps true to 1 and false or null to 0, casts that to ControlPointMode and posts it as
        /// the body to the outputpoint mode endpoint for Data.UniqueKey; for example, Mode(true)
        /// sends 1. It depends on Data having been set from DataContext.
        /// </summary>
        async Task Mode(bool? mode)
        {
            var response = await HttpClient.PostJSendAsync($"/api/v2/hardware/outputpoint/{Data.UniqueKey}/mode", (ControlPointMode)(mode == true? 1:0));
            if (response.IsSuccess())
            {
                Mixins.DisplayToast("Output mode changed successfully", null, CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Success);
            }
            else
            {
                // On failure the toast body appends the response's Message after a line break, so
                // the server's reason is shown to the user.
                Mixins.DisplayToast("Oops...", "Something went wrong\r\n " + response.Message, CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Warning);
            }
        }

        /// <inheritdoc/>
        [Microsoft.AspNetCore.Components.Inject] private Microsoft.JSInterop.IJSRuntime Runtime { get; set; }

        [Microsoft.AspNetCore.Components.Inject] private IAlertMixins Mixins { get; set; }
        [Microsoft.AspNetCore.Components.Inject] private System.Net.Http.HttpClient HttpClient { get; set; }
        [Microsoft.AspNetCore.Components.Inject] private ILogger<Control> Logger { get; set; }

        /// <summary>
        /// Searches the pushed array for the first entry whose Index equals the bound item's Index.
        /// On a match it replaces HardwareStatus, schedules a re-render through InvokeAsync and
        /// returns true. Otherwise it leaves the current status unchanged and returns false.
        /// </summary>
        public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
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
