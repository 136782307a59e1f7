/*
 * Loads localization entries from a base JSON file and its culture-specific sibling files, caches
 * the merged list in memory under the resource path, and answers lookups from that list. The
 * constructor runs the load, so each instance gets its list either from the cache or from disk.
 * Indexers find the first entry with a matching key through GetStringSafely and fall back to the
 * key itself, marking it as not found. Lookups with an explicit culture read the entry's Cultures
 * map instead of its default Value.
 */
using System.Globalization;
using System.IO.Abstractions;
using System.Resources;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;

namespace Flex.Localization.Json;

public class JsonStringLocalizer : IStringLocalizer
{
    /// <summary>
    /// After loading, this is the same list object stored in the memory cache, so localizers built
    /// for the same path share it.
    /// </summary>
    private List<JsonLocalizationFormat> _localization = new();
    private readonly IFileSystem _fileSystem;
    private readonly IMemoryCache _memCache;
    protected readonly string ResourcePath;



    public JsonStringLocalizer(IFileSystem fileSystem, IMemoryCache memCache, string resourcePath)
    {
        this._fileSystem = fileSystem;
        this._memCache = memCache;
        ResourcePath = resourcePath;
        InitJsonStringLocalizer();
    }

    private void InitJsonStringLocalizer()
    {
        // On a cache miss TryGetValue leaves this field null; it is replaced with a new list below
        // before anything reads it.
        if (_memCache.TryGetValue(ResourcePath, out _localization))
        {
            return;
        }
        var paths = new List<string> { ResourcePath };
        var fileName = _fileSystem.Path.GetFileNameWithoutExtension(ResourcePath);

        var directory = _fileSystem.Path.GetDirectoryName(ResourcePath);
        // A bare file name has no directory part, so the search falls back to the current
        // directory.
        if (string.IsNullOrEmpty(directory))
        {
            directory = ".";
        }
        // Example: for "Resources/app.json" the name is "app" and the pattern "app.*.json" picks
        // up files such as "app.fr.json" or "app.en-US.json".
        var cultureFiles = _fileSystem.Directory.GetFiles(directory, fileName + ".*.json");

        if (cultureFiles.Any())
        {
            paths.AddRange(cultureFiles);
        }

        _localization = new List<JsonLocalizationFormat>();
        // Entries from every file are appended in order with the base file first; files that do
        // not exist are skipped. Duplicate keys are all kept, but lookups take the first match, so
        // the earliest file wins.
        foreach (var path in paths)
        {
            if (_fileSystem.File.Exists(path))
            {
                var localization = JsonConvert.DeserializeObject<List<JsonLocalizationFormat>>(_fileSystem.File.ReadAllText(path)!)!;
                if (localization.Any())
                {
                    _localization.AddRange(localization);
                }
            }
        }

        // The cached list is dropped after 30 minutes without access; the next constructor for
        // this path then reads the files again.
        var options = new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromMinutes(30));
        _memCache.Set(ResourcePath, _localization, options);
    }

    public virtual LocalizedString this[string name]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            var value = GetStringSafely(name, null);
            // A missing key yields the key itself as the text, with ResourceNotFound set to true.
            return new LocalizedString(name, value ?? name, value == null, ResourcePath);
        }
    }

    public virtual LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // No culture is passed, so this uses the entry's default Value rather than a
            // culture-specific translation.
            var value = GetStringSafely(name, null);
            var format = value ?? name;

            // Example: a text "Hello {0}" with argument "Ann" gives "Hello Ann"; a missing key is
            // used as the format string itself.
            var val = string.Format(format, arguments);
            return new LocalizedString(name, val, value == null, ResourcePath);
        }
    }

    public virtual IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        => GetAllStrings(includeParentCultures, CultureInfo.CurrentUICulture);

    /// <summary>
    /// A null culture gives a fresh instance of this class for the same path, which loads from the
    /// cache if the entry is still there.
    /// </summary>
    public IStringLocalizer WithCulture(CultureInfo? culture)
        => culture != null ? new JsonWithCultureStringLocalizer(_fileSystem, _memCache, ResourcePath, culture) : new JsonStringLocalizer(_fileSystem, _memCache, ResourcePath);

    protected IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures, CultureInfo culture)
    {
        if (culture == null)
        {
            throw new ArgumentNullException(nameof(culture));
        }

        // With parent cultures requested, only keys of entries that have at least one culture
        // translation are listed; otherwise every loaded key is listed, duplicates included.
        var resourceNamesList = includeParentCultures
            ? GetResourceNamesFromCultureHierarchy(culture)
            : _localization.Select(p => p.Key);

        foreach (var key in resourceNamesList!)
        {
            // Because a culture is always passed here, values come only from the Cultures map, so
            // an entry with no translation for this exact culture name is returned as its key,
            // marked not found.
            var value = GetStringSafely(key, culture);
            yield return new LocalizedString(key, value ?? key, value == null, ResourcePath);
        }
    }

    /// <summary>
    /// A null culture returns the entry's default Value. A given culture must match a Cultures key
    /// exactly, with no fallback to the parent culture. For example, an entry whose Cultures map is
    /// {"fr": "Bonjour"} returns null for culture "fr-FR".
    /// </summary>
    protected string? GetStringSafely(string name, CultureInfo? culture)
    {
        if (name == null)
        {
            throw new ArgumentNullException(nameof(name));
        }
        var currentCulture = culture ?? CultureInfo.CurrentUICulture;
        var localization = _localization.FirstOrDefault(p => p.Key == name);
        if (localization == null)
        {
            return null;
        }
        if (culture == null)
        {
            return localization.Value;
        }
        else if (!localization.Cultures.ContainsKey(currentCulture.Name))
        {
            return null;
        }

        return localization.Cultures[currentCulture.Name];

    }
    private IEnumerable<string> GetResourceNamesFromCultureHierarchy(CultureInfo startingCulture)
    {
        var currentCulture = startingCulture;
        var resourceNames = new HashSet<string>();
        var hasAnyCultureFile = false;
        while (true)
        {
            // The filter does not depend on the culture being visited, so each pass adds the same
            // keys and the HashSet drops the repeats.
            var results = _localization.Where(p => p.Cultures.Any()).Select(p => p.Key);
            if (results != null)
            {
                foreach (var item in results)
                {
                    resourceNames.Add(item);
                }
                hasAnyCultureFile = true;
            }
            // The invariant culture is its own parent, so this ends the walk at the root of the
            // hierarchy.
            if (currentCulture == currentCulture.Parent)
            {
                // currentCulture begat currentCulture, probably the InvariantCulture
                break;
            }

            currentCulture = currentCulture.Parent;
        }

        if (!hasAnyCultureFile)
        {
            // We could not find any resource for the entire hierarchy, throw
            throw new MissingManifestResourceException("No JSON resource exist for the current culture.");
        }

        return resourceNames;
    }
}
