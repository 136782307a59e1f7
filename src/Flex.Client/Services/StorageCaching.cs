/*
 * Caches API data per CLR type at two levels: a memory cache keyed by type name with a five-minute
 * sliding expiration, and browser localStorage reached through JS interop, keyed per type and per
 * signed-in user's "sub" claim. Retrieve checks memory first, then localStorage, discarding
 * entries from another app version or older than the type's registered span. It then fetches over
 * HTTP, paging when the registration says so, and writes the result back to both levels. Each
 * registered type has its own lock, which serializes concurrent retrievals of that type. Store
 * writes to both levels directly, and Remove and Clear delete from both.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Claims;
using System.Security.Cryptography;

using Flex.Client.Services.Abstractions;
using Flex.Client.DataObjects.CardholderDetails;
using Flex.Client.DataObjects.CardholderSearch;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Hardware.Assa;
using Flex.Client.DataObjects.Hardware.Schindler;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Programming;
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Settings;
using Flex.Shared;
using Flex.Shared.DataObjects;

using Flurl;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Internal;

using Newtonsoft.Json;

using Microsoft.JSInterop;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Services;

public class StorageCaching : IStorageCaching
{
	private readonly ILogger<StorageCaching> _logger;
	private readonly IHttpClientFactory _clientFactory;
	private readonly IJSRuntime _jsRuntime;
	private readonly IMemoryCache _memoryCache;
	private readonly AuthenticationStateProvider _authenticationProvider;
	/// <summary>
	/// Each entry holds the endpoint, how long a localStorage copy stays valid, whether the
	/// endpoint is paged, and the lock Retrieve takes. Retrieve throws for any type that is neither
	/// listed here nor added by Register.
	/// </summary>
	private readonly ConcurrentDictionary<Type, (string url, TimeSpan span, bool paged, AsyncLock)> _items = new(new Dictionary<Type, (string, TimeSpan, bool, AsyncLock)>
	{
		{ typeof(AssaCardFormat[]), ("/api/v2/hardware/assa/cardformats", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(CardFormat[]), ("/api/v2/hardware/cardformats", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(EventDescription[]), ("/api/v2/hardware/event/descriptions", DefaultStorageTimeout, true, new AsyncLock() ) },
		{ typeof(HostBasedMacro[]), ("/api/v2/hostbasedmacros", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(SchindlerMasterGroup[]), ("/api/v2/hardware/schindler/mastergroups", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(SchindlerSetting[]), ("/api/v2/hardware/schindler/settings", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(Settings), ("/api/v2/settings/global", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(SearchType[]), ("/UI/Personnel/AvailableSearches", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(PersonnelGroup[]), ("/api/v2/cardholder/groups", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(AccessLevelGroup[]), ("/api/v2/hardware/accesslevel/groups", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(UserInfo), ("/account/user", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(Tenant[]), ("/api/v2/tenants", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(Company[]), ("/api/v2/companies", DefaultStorageTimeout, true, new AsyncLock() ) },
		{ typeof(DepartmentEntry[]), ("/ui/DraravanEntry/departments", DefaultStorageTimeout, true, new AsyncLock() ) },
		{ typeof(LocationEntry[]), ("/ui/DraravanEntry/locations", DefaultStorageTimeout, true, new AsyncLock() ) },
		{ typeof(SiteEntry[]), ("/ui/DraravanEntry/sites", DefaultStorageTimeout, true, new AsyncLock() ) },
		{ typeof(TitleEntry[]), ("/ui/DraravanEntry/titles", DefaultStorageTimeout, true, new AsyncLock() ) },
		{ typeof(TimeSchedule[]), ("/api/v2/hardware/timeschedules", DefaultStorageTimeout, false, new AsyncLock() ) },
		{ typeof(TimeScheduleSet[]), ("/api/v2/hardware/timeschedulesets", DefaultStorageTimeout, false, new AsyncLock() ) },
	});

	/// <summary>
	/// Filled lazily by GetOrCreateIndexes. Remove and Clear delete from localStorage only for
	/// types whose key has already been computed here.
	/// </summary>
	private readonly ConcurrentDictionary<Type, (string path, string purpose)> _indexes = new();
	private readonly string _storeName = "localStorage";
	private readonly ISystemClock _systemClock = new SystemClock();

	/// <summary>
	/// Memory entries expire after five minutes without access, independently of the longer
	/// per-type localStorage lifetime.
	/// </summary>
	private readonly MemoryCacheEntryOptions _options =
		new MemoryCacheEntryOptions().SetSlidingExpiration(DefaultDebounceTimeout);

	private static readonly TimeSpan DefaultStorageTimeout = TimeSpan.FromMinutes(30);
	private static readonly TimeSpan DefaultDebounceTimeout = TimeSpan.FromMinutes(5);
	/// <summary>
	/// Stamped on stored items; a stored item whose version differs is discarded, so a new build
	/// refetches its data.
	/// </summary>
	private static readonly string Version = GetVersionText<StorageCaching>();

	public StorageCaching(
		ILogger<StorageCaching> logger,
		IHttpClientFactory clientFactory,
		IJSRuntime jsRuntime,
		IMemoryCache memoryCache,
		AuthenticationStateProvider authenticationProvider)
	{
		_logger = logger;
		_clientFactory = clientFactory;
		_jsRuntime = jsRuntime ?? throw new ArgumentNullException(nameof(jsRuntime));
		_memoryCache = memoryCache;
		_authenticationProvider = authenticationProvider;
	}

	public ValueTask DeleteAsync(string key)
	{
		return _jsRuntime.InvokeVoidAsync($"{_storeName}.removeItem", key);
	}

	private ValueTask SetJsonAsync<T>(string key, T data)
	{
		// String data is written as-is; anything else is serialized to JSON first.
		var value = data as string;
		if (value != null)
		{
			return _jsRuntime.InvokeVoidAsync($"{_storeName}.setItem", key, value);
		}

		var json = JsonConvert.SerializeObject(data);
		return _jsRuntime.InvokeVoidAsync($"{_storeName}.setItem", key, json);
	}

	private ValueTask SetJsonAsync(string key, string protectedJson)
	{
		return _jsRuntime.InvokeVoidAsync($"{_storeName}.setItem", key, protectedJson);
	}

	private async ValueTask<T?> GetJsonAsync<T>(string key)
	{
		// A missing, empty or whitespace item yields default(T).
		var json = (await _jsRuntime.InvokeAsync<string?>($"{_storeName}.getItem", key))!;
		if (string.IsNullOrWhiteSpace(json))
		{
			return default;
		}

		// Non-string targets are always JSON-deserialized; a string target is deserialized only
		// when the text looks like a JSON object or a quoted string, otherwise the raw text is
		// converted directly.
		if ((json.StartsWith('{') && json.EndsWith('}')) || (json.StartsWith('"') && json.EndsWith('"')) || typeof(T) != typeof(string))
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		return (T)Convert.ChangeType(json, typeof(T));
	}

	public async Task Remove<T>()
	{
		var type = typeof(T);
		// Memory entries are keyed by the short type name, so they are shared across users.
		_memoryCache.Remove(type.Name);

		// remove from storage
		if (_indexes.TryGetValue(type, out var value))
		{
			await DeleteAsync(value.path);
		}
	}

	public async Task Clear()
	{
		// Only registered types are cleared; anything stored for an unregistered type survives.
		foreach (var (type, _) in _items)
		{
			_memoryCache.Remove(type.Name);

			// remove from storage
			if (_indexes.TryGetValue(type, out var value))
			{
				await DeleteAsync(value.path);
			}
		}
	}

	public void Register<T>(string url, TimeSpan span, bool paged)
	{
		// Registering a type a second time overwrites the first registration, replacing its lock
		// with a fresh one.
		if (_items.TryAdd(typeof(T), (url, span, paged, new AsyncLock())))
		{
			return;
		}

		_items[typeof(T)] = (url, span, paged, new AsyncLock());
	}

	public Task<T> Retrieve<T>(T defaultValue) where T : class
	{
		return Retrieve(false, defaultValue);
	}

	public async Task<T> Retrieve<T>(bool forceFetch, T defaultValue = null) where T : class
	{
		var type = typeof(T);
		if (!_items.TryGetValue(type, out var store))
		{
			throw new Exception("Type is not registered");
		}

		// A second caller for the same type waits here, then normally finds the first caller's
		// result already in memory.
		using (await store.Item4.LockAsync())
		{
			if (!forceFetch && _memoryCache.TryGetValue(type.Name, out T value))
			{
				return value;
			}

			var (key, _) = await GetOrCreateIndexes(type);

			if (!forceFetch)
			{
				// The stored item is looked up under the per-user key built from the sub claim.
				var item = await GetJsonAsync<StoreItem>(key);
				if (item != null)
				{
					// A version mismatch deletes the stored item and falls through to a network
					// fetch.
					if (item.Version != Version)
					{
						_logger.LogInformation(
							"Version mismatch for [{name}], forcing refresh. Storage [{storage}] / App [{version}]",
							type.Name, item.Version, Version);
						try
						{
							await DeleteAsync(key);
						}
						catch (Exception e)
						{
							_logger.LogError(e, "Unable to clear [{name}]", type.Name);
						}
					}
					else if (_systemClock.UtcNow.UtcTicks - item.Retrieved.UtcTicks <= store.Item2.Ticks)
					{
						// Reached when the copy is fresh, compared in ticks: an item retrieved at
						// 10:00 and read at 10:20 is 20 minutes old, within the default 30, so it
						// is used; at 10:31 it is deleted and refetched.
						var dataUnprotected = string.Empty;
						try
						{
							dataUnprotected = item.Data;
						}
						catch (CryptographicException)
						{
							// Ignore
						}
						catch (Exception e)
						{
							_logger.LogError(e, "Error attempting to unprotected stored data '{name}'", type.Name);
						}

						// An empty payload, or one that fails to deserialize or yields null, falls
						// through to a fetch.
						if (!string.IsNullOrEmpty(dataUnprotected))
						{
							try
							{
								var deserializedItem = JsonConvert.DeserializeObject<T>(dataUnprotected);
								if (deserializedItem != null)
								{
									// MemoryCache.Set returns the value it stored, so this both
									// caches the value and returns it.
									return _memoryCache.Set(type.Name, deserializedItem, _options);
								}
							}
							catch (Exception e)
							{
								_logger.LogError(e, "Error deserializing stored data '{name}'", type.Name);
							}
						}
					}
					else
					{
						_logger.LogInformation("Expired: [{name}]", type.Name);
						try
						{
							await DeleteAsync(key);
						}
						catch (Exception e)
						{
							_logger.LogError(e, "Unable to clear [{name}]", type.Name);
						}
					}
				}
			}

			// Reached on forceFetch, or when both memory and storage miss, or when the stored copy
			// is stale, mismatched or unreadable.
			var fetchedData = store.Item3 ? await FetchPaged<T>(store.Item1) : await Fetch<T>(store.Item1);

			if (fetchedData != null)
			{
				// Convert to Json
				var protectedData = JsonConvert.SerializeObject(fetchedData);

				// Store "protected" data
				var item = new StoreItem { Data = protectedData, Retrieved = _systemClock.UtcNow };

				// Memory is updated before the interop write, so a failed localStorage write still
				// leaves the value cached and returned.
				_memoryCache.Set(type.Name, fetchedData, _options);
				try
				{
					await SetJsonAsync(key, item);
				}
				catch (Exception e)
				{
					_logger.LogError(e, "Unable to store in local storage");
				}

				return fetchedData;
			}
		}

		// A null fetch result leaves both caches untouched and returns the caller's default, which
		// is null unless one was given.
		return defaultValue;
	}

	/// <summary>
	/// Takes no per-type lock and does not check registration. The new timestamp restarts the
	/// stored item's lifetime.
	/// </summary>
	public async Task Store(Type type, object value)
	{
		// Convert to Json
		var protectedData = JsonConvert.SerializeObject(value);

		// Store "protected" data
		var (key, _) = await GetOrCreateIndexes(type);
		var item = new StoreItem { Data = protectedData, Retrieved = _systemClock.UtcNow };

		_memoryCache.Set(type.Name, value, _options);
		try
		{
			await SetJsonAsync(key, item);
		}
		catch (Exception e)
		{
			_logger.LogError(e, "Unable to store in local storage '{name}'", type.Name);
		}
	}

	public Task Store<T>(T value)
	{
		var type = typeof(T);
		return Store(type, value!);
	}

	private async Task<T?> Fetch<T>(string url)
	{
		_logger.LogInformation("Retrieving [{name}]", typeof(T).Name);

		// Uses the named "API" client.
		using var httpClient = _clientFactory.CreateClient("API");

		// A null response returns default. A response whose status is not success is logged and
		// also returns default, which Retrieve turns into its default value.
		var jsend = await httpClient.GetJsendAsync(url);
		if (jsend == null)
		{
			return default;
		}

		if (jsend?.IsSuccess() == true)
		{
			return jsend.Deserialize<T>();
		}

		_logger.LogWarning("Retrieval failed: '{message}'\r\n[{url}]", jsend.Message, url);
		return default;
	}

	private async Task<T?> FetchPaged<T>(string url)
	{
		_logger.LogInformation("Retrieving [{name}]", typeof(T).Name);

		// Requests pages of 500 records. With 1200 in total, three requests return 500, 500 and
		// 200 items, filling slots 0 to 1199. The loop stops when NextPageUrl comes back empty.
		var pageUrl = url.SetQueryParam("pageSize", 500, Flurl.NullValueHandling.Remove);
		Array? result = null;

		int index = 0;
		using var httpClient = _clientFactory.CreateClient("API");
		do
		{
			var jsend = await httpClient.GetAsync<PagedJSendResponse>(pageUrl);
			if (jsend == null)
			{
				return default;
			}

			if (jsend?.IsSuccess() == true)
			{
				pageUrl = jsend.NextPageUrl;

				// The array is sized once, from the first successful page's total, using T's
				// element type, so T must be an array type. Slots that no page fills stay null.
				result ??= Array.CreateInstance(typeof(T).GetElementType()!, jsend.TotalNumberOfRecords);
				if (jsend.Deserialize<T>() is System.Collections.IEnumerable enumerable)
				{
					foreach (var v in enumerable)
					{
						result.SetValue(v, index++);
					}
				}
			}
			else
			{
				_logger.LogWarning("Retrieval failed: '{message}'\r\n[{url}]", jsend.Message, url);
				// A failed page discards every page already read.
				return default;
			}
		} while (!string.IsNullOrEmpty(pageUrl));

		return (T)(object)result!;
	}

	private async Task<(string path, string purpose)> GetOrCreateIndexes(Type type)
	{
		// The key is computed once per type, then reused for the life of this instance.
		if (_indexes.TryGetValue(type, out var value))
		{
			return value;
		}

		var purpose = await GeneratePurpose(type).ConfigureAwait(false);

		// For Tenant[] with sub claim S, the purpose is "Tenant[]:localStorage:S" and the key is
		// the runtime type's full name followed by ":localStorage:Tenant[]:localStorage:S".
		var path = CreatePurposeFromKey(purpose);

		_indexes.TryAdd(type, (path, purpose));
		return (path, purpose);
	}

	private string CreatePurposeFromKey(string key)
	{
		return $"{GetType().FullName}:{_storeName}:{key}";
	}

	private async Task<string> GeneratePurpose(MemberInfo type)
	{
		var claim = (await _authenticationProvider.GetAuthenticationStateAsync())
			.User
			.Claims
			.FirstOrDefault(p => p.Type == "sub");

		// Without a sub claim, every session gets the same key for a type.
		return claim == null
			? $"{type.Name}:{_storeName}"
			: $"{type.Name}:{_storeName}:{claim.Value}";
	}

	private static string GetVersionText<T>()
	{
		var assembly = typeof(T).Assembly;
		var asmInformationalVersion = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
		// Prefers the informational version, then the assembly version, and falls back to an empty
		// string.
		return asmInformationalVersion?.InformationalVersion ?? assembly.GetName().Version?.ToString() ?? "";
	}

	private class StoreItem
	{
		public DateTimeOffset Retrieved { get; set;}
		public string? Data { get; set; }
		/// <summary>
		/// A newly constructed item is stamped with the running app's version.
		/// </summary>
		public string? Version { get; set; } = StorageCaching.Version;
	}
}
