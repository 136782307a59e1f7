/*
 * Shows the most recent alarms as a dashboard card, with one row per alarm holding a
 * status-colored bell, its description, its transaction and alarm action buttons. A dashboard host
 * pushes widget data through UpdateWidgets, which stores the first RecentAlarms model and
 * schedules a redraw. BuildRenderTree then reads that stored model. Event descriptions are loaded
 * once at initialization into a lookup keyed by id, and Description uses that lookup for each
 * row's label. The expanded alarms modal and every row's actions are all handed the same
 * AlarmHandling instance.
 */
using Flex.Client.Components.Framework;
using Flex.Client.Components.Hardware;
using Flex.Client.Components.Transactions;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using Flurl;
using Radzen.Blazor.Rendering;
using BlazorStrap;

namespace Flex.Client.Components.Dashboard.Widgets
{
    [Authorize]
    public class DashboardAlarms : WidgetItem
    {
        [Inject]
        private IStorageCaching Storage { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private ILogger<DashboardAlarms> Logger { get; set; } = null!;

        /// <summary>
        /// Passed unchanged to the expanded alarms modal; it defaults to Guid.Empty rather than
        /// null.
        /// </summary>
        [Parameter]
        public Guid? HardwareUniqueKey { get; set; } = Guid.Empty;

        [CascadingParameter]
        private List<Alarm> alarms { get; set; } = new();

        /// <summary>
        /// Latest RecentAlarms model from UpdateWidgets; while it is null the card renders with an
        /// empty body.
        /// </summary>
        private RecentAlarms? widget = null;

        /// <summary>
        /// Set by the reference capture in BuildRenderTree once the modal has rendered; the header
        /// button's click calls its Show method.
        /// </summary>
        private DashboardAlarmsModal? alarmsModal = null;

        /// <summary>
        /// Captured from the AlarmHandling component rendered last in BuildRenderTree and then
        /// passed to the modal and to each AlarmActions, so they all work through one instance.
        /// Until that component has rendered once, the value passed along is null.
        /// </summary>
        private AlarmHandling? alarmHandling = null;

        /// <summary>
        /// Maps EventDescription.UniqueId to its description; it stays empty until
        /// OnInitializedAsync finishes, so rows drawn before then show the fallback label.
        /// </summary>
        private Dictionary<int, EventDescription> descriptions = new();

        /// <summary>
        /// Maps an alarm status to a Bootstrap contextual color suffix used for both the row border
        /// and the bell icon; statuses not listed get no suffix.
        /// </summary>
        private static Dictionary<AlarmStatus, string> colors = new()
        {
            { AlarmStatus.Alarm, "danger" },
            { AlarmStatus.ReturnToNormal, "warning" },
            { AlarmStatus.Acknowledge, "info" }
        };

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MuuriGridItem>(0);
            __builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
            __builder.AddAttribute(2, "Id", "DashboardAlarms");
            __builder.AddAttribute(3, "Title", "Alarms");
            __builder.AddAttribute(4, "Buttons", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.AddMarkupContent(5, "<a class=\"text-primary\" href=\"/dashboard/configure/recentalarms\"><i class=\"fad fa-cog\"></i></a>\r\n        ");
                __builder2.OpenComponent<BSButton>(6);
                __builder2.AddAttribute(7, "Color", Color.Primary);
                __builder2.AddAttribute(8, "Class", "pt-0");
                __builder2.AddAttribute(9, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, alarmsModal.Show));
                __builder2.AddAttribute(10, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                {
                    __builder3.AddMarkupContent(11, "<i class=\"fad fa-window-maximize\"></i>");
                }));
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(12, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                // Nothing is drawn inside the card until UpdateWidgets has supplied a model.
                if (widget is not null)
                {
                    __builder2.OpenElement(13, "div");
                    __builder2.AddAttribute(14, "class", "row");
                    __builder2.OpenElement(15, "div");
                    __builder2.AddAttribute(16, "class", "col");
                    // A null or empty alarm list shows a single large check mark instead of rows.
                    if (widget.Alarms is not null && widget.Alarms.Any())
                    {
                        foreach (var alarm in widget.Alarms)
                        {
                            __builder2.OpenElement(17, "div");
                            // For example, an alarm in Alarm status yields border-danger here and
                            // text-danger on the icon below.
                            __builder2.AddAttribute(18, "class", "dashboard-list-item media pl-1 pt-1 mb-1 align-items-stretch border-" + BorderColor(alarm));
                            __builder2.OpenElement(19, "i");
                            __builder2.AddAttribute(20, "class", "pt-2 pl-2 pr-2 fad fa-bell-on fa-lg text-" + BorderColor(alarm));
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(21, "\r\n                                ");
                            __builder2.OpenElement(22, "div");
                            __builder2.AddAttribute(23, "class", "media-body pt-1 pb-2");
                            __builder2.OpenComponent<TreeItem>(24);
                            __builder2.AddAttribute(25, "Data", alarm);
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(26, "\r\n                                    ");
                            __builder2.OpenElement(27, "span");
                            __builder2.AddAttribute(28, "class", "d-flex flex-row mt-1");
                            __builder2.OpenElement(29, "p");
                            __builder2.AddAttribute(30, "class", "xsmall mt-1");
                            __builder2.OpenElement(31, "b");
                            __builder2.AddContent(32, Description(alarm));
                            __builder2.CloseElement();
                            __builder2.CloseElement();
                            __builder2.CloseElement();
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(33, "\r\n                                ");
                            __builder2.OpenElement(34, "div");
                            __builder2.AddAttribute(35, "class", "d-flex flex-column align-items-end");
                            __builder2.OpenElement(36, "p");
                            __builder2.AddAttribute(37, "class", "xsmall mr-1");
                            __builder2.AddContent(38, alarm.Transaction);
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(39, "\r\n                                    ");
                            __builder2.OpenComponent<AlarmActions>(40);
                            __builder2.AddAttribute(41, "Data", alarm);
                            // Every row gets the same handler instance that is also given to the
                            // modal.
                            __builder2.AddAttribute(42, "AlarmHandling", alarmHandling);
                            __builder2.CloseComponent();
                            __builder2.CloseElement();
                            __builder2.CloseElement();
                        }
                    }
                    else
                    {
                        __builder2.AddMarkupContent(43, "<div class=\"text-center\"><i class=\"fas fa-check fa-5x text-success\"></i></div>");
                    }
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(44, "\r\n\r\n");
            // The modal and AlarmHandling are siblings of the grid item, so they render after it
            // whether or not widget is set.
            __builder.OpenComponent<DashboardAlarmsModal>(45);
            __builder.AddAttribute(46, "AlarmHandling", alarmHandling);
            __builder.AddAttribute(47, "HardwareUniqueKey", HardwareUniqueKey);
            __builder.AddComponentReferenceCapture(48, value => { alarmsModal = (DashboardAlarmsModal)value; });
            __builder.CloseComponent();
            __builder.AddMarkupContent(49, "\r\n\r\n");
            __builder.OpenComponent<AlarmHandling>(50);
            __builder.AddComponentReferenceCapture(51, value => { alarmHandling = (AlarmHandling)value; });
            __builder.CloseComponent();
        }

        /// <summary>
        /// Returns the stored text for the alarm's EventDescriptionId. An unknown id, an empty text
        /// or descriptions that are not yet loaded all fall through to the fallback label.
        /// </summary>
        private string Description(Alarm alarm)
        {
            if (descriptions is not null
                && descriptions.TryGetValue(alarm.EventDescriptionId, out var description)
                && !string.IsNullOrEmpty(description.Description))
            {
                return description.Description;
            }

            return " Unknown alarm type";
        }

        /// <summary>
        /// Looks up the suffix for alarm.Status; an unmapped status returns an empty string, which
        /// leaves the classes as border- and text- with no color.
        /// </summary>
        private string BorderColor(Alarm alarm)
        {
            if (colors.TryGetValue(alarm.Status, out string? result))
            {
                return result;
            }

            return string.Empty;
        }

        /// <summary>
        /// Takes the first RecentAlarms among the pushed widgets and ignores the rest; it returns
        /// false when none is present, which leaves the current state untouched.
        /// </summary>
        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            var model = values.OfType<RecentAlarms>().FirstOrDefault();

            if (model is null)
            {
                return false;
            }

            // The first delivery always asks for a render.
            bool needsRender = widget is null;

            // Only render if the number of alarms changed
            if (!needsRender && widget!.Alarms.SafeCount() != model.Alarms.SafeCount())
            {
                needsRender = true;
            }

            // The model is stored even when needsRender is false. For example, if 3 alarms are
            // replaced by 3 different ones, the method returns false, yet the card still redraws
            // with the new rows through the local redraw below.
            widget = model;

            // Schedules this component's own redraw on the renderer's dispatcher without awaiting
            // it, whatever flag is returned.
            InvokeAsync(StateHasChanged);

            // Reduce global rendering to what is necessary
            return needsRender;
        }

        /// <summary>
        /// Runs the base initialization first, then loads the cached EventDescription array once
        /// for the component's lifetime.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            var storedDescriptions = await Storage.Retrieve<EventDescription[]>();

            // ToDictionary throws on a repeated key, so the stored descriptions must have distinct
            // UniqueId values.
            descriptions = storedDescriptions.ToDictionary(p => p.UniqueId, p => p);
        }
    }
}
