/*
 * Registers OtisStore as the transient IOtisStore. TryAdd keeps any earlier registration in place,
 * and the collection is returned for chaining.
 */
using Flex.Hardware.Otis.Stores;
using Flex.Hardware.Otis.Stores.Abstraction;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection;

public static partial class IServiceCollectionExtension
{
    public static IServiceCollection AddFlex2OtisHardware(this IServiceCollection services)
    {
        services.TryAddTransient<IOtisStore, OtisStore>();
        return services;
    }
}
