/*
 * Shows a modal of recent hardware access events for a dashboard widget, fetched page by page from
 * the hardware event API. The render methods nest from BuildRenderTree down through the modal
 * body, card, table, rows and pager. A caller opens it with Show, which runs ExecuteSearch; later
 * page changes from the pager run it again. Event descriptions are loaded once from storage in
 * OnInitializedAsync and cascaded to every EventTableRow. Each search replaces the event buffer
 * and the page count that the table and pager read.
 */
using BlazorStrap;

using DevExpress.Blazor;

using Flex.Client.Components.Framework;
using Flex.Client.Components.Transactions;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;

namespace Flex.Client.Components.Dashboard;

[Authorize]
public class DashboardRecentModal : LoadableComponent
{
    /// <summary>
    /// Header texts for the table, rendered in this order by BuildHeaderCells, one head cell per
    /// entry.
    /// </summary>
    private static readonly string[] ColumnTitles =
    {
        "Event Time",
        "Address",
        "Description",
        "Event Index",
        "Event Description",
        "Card #",
        "Last Name",
        "First Name",
        "Event Data",
        "Panel Time"
    };

    private bool _showing;
    private BlazorStrap.BSModal _modal = null!;
    private int _totalNumberOfPages;
    /// <summary>
    /// Stored one-based; ActivePageIndex converts it to the zero-based index that DxPager uses.
    /// </summary>
    private int _activePageIndex = 1;
    private Dictionary<int, EventDescription> _descriptions = new();

    [Parameter]
    public SourceSystem SourceSystem { get; set; }

    [Parameter]
    public RecentAccess Widget { get; set; } = null!;

    [Parameter]
    public Guid? HardwareUniqueKey { get; set; } = Guid.Empty;

    [CascadingParameter]
    private CircularBuffer<DataObjects.Hardware.Event> events { get; set; } = new(200, Array.Empty<DataObjects.Hardware.Event>());

    [Inject]
    private IStorageCaching Storage { get; set; } = null!;

    [Inject]
    private HttpClient HttpClient { get; set; } = null!;

