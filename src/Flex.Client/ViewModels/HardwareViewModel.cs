/*
 * Holds a hardware tree for display. It loads the top level from the server and fetches a
 * collection node's children only when that node is expanded. Refresh builds its query from
 * Flatten and Filter and clears the selection and items while busy. It stores the deserialized
 * items only on success. Assigning Filter a different set of values triggers a reload.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flurl;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using Radzen;

namespace Flex.Client.ViewModels
{
	public class HardwareViewModel : ViewModelBase
	{
		private readonly HttpClient _httpClient;
		private readonly ILogger _logger;
		private readonly IStorageCaching _storage;
		/// <summary>
		/// Set only after the first Refresh completes, so if the first load throws, Initialize
		/// tries again.
		/// </summary>
		private bool _isInitialized;
		private HardwareTreeItem[] _treeItems = Array.Empty<HardwareTreeItem>();
		private string[] _filter = Array.Empty<string>();

		public HardwareViewModel(
			HttpClient httpClient,
			ILogger<HardwareViewModel> logger,
			IStorageCaching storage)
		{
			_httpClient = httpClient;
			_logger = logger;
			_storage = storage;
		}

		public HardwareTreeItem[] TreeItems
		{
			get => _treeItems;
			private set => SetValue(ref _treeItems, value);
		}

		public object? SelectedTreeItem { get; set; }

		public string[] Filter
		{
			get => _filter;
			set
			{
				if (Filter is not null && value is not null)
				{
					// Compares the two arrays sorted, so replacing ["b","a"] with ["a","b"] causes
					// no reload.
					if (Filter.OrderBy(p => p).SequenceEqual(value.OrderBy(p => p)))
					{
						return;
					}
				}

				_filter = value;
				Refresh();
			}
		}

		public bool Flatten { get; set; }

		public async Task Initialize()
		{
			if (_isInitialized)
			{
				return;
			}

			await Refresh();
			_isInitialized = true;
		}

		public async Task Refresh()
		{
			IsBusy = true;
			SelectedTreeItem = null;
			TreeItems = null;

			var query = $"?flatten={Flatten}";
			// With Flatten false and Filter ["x","y"], the query becomes
			// ?flatten=False&filter=x&filter=y.
			query = Filter.Aggregate(query, (current, item) => $"{current}&filter={item}");

			try
			{
				var response = await _httpClient.GetJsendAsync($"/api/v2/hardware/tree/{query}");
				if (response.IsSuccess())
				{
					TreeItems = response.Deserialize<HardwareTreeItem[]>();
				}
			}
			finally
			{
				IsBusy = false;
			}
		}

		public async Task TreeExpanded(TreeExpandEventArgs args)
		{
			if (args.Value is not HardwareTreeItem { IsCollection: true } item)
			{
				return;
			}

			// Children are fetched only when the node has none yet and a non-empty key, and the
			// result is stored on the node itself, so later expansions reuse it.
			if (item.Items is null || !item.Items.Any())
			{
				if (item.UniqueKey != null && item.UniqueKey != Guid.Empty)
				{
					var url = "/api/v2/hardware/tree"
						.SetQueryParam("type", item.Type, NullValueHandling.Remove)
						.SetQueryParam("uniqueKey", item.UniqueKey, NullValueHandling.Remove);

					var response = await _httpClient.GetJsendAsync(url);
					if (response.IsSuccess())
					{
						item.Items = response.Deserialize<HardwareTreeItem[]>();
					}
				}
			}
		}
	}
}
