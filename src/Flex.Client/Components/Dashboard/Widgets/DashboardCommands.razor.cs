/*
 * Shows the commands pinned to the dashboard as compact cards, with a header button linking to the
 * full commands page. UpdateWidgets stores the first DirectCommands model it receives and
 * schedules a redraw. Each card's remove action drops that command's key from the widget settings
 * and posts the changed settings back to the server under the widget's name.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Hardware;
using Flex.Client.Components.Transactions;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Pages.Commands;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using BlazorStrap;

namespace Flex.Client.Components.Dashboard.Widgets
{
    [Authorize]
    public class DashboardCommands : WidgetItem
    {
        [Inject]
        private IStorageCaching Storage { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private ILogger<DashboardAlarms> Logger { get; set; } = null!;

        [Inject]
        private HttpClient HttpClient { get; set; } = null!;

        /// <summary>
        /// Latest DirectCommands model. Its Commands drive the cards, and its Settings object is
        /// passed to every card and edited by RemoveFromDashboard.
        /// </summary>
        private DirectCommands? widget = null;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MuuriGridItem>(0);
            __builder.AddAttribute(1, "Class", "col-lg-4 col-md-6 col-xs-12");
            __builder.AddAttribute(2, "Id", "DashboardDirectCommands");
            __builder.AddAttribute(3, "Title", "Direct Commands");
            __builder.AddAttribute(4, "Buttons", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenComponent<BSButton>(5);
                __builder2.AddAttribute(6, "ButtonType", ButtonType.Link);
                __builder2.AddAttribute(7, "Color", Color.Primary);
                __builder2.AddAttribute(8, "Class", "pt-0");
                __builder2.AddAttribute(9, "Href", "/commands");
                __builder2.AddAttribute(10, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                {
                    __builder3.AddMarkupContent(11, "<i class=\"fad fa-window-maximize\"></i>");
                }));
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(12, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                // Nothing is drawn inside the card until a model with a command list has arrived.
                if (widget?.Commands is not null)
                {
                    __builder2.OpenElement(13, "div");
                    __builder2.AddAttribute(14, "class", "row");
                    __builder2.OpenElement(15, "div");
                    __builder2.AddAttribute(16, "class", "col");
                    foreach (var command in widget.Commands)
                    {
                        __builder2.OpenComponent<DirectCommandCard>(17);
                        __builder2.AddAttribute(18, "Compact", true);
                        __builder2.AddAttribute(19, "Data", command);
                        __builder2.AddAttribute(20, "Settings", widget.Settings);
                        // The async lambda is passed as a plain Action, so the card's call returns
                        // before the post completes.
                        __builder2.AddAttribute(21, "Remove", (System.Action<DirectCommand>)(async (p) => await RemoveFromDashboard(p)));
                        __builder2.CloseComponent();
                    }
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
            }));
            __builder.CloseComponent();
        }

        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            var model = values.OfType<DirectCommands>().FirstOrDefault();

            if (model is null)
            {
                return false;
            }

            // Asks for a render on the first delivery or when the command count differs. For
            // example, 4 commands followed by 4 different ones returns false, though the stored
            // model still changes and the card redraws locally.
            var needsRender = widget is null || widget.Commands.SafeCount() != model.Commands.SafeCount();

            widget = model;

            InvokeAsync(StateHasChanged);

            return needsRender; 
        }

        /// <summary>
        /// Only the settings' key collection changes here, while the rendered cards come from
        /// widget.Commands, which changes only when UpdateWidgets supplies a new model. Both widget
        /// and its Settings must be non-null by the time a card calls this.
        /// </summary>
        private async Task RemoveFromDashboard(DirectCommand command)
        {
            widget!.Settings!.Commands.Remove(command.UniqueKey);

            // Posts the whole Settings object, not just the removed key, to a route built from
            // widget.Name.
            await HttpClient.PostJSendAsync($"UI/Dashboard/{widget.Name}", widget.Settings);
        }
    }
}
