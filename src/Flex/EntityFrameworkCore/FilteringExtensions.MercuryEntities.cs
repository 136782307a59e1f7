/*
 * Builds Entity Framework query filters for Mercury hardware. Four FilterMercuryGroup overloads
 * narrow channel queries, one for each controller size. FilteringAreaLocationFindHardwares narrows
 * secured area locations. Each channel overload gives FilterChannel a function that, for one
 * channel, selects the controllers whose HardwareKey matches the channel's and that pass
 * FilterMercuryController, so the same controller filter decides both whether a channel exists and
 * whether it is an orphan. FilterChannel then applies the active, existing, operator-priority and
 * orphan conditions in turn, each adding a Where to the query. Every method only composes and
 * returns an IQueryable, so nothing runs against the database until the caller enumerates the
 * result.
 */
using System;
using System.Linq;
using Flex.Authorization.Entities;
using Flex.Authorization.Extensions;
using Flex.Authorization;
using Flex.Hardware.Entities.Mercury;
using Flex.Privileges.Extensions;
using Microsoft.EntityFrameworkCore;
using Flex.Hardware.Entities;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Extensions for filtering IQueryable collection against specified filter.
    /// </summary>
    public static partial class FilteringExtensions
    {
        #region Mercury Hardware

        /// <summary>
        /// Filters the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="context">Filtering context.</param>
        /// <param name="operatorStore">Operator store.</param>
        /// <param name="filteringOptions">Filtering options.</param>
        /// <returns>IQueryable of filtered collection.</returns>
        public static IQueryable<ChannelSmall> FilterMercuryGroup(
            this IQueryable<ChannelSmall> collection,
            DraravanFusionModel context,
            IOperatorRightsStore operatorStore,
            Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            // For small channels, the ControllerSmall navigation is narrowed with
            // OfType<ControllerSmall>() before the controller filter runs. It is then kept only
            // where a controller's HardwareKey equals the channel's HardwareKey, and FilterChannel
            // evaluates the resulting lambda once per channel.
            return FilterChannel(
                collection,
                context,
                operatorStore,
                p => p.ControllerSmall
                    .OfType<ControllerSmall>()
                    .FilterMercuryController(
                        context,
                        operatorStore,
                        filteringOptions)
                    .Where(t => t.HardwareKey == p.HardwareKey),
                filteringOptions);
        }

        /// <summary>
        /// Filters the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="context">Filtering context.</param>
        /// <param name="operatorStore">Operator store.</param>
        /// <param name="filteringOptions">Filtering options.</param>
        /// <returns>IQueryable of filtered collection.</returns>
        public static IQueryable<ChannelMedium> FilterMercuryGroup(
            this IQueryable<ChannelMedium> collection,
            DraravanFusionModel context,
            IOperatorRightsStore operatorStore,
            Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            // Same pattern for medium channels, with OfType<ControllerMedium>() applied to the
            // ControllerMedium navigation before filtering.
            return FilterChannel(
                collection,
                context,
                operatorStore,
                p => p.ControllerMedium
                    .OfType<ControllerMedium>()
                    .FilterMercuryController(
                        context,
                        operatorStore,
                        filteringOptions)
                    .Where(t => t.HardwareKey == p.HardwareKey),
                filteringOptions);
        }

        /// <summary>
        /// Filters the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="context">Filtering context.</param>
        /// <param name="operatorStore">Operator store.</param>
        /// <param name="filteringOptions">Filtering options.</param>
        /// <returns>IQueryable of filtered collection.</returns>
        public static IQueryable<ChannelLarge> FilterMercuryGroup(
            this IQueryable<ChannelLarge> collection,
            DraravanFusionModel context,
            IOperatorRightsStore operatorStore,
            Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            // Large channels pass the ControllerLarge navigation straight to
            // FilterMercuryController with no OfType step; the HardwareKey match is the same as
            // for the other sizes.
            return FilterChannel(
                collection,
                context,
                operatorStore,
                p => p.ControllerLarge
                    .FilterMercuryController(
                        context,
                        operatorStore,
                        filteringOptions)
                    .Where(t => t.HardwareKey == p.HardwareKey),
                filteringOptions);
        }

        /// <summary>
        /// Filters the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="context">Filtering context.</param>
        /// <param name="operatorStore">Operator store.</param>
        /// <param name="filteringOptions">Filtering options.</param>
        /// <returns>IQueryable of filtered collection.</returns>
        public static IQueryable<ChannelExtraLarge> FilterMercuryGroup(
            this IQueryable<ChannelExtraLarge> collection,
            DraravanFusionModel context,
            IOperatorRightsStore operatorStore,
            Hardware.DataObjects.FilteringOptions filteringOptions)
        {
            // Extra-large counterpart of the large overload, using the ControllerExtraLarge
            // navigation with no OfType step.
            return FilterChannel(
                collection,
                context,
                operatorStore,
                p => p.ControllerExtraLarge
                    .FilterMercuryController(
                        context,
                        operatorStore,
                        filteringOptions)
                    .Where(t => t.HardwareKey == p.HardwareKey),
                filteringOptions);
        }

        /// <summary>
        /// Filter Controllers hardware.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="context">Filtering context.</param>
        /// <param name="operatorStore">Operator store.</param>
        /// <param name="filteringOptions">Filtering options.</param>
        /// <typeparam name="TController">Controller hardware types.</typeparam>
        /// <returns>IQueryable of filtered DataObject.</returns>
        public static IQueryable<TController> FilterMercuryController<TController>(
            this IQueryable<TController> controller,
            DraravanFusionModel context,
            IOperatorRightsStore operatorStore,
            Hardware.DataObjects.FilteringOptions filteringOptions)
            where TController : Controller
        {
            // A controller passes the first Where when it has no ParentKey or its type is anything
            // other than Standard. For example, a Standard controller with a ParentKey is dropped,
            // while a non-Standard one with a ParentKey is kept. Survivors then go through
            // FilterMercury with the hardware, status and static filters taken from the options.
            return controller
                .Where(p => p.ParentKey == null || p.ControllerType != ControllerType.Standard)
                .FilterMercury(
                    context,
                    operatorStore,
                    filteringOptions.HardwareFilter,
                    filteringOptions.StatusFilter,
                    filteringOptions.StaticFilter);
        }

        #endregion

        /// <summary>
        /// Filters the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="context">Filtering context.</param>
        /// <param name="operatorStore">Operator store.</param>
        /// <param name="filteringOptions">Filtering options.</param>
        /// <typeparam name="T">MercuryControllerHardwareGroup</typeparam>
        /// <returns>IQueryable of filtered collection.</returns>
        private static IQueryable<T> FilterChannel<T>(
            this IQueryable<T> collection,
            DraravanFusionModel context,
            IOperatorRightsStore operatorStore,
            Func<T, IQueryable<Controller>> controllers,
            Hardware.DataObjects.FilteringOptions filteringOptions)
            where T : MercuryControllerHardwareGroup
        {
            // The steps run in a fixed order, each narrowing the query left by the one before.
            // When every flag is false and IncludeOrphans is true, the collection comes back with
            // no condition added.
            if (filteringOptions.IncludeOnlyActive)
            {
                collection = collection.Where(p => p.Active);
            }

            if (filteringOptions.IncludeOnlyExisting)
            {
                // A channel counts as existing when the controllers function yields at least one
                // controller for it, so existence already reflects FilterMercuryController and the
                // HardwareKey match.
                collection = collection.Where(p => controllers(p).Any());
            }

            // Runs only when the options ask for the operator hardware filter; otherwise group
            // priority levels play no part in the result.
            if (filteringOptions.ApplyOperatorHardwareFilter)
            {
                // Collects the ChannelKey of each secured channel that comes out of
                // FilterSecuredObject with IsRead and has a single controller of one size while
                // its other three controller collections are empty. That controller must also
                // belong to a group whose AccessPriorityLevel is "HighPriority" and whose GroupKey
                // string is in neither the grant nor the deny tokens the operator store holds for
                // that size's group type. The four size branches are joined by ||, and since &&
                // binds tighter, each branch stands alone. For example, a channel with one small
                // controller in a HighPriority group the operator has no token for is collected,
                // while a grant or deny token for that group keeps it out.
                var allChannelKey = context.SecuredChannel
                    .FilterSecuredObject(context, operatorStore, AccessParameters.IsRead)
                    .Where(p => p.ControllerSmall.SingleOrDefault() != null &&
                        p.ControllerSmall.SingleOrDefault().ControllerSmallGroups
                            .Where(a => a.AccessPriorityLevel == "HighPriority" &&
                                !p.ControllerLarge.Any() &&
                                !p.ControllerMedium.Any() &&
                                !p.ControllerExtraLarge.Any())
                            .Select(a => a.GroupKey)
                            .Any(a =>
                                !operatorStore
                                    .GetGrantTokens(typeof(Hardware.Entities.ControllerSmallGroup)).ToList()
                                    .Contains(a.ToString()) &&
                                !operatorStore
                                    .GetDenyTokens(typeof(Hardware.Entities.ControllerSmallGroup)).ToList()
                                    .Contains(a.ToString())) ||
                                p.ControllerMedium.SingleOrDefault() != null &&
                        p.ControllerMedium.SingleOrDefault().ControllerMediumGroups
                            .Where(a => a.AccessPriorityLevel == "HighPriority" && !p.ControllerLarge.Any() &&
                                !p.ControllerSmall.Any() &&
                                !p.ControllerExtraLarge.Any())
                            .Select(a => a.GroupKey)
                            .Any(a =>
                                !operatorStore
                                    .GetGrantTokens(typeof(Hardware.Entities.ControllerMediumGroup)).ToList()
                                    .Contains(a.ToString()) &&
                                !operatorStore
                                    .GetDenyTokens(typeof(Hardware.Entities.ControllerMediumGroup)).ToList()
                                    .Contains(a.ToString())) ||
                                p.ControllerLarge.SingleOrDefault() != null &&
                        p.ControllerLarge.SingleOrDefault().ControllerLargeGroups
                            .Where(a => a.AccessPriorityLevel == "HighPriority" &&
                                !p.ControllerSmall.Any() &&
                                !p.ControllerMedium.Any() &&
                                !p.ControllerExtraLarge.Any()).Select(a => a.GroupKey)
                            .Any(a =>
                                !operatorStore
                                    .GetGrantTokens(typeof(Hardware.Entities.ControllerLargeGroup)).ToList()
                                    .Contains(a.ToString()) &&
                                !operatorStore
                                    .GetDenyTokens(typeof(Hardware.Entities.ControllerLargeGroup)).ToList()
                                    .Contains(a.ToString())) ||
                                p.ControllerExtraLarge.SingleOrDefault() != null &&
                        p.ControllerExtraLarge.SingleOrDefault().ControllerExtraLargeGroups
                            .Where( a => a.AccessPriorityLevel == "HighPriority" &&
                                !p.ControllerLarge.Any() &&
                                !p.ControllerSmall.Any() &&
                                !p.ControllerMedium.Any())
                            .Select(a => a.GroupKey)
                            .Any( a =>
                                !operatorStore
                                    .GetGrantTokens(typeof(Hardware.Entities.ControllerExtraLargeGroup)).ToList()
                                    .Contains(a.ToString()) &&
                                !operatorStore
                                    .GetDenyTokens(typeof(Hardware.Entities.ControllerExtraLargeGroup)).ToList()
                                    .Contains(a.ToString())))
                    .Select(p => p.ChannelKey);

                // Drops every channel whose HardwareKey is among the collected keys. allChannelKey
                // has not been run at this point, so it is composed into this condition as a
                // query.
                collection = collection.Where(p => !allChannelKey.Contains(p.HardwareKey));
            }

            // With IncludeOrphans false, channels for which the controllers function yields
            // nothing are dropped by the same condition IncludeOnlyExisting uses. With it true,
            // the collection is returned as built so far.
            return filteringOptions.IncludeOrphans ? collection :
                collection.Where(p => controllers(p).Any());
        }

        /// <summary>
        /// Exclude Hardware that all its parent has acces priority level assign's hardware.
        /// Assumption : Operator cant acces to Personnel if all hardware that related for it not readable
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="context">Filtering context.</param>
        /// <param name="operatorStore">Operator store.</param>
        /// <param name="allGroupKey">Key of the group that holds all hardware.</param>
        /// <returns>IQueryable of filtered secured area locations.</returns>
        public static IQueryable<SecuredAreaLocation> FilteringAreaLocationFindHardwares(
            this IQueryable<SecuredAreaLocation> collection,
            DraravanFusionModel context,
            IOperatorRightsStore operatorStore,
            Guid allGroupKey)
        {
            // Gathers the area location keys that are members of any floor, input, output or
            // monitor point group, plus the child keys of secured area groups, counting only
            // groups whose GroupKey differs from allGroupKey. Union removes duplicates across the
            // five sources, so a location in both a floor group and an input group appears once.
            // FilterByAccessible then limits the combined keys to those registered as
            // SecuredAreaLocation protected objects, and every collection item whose HardwareKey
            // is among them is excluded below.
            var hardwareInFewAreaAccessPriorityLevelHigher = context
                                                                .FloorGroup
                                                                .Where(a => a.GroupKey != allGroupKey)
                                                                .SelectMany(a => a.FloorGroupMembers)
                                                                .Select(a => a.AreaLocationKey)
                                                                .Distinct()
                                                            .Union(
                                                                context
                                                                    .InputGroup
                                                                    .Where(a => a.GroupKey != allGroupKey)
                                                                    .SelectMany(a => a.InputGroupMembers)
                                                                    .Select(a => a.AreaLocationKey)
                                                                    .Distinct())
                                                            .Union(
                                                                context
                                                                    .OutputGroup
                                                                    .Where(a => a.GroupKey != allGroupKey)
                                                                    .SelectMany(a => a.OutputGroupMembers)
                                                                    .Select(a => a.AreaLocationKey)
                                                                    .Distinct()
                                                            )
                                                            .Union(
                                                                context
                                                                    .MonitorPointGroup
                                                                    .Where(a => a.GroupKey != allGroupKey)
                                                                    .SelectMany(a => a.MonitorPointGroupMembers)
                                                                    .Select(a => a.AreaLocationKey)
                                                                    .Distinct()
                                                            )
                                                            .Union(
                                                                context
                                                                    .SecuredAreaGroup
                                                                    .Where(a => a.GroupKey != allGroupKey)
                                                                    .SelectMany(a => a.SecuredAreaGroupMember)
                                                                    .Select(a => a.ChildKey)
                                                                    .Distinct())
                                                            //Filter by accesSible
                                                            .FilterByAccessible(
                                                                context,
                                                                operatorStore,
                                                                AccessParameters.IsRead);

            // The query starts from the incoming collection, so any filtering already applied to
            // the collection carries into the result.
            return collection
                   .Where(a => !hardwareInFewAreaAccessPriorityLevelHigher.Contains(a.HardwareKey));
        }

        /// <summary>
        /// Keeps from the key query only those keys that match a ProtectedObjectKey whose type
        /// token is the full name of Hardware.Entities.SecuredAreaLocation.
        /// </summary>
        private static IQueryable<Guid> FilterByAccessible(
                this IQueryable<Guid> collection,
                IFlexDirectoryContext context,
                IOperatorRightsStore operatorStore,
                AccessParameters accessParameters)
            {
                // A null context or a null operatorStore throws ArgumentNullException before any
                // query is built.
                if ((context == null) || (operatorStore == null))
                {
                    throw new ArgumentNullException("operatorStore");
                }

                #region Filtering logic

                // Distinct makes the protected keys unique, so duplicate ProtectedObject rows
                // cannot make the join below repeat a collection key.
                var protectedObjectKey = context.ProtectedObject
                    .Where(p => p.ProtectedObjectTypeToken == typeof(Hardware.Entities.SecuredAreaLocation).FullName)
                    .Select(p => p.ProtectedObjectKey).Distinct();

                // An inner join that returns the collection's own value. For example, keys {A, B,
                // C} joined with protected keys {A, C} give {A, C}, and a key that appears twice
                // in the collection appears twice in the result.
                var filter = collection.Join(protectedObjectKey, col => col, p => p, (col, p) => col);

                #endregion

                // The returned query is still unexecuted; FilteringAreaLocationFindHardwares
                // composes it into its exclusion condition.
                return filter;
            }
    }
}
