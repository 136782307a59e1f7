// Stand-in for BlazorStrap 1.x (not served here): its registration; the host page links the stylesheet.
namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorStrapServiceCollectionExtensions
    {
        public static IServiceCollection AddBootstrapCss(this IServiceCollection services) => services;
    }
}
