/*
 * Shows a dashboard card titled "Recent Access" that lists the events of the most recent
 * RecentAccess widget data. For each event it shows the cardholder name, a hardware tree entry,
 * the event description, the transaction text, a cardholder photo and the event actions. Data
 * arrives through UpdateWidgets, which stores the widget and schedules a re-render; until that
 * first call the card body stays empty. OnInitializedAsync loads event descriptions from storage
 * once into a dictionary that Description reads, and BorderColor chooses a border colour from the
 * access granted and denied groups. A header button opens DashboardRecentModal, which receives the
 * same widget, while DeactivateCardholderModal is rendered only for users holding the deactivate
 * right and is cascaded down to each event's actions.
 */
#pragma warning disable 1591

namespace Flex.Client.Components.Dashboard.Widgets
{
    #line hidden
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Security.Claims;
    using System.Threading.Tasks;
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
    using Flex.Client.DataObjects.Privileges;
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
    [Microsoft.AspNetCore.Authorization.AuthorizeAttribute]
    public class DashboardRecentAccess : WidgetItem
    {
        /// <summary>
        /// Not used in the list itself; it is only forwarded to DashboardRecentModal.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.ParameterAttribute]
        public SourceSystem SourceSystem { get; set; }



        /// <summary>
        /// May be null, so the deactivate-right check below tests it before indexing.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.CascadingParameterAttribute]
        private UserInfo UserInfo { get; set; }


        [global::Microsoft.AspNetCore.Components.InjectAttribute] private IStorageCaching Storage { get; set; }

