/*
 * Signed-in page at /cardholder/infoready/tracehistory/{Id} that turns the short-guid route Id
 * into a Guid and loads the cached user info on initialization.
 */
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace Flex.Client.Pages.CardHolders
{
    [Authorize]
    [Layout(typeof(Components.Layout.MainLayout))]
    [Route("/cardholder/infoready/tracehistory/{Id}")]
    public partial class TraceHistory : LoadableComponent
    {
        [Parameter]
        public string Id { get; set; }

        [Inject]
        private IStorageCaching _storage { get; set; }

        private Guid uniqueKey;
        private UserInfo _userInfo;

        /// <summary>
        /// Runs on every parameter set, so uniqueKey follows Id when the route changes for the same
        /// component instance.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Assigning the string relies on ShortGuid's implicit conversion from string.
            ShortGuid shortGuid = Id;
            uniqueKey = shortGuid.Guid;
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Stays null until this await finishes, so a render before then sees no user info.
            _userInfo = await _storage.Retrieve<UserInfo>(false, null);
        }
    }
}
