/*
 * Wraps a string localizer so that any text that is found is rendered by
 * ILiquidTemplateRender.Parse with named placeholder values before it is returned. Every lookup
 * funnels into the string-keyed indexer: missing resources come back unchanged, while found ones
 * are rendered and rewrapped with the same name and searched location. Dictionary arguments are
 * first turned into constant lambda expressions whose parameter name carries the placeholder name.
 * The generic class repeats the same logic over IStringLocalizer<TResourceSource> and reuses the
 * non-generic class's placeholder conversion.
 */
using Flex.Common;
using Flex.Liquid;
using Microsoft.Extensions.Localization;
using System.Linq.Expressions;

namespace Flex.Localization.Liquid;

/// <summary>
/// Adds lookups that take placeholder values either as expressions or as a dictionary, plus bulk
/// lookups that return results keyed by the requested keys.
/// </summary>
public interface ILiquidStringLocalizer : IStringLocalizer
{
    LocalizedString this[string key, params Expression<Func<string, object>>[] args] { get; }
    LocalizedString this[Localize localize, params Expression<Func<string, object>>[] args] { get; }

    /// <summary>
    /// Each entry supplies one named placeholder value for the template. Preferred over the
    /// expressions when the call gives a target-typed new() of entries.
    /// </summary>
    [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    LocalizedString this[Localize localize, Dictionary<string, object> args] { get; }

    Dictionary<string, LocalizedString> ToDictionary(Dictionary<Localize, Expression<Func<string, object>>[]> args);
    Dictionary<string, LocalizedString> ToDictionary(params string[] keys);
    Dictionary<string, LocalizedString> ToDictionary(params Localize[] localizes);

}

/// <summary>
/// Marker interface that lets dependency injection hand out a localizer tied to a resource type.
/// </summary>
public interface ILiquidStringLocalizer<out TResourceSource> : ILiquidStringLocalizer
{
}


public class LiquidStringLocalizer : ILiquidStringLocalizer
{
    private readonly IStringLocalizer _localizer;
    private readonly ILiquidTemplateRender _templateRender;

    public LiquidStringLocalizer(
        IStringLocalizer localizer,
        ILiquidTemplateRender templateRender)
    {
        _localizer = localizer;
        _templateRender = templateRender;

    }
    public virtual LocalizedString this[string name, params Expression<Func<string, object>>[] args]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            var localized = _localizer.GetString(name);
            // Missing resources skip rendering entirely and are returned exactly as the inner
            // localizer produced them.
            if (localized.ResourceNotFound)
            {
                return localized;
            }

            var value = _templateRender.Parse(localized, args);
            // ResourceNotFound is always false at this point, since the not-found case has already
            // returned.
            return new LocalizedString(name, value, localized.ResourceNotFound, localized.SearchedLocation);
        }
    }

    /// <summary>
    /// The Localize value is converted with AsString before the lookup.
    /// </summary>
    public virtual LocalizedString this[Localize localize, params Expression<Func<string, object>>[] args] => this[localize.AsString(), args];

    /// <summary>
    /// Example: the entry {"user": "Ann"} becomes one expression, user =&gt; "Ann", whose parameter
    /// name carries the key.
    /// </summary>
    public virtual LocalizedString this[Localize localize, Dictionary<string, object> args] => this[localize.AsString(), Placeholders(args)];

    /// <summary>
    /// The entries as the expressions the template render takes: each named by its key, giving its value.
    /// </summary>
    internal static Expression<Func<string, object>>[] Placeholders(Dictionary<string, object> args)
        => args.Select(p => Expression.Lambda<Func<string, object>>(Expression.Constant(p.Value, typeof(object)), Expression.Parameter(typeof(string), p.Key))).ToArray();

    /// <summary>
    /// Result keys come from Localize.ToString(), while lookups use AsString(). A null expression
    /// array is replaced by an empty one. Two Localize values with the same ToString() make
    /// ToDictionary throw ArgumentException.
    /// </summary>
    public virtual Dictionary<string, LocalizedString> ToDictionary(Dictionary<Localize, Expression<Func<string, object>>[]> args)
        => args.Select(p => new
        {
            key = p.Key.ToString(),
            value = this[p.Key, p.Value ?? Array.Empty<Expression<Func<string, object>>>()]
        }).ToDictionary(p => p.key, p => p.value);
    /// <summary>
    /// Each key is rendered with no placeholder values, through the expression overload called with
    /// an empty params array.
    /// </summary>
    public virtual Dictionary<string, LocalizedString> ToDictionary(params Localize[] args)
      => args.Select(p => new
      {
          key = p.ToString(),
          value = this[p]
      }).ToDictionary(p => p.key, p => p.value);
    /// <summary>
    /// Duplicate names in the array make ToDictionary throw ArgumentException.
    /// </summary>
    public virtual Dictionary<string, LocalizedString> ToDictionary(params string[] args)
        => args.Select(p => new
        {
            key = p,
            value = this[p]
        }).ToDictionary(p => p.key, p => p.value);
    /// <summary>
    /// Explicit IStringLocalizer implementation: callers holding the plain interface still get the
    /// rendered text, with an empty placeholder set.
    /// </summary>
    LocalizedString IStringLocalizer.this[string name]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            var localized = _localizer.GetString(name);
            if (localized.ResourceNotFound)
            {
                return localized;
            }

            var value = _templateRender.Parse(localized, Array.Empty<Expression<Func<string, object>>>());
            return new LocalizedString(name, value, localized.ResourceNotFound, localized.SearchedLocation);
        }
    }

    /// <summary>
    /// The positional arguments are not passed on; the text is rendered with an empty placeholder
    /// set, just like the single-name indexer.
    /// </summary>
    LocalizedString IStringLocalizer.this[string name, params object[] arguments]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            var localized = _localizer.GetString(name);
            if (localized.ResourceNotFound)
            {
                return localized;
            }

            var value = _templateRender.Parse(localized, Array.Empty<Expression<Func<string, object>>>());
            return new LocalizedString(name, value, localized.ResourceNotFound, localized.SearchedLocation);
        }
    }

    /// <summary>
    /// Returns the inner localizer's texts as they are, without rendering.
    /// </summary>
    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        => _localizer.GetAllStrings(includeParentCultures);

}


