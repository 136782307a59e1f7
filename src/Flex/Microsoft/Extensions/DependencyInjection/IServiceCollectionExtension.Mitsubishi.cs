/*
 * Registers MitsubishiStore as the transient implementation of IMitsubishiStore, so each
 * resolution gets a new instance; TryAdd leaves any earlier IMitsubishiStore registration in
 * place.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Flex.Hardware.Mitsubishi.Stores;
using Flex.Hardware.Mitsubishi.Stores.Abstraction;

namespace Microsoft.Extensions.DependencyInjection
{    
    public static partial class IServiceCollectionExtension
    {
        public static IServiceCollection AddFlex2MitsubishiHardware(this IServiceCollection services)
        {
            services.TryAddTransient<IMitsubishiStore, MitsubishiStore>();

            return services;
        }
    }
}
