/*
 * Shows a paged list of what a cardholder has access to, either across all of their credentials or
 * for one chosen credential. When parameters arrive, it loads the cardholder's minimal record,
 * builds the list of selectable sources from it and runs the first search. Setting the selected
 * source or the page through their properties starts a new search. Each request is bracketed by
 * load-state calls.
 */
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.InfoReady;
using Flex.Client.Services.Abstractions;
using Flex.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http;
using Flex.Client.DataObjects.Responses;

namespace Flex.Client.Components.InfoReady;

[Authorize]
public partial class CardholderHasAccessTo : Components.Framework.LoadableComponent
{
    [Parameter] public Guid UniqueKey { get; set; }
    [Inject] private IAlertMixins Mixins { get; set; } = null!;
    [Inject] private HttpClient HttpClient { get; set; } = null!;

    private DataObjects.CardholderDetails.Minimal? personnel;

    // Not very exciting, but we'll leave the manual loading in place to show 
    // what can be done with a little bit of coding
    private HasAccessTo[] Data = Array.Empty<HasAccessTo>();
    /// <summary>
    /// Entry 0 always queries the cardholder as a whole; each later entry queries a single
    /// credential.
    /// </summary>
    private List<Cards> CardSelection = new();

    private Cards SelectedCard
    {
        get => _selectedCard;
        set
        {
            // A new source resets to the first page, so an old page number cannot run past the new
            // result's page count.
            _selectedCard = value;
            _activePageIndex = 1;
            ExecuteSearch();
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // An empty key means no cardholder has been chosen yet, so nothing is loaded and the
        // component shows nothing.
        if (UniqueKey == Guid.Empty)
            return;

        LoadState.LoadingStarted();

        CardSelection.Clear();
        CardSelection.Add(new()
        {
            Description = "All credentials",
            Url = $"/api/v2/cardholder/{UniqueKey}/infoready/hasaccessto",
        });
        // Writes the backing field directly because the setter would start a search before the
        // credential entries are added.
        _selectedCard = CardSelection.First();

        var personnelJSend = await HttpClient.GetJsendAsync($"/ui/personnel/minimal/{UniqueKey}");

        if (personnelJSend.IsSuccess())
        {
            personnel = personnelJSend.Deserialize<DataObjects.CardholderDetails.Minimal>()!;
            // Each credential key builds its URL, and its value becomes the label shown to the
            // user.
            foreach (var (key, value) in personnel.Credentials)
            {
                CardSelection.Add(new()
                {
                    Description = value,
                    Url = $"/api/v2/credential/{key}/infoready/hasaccessto",
                });
            }
        }
        else
        {
            // On failure the loading state is ended here because no search runs to end it.
            LoadState.LoadingFinished();
            Mixins.DisplayError(personnelJSend);
            return;
        }

        await ExecuteSearch();

    }

    private int ActivePageIndex
    {
        // The stored value is one-based and the exposed value is zero-based; for example, a stored
        // 3 is exposed as 2, and ExecuteSearch then requests page 2 + 1 = 3.
        get => _activePageIndex - 1;
        set
        {
            _activePageIndex = value + 1;
            ExecuteSearch();
        }
    }

    private async Task ExecuteSearch()
    {
        LoadState.LoadingStarted();

        var jsend = await HttpClient.GetPagedJsendAsync(SelectedCard.Url, ActivePageIndex + 1);

        if (jsend.IsSuccess())
        {
            // Kept so the pager knows how many pages it can offer for the current source.
            _totalNumberOfPages = jsend.TotalNumberOfPages;

            Data = jsend.Deserialize<HasAccessTo[]>()!;
            // InvokeAsync runs the re-render on the component's dispatcher, so the rows update
            // even when the search was started from a property setter.
            await InvokeAsync(StateHasChanged);
        }
        else
        {
            Mixins.DisplayError(jsend);
        }

        LoadState.LoadingFinished();
    }

    class Cards
    {
        public string? Description { get; set; }
        public string? Url { get; set; }
    }

    private Cards _selectedCard = null!;
    private int _activePageIndex = 1;

    private int _totalNumberOfPages;
}
