/*
 * Registers authentication schemes that use dynamic JWT bearer and OpenID Connect handlers, along
 * with the services those handlers need to resolve an authority. Each scheme method also registers
 * the framework's options setup for its options type. TryAddEnumerable keeps that setup to a
 * single registration however many schemes are added. AddDynamicAuthorityResolver adds the HTTP
 * context accessor, a memory cache and scoped resolvers, and an earlier resolver registration
 * takes precedence.
 */
using System;
using Flex.Authorization.AutomaticTokenManagement;
using Flex.Authorization.DynamicAuthority;
using Flex.Authorization.DynamicHandlers;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Microsoft.AspNetCore.Authentication
{
    public static class AuthenticationBuilderExtensions
    {
        public static AuthenticationBuilder AddDynamicJwtBearer(this AuthenticationBuilder builder, string authenticationScheme, Action<JwtBearerOptions> action = null)
        {
            // The post-configure step fills in JwtBearerOptions defaults for every scheme of that
            // type.
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<IPostConfigureOptions<JwtBearerOptions>, JwtBearerPostConfigureOptions>());

            // A null action becomes an empty delegate, so both branches register the same scheme
            // with no display name.
            if (action != null)
            {
                return builder.AddScheme<JwtBearerOptions, DynamicJwtBearerHandler>(authenticationScheme, null, action);
            }

            return builder.AddScheme<JwtBearerOptions, DynamicJwtBearerHandler>(authenticationScheme, null, _ => { });
        }

        public static AuthenticationBuilder AddDynamicOpenIdConnect(this AuthenticationBuilder builder, string authenticationScheme, Action<OpenIdConnectOptions> configureOptions)
        {
            // The type is looked up by name through reflection; GetType returns null if the
            // assembly has no such type.
            var type = typeof(OpenIdConnectOptions).Assembly.GetType("Microsoft.AspNetCore.Authentication.OpenIdConnect.OpenIdConnectConfigureOptions");
            
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton(typeof(IConfigureOptions<OpenIdConnectOptions>), type));
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<IPostConfigureOptions<OpenIdConnectOptions>, OpenIdConnectPostConfigureOptions>());
            
            // Registered as a remote scheme, using the OpenID Connect default display name.
            return builder.AddRemoteScheme<OpenIdConnectOptions, DynamicOpenIdConnectHandler>(authenticationScheme, OpenIdConnectDefaults.DisplayName, configureOptions);
        }

        public static AuthenticationBuilder AddDynamicAuthorityResolver<TResolver>(this AuthenticationBuilder builder) where TResolver : class, IDynamicAuthorityResolver
        {
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddMemoryCache();
            // TryAddScoped keeps any existing registration, so a second call with another
            // TResolver changes nothing.
            builder.Services.TryAddScoped<IDynamicAuthorityResolver, TResolver>();
            builder.Services.TryAddScoped<IDynamicConfigurationResolver, DynamicAuthorityHandlerConfigurationResolver>();

            return builder;
        }
    }
}
