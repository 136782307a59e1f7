/*
 * Routed page at /alarms for signed-in users. When it initializes, it loads the cached user info
 * and event descriptions, fetches alarms from the hardware API into a circular buffer, and marks
 * loading as started and finished around that work.
 */
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Flex.Client.Pages.Alarms
{
    [Authorize]
    [Layout(typeof(Components.Layout.MainLayout))]
    [Route("/alarms")]
    public partial class Index : LoadableComponent
    {
        [Inject]
        private IStorageCaching _storage { get; set; }

        [Inject]
        private ILogger<Index> Logger { get; set; }

        [Inject]
        private HttpClient HttpClient { get; set; }

        /// <summary>
        /// Event descriptions keyed by UniqueId, rebuilt from the cache in OnInitializedAsync.
        /// </summary>
        private Dictionary<int, EventDescription> descriptions = new Dictionary<int, EventDescription>();

        /// <summary>
        /// Starts as an empty buffer so the page has a non-null collection before loading
        /// completes. A successful fetch replaces it with a buffer of capacity 50.
        /// </summary>
        private CircularBuffer<Alarm> alarms = new CircularBuffer<Alarm>(200, new Alarm[] { });

        UserInfo _userInfo;

        protected override async Task OnInitializedAsync()
        {
            LoadState.LoadingStarted();

            await base.OnInitializedAsync();

            _userInfo = await _storage.Retrieve<UserInfo>(false, null);

            EventDescription[] types = await _storage.Retrieve<EventDescription[]>(false, null);
            // ToDictionary throws if two descriptions share a UniqueId.
            descriptions = types.ToDictionary(p => p.UniqueId, p => p);

            PagedJSendResponse response = await HttpClient.GetPagedJsendAsync("/api/v2/hardware/alarms", 1, 50);

            // On failure the empty initial buffer is kept, and loading is still marked finished.
            if (response.IsSuccess())
            {
                Alarm[] alarmsarray = response.Deserialize<Alarm[]>();

                alarms = new CircularBuffer<Alarm>(50, alarmsarray);
            }

            // Not reached if an earlier await throws, because there is no try/finally around the
            // work.
            LoadState.LoadingFinished();
        }
    }
}
