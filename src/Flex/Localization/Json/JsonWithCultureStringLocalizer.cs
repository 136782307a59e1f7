/*
 * Gives every lookup the culture passed to the constructor rather than the caller's culture, using
 * the base class's GetStringSafely and GetAllStrings. A missing text falls back to the key and is
 * flagged as not found.
 */
using System.Globalization;
using System.IO.Abstractions;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Localization;

namespace Flex.Localization.Json;

/// <summary>
/// A JsonStringLocalizer that reads the texts of one given culture instead of the default Value.
/// </summary>
public class JsonWithCultureStringLocalizer : JsonStringLocalizer
{
    private readonly CultureInfo _culture;

    public JsonWithCultureStringLocalizer(IFileSystem fileSystem, IMemoryCache memCache, string resourcePath, CultureInfo culture)
        : base(fileSystem, memCache, resourcePath)
    {
        _culture = culture;
    }

    public override LocalizedString this[string name]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            var value = GetStringSafely(name, _culture);
            // With no text, the key becomes the value and ResourceNotFound is true, so callers
            // still get something they can display.
            return new LocalizedString(name, value ?? name, value == null, ResourcePath);
        }
    }

    public override LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            var value = GetStringSafely(name, _culture);
            var format = value ?? name;
            // A missing text makes the key the format string. For example, key "Hi {0}" with
            // argument "Ann" gives "Hi Ann" with ResourceNotFound true.
            var val = string.Format(format, arguments);
            return new LocalizedString(name, val, value == null, ResourcePath);
        }
    }

    public override IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        => GetAllStrings(includeParentCultures, _culture);
}
