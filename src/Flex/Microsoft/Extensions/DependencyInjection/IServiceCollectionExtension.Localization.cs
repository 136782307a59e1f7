/*
 * Registers the localization stack: the JSON factory and shared localizer as singletons, the
 * Liquid renderer, and scoped Liquid localizers, along with the memory cache that the JSON
 * localizer reads.
 */
using Flex.Liquid;
using Flex.Localization;
using Flex.Localization.Json;
using Flex.Localization.Liquid;
using Microsoft.Extensions.Localization;

namespace Microsoft.Extensions.DependencyInjection;
public static partial class IServiceCollectionExtension
{
    public static IServiceCollection AddFlexLocalization(this IServiceCollection services)
    {
        services.AddMemoryCache();
        services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();
        services.AddSingleton<IStringLocalizer, JsonSharedStringLocalization>();
        services.AddSingleton<ILiquidTemplateRender, LiquidTemplateRender>();
        services.AddScoped<ILiquidStringLocalizer, LiquidStringLocalizer>();
        services.AddScoped(typeof(ILiquidStringLocalizer<>), typeof(LiquidStringLocalizer<>));
        // AddLocalization registers its defaults with TryAdd, so the JSON factory registered above
        // is kept.
        services.AddLocalization(options =>
        {
            options.ResourcesPath = "Resources";
        });

        return services;
    }
}
