/*
 * Wraps JavaScript interop calls that list video devices and that get, set or remove keys in
 * browser storage. A null runtime yields an already completed default ValueTask instead of a
 * JavaScript call.
 */
using Flex.Client.Components.PhotoTaking;

namespace Microsoft.JSInterop;

public static class IJSRuntimeExtensions
{
	public static ValueTask<Device[]> GetVideoDevicesAsync(this IJSRuntime jsRuntime)
	{
		if (jsRuntime == null)
		{
			return default;
		}

		return jsRuntime.InvokeAsync<Device[]>("flex.userMedia.getVideoDevices");
	}

	public static ValueTask<T> PersistGetAsync<T>(this IJSRuntime jsRuntime, string key, string store = "localStorage")
	{
		if (jsRuntime == null)
		{
			return default;
		}

		// The store name prefixes the function identifier, so "sessionStorage" produces the call
		// sessionStorage.getItem(key).
		return jsRuntime.InvokeAsync<T>(store + ".getItem", key);
	}

	public static ValueTask PersistSetAsync(this IJSRuntime jsRuntime, string key, string value, string store = "localStorage")
	{
		if (jsRuntime == null)
		{
			return default;
		}

		return jsRuntime.InvokeVoidAsync(store + ".setItem", key, value);
	}

	public static ValueTask PersistDeleteAsync(this IJSRuntime jsRuntime, string key, string store = "localStorage")
	{
		if (jsRuntime == null)
		{
			return default;
		}

		return jsRuntime.InvokeVoidAsync(store + ".removeItem", key);
	}
}
