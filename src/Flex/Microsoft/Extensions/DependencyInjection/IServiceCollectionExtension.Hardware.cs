/*
 * Registers hardware stores, executors and shared services in a service collection. Generic
 * helpers bind a caller-chosen type to the tree builder, access level group item, or access level
 * personnel credential list interface. Every method returns the same collection, so registrations
 * can be chained. AddFlex2Hardware registers the three executors as concrete types, while the
 * helpers register the interface implementations those services resolve.
 */
using Flex.API.Services;
using Flex.Hardware.Services;
using Flex.Hardware.Services.Abstractions;
using Flex.Hardware.Stores;
using Flex.Hardware.Stores.Abstraction;

namespace Microsoft.Extensions.DependencyInjection
{
    public static partial class IServiceCollectionExtension
    {
        /// <summary>
        /// Hardware services/mappers that could be shared between apis
        /// </summary>
        public static IServiceCollection AddFlex2Hardware(this IServiceCollection services)
        {
            // Transient lifetime means each resolution of a store creates a new instance.
            services.AddTransient<IDoorStore, DoorStore>();
            services.AddTransient<IElevatorStore, ElevatorStore>();
            services.AddTransient<IInputPointStore, InputPointStore>();
            services.AddTransient<IOutputPointStore, OutputPointStore>();
            services.AddTransient<IMonitorPointGroupStore, MonitorPointGroupStore>();
            services.AddTransient<IEventStore, EventStore>();
            services.AddTransient<IAlarmStore, AlarmStore>();
            services.AddTransient<ITimeScheduleStore, TimeScheduleStore>();
            services.AddTransient<ITimeScheduleSetStore, TimeScheduleSetStore>();
            services.AddTransient<ITimeScheduleIntervalStore, TimeScheduleIntervalStore>();
            services.AddTransient<IAccessLevelGroupStore, AccessLevelGroupStore>();
            // AccessLevelGroupStore is registered under two interfaces; because both are
            // transient, resolving each one yields a separate instance.
            services.AddTransient<IAccessLevelRemover, AccessLevelGroupStore>();
            services.AddTransient<TreeBuilderServiceExecutor>();
            services.AddTransient<AccessLevelGroupItemsExecutor>();
            services.AddTransient<AccessLevelPersonnelCredentialListServiceExecutor>();
            services.AddTransient<ICardFormatStore, CardFormatStore>();
            services.AddTransient<IDirectCommandStore, DirectCommandStore>();

            // One StatusProvider instance is shared for the whole container's lifetime, unlike the
            // transient stores above.
            services.AddSingleton<IStatusProvider, StatusProvider>();
            // Scoped lifetime gives one Filtering instance per service scope, shared by everything
            // resolved within that scope.
            services.AddScoped<IFiltering, Filtering>();
            return services;
        }
        /// <summary>
        /// Registers a tree builder service
        /// </summary>
        public static IServiceCollection AddTreeBuilderService<TTreeBuilderService>(this IServiceCollection services)
            where TTreeBuilderService : class, ITreeBuilderService
        {
            // AddTransient appends instead of replacing, so two calls leave two
            // ITreeBuilderService registrations. Resolving a single service returns the last one
            // added, while resolving IEnumerable returns both.
            return services.AddTransient<ITreeBuilderService, TTreeBuilderService>();
        }

        public static IServiceCollection AddAccessLevelGroupItemService<TAccessLevelGroupItemService>(this IServiceCollection services)
            where TAccessLevelGroupItemService : class, IAccessLevelGroupItemsService
        {
            return services.AddTransient<IAccessLevelGroupItemsService, TAccessLevelGroupItemService>();
        }

        public static IServiceCollection AddAccessLevelPersonnelCredentialItemService<TAccessLevelPersonnelCredentialItemService>(this IServiceCollection services)
            where TAccessLevelPersonnelCredentialItemService : class, IAccessLevelPersonnelCredentialListService
        {
            return services.AddTransient<IAccessLevelPersonnelCredentialListService, TAccessLevelPersonnelCredentialItemService>();
        }

    }
}
