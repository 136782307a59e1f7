/*
 * Shows a DxTabs strip above a card whose content depends on the selected tab index. The index is
 * held in activeTabIndex and is read and written only through ActiveTabIndex, whose setter queues
 * a re-render. DxTabs reports selections back through the ActiveTabIndexChanged callback. At index
 * 0 the card hosts DashboardEventsTimeframe, handing it this component's LoadStateProvider and
 * Parent; at any other index the card is empty.
 */
#pragma warning disable 1591

namespace Flex.Client.Components.Dashboard.Widgets
{
    #line hidden
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Security.Claims;
    using BlazorComponentUtilities;
    using BlazorStrap;
    using DevExpress.Blazor;
    using Flex.Client.Components;
    using Flex.Client.Components.Cardholders;
    using Flex.Client.Components.Dashboard;
    using Flex.Client.Components.Dashboard.Widgets;
    using Flex.Client.Components.Framework;
    using Flex.Client.Components.Hardware;
    using Flex.Client.Components.Layout;
    using Flex.Client.Components.Shared;
    using Flex.Client.Components.Transactions;
    using Flex.Client.DataObjects.Dashboard.Widgets;
    using Flex.Client.DataObjects.Hardware;
    using Flex.Client.DataObjects.Hardware.Enumerations;
    using Flex.Client.Services;
    using Flex.Client.Services.Abstractions;
    using Flex.Shared;
    using FluentValidation;
    using Humanizer;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.AspNetCore.WebUtilities;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Primitives;
    using Microsoft.JSInterop;
    using Newtonsoft.Json;
    using Radzen;
    using Radzen.Blazor;
    using System.Net;
    using Blazored.FluentValidation;
    using Newtonsoft.Json.Linq;
    using Blazored.FluentValidation;

    #line default
    #line hidden
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Forms;
    using global::Microsoft.AspNetCore.Components.Routing;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::Microsoft.JSInterop;
    /// <summary>
    /// Tabbed dashboard area. Only the first tab, the timeline view, has content.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.AuthorizeAttribute]

    // ReSharper disable once InconsistentNaming
    public class DashboardTabs : WidgetItem
    {
        /// <summary>
        /// Defaults to 0, so the first render already shows the timeline content without any user
        /// action.
        /// </summary>
        private int activeTabIndex;

        /// <summary>
        /// Unlike the system status widget, the outer container here is a plain div carrying
        /// grid-item classes and a data-id, not a MuuriGridItem. It holds the tab strip followed by
        /// the card.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "grid-item col-12 p-0 flex");
            __builder.AddAttribute(2, "data-id", "DashboardTabs");
            __builder.OpenComponent<DxTabs>(3);
            __builder.AddAttribute(4, "CssClass", "grid-item-header");
            // The current index is pushed into DxTabs on every render, which keeps the highlighted
            // tab in step with the property.
            __builder.AddAttribute(5, "ActiveTabIndex", ActiveTabIndex);
            // Two-way binding with DxTabs: each tab change goes through the ActiveTabIndex setter,
            // which also requests a re-render.
            __builder.AddAttribute(6, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => ActiveTabIndex = value));
            __builder.AddAttribute(7, "ChildContent", (RenderFragment)(tabs =>
            {
                // Only one tab is declared, so index 0 corresponds to "timeline view".
                tabs.OpenComponent<DxTab>(8);
                tabs.AddAttribute(9, "Text", "timeline view");
                tabs.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(10, "\r\n\r\n    ");
            // The card itself renders whatever index is selected; only its inner content changes.
            __builder.OpenComponent<Flex.Client.Components.Shared.Card>(11);
            __builder.AddAttribute(12, "Class", "grid-item-content w-100");
            __builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(14, "div");
                content.AddAttribute(15, "class", "row");
                content.OpenElement(16, "div");
                content.AddAttribute(17, "class", "col");
                // Only index 0 renders content. Selecting any other index empties the card, and
                // the timeline component is removed along with its state.
                if (ActiveTabIndex == 0)
                {
                    content.OpenComponent<DashboardEventsTimeframe>(18);
                    // Passes the shared load-state provider and parent to the timeline so it
                    // reports loading through the dashboard.
                    content.AddAttribute(19, "LoadStateProvider", LoadStateProvider);
                    content.AddAttribute(20, "Parent", Parent);
                    content.CloseComponent();
                }

                content.CloseElement();
                content.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        private int ActiveTabIndex
        {
            get
            {
                return activeTabIndex;
            }

            // The re-render is queued without being awaited, so it runs through the renderer's
            // dispatcher even when the value is set from outside it.
            set
            {
                // The value is stored before the render is queued, so that render sees it.
                // Example: DxTabs reports 0, the setter stores 0, and the card shows the timeline
                // again.
                activeTabIndex = value;
                InvokeAsync(StateHasChanged);
            }
        }
    }
}
#pragma warning restore 1591
