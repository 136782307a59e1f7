/*
 * Registers the API's authentication and authorization: the operator permission services, two
 * policies and a bearer scheme whose authority is resolved per request. The defaults are cookies
 * for sign-in and OpenID Connect for challenges, with API key support added. It also sets up data
 * protection keys kept on disk, the application cookie and session options. The "authority"
 * configuration keys drive both the bearer and the OpenID Connect setup. The bearer's accepted
 * issuers come from ValidIssuers, which expands the configured "urls" bindings over localhost and
 * this machine's host names and IPv4 addresses, then adds the configured redirect and authority
 * URLs.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Flex.Authorization;
using Flex.Authorization.ApiKeyValidation;
using Flex.Authorization.AutomaticTokenManagement;
using Flex.Authorization.DynamicAuthority;
using Flex.Authorization.DynamicHandlers;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Flex.Common;
using Flurl;
using IdentityModel;
using IdentityModel.Client;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Configuration;

namespace Microsoft.Extensions.DependencyInjection
{
    public static partial class IServiceCollectionExtension
    {
        public static IServiceCollection AddFlexIdentity(this IServiceCollection services, IConfiguration configuration)
        {
            // Scoped, so each request gets one permission handler and one rights store, which
            // GetOperatorRightsStore on IHttpContextAccessor also resolves.
            services.AddScoped<IAuthorizationHandler, OperatorPermissionHandler>();
            services.AddScoped<IOperatorRightsStore, OperatorRightsStore>();
            services.AddScoped<IApiKeyAuthentication, ApiKeyAuthentication>();

            // Inbound claim mapping is turned off, so claim names such as "sub" keep the names
            // written in the token instead of being renamed to long URI claim types.
            JwtSecurityTokenHandler.DefaultMapInboundClaims = false;

            services.AddAuthorization(p =>
            {
                // The policy tries all three schemes, and an authenticated identity from any one
                // of them satisfies it.
                p.AddPolicy("Dynamic", o =>
                {
                    o.AddAuthenticationSchemes("Cookies", "Bearer", "API Key");
                    o.RequireAuthenticatedUser();
                });

                p.AddPolicy("PrilaRioOnly", o =>
                {
                    o.AddAuthenticationSchemes("Cookies", "Bearer", "API Key");
                    o.RequireAuthenticatedUser();
                    // RequireClaim with several values passes when the "flex:client" claim equals
                    // any one of the four listed client ids.
                    o.RequireClaim("flex:client", "flex.draravan.web", "flex.companion.desktop", "flex.draravan.mobile", "flex.draravan.blazor");
                });
            });

            //we need an AddIdentityServer().AddIntrospectionEndpoint() configuration on the server side
            services
                .AddAuthentication("Bearer")
                .AddDynamicJwtBearer("Bearer", p =>
                {
                    // A configured internal authority is preferred. Otherwise the public
                    // authority:url is used to fetch the bearer metadata.
                    var url = configuration["authority:internal"];

                    if (string.IsNullOrEmpty(url))
                    {
                        p.Authority = configuration["authority:url"];
                    }
                    else
                    {
                        p.Authority = url;
                    }

                   
                    p.RequireHttpsMetadata = false;
                    // The raw bearer token is kept in the authentication properties so later code
                    // can read it back.
                    p.SaveToken = true;
                    // Tokens must carry the "flex_api" audience, which is the same scope the
                    // OpenID Connect client requests below.
                    p.Audience = "flex_api";
                    p.Events = new JwtBearerEvents
                    {
                        //If server-side render pages are using librarys that don't support custom headers, but they do support query processing, we will pull the token from there
                        //This will *NOT* be activated for API calls however, you'll need to use custom headers.
                        OnMessageReceived = context =>
                        {
                            // A token in the query string is used only when the path starts with
                            // one of the two listed segments. Other paths still read the token
                            // from the Authorization header.
                            var accessToken = context.Request.Query["access_token"];
                            var path = context.HttpContext.Request.Path;

                            if (!string.IsNullOrEmpty(accessToken))
                            {
                                if (path.StartsWithSegments("/DXXRD") || path.StartsWithSegments("/DXXRDV"))
                                {
                                    context.Token = accessToken;
                                }
                            }

                            return Task.CompletedTask;
                        }
                    };
                    // The issuer list is computed from configuration and the machine's network
                    // state when these options are first built, not on each request.
                    p.TokenValidationParameters = new Microsoft.IdentityModel.Tokens.TokenValidationParameters
                    {
                        ValidIssuers = ValidIssuers(configuration)
                    };
                }
                )
                .AddDynamicAuthorityResolver<ResolveAuthorityService>();

            // This second call overrides the defaults set by AddAuthentication("Bearer"): cookies
            // authenticate by default and OpenID Connect handles challenges. The bearer scheme
            // stays usable by name through the policies.
            services.AddAuthentication(p =>
            {
                p.DefaultScheme = "Cookies";
                p.DefaultChallengeScheme = "OpenIdConnect";
            })
            .AddCookie("Cookies", p =>
                {
                    // Path "/" makes the browser send the authentication cookie for every path on
                    // the site.
                    p.Cookie.Path = "/";
                })
            .AddApiKeySupport()
            .AddDynamicOpenIdConnect("OpenIdConnect", p =>
                {
                    p.Authority = configuration["authority:url"];
                    p.RequireHttpsMetadata = false;

                    // This client id is one of the values the claim-restricted policy above
                    // accepts.
                    p.ClientId = "flex.draravan.web";
                    p.ClientSecret = "<client-secret>";
                    // Response type "code" selects the authorization code flow.
                    p.ResponseType = "code";


                    // The access, id and refresh tokens are saved into the cookie's authentication
                    // properties. The offline_access scope below is what asks the provider for a
                    // refresh token.
                    p.SaveTokens = true;

                    // After sign-in the handler calls the user info endpoint and adds those claims
                    // to the identity.
                    p.GetClaimsFromUserInfoEndpoint = true;

                    p.Scope.Add("offline_access");
                    p.Scope.Add("profile");
                    p.Scope.Add("email");
                    p.Scope.Add("flex_api");

                    if (configuration["authority:validateCertificate"] == "False" || !configuration.GetValue<bool>("authority:validateCertificate", true) )
                    {
                        p.BackchannelHttpHandler = new HttpClientHandler
                        {
                            ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
                        };
                    }

                    // Only when a metadata address is configured is the authorize redirect
                    // rewritten to authority:url plus "/connect/authorize", and optionally given a
                    // fixed redirect URI. Otherwise the endpoint from discovery is used as is.
                    if (!string.IsNullOrEmpty(configuration["authority:metadata"]))
                    {
                        p.Events.OnRedirectToIdentityProvider = context =>
                        {
                            context.ProtocolMessage.IssuerAddress = configuration["authority:url"] + "/connect/authorize";

                            if (!string.IsNullOrEmpty(configuration["authority:redirectUri"]))
                            {
                                context.ProtocolMessage.RedirectUri = configuration["authority:redirectUri"];
                            }

                            return Task.CompletedTask;
                        };
                    }
                });


            // Keys default to config/keys under the working directory; on Windows a folder under
            // the common documents folder is used instead. With the application name "Flex", apps
            // that share this folder and name can unprotect each other's cookies.
            string keyLocation = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "config", "keys");
            if (EnvironmentInfo.OsInfo.IsWindows)
            {
                keyLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc\\Flex\\Keys");
            }

            services.AddDataProtection().PersistKeysToFileSystem(new System.IO.DirectoryInfo(keyLocation))
                .SetApplicationName("Flex");


            services
               .ConfigureApplicationCookie(p =>
               {
                   p.Cookie.HttpOnly = true;
                   // The cookie lasts 150 days. Sliding expiration reissues it with a fresh window
                   // once more than half of the window has passed on a request.
                   p.Cookie.Expiration = TimeSpan.FromDays(150);
                   p.ExpireTimeSpan = TimeSpan.FromDays(150);
                   p.SlidingExpiration = true;
               }
            );

            services.AddSession(options =>
            {
                options.Cookie.SameSite = SameSiteMode.Lax;
                // The session cookie is sent only over HTTPS, and IsEssential lets it be set even
                // when cookie consent has not been given.
                options.Cookie.SecurePolicy = CookieSecurePolicy.Always;
                options.Cookie.IsEssential = true;
            });

            return services;
        }



        /// <summary>
        /// Builds the full list of issuer URLs the bearer handler accepts. It returns a sorted
        /// array with exact duplicates removed, and an empty one when nothing is configured.
        /// </summary>
        private static string[] ValidIssuers(IConfiguration configuration)
        {
            //I currently don't have any better way to accurately determine the passible values for valid issuers

            string[] SystemIpAddresses()
            {
                var ipAddressList = new List<string>();

                foreach (var iface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (iface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                    {
                        var props = iface.GetIPProperties();
                        var dnsSuffix = props.DnsSuffix;
                        // The host name is the same for every interface, so the Contains checks
                        // add it and its suffixed form only once. For example, host "srv" with
                        // suffix "corp.local" adds "srv" and "srv.corp.local".
                        var hostname = System.Net.Dns.GetHostName();

                        if (!string.IsNullOrEmpty(hostname))
                        {
                            if (!ipAddressList.Contains(hostname))
                            {
                                ipAddressList.Add(hostname);
                            }

                            if (!string.IsNullOrEmpty(dnsSuffix) && !hostname.EndsWith(dnsSuffix))
                            {
                                var tmpHost = hostname + "." + dnsSuffix;
                                if (!ipAddressList.Contains(tmpHost))
                                {
                                    ipAddressList.Add(tmpHost);
                                }
                            }
                        }

                        // Only IPv4 addresses are taken. They are added without a duplicate check,
                        // and repeats are dropped later by Distinct.
                        foreach (var ip in props.UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                ipAddressList.Add(ip.Address.ToString());
                            }
                        }
                    }
                }

                return ipAddressList.ToArray();
            }


            void AddUrls(Microsoft.AspNetCore.Http.BindingAddress binding, string host, List<string> urls)
            {
                string url;
                // Ports 80 and 443 are left out of the URL. For example, scheme HTTP, host SRV and
                // port 5000 give the lowercased form with ":5000", and then the identity segment
                // is appended.
                if (binding.Port == 80 || binding.Port == 443)
                {
                    url = binding.Scheme.ToLowerInvariant() + "://" + host.ToLowerInvariant() + binding.PathBase;
                }
                else
                {
                    url = binding.Scheme.ToLowerInvariant() + "://" + host.ToLowerInvariant() + ":" + binding.Port.ToString(System.Globalization.CultureInfo.InvariantCulture) + binding.PathBase;
                }

                if (urls.Contains(url))
                {
                    //We don't want to add a url twice;
                    return;
                }

                // A path base already ending in "identity" is kept as is. Otherwise Flurl appends
                // an "identity" path segment.
                if (url.EndsWith("identity"))
                {
                    urls.Add(url);
                }
                else
                {
                    urls.Add(url.AppendPathSegment("identity").ToString());
                }
            }

            var systemHosts = SystemIpAddresses();//get the host names and ipv4 addresses of the system

            var allUrls = new List<string>();

            // Each ";"-separated entry of "urls" is parsed as a binding. DistinctBy keeps only the
            // first binding per port, so a second host on the same port adds no issuers. A missing
            // "urls" key contributes nothing.
            foreach (var binding in (configuration["urls"]?.Split(";") ?? Array.Empty<string>()).Select(Microsoft.AspNetCore.Http.BindingAddress.Parse).DistinctBy(p => p.Port))
            {
                // Wildcard hosts "*" and "+" expand to localhost plus every host name and address
                // found above.
                if (binding.Host == "*" || binding.Host == "+")
                {
                    AddUrls(binding, "localhost", allUrls);
                    foreach (var systemHost in systemHosts)
                    {
                        AddUrls(binding, systemHost, allUrls);
                    }
                }
                else
                {
                    var host = binding.Host.ToLowerInvariant();
                    AddUrls(binding, host, allUrls);
                }
            }

            // Configured redirect URIs are added verbatim, with no lowercasing and no identity
            // segment.
            var redirects = configuration.GetSection("RedirectUris")?.Get<string[]>();

            if (redirects != null)
            {
                allUrls.AddRange(redirects);
            }


            // The public, internal and explicit issuer settings are each added verbatim when
            // present.
            string authority = configuration["authority:url"];
            if (!string.IsNullOrEmpty(authority))
            {
                allUrls.Add(authority);
            }

            string internalAuthority = configuration["authority:internal"];
            if (!string.IsNullOrEmpty(internalAuthority))
            {
                allUrls.Add(internalAuthority);
            }

            string issuer = configuration["authority:issuer"];
            if (!string.IsNullOrEmpty(issuer))
            {
                allUrls.Add(issuer);
            }

            // Distinct compares exact strings, so entries that differ only in case both stay.
            // Sorting gives a predictable order for the log and the result.
            var results = allUrls.Distinct().OrderBy(p => p).ToArray();
            Gurock.SmartInspect.SiAuto.Main.LogArray("Valid Issuers", results);

            return results;
        }
    }
}
