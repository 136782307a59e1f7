namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// IServiceCollection Extension methods.
    /// </summary>
    public static partial class IServiceCollectionExtension
    {
        /// <summary>
        /// Add Flex API user interface services.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to configure.</param>
        /// <returns>The <see cref="IServiceCollection"/> for chaining.</returns>
        public static IServiceCollection AddUserInterfaceServices(this IServiceCollection services)
        {
            // Nothing is registered yet; this is kept so callers have one place to add the UI
            // services.
            return services;
        }
    }
}