        [global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager NavigationManager { get; set; }

        [global::Microsoft.AspNetCore.Components.InjectAttribute] private ILogger<DashboardRecentAccess> Logger { get; set; }

        /// <summary>
        /// Forwarded unchanged to DashboardRecentModal; defaults to Guid.Empty rather than null
        /// when no value is supplied.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.ParameterAttribute] public Guid? HardwareUniqueKey { get; set; } = Guid.Empty;


        [global::Microsoft.AspNetCore.Components.CascadingParameterAttribute]
        private List<Event> events { get; set; } = new List<Event>();


        /// <summary>
        /// Runs the base initialization before loading event descriptions, so the lookup is filled
        /// before later renders call Description.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            var storedDescriptions = await Storage.Retrieve<EventDescription[]>(false, null);
            // ToDictionary throws if two descriptions share a UniqueId, so stored descriptions
            // must have distinct ids.
            descriptions = storedDescriptions.ToDictionary(p => p.UniqueId, p => p);
        }
        /// <summary>
        /// Starts out empty so that Description returns the fallback text, rather than failing, for
        /// any render that happens before initialization finishes.
        /// </summary>
        private Dictionary<int, EventDescription> descriptions = new Dictionary<int, EventDescription>();
        /// <summary>
        /// Holds the rendered deactivate modal and stays null when the user lacks the deactivate
        /// right; a null value is then cascaded to EventActions.
        /// </summary>
        private Flex.Client.Components.Cardholders.DeactivateCardholderModal _deactivateModal;
        /// <summary>
        /// Set by the reference capture when DashboardRecentModal renders, and used by the maximize
        /// button to call Show.
        /// </summary>
        private DashboardRecentModal recentModal;
        /// <summary>
        /// Null until UpdateWidgets finds a RecentAccess value; while it is null the card body
        /// renders nothing.
        /// </summary>
        private DataObjects.Dashboard.Widgets.RecentAccess widget;

        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Flex.Client.Components.Framework.MuuriGridItem>(0);
            __builder.AddAttribute(1, "Class", "col-lg-4 col-md-6 col-xs-12");
            __builder.AddAttribute(2, "Id", "DashboardRecentAccess");
            __builder.AddAttribute(3, "Title", "Recent Access");
            // The header buttons are a link to the recent-access configuration page and a button
            // that opens the full recent-access modal.
            __builder.AddAttribute(4, "Buttons", (RenderFragment)(buttons =>
            {
                buttons.AddMarkupContent(5, "<a class=\"text-primary\" href=\"/dashboard/configure/recentaccess\"><i class=\"fad fa-cog\"></i></a>\r\n        ");
                buttons.OpenComponent<BSButton>(6);
                buttons.AddAttribute(7, "Color", BlazorStrap.Color.Link);
                buttons.AddAttribute(8, "Class", "pt-0");
                buttons.AddAttribute(9, "onclick", EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, recentModal.Show));
                buttons.AddAttribute(10, "ChildContent", (RenderFragment)(icon =>
                {
                    icon.AddMarkupContent(11, "<i class=\"fad fa-window-maximize\"></i>");
                }));
                buttons.CloseComponent();
            }));
            __builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
            {
                // Leaves the card body empty until the first widget update arrives.
                if (widget == null)
                {
                    return;
                }

                content.OpenElement(13, "div");
                content.AddAttribute(14, "class", "row");
                content.OpenElement(15, "div");
                content.AddAttribute(16, "class", "col");
                foreach (var item in widget.Events)
                {
                    content.OpenElement(17, "div");
                    // BorderColor gives a suffix such as "success", which produces the class
                    // "border-success"; an empty suffix leaves the bare "border-" class.
                    content.AddAttribute(18, "class", "dashboard-list-item media pl-1 pt-1 mb-1 align-items-stretch border-" + BorderColor(item));
                    content.OpenElement(19, "div");
                    content.AddAttribute(20, "class", "media-body pt-1 pb-2");
                    // The name line appears only when the event carries a full name; it becomes a
                    // link only when a cardholder key is also present.
                    if (item.HasFullName())
                    {
                        if (!item.CardholderKey.HasValue)
                        {
                            content.OpenElement(21, "p");
                            content.AddAttribute(22, "class", "small font-weight-bold");
                            content.AddContent(23, item.FullName());
                            content.CloseElement();
                        }
                        else
                        {
                            content.OpenElement(24, "a");
                            // The link target is "/cardholder/" followed by the key formatted with
                            // ToShortGuid.
                            content.AddAttribute(25, "href", "/cardholder/" + item.CardholderKey.Value.ToShortGuid());
                            content.OpenElement(26, "p");
                            content.AddAttribute(27, "class", "small font-weight-bold");
                            content.AddContent(28, item.FullName());
                            content.CloseElement();
                            content.CloseElement();
                        }
                    }

                    content.OpenComponent<Flex.Client.Components.Hardware.TreeItem>(29);
                    // The event is converted to a HardwareTreeItem so the shared tree component
                    // can show where it happened.
                    content.AddAttribute(30, "Data", (HardwareTreeItem)item);
                    content.CloseComponent();
                    content.AddMarkupContent(31, "\r\n                                ");
                    content.OpenElement(32, "span");
                    content.AddAttribute(33, "class", "d-flex flex-row mt-1");
                    content.OpenElement(34, "p");
                    content.AddAttribute(35, "class", "xsmall mt-1");
                    content.OpenElement(36, "b");
                    content.AddContent(37, Description(item));
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(38, "\r\n                            ");
                    content.OpenElement(39, "div");
                    content.AddAttribute(40, "class", "d-flex align-items-end");
                    content.OpenElement(41, "div");
                    content.AddAttribute(42, "class", "d-flex flex-column align-items-end");
                    content.OpenElement(43, "p");
                    content.AddAttribute(44, "class", "xsmall mr-1");
                    content.AddContent(45, item.Transaction);
                    content.CloseElement();
                    content.AddMarkupContent(46, "\r\n                                    ");
                    content.OpenElement(47, "div");
                    content.AddAttribute(48, "class", "d-flex flex-row");
                    // The photo appears only for events tied to a cardholder; the actions below
                    // are rendered either way and receive the key, which may be null.
                    if (item.CardholderKey.HasValue)
                    {
                        content.OpenComponent<Flex.Client.Components.Cardholders.CardholderImage>(49);
                        content.AddAttribute(50, "UniqueKey", item.CardholderKey);
                        content.AddAttribute(51, "style", "height: 3rem; width: 3rem");
                        content.CloseComponent();
                    }

                    // Cascades the deactivate modal reference so EventActions can reach it without
                    // a parameter.
                    content.OpenComponent<CascadingValue<Flex.Client.Components.Cardholders.DeactivateCardholderModal>>(52);
                    content.AddAttribute(53, "Value", _deactivateModal);
                    content.AddAttribute(54, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<Flex.Client.Components.Transactions.EventActions>(55);
                        actions.AddAttribute(56, "CardholderKey", item.CardholderKey);
                        actions.CloseComponent();
                    }));
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }

                content.CloseElement();
                content.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(57, "\r\n\r\n");
            // Receives the same widget object as the card, so the modal shows the same events once
            // a re-render passes the new value.
            __builder.OpenComponent<DashboardRecentModal>(58);
            __builder.AddAttribute(59, "HardwareUniqueKey", HardwareUniqueKey);
            __builder.AddAttribute(60, "Widget", widget);
            __builder.AddAttribute(61, "SourceSystem", SourceSystem);
            // Captures the modal instance; the header button's Show call depends on this
            // reference.
            __builder.AddComponentReferenceCapture(62, value => recentModal = (DashboardRecentModal)value);
            __builder.CloseComponent();
            // Renders the deactivate modal only for users whose rights entry for DEACTIVATECARD is
            // true.
            if (UserInfo != null && (bool)UserInfo[UserRights.DEACTIVATECARD])
            {
                __builder.OpenComponent<Flex.Client.Components.Cardholders.DeactivateCardholderModal>(63);
                __builder.AddComponentReferenceCapture(64, value => _deactivateModal = (Flex.Client.Components.Cardholders.DeactivateCardholderModal)value);
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Looks up the event's description id in the dictionary loaded at initialization.
        /// </summary>
        private string Description(Event value)
        {

            // Falls back to the "Unknown event type" text when the dictionary is null, when the id
            // is missing, or when the stored description is null or empty.
            if (descriptions != null && (descriptions.TryGetValue(value.EventDescriptionId, out var description) &&
                                         !string.IsNullOrEmpty(description.Description)))
            {
                return description.Description;
            }

            return " Unknown event type";
        }
        /// <summary>
        /// Maps an event to a Bootstrap colour suffix according to the event filter group its
        /// description id belongs to.
        /// </summary>
        private string BorderColor(Event value)
        {
            // The granted group is checked first, so an id that is in both groups gets "success".
            if (EventFilter.AccessGranted.GroupIDs().Contains(value.EventDescriptionId))
            {
                return "success";
            }

            if (EventFilter.AccessDenied.GroupIDs().Contains(value.EventDescriptionId))
            {
                return "danger";
            }

            // Used for events in neither group, which leaves the item without a colour suffix.
            return string.Empty;
        }
        /// <summary>
        /// Takes in a batch of dashboard widget data and returns true when this widget counts as
        /// changed, meaning it is the first data received or the event count differs.
        /// </summary>
        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            // Only the first RecentAccess value in the batch is used; a batch with none leaves the
            // current widget in place and returns false.
            var widget = values.OfType<RecentAccess>().FirstOrDefault();
            if (widget == null)
            {
                return false;
            }

            // The first widget ever received always counts as a change.
            bool state = this.widget == null;

            // The check compares counts only, so a batch whose events differ but match in number
            // returns false; for example, going from 5 events to 5 other events gives false.
            if (!state && this.widget.Events.SafeCount() != widget.Events.SafeCount())
            {
                state = true;
            }

            // The new widget replaces the old one whatever the comparison result, so the list
            // always shows the latest data.
            this.widget = widget;

            // Schedules the re-render through the component's dispatcher without awaiting it, so
            // callers on other threads can invoke this method, and the render runs even when false
            // is returned.
            InvokeAsync(StateHasChanged);

            return state;
        }
    }
}
#pragma warning restore 1591
