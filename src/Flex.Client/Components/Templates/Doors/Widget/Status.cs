/*
 * Shows a door's live state as a grid widget: an open or closed door icon driven by the "active"
 * flag, and a form with read-only boxes for the door mode, the held state and the forced state.
 * New status reaches the widget through UpdateStatus. It picks the entry whose Index matches the
 * bound tree item, stores it in HardwareStatus and asks for a re-render. BuildRenderTree then
 * reads only HardwareStatus. Until a match arrives HardwareStatus is null, so the widget shows a
 * closed door, mode 0 as "Unknown", and "Unknown" for Held and Forced.
 */
#pragma warning disable 1591

namespace Flex.Client.Components.Templates.Doors.Widget
{
    #line hidden
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.AspNetCore.Components.WebAssembly.Http;
    using Microsoft.Extensions.Logging;
    using Microsoft.JSInterop;
    using CurrieTechnologies.Razor.SweetAlert2;
    using BlazorComponentUtilities;

#line default
#line hidden
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore
    using System.Net.Http.Json;

#line default
#line hidden
#nullable disable
#nullable restore
    using System.Linq;

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore
    using DevExpress.Blazor;

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore
    using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable disable
#nullable restore
    using Flex.Client;

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore
    using Flex.Shared;

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore
    using Flex.Client.Components;

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore

#line default
#line hidden
#nullable disable
#nullable restore
    using Flex.Client.DataObjects.Hardware;

#line default
#line hidden
#nullable disable
#nullable restore
    using Newtonsoft.Json.Linq;

#line default
#line hidden
#nullable disable
#nullable restore
    using Flex.Client.Components.Framework;

#line default
#line hidden
#nullable disable
    [Microsoft.AspNetCore.Authorization.Authorize]
    [DataTemplate("0:Door", 1, Component = typeof(Status), Category = "HardwareTreeItemWidget")]
    public class Status : WidgetItem, ITemplate, IHardwareStatus
    {
        #pragma warning disable 1998
        /// <summary>
        /// Builds the widget from HardwareStatus alone. The integer passed first to each builder
        /// call is a fixed sequence number that Blazor uses to diff one render against the next, so
        /// each call site must keep its own unchanging number.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        #line hidden
#nullable restore
            // The outer grid item carries the layout classes and the "Status" title. Its child
            // content is a single row holding an icon column and a form column.
            __builder.OpenComponent<Flex.Client.Components.Framework.MuuriGridItem>(0);
            __builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            __builder.AddAttribute(2, "Id", "DoorStatusWidget");
            __builder.AddAttribute(3, "Title", "Status");
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(5, "div");
                __builder2.AddAttribute(6, "class", "row");
                __builder2.OpenElement(7, "div");
                __builder2.AddAttribute(8, "class", "col-2");
#nullable restore
#line 31 "D:\Workspace\flex\Flex.Client\Components\Templates\Doors\Widget\Status.razor"
                 // Only an explicit true shows the open door. A null HardwareStatus makes the
                 // whole expression null, and null is not equal to true, so the closed door is
                 // drawn then, as it is for false.
                 if (HardwareStatus?["active"].WithDefault<bool?>(null) == true)
                {

#line default
#line hidden
#nullable disable
                    __builder2.AddMarkupContent(9, "<span><i class=\"fad fa-door-open fa-w-20 fa-3x\"></i></span>");
#nullable restore
#line 33 "D:\Workspace\flex\Flex.Client\Components\Templates\Doors\Widget\Status.razor"
                }
                else
                {

#line default
#line hidden
#nullable disable
                    __builder2.AddMarkupContent(10, "<span><i class=\"fad fa-door-closed fa-w-20 fa-3x\"></i></span>");
#nullable restore
#line 37 "D:\Workspace\flex\Flex.Client\Components\Templates\Doors\Widget\Status.razor"
                }

#line default
#line hidden
#nullable disable
                __builder2.CloseElement();
                __builder2.AddMarkupContent(11, "\r\n\r\n        ");
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "class", "col");
                __builder2.OpenComponent<DevExpress.Blazor.DxFormLayout>(14);
                __builder2.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(16);
                    __builder3.AddAttribute(17, "Caption", "Mode");
                    __builder3.AddAttribute(18, "ColSpanMd", 12);
                    __builder3.AddAttribute(19, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder4) => {
                        __builder4.OpenElement(20, "div");
                        __builder4.AddAttribute(21, "class", "input-icons");
#nullable restore
#line 51 "D:\Workspace\flex\Flex.Client\Components\Templates\Doors\Widget\Status.razor"
                             
                                // A null status falls through the ?? to mode 0, which
                                // DoorModeToString maps to "Unknown".
                                int mode = HardwareStatus?["mode"].WithDefault<int>(0) ?? 0;
                                // Values above 256 carry an override flag on top of the base mode.
                                // For example 259 becomes mode 3 with the flag set. Exactly 256 is
                                // not treated as an override and stays 256, which maps to
                                // "Unknown".
                                bool isOverride = mode > 256;
                                if (isOverride)
                                {
                                    mode -= 256;
                                }

                                // For 259 this yields "Locked (Override)". For a plain 5 it yields
                                // "Credential Only".
                                var message = $"{DoorModeToString(mode)}{(isOverride ? " (Override)" : string.Empty)}";
                            

#line default
#line hidden
#nullable disable
                        __builder4.OpenElement(22, "span");
                        __builder4.AddAttribute(23, "class", "icon badge badge-pill badge-secondary");
                        // The badge shows the mode after the 256 has been removed, so an override
                        // of 259 displays 3 next to the text.
                        __builder4.AddContent(24, 
#nullable restore
#line 57 "D:\Workspace\flex\Flex.Client\Components\Templates\Doors\Widget\Status.razor"
                                                             mode

#line default
#line hidden
#nullable disable
                        );
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(25, "\r\n                            ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxTextBox>(26);
                        __builder4.AddAttribute(27, "CssClass", "input-field");
                        __builder4.AddAttribute(28, "ReadOnly", true);
                        __builder4.AddAttribute(29, "Text", message);
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(30, "\r\n\r\n                ");
                    __builder3.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(31);
                    __builder3.AddAttribute(32, "Caption", "Held");
                    __builder3.AddAttribute(33, "ColSpanMd", 12);
                    __builder3.AddAttribute(34, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder4) => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxTextBox>(35);
                        __builder4.AddAttribute(36, "ReadOnly", true);
                        // The "held" prefix makes Message read the keys "heldOpen" and
                        // "heldMasked" from the status.
                        __builder4.AddAttribute(37, "Text", Message(HardwareStatus, "held"));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(38, "\r\n\r\n                ");
                    __builder3.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(39);
                    __builder3.AddAttribute(40, "Caption", "Forced");
                    __builder3.AddAttribute(41, "ColSpanMd", 12);
                    __builder3.AddAttribute(42, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder4) => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxTextBox>(43);
                        __builder4.AddAttribute(44, "ReadOnly", true);
                        // The "force" prefix makes Message read "forceOpen" and "forceMasked",
                        // following the same pattern as the Held row.
                        __builder4.AddAttribute(45, "Text", Message(HardwareStatus, "force"));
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
#nullable restore
#line 93 "D:\Workspace\flex\Flex.Client\Components\Templates\Doors\Widget\Status.razor"
      
        /// <summary>
        /// Expected to hold a HardwareTreeItem. Data casts it, and UpdateStatus uses that item's
        /// Index to find this door's entry.
        /// </summary>
        [Parameter] public object DataContext { get; set; }
        /// <summary>
        /// Set either as a parameter or by UpdateStatus. BuildRenderTree reads nothing else for the
        /// door's state.
        /// </summary>
        [Parameter] public Flex.Client.DataObjects.Hardware.Status? HardwareStatus { get; set; }

        /// <summary>
        /// The as-cast yields null when DataContext is missing or is another type. UpdateStatus
        /// reads Data.Index, so DataContext must already hold a HardwareTreeItem before status
        /// updates arrive.
        /// </summary>
        public HardwareTreeItem? Data => DataContext as HardwareTreeItem;

        /// <summary>
        /// Joins two flags read under the given prefix into one line. If heldOpen is true and
        /// heldMasked is false, the result is "Yes, Not masked". A null status gives "Unknown"
        /// without reading any key.
        /// </summary>
        private string Message(Flex.Client.DataObjects.Hardware.Status? status, string prefix)
        {
            if (status == null)
            {
                return "Unknown";
            }

            string open = status[prefix + "Open"].WithDefault<bool>(false) ? "Yes" : "No";
            string masked = status[prefix + "Masked"].WithDefault<bool>(false) ? "Masked" : "Not masked";
            return $"{open}, {masked}";
        }

        /// <summary>
        /// Takes the first entry whose Index equals this door's Index and reports whether one was
        /// found. When there is no match, including an empty array, the previous HardwareStatus is
        /// kept and false is returned. A null array makes FirstOrDefault throw.
        /// </summary>
        public override bool UpdateStatus(Flex.Client.DataObjects.Hardware.Status[] status)
        {
            var match = status.FirstOrDefault(s => s.Index == Data.Index);
            if (match is not null)
            {
                HardwareStatus = match;
                // InvokeAsync runs StateHasChanged on the component's dispatcher, so the re-render
                // is scheduled correctly even when the caller runs outside the renderer's context.
                // The call is not awaited, so true is returned before the redraw happens.
                InvokeAsync(StateHasChanged);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a base mode with the override flag already removed. Only 1 through 8 have names,
        /// and 0, negatives and anything above 8 all map to "Unknown".
        /// </summary>
        private string DoorModeToString(int value) => value switch
        {
            1 => "Disabled",
            2 => "Unlocked",
            3 => "Locked",
            4 => "Facility Code",
            5 => "Credential Only",
            6 => "PIN Only",
            7 => "Credential AND PIN",
            8 => "Credential OR PIN",
            _ => "Unknown"
        };

        [Inject] private IJSRuntime Runtime { get; set; }
        [Inject] private ILogger<Status> Logger { get; set; }
    }
}
#pragma warning restore 1591