    /// <summary>
    /// Zero-based view of the current page. The setter also starts a new search, so a pager click
    /// refetches. Example: the pager reports index 2, the field becomes 3, and the getter returns 2
    /// again.
    /// </summary>
    private int ActivePageIndex
    {
        get
        {
            return _activePageIndex - 1;
        }

        set
        {
            _activePageIndex = value + 1;
            ExecuteSearch();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "Class", "modal-partial-full");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildModalContent);
        // Captures the BSModal instance so Show and Hide can call it; both rely on the component
        // having rendered at least once.
        builder.AddComponentReferenceCapture(3, value => _modal = (BSModal)value);
        builder.CloseComponent();
    }

    private void BuildModalContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSModalHeader>(0);
        builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Hide));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(header => header.AddContent(0, "Recent Events")));
        builder.CloseComponent();

        builder.OpenComponent<BSModalBody>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildModalBody);
        builder.CloseComponent();
    }

    private void BuildModalBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Loading>(0);
        // The loading overlay reads the shared load state, which ExecuteSearch and
        // OnInitializedAsync mark as started and finished.
        builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
        builder.CloseComponent();

        builder.OpenComponent<BSRow>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<BSCol>(0);
            row.AddAttribute(1, "XS", "12");
            row.AddAttribute(2, "ChildContent", (RenderFragment)BuildCard);
            row.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<BSTag>(4);
        builder.AddAttribute(5, "TagType", TagType.Division);
        builder.AddAttribute(6, "Class", "d-flex flex-row media-body justify-content-start align-items-center");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildPager);
        builder.CloseComponent();
    }

    private void BuildCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card");
        builder.AddMarkupContent(2, "<div class=\"card-header bg-primary text-white\">Recent Event Records</div>");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-body");

        builder.OpenComponent<BSTable>(5);
        builder.AddAttribute(6, "IsStriped", true);
        builder.AddAttribute(7, "IsHoverable", true);
        builder.AddAttribute(8, "Class", "search-result");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildTable);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSTableHead>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(head =>
        {
            head.OpenComponent<BSTableRow>(0);
            head.AddAttribute(1, "ChildContent", (RenderFragment)BuildHeaderCells);
            head.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<BSTableBody>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(body =>
        {
            // Cascades the description lookup built in OnInitializedAsync to each EventTableRow
            // rendered in the body.
            body.OpenComponent<CascadingValue<Dictionary<int, EventDescription>>>(0);
            body.AddAttribute(1, "Value", _descriptions);
            body.AddAttribute(2, "ChildContent", (RenderFragment)BuildRows);
            body.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void BuildHeaderCells(RenderTreeBuilder builder)
    {
        // Reusing sequence numbers inside the loop is allowed in Blazor; each pass emits one head
        // cell, ten in all.
        foreach (var title in ColumnTitles)
        {
            builder.OpenComponent<BSTableHeadCell>(0);
            builder.AddAttribute(1, "scope", "col");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, title)));
            builder.CloseComponent();
        }
    }

    private void BuildRows(RenderTreeBuilder builder)
    {
        // With no events, a message is rendered in the table body in place of rows.
        if (events != null && events.Any())
        {
            foreach (var d in events)
            {
                builder.OpenComponent<EventTableRow>(0);
                builder.AddAttribute(1, "Data", d);
                builder.CloseComponent();
            }
        }
        else
        {
            builder.AddMarkupContent(2, "<h3><em>No transaction records found</em></h3>");
        }
    }

    private void BuildPager(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxPager>(0);
        builder.AddAttribute(1, "CollapseButtonCount", "10");
        builder.AddAttribute(2, "PageCount", _totalNumberOfPages);
        // Writes back any page count the pager reports; a search overwrites it with the server's
        // value.
        builder.AddAttribute(3, "PageCountChanged", EventCallback.Factory.Create<int>(this, value => { _totalNumberOfPages = value; }));
        builder.AddAttribute(4, "ActivePageIndex", ActivePageIndex);
        builder.AddAttribute(5, "ActivePageIndexChanged", EventCallback.Factory.Create<int>(this, value => { ActivePageIndex = value; }));
        builder.CloseComponent();
    }
   
    private void AddWhereToQueryParameters(Dictionary<string, string> query)
    {
        // With no specific hardware key, the filter covers every hardware item in the widget
        // settings, joined with "or". Example: keys a and b give (HardwareUniqueKey="a") or
        // (HardwareUniqueKey="b"). With no keys, no Where parameter is added.
        if (HardwareUniqueKey == Guid.Empty)
        {
            var keys = Widget.Settings.Hardware.Select(p => p.UniqueKey).ToList();

            if (keys.Any())
            {
                var where = keys.Select(key => $"(HardwareUniqueKey=\"{key}\")").ToList();
                var joined = string.Join(" or ", where);
                query.Add("Where", joined);
            }
        }
        else
        {
            query.Add("Where", $"HardwareUniqueKey=\"{HardwareUniqueKey}\"");
        }
    }

    private void AddEventFilterToQueryParameters(Dictionary<string, string> query)
    {
        var filters = new List<EventFilter>();

        // The indexes follow insertion order. With both settings on, this yields
        // filter[0]=AccessDenied and filter[1]=AccessGranted; with neither, no filter keys are
        // added.
        if (Widget.Settings.Deny)
        {
            filters.Add(EventFilter.AccessDenied);
        }

        if (Widget.Settings.Granted)
        {
            filters.Add(EventFilter.AccessGranted);
        }

        for (var i = 0; i < filters.Count; i++)
        {
            query.Add($"filter[{i}]", filters[i].ToString());
        }
    }
    
    /// <summary>
    /// Builds the query string, fetches one page of twelve events and swaps the buffer and page
    /// count on success. On failure the previous events and page count stay in place, and the load
    /// state is still finished.
    /// </summary>
    private async Task ExecuteSearch()
    {
        LoadState.LoadingStarted();

        var path = $"/api/v2/hardware/event";
        var parameters = new Dictionary<string, string>
        {
            { "OrderBy", "Transaction Desc" },
            { "Count", "200" }
        };

        // SourceSystem.None means no source restriction, so the parameter is left out.
        if (SourceSystem != SourceSystem.None)
        {
            parameters.Add("SourceSystem", SourceSystem.ToString());
        }

        AddWhereToQueryParameters(parameters);
        AddEventFilterToQueryParameters(parameters);

        // AddQueryString URL-encodes each value, including the quotes and spaces of the Where
        // clause.
        path = QueryHelpers.AddQueryString(path, parameters);

        // The API expects a one-based page number, hence the +1 on the zero-based index.
        var response = await HttpClient.GetPagedJsendAsync(path, ActivePageIndex + 1, 12);
        if (response.IsSuccess())
        {
            _totalNumberOfPages = response.TotalNumberOfPages;

            var data = response.Deserialize<DataObjects.Hardware.Event[]>()!;

            // Assigning the cascading parameter locally lets BuildRows render the fetched page
            // until the parent supplies a new value.
            events = new CircularBuffer<DataObjects.Hardware.Event>(50, data);

            // Re-renders from whatever thread resumed after the HTTP call.
            await InvokeAsync(StateHasChanged);
        }
            
        LoadState.LoadingFinished();
    }

    protected override async Task OnInitializedAsync()
    {
        LoadState.LoadingStarted();

        await base.OnInitializedAsync();

        // The cached descriptions are keyed by UniqueId for lookup by the rows. ToDictionary
        // throws if two descriptions share a UniqueId.
        var descriptions = await Storage.Retrieve<EventDescription[]>(false);

        _descriptions = descriptions!.ToDictionary(p => p.UniqueId, p => p);

        LoadState.LoadingFinished();
    }

    public async Task Show()
    {
        _showing = true;
        // The modal is opened before the search, so the loading indicator is shown while data is
        // fetched.
        _modal.Show();

        await ExecuteSearch();

        await InvokeAsync(StateHasChanged);
    }

    public void Hide()
    {
        _showing = false;
        // Closing only hides the modal; the fetched events and page position stay for the next
        // Show, which fetches again.
        _modal.Hide();

        InvokeAsync(StateHasChanged);
    }
}
