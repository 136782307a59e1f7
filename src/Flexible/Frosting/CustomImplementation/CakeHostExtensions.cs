/*
 * Fluent helpers that register a context type, a module or a Cake setting on a CakeHost and return
 * the same host, so the calls chain before Run. Program uses UseContext and then UseCakeSetting in
 * that order.
 */
using System.Collections.Generic;
using Cake.Core.Composition;
using Cake.Frosting;

namespace Flexible.Frosting.CustomImplementation
{
    public static class CakeHostExtensions
    {
        public static CakeHost UseContext<TContext>(this CakeHost host) where TContext : class, IFrostingContext
        {
            host.Services.UseContext<TContext>();
            return host;
        }

        public static CakeHost UseModule<TModule>(this CakeHost host) where TModule : ICakeModule, new()
        {
            host.Services.UseModule<TModule>();
            return host;
        }

        /// <summary>
        /// A Cake setting (as in cake.config), for example "NuGet_Source".
        /// </summary>
        public static CakeHost UseCakeSetting(this CakeHost host, string key, string value)
        {
            // Program adds NuGet_Source through this when offline, pointing Cake at the local
            // package store.
            host.Settings.Add(new KeyValuePair<string, string>(key, value));
            return host;
        }
    }
}
