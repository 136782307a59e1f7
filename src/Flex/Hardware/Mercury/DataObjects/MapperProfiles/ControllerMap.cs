/*
 * Turns controller database entities into several view models and maps one of them back. The
 * MinimalController map builds the dotted address and the related keys, and the full Controller
 * map inherits it and adds the child collections. The HardwareTreeItem map supplies address,
 * description and key to five tree node variants. Small, Medium and Large nodes fill doors,
 * elevators, monitor point groups, time schedules and subcontrollers, keeping only keys listed in
 * treeBuilderFilteredLists and ordering each list by number; Large defers all five to explicit
 * expansion. The plain and ExtraLarge nodes leave them unmapped, and the reverse map writes a
 * Controller onto the entity without touching RightsMask.
 */
using AutoMapper;
using Flex.Hardware.Mercury.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using System;
using System.Linq;
using Flex.Hardware.Mercury.Services;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    public class ControllerMap : Profile
    {
        public ControllerMap()
        {
            // Null when the profile is built, while the Where clauses below close over this
            // variable. AutoMapper query projection lets ProjectTo supply its value through a
            // parameter matched by the name treeBuilderFilteredLists, so renaming it changes what
            // callers must pass.
            TreeBuilderFilteredService treeBuilderFilteredLists = null;
            CreateMap<Flex.EntityFrameworkCore.Controller, MinimalController>()
                .ForMember(p => p.Address, m =>
                {
                    // Joins site and controller number with a dot, so Site 3 and Controller1 7
                    // give "3.7". The tree map repeats this format, and time schedule addresses
                    // extend it.
                    m.MapFrom(p => $"{p.Site}.{p.Controller1}");
                })
                .ForMember(p => p.UniqueKey, m =>
                {
                    m.MapFrom(p => p.UniqueKey);
                })
                .ForMember(p => p.ChannelKey, m =>
                {
                    // ChannelKey and DriverKey are read through the related channel and site
                    // records, so the source must give access to those records for the keys to be
                    // set.
                    m.MapFrom(p => p.ChannelRecord.UniqueKey);
                })
                .ForMember(p => p.DriverKey, m =>
                {
                    m.MapFrom(p => p.SiteRecord.UniqueKey);
                })
                .ForMember(p => p.ControllerType, m =>
                {
                    // A plain numeric cast to the enum, so a stored number with no matching enum
                    // member passes through unchanged rather than being rejected.
                    m.MapFrom(p => (ControllerType)p.ControllerType);
                })
                .ForMember(p => p.Description, m =>
                {
                    m.MapFrom(p => p.Description);
                })
                .IgnoreNullValues();

            // IncludeBase reuses every member rule of the MinimalController map, so only the child
            // collections are added here. Each collection is mapped item by item with the maps
            // configured for its element types.
            CreateMap<Flex.EntityFrameworkCore.Controller, Controller>()
                .IncludeBase<Flex.EntityFrameworkCore.Controller, MinimalController>()
                .ForMember(p => p.TimeScheduleSet, m =>
                {
                    // The source property is TimeSchedulesSet and the destination is
                    // TimeScheduleSet; the names differ, so the pairing is stated explicitly.
                    m.MapFrom(p => p.TimeSchedulesSet);
                })
                .ForMember(p => p.InputPoints, m =>
                {
                    m.MapFrom(p => p.InputPoints);
                })
                .ForMember(p => p.OutputPoints, m =>
                {
                    m.MapFrom(p => p.OutputPoints);
                })
                .ForMember(p => p.Readers, m =>
                {
                    m.MapFrom(p => p.Readers);
                })
                .ForMember(p => p.MPGs, m =>
                {
                    m.MapFrom(p => p.MPGs);
                })
                .ForMember(p => p.SubControllers, m =>
                {
                    m.MapFrom(p => p.Subcontrollers);
                })
                .ForMember(p => p.Doors, m =>
                {
                    m.MapFrom(p => p.Doors);
                })
                .IgnoreNullValues();

            // IncludeAllDerived applies these three rules to every map whose destination derives
            // from HardwareTreeItem. This lets the tree variants below get address, description
            // and key without repeating them.
            CreateMap<Flex.EntityFrameworkCore.Controller, HardwareTreeItem>()
                .IncludeAllDerived()
                .ForMember(p => p.Address, m =>
                {
                    m.MapFrom(p => $"{p.Site}.{p.Controller1}");
                })
                .ForMember(p => p.Description, m =>
                {
                    m.MapFrom(p => p.Description);
                })
                .ForMember(p => p.UniqueKey, m =>
                {
                    m.MapFrom(p => p.UniqueKey);
                });

            // The plain tree controller carries only the inherited fields. Its six collections are
            // ignored and keep whatever the destination object was constructed with.
            CreateMap<Flex.EntityFrameworkCore.Controller, Flex.Hardware.Mercury.TreeBuilder.Controller>()
                .IncludeBase<Flex.EntityFrameworkCore.Controller, HardwareTreeItem>()
                .ForMember(p => p.Doors, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.Elevators, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.MonitorPointGroups, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.TimeSchedules, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.SubControllers, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.Macros, m =>
                {
                    m.Ignore();
                });

            CreateMap<Flex.EntityFrameworkCore.Controller, Flex.Hardware.Mercury.TreeBuilder.ControllerSmall>()
                .IncludeBase<Flex.EntityFrameworkCore.Controller, HardwareTreeItem>()
                .ForMember(p => p.Doors, m =>
                {
                    // Doors and Elevators split the same Doors collection on the Elevator flag.
                    // Each keeps only doors whose UniqueKey is in the filter's Doors set, sorted
                    // by DoorID, so a door with Elevator true appears only under Elevators.
                    m.MapFrom(p => p.Doors.Where(d => d.Elevator == false && treeBuilderFilteredLists.Doors.Contains(d.UniqueKey)).OrderBy(o => o.DoorID));
                })
                .ForMember(p => p.Elevators, m =>
                {
                    m.MapFrom(p => p.Doors.Where(d => d.Elevator == true && treeBuilderFilteredLists.Doors.Contains(d.UniqueKey)).OrderBy(o => o.DoorID));
                })
                .ForMember(p => p.MonitorPointGroups, m =>
                {
                    // Monitor point groups are kept only when their key is in the filter's
                    // MonitorPointGroups set, and are ordered by MPGID.
                    m.MapFrom(p => p.MPGs.Where(g => treeBuilderFilteredLists.MonitorPointGroups.Contains(g.UniqueKey)).OrderBy(o => o.MPGID));
                })
                .ForMember(p => p.TimeSchedules, m =>
                {
                    // Time schedules are built inline rather than through another map. Each kept
                    // schedule gets an address extending the controller's, so controller "3.7"
                    // with TimeSchedule1 12 gives "3.7.TS12". It is also marked dependent, and its
                    // ParentKey is set to the controller's UniqueKey. Sorting by TimeSchedule1
                    // happens before the projection.
                    m.MapFrom(p => p.TimeSchedulesSet.TimeSchedules
                        .Where(o => treeBuilderFilteredLists.TimeSchedules.Contains(o.UniqueKey))
                        .OrderBy(o => o.TimeSchedule1).Select(o => new Flex.Hardware.Mercury.TreeBuilder.TimeSchedule()
                        {
                            Address = $"{p.Site}.{p.Controller1}.TS{o.TimeSchedule1}",
                            Description = o.Description,
                            UniqueKey = o.UniqueKey,
                            IsDependent = true,
                            ParentKey = p.UniqueKey
                        }));
                })
                .ForMember(p => p.SubControllers, m =>
                {
                    // Subcontrollers are filtered by the filter's SubControllers set and ordered
                    // by Subcontroller1.
                    m.MapFrom(p => p.Subcontrollers.Where(s => treeBuilderFilteredLists.SubControllers.Contains(s.UniqueKey)).OrderBy(o => o.Subcontroller1));
                })
                .ForMember(p => p.Macros, p =>
                {
                    // Macros are never mapped for any tree variant in this profile.
                    p.Ignore();
                });

            // Medium repeats Small's member rules one for one. A change to a filter or ordering
            // has to be made in each variant separately to keep them alike.
            CreateMap<Flex.EntityFrameworkCore.Controller, Flex.Hardware.Mercury.TreeBuilder.ControllerMedium>()
                .IncludeBase<Flex.EntityFrameworkCore.Controller, HardwareTreeItem>()
                .ForMember(p => p.Doors, m =>
                {
                    m.MapFrom(p => p.Doors.Where(d => !d.Elevator && treeBuilderFilteredLists.Doors.Contains(d.UniqueKey)).OrderBy(o => o.DoorID));
                })
                .ForMember(p => p.Elevators, m =>
                {
                    m.MapFrom(p => p.Doors.Where(d => d.Elevator && treeBuilderFilteredLists.Doors.Contains(d.UniqueKey)).OrderBy(o => o.DoorID));
                })
                .ForMember(p => p.MonitorPointGroups, m =>
                {
                    m.MapFrom(p => p.MPGs.Where(g => treeBuilderFilteredLists.MonitorPointGroups.Contains(g.UniqueKey)).OrderBy(o => o.MPGID));
                })
                .ForMember(p => p.TimeSchedules, m =>
                {
                    m.MapFrom(p => p.TimeSchedulesSet.TimeSchedules
                        .Where(o => treeBuilderFilteredLists.TimeSchedules.Contains(o.UniqueKey))
                        .OrderBy(o => o.TimeSchedule1).Select(o => new Flex.Hardware.Mercury.TreeBuilder.TimeSchedule()
                        {
                            Address = $"{p.Site}.{p.Controller1}.TS{o.TimeSchedule1}",
                            Description = o.Description,
                            UniqueKey = o.UniqueKey,
                            IsDependent = true,
                            ParentKey = p.UniqueKey
                        }));
                })
                .ForMember(p => p.SubControllers, m =>
                {
                    m.MapFrom(p => p.Subcontrollers.Where(s => treeBuilderFilteredLists.SubControllers.Contains(s.UniqueKey)).OrderBy(o => o.Subcontroller1));
                })
                .ForMember(p => p.Macros, p =>
                {
                    p.Ignore();
                });

            CreateMap<Flex.EntityFrameworkCore.Controller, Flex.Hardware.Mercury.TreeBuilder.ControllerLarge>()
                .IncludeBase<Flex.EntityFrameworkCore.Controller, HardwareTreeItem>()
                .ForMember(p => p.Doors, m =>
                {
                    m.MapFrom(p => p.Doors.Where(d => !d.Elevator && treeBuilderFilteredLists.Doors.Contains(d.UniqueKey)).OrderBy(o => o.DoorID));
                    // With ExplicitExpansion, a ProjectTo query leaves this member out unless the
                    // caller names it among the members to expand. By default, Large nodes come
                    // back with only the inherited fields.
                    m.ExplicitExpansion();
                })
                .ForMember(p => p.Elevators, m =>
                {
                    m.MapFrom(p => p.Doors.Where(d => d.Elevator && treeBuilderFilteredLists.Doors.Contains(d.UniqueKey)).OrderBy(o => o.DoorID));
                    m.ExplicitExpansion();
                })
                .ForMember(p => p.MonitorPointGroups, m =>
                {
                    m.MapFrom(p => p.MPGs.Where(g => treeBuilderFilteredLists.MonitorPointGroups.Contains(g.UniqueKey)).OrderBy(o => o.MPGID));
                    m.ExplicitExpansion();
                })
                .ForMember(p => p.TimeSchedules, m =>
                {
                    // Same address format and dependency marking as the Small and Medium variants.
                    // The schedule list is still only produced when expansion is requested.
                    m.MapFrom(p => p.TimeSchedulesSet.TimeSchedules
                        .Where(o => treeBuilderFilteredLists.TimeSchedules.Contains(o.UniqueKey))
                        .OrderBy(o => o.TimeSchedule1).Select(o => new Flex.Hardware.Mercury.TreeBuilder.TimeSchedule()
                        {
                            Address = $"{p.Site}.{p.Controller1}.TS{o.TimeSchedule1}",
                            Description = o.Description,
                            UniqueKey = o.UniqueKey,
                            IsDependent = true,
                            ParentKey = p.UniqueKey
                        }));
                    m.ExplicitExpansion();
                })
                .ForMember(p => p.SubControllers, m =>
                {
                    m.MapFrom(p => p.Subcontrollers.Where(s => treeBuilderFilteredLists.SubControllers.Contains(s.UniqueKey)).OrderBy(o => o.Subcontroller1));
                    // Subcontrollers follow the same filter and ordering as the smaller variants,
                    // but like the other four collections here they are queried only when
                    // expanded.
                    m.ExplicitExpansion();
                })
                .ForMember(p => p.Macros, p =>
                {
                    p.Ignore();
                });

            // ExtraLarge, like the plain tree controller, ignores all six collections and maps
            // only the inherited address, description and key.
            CreateMap<Flex.EntityFrameworkCore.Controller, Flex.Hardware.Mercury.TreeBuilder.ControllerExtraLarge>()
                .IncludeBase<Flex.EntityFrameworkCore.Controller, HardwareTreeItem>()
                .ForMember(p => p.Doors, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.Elevators, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.MonitorPointGroups, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.TimeSchedules, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.SubControllers, m =>
                {
                    m.Ignore();
                })
                .ForMember(p => p.Macros, p =>
                {
                    p.Ignore();
                });

            // Reverse map from the full Controller model to the entity. RightsMask is ignored, so
            // mapping onto an existing entity leaves its stored value in place.
            CreateMap<Controller, Flex.EntityFrameworkCore.Controller>()
                .ForMember(p => p.RightsMask, m =>
                {
                    m.Ignore();
                })
                .IgnoreNullValues();
        }
    }
}
