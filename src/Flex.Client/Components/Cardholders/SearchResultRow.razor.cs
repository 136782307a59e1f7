/*
 * Renders one cardholder as a search result row and lets the parent add extra action content.
 */
using Flex.Client.DataObjects.CardholderSearch;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Flex.Client.Components.Cardholders
{
    [Authorize]
    public partial class SearchResultRow : ComponentBase
    {
        [Parameter] public Cardholder Data { get; set; }
        [Parameter] public RenderFragment AdditionalActions { get; set; }

    }
}
