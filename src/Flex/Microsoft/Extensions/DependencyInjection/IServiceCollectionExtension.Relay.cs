/*
 * Registers the relay status provider, identity and hardware cache as singletons, so each is built
 * once on first resolution and then shared; returns the collection for chaining.
 */
namespace Microsoft.Extensions.DependencyInjection
{
    public static partial class IServiceCollectionExtension
    {
        public static IServiceCollection AddRelay(this IServiceCollection self)
        {
            self.AddSingleton<Flex.Relay.Services.Abstractions.IStatusProvider, Flex.Relay.Services.StatusProvider>();
            self.AddSingleton<Flex.Relay.Services.Abstractions.IWhoAmI, Flex.Relay.Services.WhoAmI>();
            self.AddSingleton<Flex.Relay.Services.Abstractions.IHardwareCache, Flex.Relay.Services.HardwareCache>();

            return self;
        }
    }
}
