using Flex.Common.Services.Abstractions;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Lives in the DI namespace so the extension shows up without an extra using.
    /// </summary>
    public static partial class IServiceCollectionExtension
    {
        /// <summary>
        /// Register a dashboard that implements <see cref="IDashboardBuilder"/>.
        /// </summary>
        /// <typeparam name="TDashboardBuilder">Type of the dashboard to be registered.</typeparam>
        /// <param name="services"><see cref="IServiceCollection"/></param>
        /// <returns><see cref="IServiceCollection"/></returns>
        public static IServiceCollection AddDashboardBuilderService<TDashboardBuilder>(this IServiceCollection services)
            where TDashboardBuilder : class, IDashboardBuilder
        {
            // Transient under the shared IDashboardBuilder service type, so each resolve builds a
            // new instance and resolving IEnumerable<IDashboardBuilder> yields every registered
            // dashboard; registering twice adds a duplicate.
            return services.AddTransient<IDashboardBuilder, TDashboardBuilder>();
        }
    }
}
