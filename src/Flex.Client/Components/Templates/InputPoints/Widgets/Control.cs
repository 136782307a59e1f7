/*
 * Renders one card holding a toggle that shows whether an input point is armed, and posts mask
 * changes for that point to the hardware API. The toggle's value comes from HardwareStatus, which
 * UpdateStatus replaces when a status array arrives that holds an entry for this item's Index; the
 * card then re-renders. Moving the toggle calls InputMask with the inverse of the new value, and
 * the result is shown as a toast. InputMask and UpdateStatus both read Data, so DataContext must
 * hold a HardwareTreeItem before either runs.
 */
using Blazored.FluentValidation;
using CurrieTechnologies.Razor.SweetAlert2;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Flex.Client.Components.Templates.InputPoints.Widgets;

[Authorize]
[DataTemplate("0:Input", 2, Component = typeof(Control), Category = "HardwareTreeItemWidget")]
public class Control : Framework.WidgetItem, ITemplate, IHardwareStatus
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Flex.Client.Components.Framework.MuuriGridItem>(0);
        __builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
        __builder.AddAttribute(2, "Id", "InputControlWidget");
        __builder.AddAttribute(3, "Title", "Control");
        __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::DevExpress.Blazor.DxFormLayout>(5);
            __builder2.AddAttribute(6, "CaptionPosition", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::DevExpress.Blazor.CaptionPosition>(global::DevExpress.Blazor.CaptionPosition.Vertical));
            __builder2.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<global::DevExpress.Blazor.DxFormLayoutItem>(8);
                __builder3.AddAttribute(9, "Caption", "Mask");
                __builder3.AddAttribute(10, "ColSpanMd", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(12));
                __builder3.AddAttribute(11, "Template", (Microsoft.AspNetCore.Components.RenderFragment<System.Object>)((context) => (__builder4) =>
                {
                    // The toggle reads true ("Armed") only when a status exists and its "masked"
                    // entry resolves to false, so before the first status arrives it shows
                    // Disarmed. The callback negates the new value: switching to Armed (true)
                    // sends mask=false, and switching to Disarmed sends mask=true.
                    global::__Blazor.Flex.Client.Components.Templates.InputPoints.Widgets.Control.TypeInference.CreateToggle_0<System.Boolean>(__builder4, 12,
                        13, "w-100",
                        14, "Armed",
                        15, "Disarmed",
                        16, global::BlazorStrap.Color.Danger,
                        17, global::BlazorStrap.Color.Warning,
                        18, HardwareStatus is not null && !HardwareStatus["masked"].WithDefault(false),
                        19, async (bool p) => await InputMask(!p));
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

    [Microsoft.AspNetCore.Components.Parameter]
    public object DataContext { get; set; }

    [Microsoft.AspNetCore.Components.Parameter]
    public DataObjects.Hardware.Status HardwareStatus { get; set; }


    /// <summary>
    /// Null whenever DataContext is not a HardwareTreeItem; InputMask and UpdateStatus then throw
    /// NullReferenceException on Data.UniqueKey or Data.Index.
    /// </summary>
    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    /// <summary>
    /// Posts the flag to the mask endpoint of this point, keyed by Data.UniqueKey. Both outcomes
    /// end in a toast, and a failure's toast includes response.Message. HardwareStatus is not
    /// touched here; it only changes through UpdateStatus.
    /// </summary>
    private async Task InputMask(bool? mask)
    {
        var url = $"/api/v2/hardware/inputpoint/{Data.UniqueKey}/mask";
        var response = await HttpClient.PostJSendAsync(url, mask);
        if (response.IsSuccess())
        {
            Mixins.DisplayToast($"Input mask changed successfully", null, SweetAlertIcon.Success);
        }
        else
        {
            Mixins.DisplayToast("Oops...", $"Something went wrong\r\n {response.Message}", SweetAlertIcon.Warning);
        }
    }

    /// <summary>
    /// Takes the first status whose Index equals Data.Index; for Data.Index 3 and statuses indexed
    /// 1, 3, 3, the first 3 is used. Returns true after storing it and queueing a render. With no
    /// match it returns false and keeps the previous status.
    /// </summary>
    public override bool UpdateStatus(DataObjects.Hardware.Status[] status)
    {
        var newStatus = status.FirstOrDefault(s => s.Index == Data.Index);
        if (newStatus is not null)
        {
            HardwareStatus = newStatus;
            InvokeAsync(StateHasChanged);
            return true;
        }
        return false;
    }

    [Inject] IJSRuntime Runtime { get; set; }
    [Inject] IAlertMixins Mixins { get; set; }
    [Inject] HttpClient HttpClient { get; set; }
    [Inject] ILogger<Control> Logger { get; set; }
}
