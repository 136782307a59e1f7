/*
 * Renders one cardholder search result with a sideways carousel over its credentials. Slide moves
 * the carousel by one fixed step and updates the shared position and index, and the two button
 * class properties read that index to show or hide the previous and next controls.
 */
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.CardholderSearch;
using Flex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Linq;

namespace Flex.Client.Components.Cardholders
{
    [Authorize]
    public partial class SearchResultCard : ComponentBase
    {
        [Parameter] public Cardholder Data { get; set; }
        [Parameter] public string CardQuery { get; set; }

        private int carouselItems = 3;
        private int position;
        private int index;
        private int batch;

        private string direction = "left";

        /// <summary>
        /// Each call shifts position by 280 and index by one, with left sliding forward. Two left
        /// calls give position 560 and index 2.
        /// </summary>
        private void Slide(bool left)
        {
            if (left)
            {
                position += 280;
                index++;
            }
            else
            {
                position -= 280;
                index--;
            }

            // Forces a re-render so the new offset and button classes appear at once.
            StateHasChanged();
        }



        /// <summary>
        /// Visible only when index is above zero and the cardholder has credentials, so it stays
        /// hidden at the first item.
        /// </summary>
        private string PreviousCarouselButton => new BlazorComponentUtilities.CssBuilder()
            .AddClass("carousel-control-prev")
            .AddClass("d-block", index > 0 && Data.Credentials.Any())
            .AddClass("d-none", index == 0 || !Data.Credentials.Any())
            .Build();

        /// <summary>
        /// Shown while index is below batch minus one and credentials exist, and hidden at the last
        /// batch.
        /// </summary>
        private string NextCarouselButton => new BlazorComponentUtilities.CssBuilder()
            .AddClass("carousel-control-next")
            .AddClass("d-block", index < batch - 1 && Data.Credentials.Any())
            .AddClass("d-none", index == batch - 1 || !Data.Credentials.Any())
            .Build();
    }
}
