/*
 * Displays paged trace history for one cardholder, identified by UniqueKey, with a combo box that
 * narrows the results to a single credential. When parameters are set, it loads the person's name
 * and credentials, builds the selection list with an all-credentials entry first, then fetches the
 * first page. Picking another credential or another pager page both call ExecuteSearch.
 * ExecuteSearch requests fifty rows for the current selection and page, stores them in Data and
 * re-renders. LoadState brackets each load so the Loading component can show progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using BlazorStrap;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.InfoReady;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CurrieTechnologies.Razor.SweetAlert2;

namespace Flex.Client.Components.InfoReady;

[Authorize]
public partial class CardholderTraceHistory : LoadableComponent
{

    [Inject] private IAlertMixins Mixins { get; set; }
        
    [Inject] private HttpClient HttpClient { get; set; }
        
    [Parameter] public Guid UniqueKey { get; set; }

    private Minimal personnel;

    /// <summary>
    /// Starts as an empty array so the row check in BuildRenderTree has something to test before
    /// any search returns; each successful search replaces it.
    /// </summary>
    TraceHistory[] Data = Array.Empty<TraceHistory>();

    /// <summary>
    /// Rebuilt on each parameter set; after that rebuild, the entry at index 0 is always the
    /// all-credentials choice.
    /// </summary>
    private List<Cards> CardSelection = new();

    private static readonly string[] TraceColumns =
    {
        "Time &amp; Date",
        "Panel Time",
        "Credential",
        "F/C",
        "Address",
        "Description",
        "Event Description",
        "Last Name",
        "First Name",
        "Employee #",
        "Employee ID",
        "Event Data"
    };

    /// <summary>
    /// One combo box entry: the text shown to the user and the API route a search fetches for that
    /// choice.
    /// </summary>
    class Cards
    {
        public string Description { get; set; }

        public string Url { get; set; }
    }

    private Cards _selectedCard;

    /// <summary>
    /// Assigning through this property resets to the first page and starts a new search. For
    /// example, picking another credential while on page 3 fetches page 1 of the new route.
    /// </summary>
    private Cards SelectedCard
    {
        get => _selectedCard;
        set
        {
            _selectedCard = value;
            _activePageIndex = 1;
            ExecuteSearch();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Loading>(0);
        builder.AddAttribute(1, "LoadStateProvider", LoadStateProvider);
        builder.CloseComponent();

        // With no cardholder key, only the loading indicator is rendered.
        if (UniqueKey == Guid.Empty) return;

        builder.OpenComponent<BSTag>(2);
        builder.AddAttribute(3, "TagType", TagType.Division);
        builder.AddAttribute(4, "Class", "container-fluid py-4 px-4");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            RenderHeader(content);

            // An empty result set hides both the table and the pager, leaving only the header and
            // the combo box.
            if (Data != null && Data.Any())
            {
                RenderResults(content);
                RenderPager(content);
            }
        }));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(6);
        builder.AddAttribute(7, "Title", "InfoReady");
        builder.AddAttribute(8, "Subtitle", "Trace History");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(header =>
        {
            header.OpenElement(10, "div");
            header.AddAttribute(11, "class", "flex-column");

            header.OpenElement(12, "h3");
            header.AddContent(13, personnel?.FirstName);
            header.AddContent(14, " ");
            header.AddContent(15, personnel?.LastName);
            header.CloseElement();

            // Two-way bound: ValueChanged sends each pick through the SelectedCard setter, which
            // resets the page and searches.
            header.OpenComponent<DxComboBox<Cards, Cards>>(17);
            header.AddAttribute(18, "Data", CardSelection);
            header.AddAttribute(19, "TextFieldName", "Description");
            header.AddAttribute(20, "Value", SelectedCard);
            header.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<Cards>(this, value => SelectedCard = value));
            header.AddAttribute(22, "ValueExpression", (Expression<Func<Cards>>)(() => SelectedCard));
            header.CloseComponent();

            header.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderResults(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSRow>(23);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<BSTable>(25);
            row.AddAttribute(26, "Class", "search-result");
            row.AddAttribute(27, "IsStriped", true);
            row.AddAttribute(28, "ChildContent", (RenderFragment)(table =>
            {
                // The header is emitted as raw markup, so column titles must already be
                // HTML-encoded. This is why the array holds "&amp;" rather than "&".
                table.AddMarkupContent(29, "<thead><tr>"
                    + string.Concat(TraceColumns.Select(column => $"<th scope=\"col\">{column}</th>"))
                    + "</tr></thead>");

                table.OpenElement(30, "tbody");
                foreach (var e in Data)
                {
                    // Must stay in TraceColumns order; both hold twelve entries.
                    object[] cells =
                    {
                        e.Event,
                        e.Panel,
                        e.CardNumber,
                        e.FacilityCode,
                        e.HardwareAddress,
                        e.HardwareDescription,
                        e.TransactionDescription,
                        e.LastName,
                        e.FirstName,
                        e.EmployeeNumber,
                        e.EmployeeId,
                        e.TransactionData
                    };

                    table.OpenElement(31, "tr");
                    // Sequence numbers step by 3, so the twelve cells use 32 through 66.
                    for (var i = 0; i < cells.Length; i++)
                    {
                        table.OpenElement(32 + i * 3, "td");
                        table.AddContent(33 + i * 3, cells[i]);
                        table.CloseElement();
                    }
                    table.CloseElement();
                }
                table.CloseElement();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPager(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSTag>(67);
        builder.AddAttribute(68, "TagType", TagType.Division);
        builder.AddAttribute(69, "Class", "d-flex flex-row media-body justify-content-start align-items-center");
        builder.AddAttribute(70, "ChildContent", (RenderFragment)(footer =>
        {
            footer.OpenComponent<DxPager>(71);
            footer.AddAttribute(72, "CollapseButtonCount", "10");
            // PageCount holds the total from the last successful search; ActivePageIndex is the
            // zero-based view of _activePageIndex, and setting it starts a search.
            footer.AddAttribute(73, "PageCount", totalNumberOfPages);
            footer.AddAttribute(74, "PageCountChanged", EventCallback.Factory.Create<int>(this, value => totalNumberOfPages = value));
            footer.AddAttribute(75, "ActivePageIndex", ActivePageIndex);
            footer.AddAttribute(76, "ActivePageIndexChanged", EventCallback.Factory.Create<int>(this, value => ActivePageIndex = value));
            footer.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
            
        // Nothing is loaded for an empty key, which matches BuildRenderTree rendering only the
        // loading indicator in that case.
        if (UniqueKey == Guid.Empty) return;

        LoadState.LoadingStarted();

        CardSelection.Clear();

        CardSelection.Add(new Cards{ 
            Description = "All credentials",
            Url = $"/api/v2/cardholder/{UniqueKey}/infoready/tracehistory" });
       
        // Assigned to the field, not the property, so no search runs before the credential list is
        // complete.
        _selectedCard = CardSelection.First();

        var personnelResponse = await HttpClient.GetJsendAsync($"/ui/personnel/minimal/{UniqueKey}");

        if (personnelResponse.IsSuccess())
        {
            personnel = personnelResponse.Deserialize<Minimal>();

            // Each credential's key goes into its route and its value becomes the combo box text,
            // after the all-credentials entry.
            foreach (var (key, value) in personnel.Credentials)
            {
                CardSelection.Add(new Cards{Description = value, Url = $"/api/v2/credential/{key}/infoready/tracehistory" });
            }
        }
        else
        {
            // The load state is closed here because ExecuteSearch, which would otherwise close it,
            // is skipped on this path.
            LoadState.LoadingFinished();
                
            Mixins.DisplayError(personnelResponse);
                
            return;
        }
        
        await ExecuteSearch();
    }

    /// <summary>
    /// One-based page number; the pager sees it through ActivePageIndex as zero-based, so page 1
    /// here is index 0 there.
    /// </summary>
    int _activePageIndex = 1;
        
    private int totalNumberOfPages;
        
    private int ActivePageIndex
    {
        get => _activePageIndex - 1;
        set
        {
            // A pager index of 2 stores 3 here, so the search fetches the third page.
            _activePageIndex = value + 1;
            ExecuteSearch();
        }
    }
        
    private async Task ExecuteSearch()
    {
        LoadState.LoadingStarted();
            
        // ActivePageIndex + 1 turns the zero-based index back into the one-based page number, so
        // the request carries _activePageIndex with a page size of 50.
        PagedJSendResponse pageResponse = await HttpClient.GetPagedJsendAsync(SelectedCard.Url, ActivePageIndex + 1, 50);

        if (pageResponse.IsSuccess())
        {
            totalNumberOfPages = pageResponse.TotalNumberOfPages;
            
            Data = pageResponse.Deserialize<TraceHistory[]>();

            await InvokeAsync(StateHasChanged);
        }
        else
        {
            // On failure Data and the page count keep their previous values, so the last page that
            // loaded stays on screen.
            Mixins.DisplayError(pageResponse);
        }
        
        // Reached on both branches, so the LoadingStarted at the top of this method is always
        // matched.
        LoadState.LoadingFinished();
    }
}
