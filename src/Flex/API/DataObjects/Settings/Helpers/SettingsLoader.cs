/*
 * Fills a settings object from a collection of stored settings by reflection. Each property
 * carrying a SettingsAttribute is set through the converter type it names, either from one
 * matching setting or from the whole collection. Properties without the attribute are treated as
 * nested settings objects and filled recursively.
 */
using FlashReflection;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.API.DataObjects.Settings.Helpers;

internal class SettingsLoader : ISettingsLoader
{
    private readonly ISession _logger;
    private readonly IServiceProvider _serviceProvider;

    public SettingsLoader(ISession<SettingsLoader> logger, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
    }

    public async Task<T> Execute<T>(IEnumerable<DRARAVANSetting> settings,
        string station = null,
        int? tenantId = null)
        where T : class, new()
    {
        // T needs a public parameterless constructor; the returned object is fully populated once
        // ExecuteAsync's task completes.
        var settingsObject = new T();

        await ExecuteAsync(settings, settingsObject, station, tenantId);

        return settingsObject;
    }

    public Task ExecuteAsync(
        IEnumerable<DRARAVANSetting> settings,
        object settingsObject,
        string station = null,
        int? tenantId = null)
    {
        _logger.EnterMethod(Level.Debug, this);
        try
        {
            // Null input, including a null nested property value during recursion, ends that
            // branch with nothing set.
            if (settings == null || settingsObject == null)
            {
                return Task.CompletedTask;
            }

            var type = ReflectionCache.Instance.GetReflectionType(settingsObject.GetType());

            var tasks = new List<Task>();

            foreach (var prop in type.Properties)
            {
                var attr = prop.Attributes
                    .OfType<SettingsAttribute>()
                    .FirstOrDefault();

                if (attr == null)
                {
                    // Может это класс с какими либо настройками?
                    if (prop.PropertyInfo.GetIndexParameters().Length == 0)
                    {
                        // Indexers are skipped because GetValue would need index arguments.
                        tasks.Add(ExecuteAsync(settings, prop.GetValue(settingsObject), station, tenantId));
                    }
                    continue;
                }

                if (attr.ValueConverter == null)
                {
                    continue;
                }

                // A new converter is created for each property, with its constructor dependencies
                // resolved from the service provider.
                var instance = ActivatorUtilities.CreateInstance(_serviceProvider, attr.ValueConverter);

                if (instance is ISettingsSingleValueConverter converter)
                {
                    // Among the settings that match the attribute's predicate for this station and
                    // tenant, the one with the greatest SettingName wins. The collection is
                    // enumerated again for each such property.
                    var setting = settings.OrderByDescending(p => p.SettingName)
                        .FirstOrDefault(attr.SearchPredicateForLoad(station, tenantId).Compile());
                    if (setting == null)
                    {
                        // DefaultValue is assigned as is, so its type must fit the property.
                        prop.SetValue(settingsObject, attr.DefaultValue);
                    }
                    else
                    {
                        var value = converter.Convert(setting, attr.DefaultValue);
                        prop.SetValue(settingsObject, value);
                    }
                }
                else if (instance is ISettingsComplexTypeConverter convert)
                {
                    var value = convert.Convert(settings, station, tenantId);
                    prop.SetValue(settingsObject, value);
                }
            }

            // Converters run synchronously above; the returned task only waits on the nested
            // calls.
            return Task.WhenAll(tasks);
        }
        finally
        {
            _logger.LeaveMethod(Level.Debug, this);
        }
    }
}
