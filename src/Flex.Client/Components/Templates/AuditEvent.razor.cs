/*
 * Shows the audit entries for a selected hardware tree item as a dashboard card. The dashboard
 * passes its widget models to UpdateWidgets, which keeps the first audit model and asks for a
 * re-render. BuildRenderTree then draws a grid item titled "Audits". The card holds a table with
 * one row per audit entry, a placeholder icon when there are no entries, or nothing at all before
 * any model has arrived. The header links lead to the widget's settings and to the audit list for
 * the selected item's key.
 */
using System;
using Flex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BlazorStrap;
using Flex.Client.Components.Framework;
using Flurl;
using System.Linq;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Pages.Audits;
namespace Flex.Client.Components.Templates;

/// <summary>
/// Each DataTemplate attribute links this component to one key string in the HardwareTreeItemWidget
/// category, so each item kind that should show the card needs its own attribute.
/// </summary>
[Authorize]
[DataTemplate("0:Door", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:Elevator", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:Controller", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("1:Controller", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:Input", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:MonitorPointGroup", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:AccessArea", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:Output", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:SubController", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:TimeSchedule", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("13:Door", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("9:Door", 5, Component = typeof(AuditEvent), Category = nameof(HardwareTreeItemWidget))]
public class AuditEvent : WidgetItem, ITemplate
{
    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Parameter] public object DataContext { get; set; }
    
    /// <summary>
    /// The as cast gives null for any DataContext that is not a HardwareTreeItem; it does not
    /// throw.
    /// </summary>
    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    /// <summary>
    /// Holds the last model accepted by UpdateWidgets and is read on every render; it stays null
    /// until the first matching model arrives.
    /// </summary>
    private Flex.Client.DataObjects.Dashboard.Widgets.AuditEvent widget;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The integer arguments are Blazor sequence numbers that the diff uses to match frames
        // between renders. Each call site, including those inside nested fragments, needs its own
        // fixed number, so a new call should get a new number and the existing ones should not be
        // renumbered.
        builder.OpenComponent<MuuriGridItem>(0);
        builder.AddAttribute(1, "Class", "col-xs-12 col-md-6 col-lg-4");
        builder.AddAttribute(2, "Id", "AuditEventWidget");
        builder.AddAttribute(3, "Title", "Audits");
        builder.AddAttribute(4, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.AddMarkupContent(5, "<a class=\"text-primary\" href=\"/dashboard/configure/auditevent\"><i class=\"fad fa-cog\"></i></a>\r\n        ");
            buttons.OpenElement(6, "a");
            buttons.AddAttribute(7, "class", "btn btn-link m-1");
            // If UniqueKey is null, the ?. leaves the last path segment empty, so the link ends
            // just after the type segment's slash.
            buttons.AddAttribute(8, "href", "audits/" + AuditType.Hardware + "/" + Data.UniqueKey?.ToShortGuid());
            buttons.AddMarkupContent(9, "<i class=\"fad fa-abacus\"></i>");
            buttons.CloseElement();
        }));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
        {
            // Until UpdateWidgets has stored a model, the card shows only its title and buttons.
            if (widget == null)
            {
                return;
            }

            // A null or empty Datasets falls through to the placeholder icon below the table
            // block.
            if (widget.Datasets != null && widget.Datasets.Any())
            {
                content.OpenComponent<BSTable>(11);
                content.AddAttribute(12, "IsStriped", true);
                content.AddAttribute(13, "IsHoverable", true);
                content.AddAttribute(14, "Class", "search-result");
                content.AddAttribute(15, "ChildContent", (RenderFragment)(table =>
                {
                    table.OpenComponent<BSTableBody>(16);
                    table.AddAttribute(17, "ChildContent", (RenderFragment)(body =>
                    {
                        // Rows follow the order of Datasets as given; the component does not sort
                        // them.
                        foreach (var item in widget.Datasets)
                        {
                            body.OpenComponent<BSTableRow>(18);
                            body.AddAttribute(19, "ChildContent", (RenderFragment)(row =>
                            {
                                row.OpenComponent<BSTableCell>(20);
                                row.AddAttribute(21, "ChildContent", (RenderFragment)(cell =>
                                {
                                    cell.AddContent(22, item.AuditDateTime);
                                }));
                                row.CloseComponent();
                                row.AddMarkupContent(23, "\r\n                            ");
                                row.OpenComponent<BSTableCell>(24);
                                row.AddAttribute(25, "ChildContent", (RenderFragment)(cell =>
                                {
                                    // The free-text Action is shown when it has text; a null or
                                    // empty Action falls back to the AuditAction value's ToString.
                                    cell.AddContent(26, $"{(string.IsNullOrEmpty(item.Action) ? item.AuditAction.ToString() : item.Action)}");
                                }));
                                row.CloseComponent();
                                row.AddMarkupContent(27, "\r\n                            ");
                                row.OpenComponent<BSTableCell>(28);
                                row.AddAttribute(29, "ChildContent", (RenderFragment)(cell =>
                                {
                                    cell.OpenElement(30, "a");
                                    // Each row links to its single audit page through the entry's
                                    // short-guid key.
                                    cell.AddAttribute(31, "href", "audit/" + item.UniqueKey.ToShortGuid());
                                    cell.AddMarkupContent(32, "<i class=\"fas fa-abacus fa-lg\"></i>");
                                    cell.CloseElement();
                                }));
                                row.CloseComponent();
                            }));
                            body.CloseComponent();
                        }
                    }));
                    table.CloseComponent();
                }));
                content.CloseComponent();
                // The return keeps the empty-state placeholder from also rendering below the
                // table.
                return;
            }

            content.AddMarkupContent(33, "<div class=\"text-center\"><i class=\"fad fa-comment-slash fa-5x\"></i></div>");
        }));
        builder.CloseComponent();
    }

    public override bool UpdateWidgets(IDashboardWidget[] values)
    {
        // Only the first AuditEvent model in the array is used and other widget types are ignored;
        // if there is none, the stored widget stays as it was and false is returned.
        if (values.OfType<Flex.Client.DataObjects.Dashboard.Widgets.AuditEvent>().FirstOrDefault() is not { } model)
        {
            return false;
        }
        
        widget = model;

        // InvokeAsync runs StateHasChanged on the component's synchronization context, so the call
        // works whichever thread UpdateWidgets runs on; the task is not awaited, so the method
        // returns before the re-render.
        InvokeAsync(StateHasChanged);

        // Unlike TransactionHistory, this returns true for every accepted model, whether or not
        // the data changed.
        return true;
    }
}
