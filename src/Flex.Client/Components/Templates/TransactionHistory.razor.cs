/*
 * Shows the trace history of the selected hardware item as a dashboard card and opens a full
 * transactions modal from its header button. OnInitializedAsync loads the user's info and the
 * event descriptions from the storage cache. The user info drives the trace-right check, and the
 * event descriptions drive each entry's border colour. UpdateWidgets keeps the first trace-history
 * model and tells the caller whether the entry count changed. BuildRenderTree renders the list, or
 * a no-rights message, and then places TransactionsModal inside cascading "Key" and "Type" values.
 * It captures the modal's reference so the header button can open it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BlazorStrap;
using Flex.Client.Components.Cardholders;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services.Abstractions;
using Flex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;

namespace Flex.Client.Components.Templates;

[Authorize]
[DataTemplate("0:Door", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("1:Door", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:Elevator", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:Input", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:Output", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:SecuredArea", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:MonitorPointGroup", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("0:TimeSchedule", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("13:Door", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
[DataTemplate("9:Door", 5, Component = typeof(TransactionHistory), Category = nameof(HardwareTreeItemWidget))]
public class TransactionHistory : WidgetItem, ITemplate
{
    /// <summary>
    /// Assigned only by the component reference capture in the modal fragment; it is null before
    /// the first render completes.
    /// </summary>
    private TransactionsModal transactionsModal;
    [Parameter] public object DataContext { get; set; }
    
    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    [Inject]
    private IStorageCaching Storage { get; set; }

    private  Flex.Client.DataObjects.Dashboard.Widgets.TransactionHistory widget;

    /// <summary>
    /// Keyed by EventDescription.UniqueId, which is matched against each entry's
    /// EventDescriptionId. It stays empty until OnInitializedAsync finishes, so BorderColor returns
    /// "border-black" for every entry until then.
    /// </summary>
    private Dictionary<int, EventDescription> _descriptions = new();
    
    private UserInfo _userInfo;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MuuriGridItem>(0);
        builder.AddAttribute(1, "Class", "col-lg-4 col-md-6 col-xs-12");
        builder.AddAttribute(2, "Id", "DashboardTransactionHistory");
        builder.AddAttribute(3, "Title", "Trace History");
        builder.AddAttribute(4, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<BSButton>(5);
            // Uses the same right check as the list body, so a user without the right sees a
            // disabled button and the no-rights message.
            buttons.AddAttribute(6, "IsDisabled", !HasTraceHistoryRight);
            buttons.AddAttribute(7, "Color", Color.Link);
            buttons.AddAttribute(8, "Class", "pt-0");
            // transactionsModal is assigned by the reference capture further down, which only
            // happens after the first render. The handler reads the field when clicked, by which
            // time the capture has run.
            buttons.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => transactionsModal.Show()));
            buttons.AddAttribute(10, "ChildContent", (RenderFragment)(button =>
            {
                button.AddMarkupContent(11, "<i class=\"fad fa-window-maximize\"></i>");
            }));
            buttons.CloseComponent();
        }));
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
        {
            // Until UpdateWidgets stores a model, nothing is drawn inside the card, and the rights
            // message is not shown either.
            if (widget == null)
            {
                return;
            }

            content.OpenElement(13, "div");
            content.AddAttribute(14, "class", "row");
            content.OpenElement(15, "div");
            content.AddAttribute(16, "class", "col");
            if (HasTraceHistoryRight)
            {
                // Entries are sorted in descending order of Event, which is also the value shown
                // in the right-hand column of each entry.
                foreach (var item in widget.TraceHistory.OrderByDescending(p => p.Event))
                {
                    content.OpenElement(17, "div");
                    // The border class is appended to the fixed classes per entry, so every entry
                    // gets exactly one border colour, with "border-black" as the default.
                    content.AddAttribute(18, "class", "dashboard-list-item media pl-1 pt-1 mb-1 align-items-stretch " + BorderColor(item.EventDescriptionId));
                    // The image appears only for a key that is present and not Guid.Empty, so both
                    // null and empty keys show the entry without a picture.
                    if (item.PersonnelKey.HasValue && item.PersonnelKey != Guid.Empty)
                    {
                        content.OpenComponent<CardholderImage>(19);
                        content.AddAttribute(20, "UniqueKey", item.PersonnelKey);
                        content.AddAttribute(21, "Class", "mr-1");
                        content.AddAttribute(22, "style", "height: 3rem; width: 3rem");
                        content.CloseComponent();
                    }
                    content.OpenElement(23, "div");
                    content.AddAttribute(24, "class", "media-body pt-1 pb-2");
                    content.OpenElement(25, "p");
                    content.AddAttribute(26, "class", "small");
                    content.AddContent(27, item.TransactionDescription);
                    content.CloseElement();
                    content.AddMarkupContent(28, "\r\n                                ");
                    content.OpenElement(29, "span");
                    content.AddAttribute(30, "class", "d-flex flex-row mt-1");
                    content.OpenElement(31, "p");
                    content.AddAttribute(32, "class", "xsmall mt-1");
                    content.OpenElement(33, "b");
                    content.AddContent(34, item.TransactionDescription);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(35, "\r\n                            ");
                    content.OpenElement(36, "div");
                    content.AddAttribute(37, "class", "d-flex flex-column align-items-end");
                    content.OpenElement(38, "p");
                    content.AddAttribute(39, "class", "xsmall");
                    content.AddContent(40, item.Event);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
            }
            else
            {
                // This also shows while _userInfo is still loading, because HasTraceHistoryRight
                // is false until then.
                content.AddMarkupContent(41, "<h4>You do not have rights to view information.</h4>");
            }
            // These two calls close the "col" and "row" divs opened before the rights check, so
            // both branches leave the element tree balanced.
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(42, "\r\n\r\n");
        // The modal sits outside the grid item, with Data.UniqueKey cascaded under the name "Key"
        // and Data.Type under the name "Type"; a receiving component must use these exact names.
        builder.OpenComponent<CascadingValue<Guid?>>(43);
        builder.AddAttribute(44, "Value", Data.UniqueKey);
        builder.AddAttribute(45, "Name", "Key");
        builder.AddAttribute(46, "ChildContent", (RenderFragment)(keyContent =>
        {
            keyContent.OpenComponent<CascadingValue<string>>(47);
            keyContent.AddAttribute(48, "Value", Data.Type);
            keyContent.AddAttribute(49, "Name", "Type");
            keyContent.AddAttribute(50, "ChildContent", (RenderFragment)(typeContent =>
            {
                typeContent.OpenComponent<TransactionsModal>(51);
                // The capture runs after the modal is rendered, and it is the only place that
                // fills transactionsModal for the header button.
                typeContent.AddComponentReferenceCapture(52, value => transactionsModal = (TransactionsModal)value);
                typeContent.CloseComponent();
            }));
            keyContent.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The base initialisation runs first; the user info and then the event descriptions are
        // awaited in turn before the first data-driven render.
        _userInfo = await Storage.Retrieve<UserInfo>();

        EventDescription[] events = await Storage.Retrieve<EventDescription[]>();

        // ToDictionary throws if two descriptions share a UniqueId, and it replaces the empty
        // default dictionary as a whole.
        _descriptions = events.ToDictionary(p => p.UniqueId, p => p);
    }

    public override bool UpdateWidgets(IDashboardWidget[] values)
    {
        if (values.OfType<Flex.Client.DataObjects.Dashboard.Widgets.TransactionHistory>().FirstOrDefault() is not { } model)
        {
            return false;
        }
        // Reports a reload need for the first model or when the entry count differs. For example,
        // going from 10 entries to 12 gives true, while two different lists of 10 give false, even
        // though the new model is still stored and rendered.
        var needsPartialReload = widget == null;
        if (widget != null && widget.TraceHistory.SafeCount() != model.TraceHistory.SafeCount())
        {
            needsPartialReload = true;
        }
        widget = model;
        
        InvokeAsync(StateHasChanged);

        return needsPartialReload;
    }

    /// <summary>
    /// Maps an event description's GroupIndex to a border class for indices 1 to 22; any other
    /// index falls back to "border-black" in BorderColor.
    /// </summary>
    private static readonly Dictionary<int, string> _colors = new()
    {
        {1, "border-black"},
        {2, "border-purple"},
        {3, "border-teal"},
        {4, "border-cyan"},
        {5, "border-danger"},
        {6, "border-success"},
        {7, "border-cyan"},
        {8, "border-black"},
        {9, "border-black"},
        {10, "border-primary"},
        {11, "border-danger"},
        {12, "border-info"},
        {13, "border-purple"},
        {14, "border-black"},
        {15, "border-black"},
        {16, "border-black"},
        {17, "border-black"},
        {18, "border-black"},
        {19, "border-black"},
        {20, "border-black"},
        {21, "border-black"},
        {22, "border-black"}
    };

    /// <summary>
    /// Looks up in two steps. For example, an id whose description has GroupIndex 5 gives
    /// "border-danger". An unknown id, or a GroupIndex such as 0 that has no entry in _colors,
    /// gives "border-black".
    /// </summary>
    private string BorderColor(int eventDescriptionId)
    {
        return _descriptions.TryGetValue(eventDescriptionId, out EventDescription description)
               && _colors.TryGetValue(description.GroupIndex, out string value)
            ? value
            : "border-black";
    }

    private bool HasTraceHistoryRight
    {
        get
        {
            // A missing right entry counts as no permission. Until OnInitializedAsync has loaded
            // _userInfo, this also counts as no permission.
            var right = _userInfo?[UserRights.TraceCard];
            return right != null && right.AsBool();
        }
    }
}
