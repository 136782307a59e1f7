/*
 * Shows the home dashboard as a draggable Muuri grid of widgets whose content is refreshed by
 * polling. On initialisation it reads the cached user for the greeting and subscribes to widget
 * events on the provider's hub before polling starts. After the first render it sets up the grid,
 * and Dispose undoes the subscription and stops polling.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Pages.Dashboard
{
    [Route("/")]

    [Authorize]
    [Layout(typeof(Components.Layout.MainLayout))]
    public partial class Index : WidgetContainer
	{
        [Inject]
        private IStorageCaching _storage { get; set; }

		[Inject]
		private HttpClient _client { get; set; }

        [Inject]
        private IWidgetProvider _widgetProvider { get; set; }

        [Inject]
        private ILogger<Index> _logger { get; set; }

        private UserInfo _userInfo;

		/// <summary>
		/// A null user or an empty name gives "Welcome", while a Name of "Admin" gives "Welcome,
		/// Admin".
		/// </summary>
		private string PageTitle() 
		{
            var pageTitle = "Welcome";
            if (_userInfo is not null && !string.IsNullOrEmpty(_userInfo.Name))
            {
                pageTitle += $", {_userInfo.Name}";
            }
			return pageTitle;
        }

		protected override async Task OnInitializedAsync()
		{
			await base.OnInitializedAsync();
            _userInfo = await _storage.Retrieve<UserInfo>();

            // Subscribing before StartPolling means the first polled results already reach this
            // handler.
            _widgetProvider.Hub.Subscribe<WidgetEvent>(this, (p) =>
            {
				// Only events with no hardware type and a null or empty key are applied here, and
				// any other event is ignored.
				if (string.IsNullOrEmpty(p.HardwareType) && (p.UniqueKey == null || p.UniqueKey == Guid.Empty))
				{
                    // The grid is re-laid out only when UpdateWidgets reports a change, which
                    // skips layout work on unchanged polls.
                    if (UpdateWidgets(p.Widgets))
                    {
                        MuuriRefreshLayout();
                    }
				}
			});
            _widgetProvider.StartPolling();
		}

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The grid is initialised once, on the first render, because the element it binds to
            // exists only after rendering.
            if (!firstRender)
            {
                return;
            }
            if (MuuriGrid == null) 
			{
                return;
            }
            // Elements matching .grid-item become grid items, and a drag can start only from an
            // item's .grid-item-header.
            await MuuriGrid.Value.MuuriInit(Runtime, _logger, new { Items = ".grid-item", Dragging = new { Handle = ".grid-item-header" } });
        }

        public override void Dispose()
        {
            // Unsubscribing before StopPolling keeps the handler from firing on this page while it
            // is being torn down.
            _widgetProvider.Hub.Unsubscribe<WidgetEvent>(this);
			_widgetProvider.StopPolling();
			base.Dispose();
		}
	}
}
