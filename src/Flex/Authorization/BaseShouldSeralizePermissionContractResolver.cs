/*
 * A Json.NET contract resolver that camel-cases property names and builds objects through the
 * dependency injection container. It also guards properties marked with
 * RequiresOperatorPermissionAttribute or RequiresAdministratorLevelAttribute. For those properties
 * it attaches serialize and deserialize predicates. When the predicates run, they read the
 * attributes from the instance's runtime property and check them against the rights store that the
 * subclass supplies through RetrieveOperatorRights. Unmarked members keep the behaviour of the
 * base resolver.
 */
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Flex.Authorization
{
    public abstract class BaseShouldSeralizePermissionContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Used to construct deserialized objects and available to subclasses for resolving the
        /// rights store.
        /// </summary>
        protected readonly IServiceProvider Provider;

        protected BaseShouldSeralizePermissionContractResolver(IServiceProvider provider)
        {
            Provider = provider;
            NamingStrategy = new CamelCaseNamingStrategy();
        }

        /// <summary>
        /// Called on every guarded check rather than once, so each decision uses the rights
        /// available at that moment.
        /// </summary>
        protected abstract IOperatorRightsStore RetrieveOperatorRights();

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);

            // Every object contract is created through ActivatorUtilities, so constructor
            // dependencies are resolved from Provider. This lets types without a parameterless
            // constructor be deserialized.
            contract.DefaultCreator = () =>
            {
                return ActivatorUtilities.CreateInstance(Provider, objectType);
            };

            return contract;
        }

        /// <summary>
        /// Each serializable member is passed through CreatePermissionBasedProperty, and null
        /// results are dropped. The result is sorted by Order, with an unset Order counted as -1.
        /// Unordered properties therefore come before those with Order 0 or higher, and the stable
        /// sort keeps ties in member order.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            List<MemberInfo> members = GetSerializableMembers(type);

            if (members == null)
                throw new JsonSerializationException("Null collection of seralizable members returned.");

            JsonPropertyCollection properties = new JsonPropertyCollection(type);

            foreach (JsonProperty property in members.Select(p => CreatePermissionBasedProperty(p, memberSerialization)))
            {
                if (property != null)
                    properties.AddProperty(property);
            }

            return properties.OrderBy(p => p.Order ?? -1).ToList();
        }

        private JsonProperty CreatePermissionBasedProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = CreateProperty(member, memberSerialization);
            // This only decides whether to attach the predicates; members declared without either
            // attribute are returned exactly as the base resolver made them.
            if (!member.CustomAttributes.Any(p => p.AttributeType == typeof(RequiresOperatorPermissionAttribute) || p.AttributeType == typeof(RequiresAdministratorLevelAttribute))) return property;

            // The lambdas run for each instance at serialization time. The decision therefore
            // follows the current operator even though the resolver reuses the property it built
            // for the type.
            property.ShouldSerialize = instance => ShouldSerialize(member, instance);
            property.ShouldDeserialize = instance => ShouldDeserialize(member, instance);

            return property;
        }

        private static TypeFilterAttribute[] GetAttributes(MemberInfo member, object instance)
        {
            var customAttributes = new List<TypeFilterAttribute>();

            // The property is looked up by name on the runtime type, so attributes on a derived
            // class's property are the ones checked.
            var pi = instance.GetType().GetProperty(member.Name);
            var requirePermissionAttribute = pi.GetCustomAttributes<RequiresOperatorPermissionAttribute>();

            var requireAdministratorLevelAttribute = pi.GetCustomAttributes<RequiresAdministratorLevelAttribute>();
            if (requirePermissionAttribute.Any())
                customAttributes.AddRange(requirePermissionAttribute);
            if (requireAdministratorLevelAttribute.Any())
                customAttributes.AddRange(requireAdministratorLevelAttribute);

            return customAttributes.ToArray();
        }

        /// <summary>
        /// Every administrator level must be met first, then every operator requirement using its
        /// SerializePermission. A member whose runtime property has neither attribute serializes.
        /// </summary>
        protected virtual bool ShouldSerialize(MemberInfo member, object instance)
        {
            // check for appropriate privileges on embedded collections / complex objects;
            TypeFilterAttribute[] customAttributes = GetAttributes(member, instance);
            if (!customAttributes.Any()) return true;
            var rights = RetrieveOperatorRights();

          
            // With no administrator attributes, All over an empty set is true and the operator
            // requirements decide alone.
            if (!customAttributes.OfType<RequiresAdministratorLevelAttribute>().Select(p => p.AdminLevel).All(p => HasPermission(rights, p))) return false;
            return customAttributes.OfType<RequiresOperatorPermissionAttribute>().SelectMany(p => p.Requirements).All(item => HasPermission(rights, item.UserRights, item.SerializePermission));
        }

        /// <summary>
        /// Mirrors ShouldSerialize but checks each requirement's DeserializePermission instead.
        /// </summary>
        protected virtual bool ShouldDeserialize(MemberInfo member, object instance)
        {
            // check for appropriate privileges on embedded collections / complex objects;
            TypeFilterAttribute[] customAttributes = GetAttributes(member, instance);
            if (!customAttributes.Any()) return true;

            var rights = RetrieveOperatorRights();
            var requirements = customAttributes.OfType<RequiresAdministratorLevelAttribute>().Select(p => p.AdminLevel);
            if (requirements.Any() && !requirements.All(p => HasPermission(rights, p))) return false;

            return customAttributes.OfType<RequiresOperatorPermissionAttribute>().SelectMany(p => p.Requirements).All(item => HasPermission(rights, item.UserRights, item.DeserializePermission));
        }

        /// <summary>
        /// A plain numeric comparison, so a higher level satisfies a lower one: a store level of 3
        /// passes a required level whose value is 2.
        /// </summary>
        protected virtual bool HasPermission(IOperatorRightsStore store, AdminLevel adminLevel)
        {
            return store.AdminLevel >= (int)adminLevel;
        }

        protected virtual bool HasPermission(IOperatorRightsStore store, UserRights userRights, OperatorPermission permission)
        {
            var rightsDetail = store[userRights];
            // A ReadWrite entry passes as soon as its Value reaches the numeric value of the
            // permission. Otherwise, including for every other right type, the entry's own
            // HasPermission gives the answer.
            if (rightsDetail.TypeOfRight == RightType.ReadWrite && rightsDetail.Value >= (int)permission) return true;
            return rightsDetail.HasPermission();
        }
    }

}
