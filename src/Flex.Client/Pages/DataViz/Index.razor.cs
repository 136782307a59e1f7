using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Flex.Client.Pages.DataViz
{
    [Route("/dataviz")]

	[Authorize]
	[Layout(typeof(Components.Layout.MainLayout))]
    public partial class Index : ComponentBase, IAsyncDisposable
    {
        [Inject]
        private ILogger<Index> _logger { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        private IStorageCaching _storage { get; set; }

        private ElementReference _dashboard;
        private UserInfo _userInfo;
        private bool _userLoaded;
        private bool _dashboardInitialised;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _userInfo = await _storage.Retrieve<UserInfo>();
            _userLoaded = true;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
			// The element reference is only bound after a render, so the dashboard is
			// initialised once, after the first render that binds it (the user has loaded and holds the
			// right), and not in OnInitializedAsync.
			if (_userLoaded && !_dashboardInitialised && _dashboard.Id != null) 
			{
                _dashboardInitialised = true;
                await _dashboard.DxDashboardInit(_jsRuntime, _logger, _userInfo);
			}
		}

        /// <summary>
        /// Disposal always calls the dashboard teardown, even when NoAccess was shown and the div
        /// never rendered.
        /// </summary>
        public async ValueTask DisposeAsync() =>
            await _dashboard.DxDashboardDispose(_jsRuntime, _logger);
    }
}
