using Flex.Hardware.Schindler.Stores;
using Flex.Hardware.Schindler.Stores.Abstraction;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Contains extension methods for <see cref="IServiceCollection"/>.
    /// </summary>
    public static partial class IServiceCollectionExtension
    {
        /// <summary>
        /// Registers Flex2 Schindler Hardware dependencies.
        /// </summary>
        /// <param name="services">
        /// An instance of <see cref="IServiceCollection"/>.
        /// </param>
        /// <returns>The same instance with Flex2 Schindler Hardware dependencies.</returns>
        public static IServiceCollection AddFlex2SchindlerHardware(this IServiceCollection services)
        {
            // TryAddTransient leaves an existing ISchindlerStore registration in place, so a host
            // can register its own store before calling this method.
            services.TryAddTransient<ISchindlerStore, SchindlerStore>();

            // Returning the same collection lets registrations be chained.
            return services;
        }
    }
}
