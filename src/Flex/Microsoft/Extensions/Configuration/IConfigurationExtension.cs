using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

using Newtonsoft.Json.Linq;

using System;
using System.Linq;

namespace Microsoft.Extensions.Configuration
{
    /// <summary>
    /// Static class for implementing CRUD helper methods for <see cref="IConfiguration"/>
    /// </summary>
    public static class IConfigurationExtension
    {
        /// <summary>
        /// Builds a type from Microsoft.Extensions.Options 
        /// </summary>
        /// <typeparam name="T">The type in which to construct</typeparam>
        /// <param name="self">Presently configured instance of <see cref="IConfiguration"/></param>
        /// <param name="name">The name of the key to find</param>
        /// <returns>An instance of  <see cref="T"/> constructed from Microsoft.Extensions.Options</returns>
        public static T BuildFromOptions<T>(this IConfiguration self, string name) where T : class, new()
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Looks for an exact flattened key such as "Section" or "Section:Child"; a missing key
            // returns null instead of an empty object.
            if (self.AsEnumerable().All(p => p.Key != name))
            {
                return null;
            }

            // Binding copies section values onto a new T, so properties absent from configuration
            // keep their defaults.
            var section = self?.GetSection(name);
            var structure = new T();
            new ConfigureFromConfigurationOptions<T>(section).Configure(structure);

            return structure;
        }

        /// <summary>
        /// Builds a type from Microsoft.Extensions.Options and assigns an action
        /// </summary>
        /// <typeparam name="T">The type in which to construct</typeparam>
        /// <param name="self">Presently configured instance of <see cref="IConfiguration"/></param>
        /// <param name="name">The name of the key to find</param>
        /// <param name="assign">The action to perform once constructed</param>
        /// <returns>The previously called Microsoft.Extensions.Configurations instance</returns>
        public static IConfiguration BuildFromOptions<T>(this IConfiguration self, string name, Action<T> assign) where T : class, new()
        {
            if (assign == null)
            {
                throw new ArgumentNullException(nameof(assign));
            }

            // A missing key skips assign silently and returns self for chaining.
            if (self.AsEnumerable().All(p => p.Key != name))
            {
                return self;
            }

            var structure = BuildFromOptions<T>(self, name);

            if (structure != null)
            {
                assign(structure);
            }

            return self;
        }

        /// <summary>
        /// Builds a type from Microsoft.Extensions.Options and assigns an action with a fallback action should the type not be defined
        /// </summary>
        /// <typeparam name="T">The type in which to construct</typeparam>
        /// <param name="self">Presently configured instance of <see cref="IConfiguration"/></param>
        /// <param name="name">The name of the key to find</param>
        /// <param name="assign">The action to perform once constructed</param>
        /// <param name="unassigned">The action to perform if <see cref="name"/> is not defined</param>
        /// <returns>The previously called Microsoft.Extensions.Configurations instance</returns>
        public static IConfiguration BuildFromOptions<T>(this IConfiguration self, string name, Action<T> assign, Action unassigned) where T : class, new()
        {
            if (assign == null)
            {
                throw new ArgumentNullException(nameof(assign));
            }

            // A missing key runs unassigned and returns self for chaining.
            if (self.AsEnumerable().All(p => p.Key != name))
            {
                unassigned();
                return self;
            }

            var structure = BuildFromOptions<T>(self, name);

            if (structure == null)
            {
                unassigned();
            }
            else
            {
                assign(structure);
            }

            return self;
        }

        public static JToken Serialize(this IConfiguration self)
        {
            //an empty object to start
            var jobj = new JObject();
            // Each child section becomes a property; values are recursed so nested sections build
            // nested objects.
            foreach (var child in self.GetChildren())
            {
                //check for array data (a collection of  sections whose key is a number)
                if (child.Path.EndsWith(":0"))
                {
                    //if so we need to populate a JArray. adding an empty JObject will
                    //not allow us to call JsonConvert.DeserializeObject later
                    var array = new JArray();
                    foreach (var subnode in self.GetChildren())
                    {
                        array.Add(subnode.Serialize());
                    }
                    return array;
                }
                jobj.Add(child.Key, child.Serialize());
            }

            // A leaf section has no children, so its raw string value is converted to a JSON
            // scalar.
            if (!jobj.HasValues && self is IConfigurationSection section)
            {
               // Parse order matters: "true" becomes a boolean, and "42" becomes a decimal before
               // long is tried, so long is reached only for values decimal rejects.
               if (bool.TryParse(section.Value, out var boolResult))
                {
                    return new JValue(boolResult);
                }

                if (decimal.TryParse(section.Value, out var decimalResult))
                {
                    return new JValue(decimalResult);
                }

                if (long.TryParse(section.Value, out var longResult))
                {
                    return new JValue(longResult);
                }

                // Anything unparsed, including a null value, stays a string token.
                return new JValue(section.Value);                   
            }

            return jobj;
        }
    }
}
