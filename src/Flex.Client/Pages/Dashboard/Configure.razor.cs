/*
 * Loads the dashboard widgets for the configuration page and holds them for rendering. During
 * initialisation it marks loading as started, reads the cached user, and requests the widget list
 * in its settings-only form. On a successful reply, the widgets are deserialised through a
 * converter that builds concrete widget types. Loading is then marked as finished.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Pages.Dashboard
{
    [Route("/dashboard/configure")]
    [Route("/dashboard/configure/{Widget}")]

    [Authorize]
    [Layout(typeof(Components.Layout.MainLayout))]
    public partial class Configure : LoadableComponent
	{
        [Inject]
        private IStorageCaching _storage { get; set; }

        [Inject]
        private ILogger<Configure> Logger { get; set; }

        [Inject]
        private HttpClient HttpClient { get; set; }

        private UserInfo _userInfo;
        /// <summary>
        /// Stays null when the request does not succeed, because it is assigned only on the success
        /// branch.
        /// </summary>
        private IDashboardWidget[] Widgets = null;

        /// <summary>
        /// Bound from the {Widget} segment of the second route; it keeps its default of null when
        /// the page is reached through /dashboard/configure.
        /// </summary>
        [Parameter]
        public string Widget { get; set; }

        protected override async Task OnInitializedAsync()
        {
            LoadState.LoadingStarted();
            await base.OnInitializedAsync();
            _userInfo = await _storage.Retrieve<UserInfo>();

            // settingsOnly=true asks the endpoint for the widgets' settings form.
            var result = await HttpClient.GetJsendAsync("/ui/dashboard/widgets?settingsOnly=true");
			if (result.IsSuccess()) 
			{
                // WidgetJsonCreationConverter turns each JSON element into a concrete
                // IDashboardWidget, since an interface array cannot be instantiated directly.
                Widgets = result.Deserialize<IDashboardWidget[]>(Array.Empty<IDashboardWidget>(), new WidgetJsonCreationConverter());
            }
            LoadState.LoadingFinished();
		}
	}
}
