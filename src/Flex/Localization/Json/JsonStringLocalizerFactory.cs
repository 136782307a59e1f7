using System.IO.Abstractions;
using System.Reflection;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace Flex.Localization.Json;

/// <summary>
/// Creates JsonStringLocalizers over the JSON files in the ResourcesPath folder beside the
/// application: SharedResource.json for no type and no base name, the JsonLocation of a type or
/// "{type name}.json" for a type, "{baseName}.json" for a base name.
/// </summary>
public class JsonStringLocalizerFactory : IStringLocalizerFactory
{
    public const string SharedResourceName = "SharedResource";

    private readonly IFileSystem _fileSystem = new FileSystem();
    private readonly IMemoryCache _memCache;
    private readonly string _resourcesPath;

    public JsonStringLocalizerFactory(IOptions<LocalizationOptions> localizationOptions, IMemoryCache memCache)
    {
        _memCache = memCache;
        _resourcesPath = _fileSystem.Path.Combine(AppContext.BaseDirectory, localizationOptions.Value.ResourcesPath ?? string.Empty);
    }

    public IStringLocalizer Create(Type resourceSource)
    {
        if (resourceSource == null)
        {
            return Create(null, null);
        }

        var location = resourceSource.GetTypeInfo().GetCustomAttribute<JsonLocationAttribute>()?.JsonLocation
                       ?? resourceSource.Name + ".json";
        return new JsonStringLocalizer(_fileSystem, _memCache, _fileSystem.Path.Combine(_resourcesPath, location));
    }

    public IStringLocalizer Create(string baseName, string location)
        => new JsonStringLocalizer(_fileSystem, _memCache, _fileSystem.Path.Combine(_resourcesPath, (baseName ?? SharedResourceName) + ".json"));
}
