/*
 * Page at /authentication/{action} that anonymous users can reach, with an empty layout, the
 * route's action segment and injected navigation and logging.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Pages.Authentication
{
    [Authorize]
    [AllowAnonymous]
    [Layout(typeof(Components.Layout.EmptyLayout))]
    [Route("/authentication/{action}")]
    public partial class Index : ComponentBase
    {
        /// <summary>
        /// Filled from the {action} route segment.
        /// </summary>
        [Parameter] public string Action { get; set; }

        [Inject] private NavigationManager _navigation { get; set; }

        [Inject] private ILogger<Index> _logger { get; set; }
    }
}
