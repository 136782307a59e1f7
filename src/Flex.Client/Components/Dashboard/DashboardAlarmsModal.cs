/*
 * Shows one device's alarm records in a modal dialog, one page at a time, using the hardware
 * alarms API. OnInitializedAsync loads event descriptions from the storage cache into a dictionary
 * keyed by UniqueId, and BuildRenderTree cascades that dictionary to every alarm row. Show sets
 * _showing, opens the modal and fetches the page selected by ActivePageIndex through
 * ExecuteSearch. The pager writes ActivePageIndex back, and its setter starts SearchPageAsync for
 * the new page. Both paths wrap the request in LoadState calls. Hide clears _showing, so the table
 * body falls back to its empty message.
 */
using Flex.Client.Components.Framework;
using Flex.Client.Components.Transactions;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Dashboard;

/// <summary>
/// Modal listing one device's alarm records twelve per page, with a pager underneath.
/// </summary>
[Authorize]
public class DashboardAlarmsModal : LoadableComponent
{
    /// <summary>
    /// Builds a modal with a header that hides it on click and a body holding the Loading
    /// indicator, a card with the alarm table, and a DxPager below the card. The integer passed to
    /// each builder call is the sequence number Blazor uses to match frames between renders, so
    /// each call site keeps its own fixed number. The modal instance is captured into _modal at the
    /// end, which Show and Hide depend on.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<BlazorStrap.BSModal>(0);
        __builder.AddAttribute(1, "Class", "modal-partial-full");
        __builder.AddAttribute(2, "ChildContent", (RenderFragment) (__builder2 =>
        {
            __builder2.OpenComponent<BlazorStrap.BSModalHeader>(3);
            // Clicking the header closes the modal through Hide, so the _showing flag is reset as
            // well.
            __builder2.AddAttribute(4, "OnClick",  EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                this.Hide();
            }));
            __builder2.AddAttribute(5, "ChildContent", (RenderFragment) (__builder3 => { __builder3.AddContent(6, "Alarms"); }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(7, "\r\n\t");
            __builder2.OpenComponent<BlazorStrap.BSModalBody>(8);
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment) (__builder3 =>
            {
                __builder3.OpenComponent<Flex.Client.Components.Framework.Loading>(10);
                __builder3.AddAttribute(11, "LoadStateProvider", this.LoadStateProvider);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(12, "\r\n\t\t");
                __builder3.OpenComponent<BlazorStrap.BSRow>(13);
                __builder3.AddAttribute(14, "ChildContent", (RenderFragment) (__builder4 =>
                {
                    __builder4.OpenComponent<BlazorStrap.BSCol>(15);
                    __builder4.AddAttribute(16, "XS", "12");
                    __builder4.AddAttribute(17, "ChildContent", (RenderFragment) (__builder5 =>
                    {
                        __builder5.OpenElement(18, "div");
                        __builder5.AddAttribute(19, "class", "card");
                        __builder5.AddMarkupContent(20, "<div class=\"card-header bg-primary text-white\">Alarm Records</div>\r\n\t\t\t\t\t");
                        __builder5.OpenElement(21, "div");
                        __builder5.AddAttribute(22, "class", "card-body");
                        __builder5.OpenComponent<BlazorStrap.BSTable>(23);
                        __builder5.AddAttribute(24, "IsStriped", true);
                        __builder5.AddAttribute(25, "IsHoverable", true);
                        __builder5.AddAttribute(26, "Class", "search-result");
                        __builder5.AddAttribute(27, "ChildContent", (RenderFragment) (__builder6 =>
                        {
                            __builder6.OpenComponent<BlazorStrap.BSTableHead>(28);
                            __builder6.AddAttribute(29, "ChildContent", (RenderFragment) (__builder7 =>
                            {
                                __builder7.OpenComponent<BlazorStrap.BSTableRow>(30);
                                __builder7.AddAttribute(31, "ChildContent", (RenderFragment) (__builder8 =>
                                {
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(32);
                                    __builder8.AddAttribute(33, "scope", "col");
                                    __builder8.AddAttribute(34, "ChildContent", (RenderFragment) (__builder9 => { __builder9.AddContent(35, "Priority"); }));
                                    __builder8.CloseComponent();
                                    __builder8.AddMarkupContent(36, "\r\n\t\t\t\t\t\t\t\t\t");
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(37);
                                    __builder8.AddAttribute(38, "scope", "col");
                                    __builder8.AddAttribute(39, "ChildContent", (RenderFragment) (__builder9 => { __builder9.AddContent(40, "Event Time"); }));
                                    __builder8.CloseComponent();
                                    __builder8.AddMarkupContent(41, "\r\n\t\t\t\t\t\t\t\t\t");
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(42);
                                    __builder8.AddAttribute(43, "scope", "col");
                                    __builder8.AddAttribute(44, "ChildContent", (RenderFragment) (__builder9 => { __builder9.AddContent(45, "Address"); }));
                                    __builder8.CloseComponent();
                                    __builder8.AddMarkupContent(46, "\r\n\r\n\t\t\t\t\t\t\t\t\t");
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(47);
                                    __builder8.AddAttribute(48, "scope", "col");
                                    __builder8.AddAttribute(49, "ChildContent", (RenderFragment) (__builder9 => { __builder9.AddContent(50, "Description"); }));
                                    __builder8.CloseComponent();
                                    __builder8.AddMarkupContent(51, "\r\n\t\t\t\t\t\t\t\t\t");
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(52);
                                    __builder8.AddAttribute(53, "scope", "col");
                                    __builder8.AddAttribute(54, "ChildContent", (RenderFragment) (__builder9 => { __builder9.AddContent(55, "Alarm Description"); }));
                                    __builder8.CloseComponent();
                                    __builder8.AddMarkupContent(56, "\r\n\t\t\t\t\t\t\t\t\t");
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(57);
                                    __builder8.AddAttribute(58, "scope", "col");
                                    __builder8.AddAttribute(59, "ChildContent", (RenderFragment) (__builder9 => { __builder9.AddContent(60, "Hardware State"); }));
                                    __builder8.CloseComponent();
                                    __builder8.AddMarkupContent(61, "\r\n\r\n\t\t\t\t\t\t\t\t\t");
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(62);
                                    __builder8.AddAttribute(63, "scope", "col");
                                    __builder8.AddAttribute(64, "ChildContent", (RenderFragment) (__builder9 => { __builder9.AddContent(65, "Count"); }));
                                    __builder8.CloseComponent();
                                    __builder8.AddMarkupContent(66, "\r\n\t\t\t\t\t\t\t\t\t");
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(67);
                                    __builder8.AddAttribute(68, "scope", "col");
                                    __builder8.AddAttribute(69, "ChildContent", (RenderFragment) (__builder9 => { __builder9.AddContent(70, "Alarm Status"); }));
                                    __builder8.CloseComponent();
                                    __builder8.AddMarkupContent(71, "\r\n\t\t\t\t\t\t\t\t\t");
                                    // The ninth heading cell is given no text, so that column has
                                    // a blank heading.
                                    __builder8.OpenComponent<BlazorStrap.BSTableHeadCell>(72);
                                    __builder8.AddAttribute(73, "scope", "col");
                                    __builder8.CloseComponent();
                                }));
                                __builder7.CloseComponent();
                            }));
                            __builder6.CloseComponent();
                            __builder6.AddMarkupContent(74, "\r\n\t\t\t\t\t\t\t");
                            __builder6.OpenComponent<BlazorStrap.BSTableBody>(75);
                            __builder6.AddAttribute(76, "ChildContent", (RenderFragment) (__builder7 =>
                            {
                                // Rows render only while the modal is showing and the current page
                                // has records; a failed or empty fetch shows the "No alarm records
                                // found" heading instead.
                                if (this._showing && this.alarms != null && this.alarms.Any())
                                {
                                    // Event descriptions are cascaded to every AlarmTableRow,
                                    // keyed by UniqueId as built in OnInitializedAsync.
                                    __builder7.OpenComponent<CascadingValue<Dictionary<int, EventDescription>>>(77);
                                    __builder7.AddAttribute(78, "Value", this.descriptions);
                                    __builder7.AddAttribute(79, "ChildContent", (RenderFragment) (__builder8 =>
                                        {
                                            foreach (var alarm in this.alarms)
                                            {
                                                __builder8.OpenComponent<Flex.Client.Components.Transactions.AlarmTableRow>(80);
                                                // Each row gets its own Alarm record plus the
                                                // AlarmHandling value this modal received from its
                                                // parent.
                                                __builder8.AddAttribute(81, "Data", alarm);
                                                __builder8.AddAttribute(82, "AlarmHandling", this.AlarmHandling);
                                                __builder8.CloseComponent();
                                            }
                                        }));
                                    __builder7.CloseComponent();
                                }
                                else
                                    __builder7.AddMarkupContent(83, "<h3><em>No alarm records found</em></h3>");
                            }));
                            __builder6.CloseComponent();
                        }));
                        __builder5.CloseComponent();
                        __builder5.CloseElement();
                        __builder5.CloseElement();
                    }));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(84, "\r\n\t\t");
                __builder3.OpenComponent<BlazorStrap.BSTag>(85);
                __builder3.AddAttribute(86, "TagType", BlazorStrap.TagType.Division);
                __builder3.AddAttribute(87, "Class", "d-flex flex-row media-body justify-content-start align-items-center");
                __builder3.AddAttribute(88, "ChildContent", (RenderFragment) (__builder4 =>
                {
                    __builder4.OpenComponent<DevExpress.Blazor.DxPager>(89);
                    __builder4.AddAttribute(90, "CollapseButtonCount", "10");
                    // PageCount comes from the last successful response; it stays 0 until a search
                    // succeeds.
                    __builder4.AddAttribute(91, "PageCount", this._totalNumberOfPages);
                    // With this two-way binding the pager can write a changed page count back into
                    // _totalNumberOfPages, and ExecuteSearch also overwrites it after every
                    // successful fetch.
                    __builder4.AddAttribute(92, "PageCountChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _totalNumberOfPages = __value, this._totalNumberOfPages));
                    // The pager is given the zero-based index, so the starting stored value of 1
                    // shows the first page as selected.
                    __builder4.AddAttribute(93, "ActivePageIndex", this.ActivePageIndex);
                    // Setting ActivePageIndex from the pager starts a new search through the
                    // property setter.
                    __builder4.AddAttribute(94, "ActivePageIndexChanged", EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ActivePageIndex = __value, ActivePageIndex)));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        // _modal is only assigned once this component has rendered, so Show and Hide need a render
        // to have happened before they are called.
        __builder.AddComponentReferenceCapture(95, __value => _modal = (BlazorStrap.BSModal)__value);
        __builder.CloseComponent();
    }

    /// <summary>
    /// Identifies the device whose alarms are requested; ExecuteSearch reads it on each request, so
    /// a new value takes effect on the next search.
    /// </summary>
    [Parameter]
    public Guid? HardwareUniqueKey { get; set; }

    /// <summary>
    /// Passed unchanged to every AlarmTableRow in the table body.
    /// </summary>
    [Parameter]
    public AlarmHandling AlarmHandling { get; set; }

    /// <summary>
    /// The modal is opened before the search, so it appears with the loading indicator while the
    /// first page loads.
    /// </summary>
    public async Task Show()
    {
        // _showing is set before the fetch, so the table body can render rows as soon as
        // ExecuteSearch stores the records and re-renders.
        this._showing = true;
        this._modal.Show();
        // The page fetched is whatever ActivePageIndex currently holds, so reopening the modal
        // shows the last page viewed rather than the first. Exceptions from this call reach the
        // caller of Show, unlike the pager path, which goes through SearchPageAsync.
        await ExecuteSearch();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Fetches one page of alarms for HardwareUniqueKey and stores the records and the total page
    /// count for rendering. Show awaits it directly, and SearchPageAsync wraps it in exception
    /// handling for the pager path.
    /// </summary>
    private async Task ExecuteSearch()
    {
        LoadState.LoadingStarted();

        // A null HardwareUniqueKey turns into an empty value for the UniqueKey parameter.
        var queryItems = new Dictionary<string, string>
        {
            { "UniqueKey", this.HardwareUniqueKey.ToString() }
        };

        // AddQueryString appends the encoded UniqueKey to the path, giving for example
        // /api/v2/hardware/alarms?UniqueKey=<guid>. The null-forgiving operator only satisfies the
        // nullable annotation on the dictionary argument.
        var requestUri = QueryHelpers.AddQueryString("/api/v2/hardware/alarms", queryItems!);
        // The API pages are one-based while the pager is zero-based, so pager index 0 asks for
        // page 1, with a page size of 12.
        var response = await HttpClient.GetPagedJsendAsync(requestUri, this.ActivePageIndex + 1, 12);

        // Only a successful response replaces the records and page count; on failure the previous
        // page's rows stay on screen.
        if (response.IsSuccess())
        {
            this._totalNumberOfPages = response.TotalNumberOfPages;
            // The deserialized array replaces the whole sequence, so all rows from the previous
            // page are dropped at once.
            this.alarms = response.Deserialize<Alarm[]>();
            // StateHasChanged goes through InvokeAsync so the render runs on the renderer's
            // synchronization context, because this method can also run from the pager search that
            // nobody awaits.
            await InvokeAsync(StateHasChanged);
        }
        else if (response.HasFailedValidation())
        {
            // Validation failures and other unsuccessful responses are only logged, and the stored
            // records and page count stay as they were.
            Logger.LogError("HasFailedValidation()", response.Message);
        }
        else
        {
            Logger.LogInformation("Other", response.Message);
        }

        // Loading is marked finished on every path, including failures, so the overlay never stays
        // up after a completed request.
        LoadState.LoadingFinished();
    }

    /// <summary>
    /// The modal is hidden and the showing flag is cleared, which makes the table body fall back to
    /// the empty message.
    /// </summary>
    public void Hide()
    {
        this._showing = false;
        this._modal.Hide();
        // The re-render is dispatched without being awaited, so Hide returns before the modal
        // content updates.
        InvokeAsync(StateHasChanged);
    }

    #region UI

    /// <summary>
    /// The field stores the one-based page and the property exposes it zero-based: a stored 1 is
    /// read as index 0, and setting 2 stores 3.
    /// </summary>
    private int ActivePageIndex
    {
        get => _activePageIndex - 1;
        set
        {
            // There is no check against the current value, so assigning the same page again still
            // starts a new fetch. For example, the pager selecting index 2 stores 3, and
            // ExecuteSearch then requests page 3.
            this._activePageIndex = value + 1;
            // The search is not awaited, so the setter returns before the new page arrives;
            // failures are logged by SearchPageAsync.
            _ = SearchPageAsync();
        }
    }

    /// <summary>
    /// Runs ExecuteSearch for the pager path and catches any exception, because the setter discards
    /// this task and an escaping exception would go unobserved. An exception skips the
    /// LoadingFinished call at the end of ExecuteSearch, so the catch block finishes the load state
    /// itself and then re-renders.
    /// </summary>
    private async Task SearchPageAsync()
    {
        try
        {
            await ExecuteSearch();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "ExecuteSearch()");
            LoadState.LoadingFinished();
            await InvokeAsync(StateHasChanged);
        }
    }

    #endregion

    #region Framework

    /// <summary>
    /// Cache from which OnInitializedAsync reads the event descriptions.
    /// </summary>
    [Inject]
    private IStorageCaching Storage { get; set; }

    /// <summary>
    /// Used for the paged alarms request through the GetPagedJsendAsync extension.
    /// </summary>
    [Inject]
    private HttpClient HttpClient { get; set; }

    [Inject]
    private ILogger<DashboardAlarmsModal> Logger { get; set; }

    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree.
    /// </summary>
    private BlazorStrap.BSModal? _modal;

    /// <summary>
    /// Starts at 1, so the pager opens on index 0, the first page.
    /// </summary>
    private int                                            _activePageIndex = 1;
    /// <summary>
    /// Total page count from the last successful response; it is bound two-way into the pager.
    /// </summary>
    private int                                            _totalNumberOfPages;
    /// <summary>
    /// True between Show and Hide, and controls whether the table body renders rows or the empty
    /// message.
    /// </summary>
    private bool                                           _showing;
    /// <summary>
    /// Starts as an empty dictionary so the cascaded value exists before initialization finishes,
    /// and is replaced whole in OnInitializedAsync.
    /// </summary>
    private Dictionary<int, EventDescription> descriptions = new();

    #endregion

    #region Lifecycle

    /// <summary>
    /// Loads the event descriptions once, when the component initializes, with LoadState calls
    /// before and after the work.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        LoadState.LoadingStarted();

        // Have to get the event descriptions (incase operator hasn't already loaded
        // the Alarm Page)
        await base.OnInitializedAsync();
        // Descriptions come from the storage cache rather than the API; ToDictionary throws if two
        // entries share a UniqueId.
        var globalDescriptions = await this.Storage.Retrieve<EventDescription[]>();

        // A description with UniqueId 7, for example, ends up as descriptions[7]. This is the
        // dictionary the table body cascades to each AlarmTableRow.
        this.descriptions = globalDescriptions.ToDictionary(p => p.UniqueId, p => p);

        LoadState.LoadingFinished();
    }
    
    /// <summary>
    /// Records of the current page, null until the first successful fetch; the table body checks
    /// for null and for emptiness before enumerating.
    /// </summary>
    private IEnumerable<Alarm> alarms;
    
    #endregion
}
