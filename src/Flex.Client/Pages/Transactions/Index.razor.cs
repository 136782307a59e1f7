/*
 * Shows the transactions page. During initialisation it marks loading as started, reads the cached
 * user and the cached event descriptions, and indexes those descriptions by their unique id for
 * lookup. Loading is then marked as finished.
 */
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Flex.Client.Pages.Transactions
{
    [Route("/transactions")]

    [Authorize]
    [Layout(typeof(Components.Layout.MainLayout))]
    public partial class Index : LoadableComponent
    {
        [Inject]
        private IStorageCaching _storage { get; set; }

        private UserInfo _userInfo;

        [Inject]
        private ILogger<Index> Logger { get; set; }

        [Inject]
        private HttpClient HttpClient { get; set; }

        /// <summary>
        /// When no ancestor cascades a buffer, the initialiser's own buffer with capacity 200 stays
        /// in place.
        /// </summary>
        [CascadingParameter]
        private CircularBuffer<Event> events { get; set; } = new(200);

        /// <summary>
        /// Empty until initialisation replaces it with the indexed descriptions.
        /// </summary>
        private Dictionary<int, EventDescription> descriptions = new();

        protected override async Task OnInitializedAsync()
        {
            LoadState.LoadingStarted();
            await base.OnInitializedAsync();
            _userInfo = await _storage.Retrieve<UserInfo>();

            var eventDescriptions = await _storage.Retrieve<EventDescription[]>();
            // Keys are taken from UniqueId, so two descriptions sharing an id make ToDictionary
            // throw.
            descriptions = eventDescriptions.ToDictionary(p => p.UniqueId, p => p);
            LoadState.LoadingFinished();
        }
    }
}
