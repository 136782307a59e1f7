/*
 * Registers an outer scheme that pairs a JWT bearer scheme with an OAuth2 introspection scheme,
 * naming both inner schemes by appending a suffix to the outer name. The shorter overloads default
 * the scheme to JwtBearerDefaults.AuthenticationScheme and the delegate to null, then call the
 * three-argument overload. That overload registers both inner schemes without delegates and fills
 * their options through ConfigureInternalOptions. It builds those options from the outer scheme's
 * IdentityServerAuthenticationOptions. The last overload instead configures the inner schemes
 * directly from caller-supplied delegates, and adds each one only when its delegate is non-null.
 */
using IdentityModel.AspNetCore.OAuth2Introspection;
using IdentityServer4.AccessTokenValidation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;

namespace Microsoft.AspNetCore.Builder
{
    public static class IdentityServerAuthenticationExtensions
    {
        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder)
        {
            return builder.AddIdentityServerAuthentication(JwtBearerDefaults.AuthenticationScheme);
        }

        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder, string authenticationScheme)
        {
            return builder
                .AddIdentityServerAuthentication(authenticationScheme, configureOptions: null);
        }

        public static AuthenticationBuilder AddIdentityServerAuthentication(
            this AuthenticationBuilder builder,
            Action<IdentityServerAuthenticationOptions> configureOptions)
        {
            return builder
                .AddIdentityServerAuthentication(JwtBearerDefaults.AuthenticationScheme, configureOptions);
        }

        public static AuthenticationBuilder AddIdentityServerAuthentication(
            this AuthenticationBuilder builder,
            string authenticationScheme,
            Action<IdentityServerAuthenticationOptions> configureOptions)
        {

            //JWT
            builder.AddJwtBearer(authenticationScheme + "IdentityServerAuthenticationJwt", null);

            //Introspection
            builder.AddOAuth2Introspection(authenticationScheme + "IdentityServerAuthenticationIntrospection", null);

            // postconfigure the "real" JWT scheme options
            builder.Services.AddSingleton<IConfigureOptions<JwtBearerOptions>>(services =>
            {
                // The factory runs when the container resolves the configurator, so the outer
                // options are read then, not at registration.
                var monitor = services.GetRequiredService<IOptionsMonitor<IdentityServerAuthenticationOptions>>();
                // Gets the named options for the outer scheme, for example "Bearer" for the
                // default overloads, whose inner schemes become
                // "BearerIdentityServerAuthenticationJwt" and
                // "BearerIdentityServerAuthenticationIntrospection".
                var jwtOptions = monitor.Get(authenticationScheme);

                // The configurator receives the outer options and the outer scheme name.
                // AddSingleton, not TryAdd, means each call to this overload adds another one.
                return new ConfigureInternalOptions(jwtOptions, authenticationScheme);
            });

            // postconfigure the "real" introspection scheme options
            builder.Services.AddSingleton<IConfigureOptions<OAuth2IntrospectionOptions>>(services =>
            {
                var monitor = services.GetRequiredService<IOptionsMonitor<IdentityServerAuthenticationOptions>>();
                var jwtOptions = monitor.Get(authenticationScheme);

                // The same helper type serves the introspection options, built from the same outer
                // options.
                return new ConfigureInternalOptions(jwtOptions, authenticationScheme);
            });

            // The outer scheme is registered with the caller's delegate, which is null when
            // reached through the shorter overloads.
            return builder
                .AddScheme<IdentityServerAuthenticationOptions, IdentityServerAuthenticationHandler>(authenticationScheme, configureOptions);
        }

        public static AuthenticationBuilder AddIdentityServerAuthentication(
            this AuthenticationBuilder builder,
            string authenticationScheme,
            Action<JwtBearerOptions> jwtBearerOptions,
            Action<OAuth2IntrospectionOptions> introspectionOptions)
        {
            //JWT
            if (jwtBearerOptions != null)
            {
                // In this overload the inner options come only from the caller's delegates; no
                // ConfigureInternalOptions is registered.
                builder.AddJwtBearer(authenticationScheme + "IdentityServerAuthenticationJwt", jwtBearerOptions);

            }
            //Introspection
            if (introspectionOptions != null)
            {
                builder.AddOAuth2Introspection(authenticationScheme + "IdentityServerAuthenticationIntrospection", introspectionOptions);
            }

            // The outer scheme gets an empty delegate, so this call sets none of its options.
            return builder
                .AddScheme<IdentityServerAuthenticationOptions, IdentityServerAuthenticationHandler>(authenticationScheme, options => { });
        }
    }
}