/// <summary>
/// Same behavior as the non-generic class, but it takes the typed localizer, so resources are
/// chosen for TResourceSource.
/// </summary>
public class LiquidStringLocalizer<TResourceSource> : ILiquidStringLocalizer<TResourceSource>
{
    private readonly IStringLocalizer _localizer;
    private readonly ILiquidTemplateRender _templateRender;

    public LiquidStringLocalizer(
        IStringLocalizer<TResourceSource> localizer,
        ILiquidTemplateRender templateRender)
    {
        _localizer = localizer;
        _templateRender = templateRender;

    }
    public virtual LocalizedString this[string name, params Expression<Func<string, object>>[] args]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            var localized = _localizer.GetString(name);
            if (localized.ResourceNotFound)
            {
                return localized;
            }

            var value = _templateRender.Parse(localized, args);
            return new LocalizedString(name, value, localized.ResourceNotFound, localized.SearchedLocation);
        }
    }

    public virtual LocalizedString this[Localize localize, params Expression<Func<string, object>>[] args] => this[localize.AsString(), args];

    /// <summary>
    /// Reuses the non-generic class's conversion, so dictionary entries become the same constant
    /// expressions.
    /// </summary>
    public virtual LocalizedString this[Localize localize, Dictionary<string, object> args] => this[localize.AsString(), LiquidStringLocalizer.Placeholders(args)];

    public virtual Dictionary<string, LocalizedString> ToDictionary(Dictionary<Localize, Expression<Func<string, object>>[]> args)
        => args.Select(p => new
        {
            key = p.Key.ToString(),
            value = this[p.Key, p.Value ?? Array.Empty<Expression<Func<string, object>>>()]
        }).ToDictionary(p => p.key, p => p.value);
    public virtual Dictionary<string, LocalizedString> ToDictionary(params Localize[] args)
      => args.Select(p => new
      {
          key = p.ToString(),
          value = this[p]
      }).ToDictionary(p => p.key, p => p.value);
    public virtual Dictionary<string, LocalizedString> ToDictionary(params string[] args)
        => args.Select(p => new
        {
            key = p,
            value = this[p]
        }).ToDictionary(p => p.key, p => p.value);
    LocalizedString IStringLocalizer.this[string name]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            var localized = _localizer.GetString(name);
            if (localized.ResourceNotFound)
            {
                return localized;
            }

            var value = _templateRender.Parse(localized, Array.Empty<Expression<Func<string, object>>>());
            return new LocalizedString(name, value, localized.ResourceNotFound, localized.SearchedLocation);
        }
    }

    LocalizedString IStringLocalizer.this[string name, params object[] arguments]
    {
        get
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            var localized = _localizer.GetString(name);
            if (localized.ResourceNotFound)
            {
                return localized;
            }

            var value = _templateRender.Parse(localized, Array.Empty<Expression<Func<string, object>>>());
            return new LocalizedString(name, value, localized.ResourceNotFound, localized.SearchedLocation);
        }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        => _localizer.GetAllStrings(includeParentCultures);
}
