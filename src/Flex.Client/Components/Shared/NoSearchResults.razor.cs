/*
 * Renders a one-line empty-state message, choosing among three texts by whether a search was
 * entered and whether an item name was given.
 */
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Shared;

[Authorize]
public class NoSearchResults : ComponentBase
{
    [Parameter] public string SearchCriteria { get; set; }
    
    [Parameter] public string ItemsName { get; set; }
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // A non-empty SearchCriteria takes precedence, so the no-results text appears even when
        // ItemsName is set.
        if (!string.IsNullOrEmpty(SearchCriteria))
        {
            __builder.AddMarkupContent(0, "<p>No results were found. Please try a different search.</p>");
        }
        else
        {
            if (!string.IsNullOrEmpty(ItemsName))
            {
                __builder.OpenElement(1, "p");
                // Humanizer pluralizes the name, so ItemsName "order" gives "There are no orders
                // available".
                __builder.AddContent(2, $"There are no {ItemsName.Pluralize()} available");
                __builder.CloseElement();
            }
            else
            {
                __builder.AddMarkupContent(3, "<p>There are no items available</p>");
            }
        }
    }
}
