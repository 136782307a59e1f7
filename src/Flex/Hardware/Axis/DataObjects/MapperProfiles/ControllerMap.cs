/*
 * Defines AutoMapper mappings between the database AxisController entity and the controller data
 * objects, in both directions. When reading, one flat entity row feeds a Controller along with its
 * nested Communication and Time objects, and each nested object is built by its own map from the
 * whole entity. When writing back, the Controller map copies its own fields and then maps Time and
 * Communication onto the same entity in after-map steps. These maps therefore work as a set.
 */
using System.Linq;
using AutoMapper;
using Flex.Hardware.Axis.DataObjects.Enumerations;

namespace Flex.Hardware.Axis.DataObjects.MapperProfiles;

public class ControllerMap : Profile
{
	public ControllerMap()
	{
		CreateMap<Flex.EntityFrameworkCore.AxisController, Controller>()
				.ForMember(p => p.Communication, m =>
					{
						// Mapping from the entity itself makes AutoMapper use the
						// AxisController-to-ControllerCommunication map; Time does the same with
						// the ControllerTime map.
						m.MapFrom(p => p);
					})
				.ForMember(p => p.Time, m =>
					{
						m.MapFrom(p => p);
					})
				.ForMember(p => p.CardFormats, m => m.MapFrom(p => p.CardFormats.Select(c => c.CardFormatID)))
				.ForMember(p => p.Site, m =>
					{
						// Site is set to 1 for every controller, whatever the entity holds.
						m.MapFrom(p => 1);
					})
				.ForMember(p => p.UniqueKey, m =>
					{
						// The data object's UniqueKey carries the database ID, and the reverse map
						// turns it back into ID.
						m.MapFrom(p => p.ID);
					})
				.ForMember(p => p.Description, m =>
					{
						m.MapFrom(p => p.Description);
					})
				.ForMember(p => p.Name, m =>
					{
						m.MapFrom(p => p.Name);
					})
				.ForMember(p => p.UseFacilityCodes, m =>
					{
						m.MapFrom(p => p.UseFacilityCodes);
					})
				.ForMember(p => p.HostMacro, m =>
					{
						m.MapFrom(p => p.HostMacro);
					})
				.ForMember(p => p.HomePage, m =>
					{
						m.MapFrom(p => p.HomePage);
					})
			;
		CreateMap<Flex.EntityFrameworkCore.AxisController, Flex.Hardware.Axis.TreeBuilder.Controller>()
				.ForMember(p => p.Address, m =>
					{
						// Address is built from the ID; for example, ID 42 gives "1.AX42".
						m.MapFrom(p => $"1.AX{p.ID}");
					})
				.ForMember(p => p.Description, m =>
					{
						m.MapFrom(p => p.Description);
					})
				.ForMember(p => p.UniqueKey, m =>
					{
						// Unlike the Controller map, this UniqueKey comes from the entity's
						// UniqueKey column, not from its ID.
						m.MapFrom(p => p.UniqueKey);
					})
				.ForMember(p => p.Doors, m =>
					{
						m.MapFrom(p => p.Doors);
					})
			;
		CreateMap<Flex.EntityFrameworkCore.AxisController, ControllerTime>()
				.ForMember(p => p.TimeScheduleSet, m =>
					{
						m.MapFrom(p => p.TimeScheduleSet);
					})
				.ForMember(p => p.HolidaySet, m =>
					{
						m.MapFrom(p => p.HolidaySet);
					})
				.ForMember(p => p.TimeZone, m =>
					{
						m.MapFrom(p => p.TimeZone);
					})
				.ForMember(p => p.DaylightSaving, m =>
					{
						m.MapFrom(p => p.DayLightSavings);
					})
				.ForMember(p => p.TimeSetBy, m =>
					{
						// The stored int is cast to the TimeSetBy enum, and a null value stays
						// null; the reverse map casts it back to int?.
						m.MapFrom(p => (TimeSetBy?)p.TimeSetBy);
					})
				.ForMember(p => p.TimeServer, m =>
					{
						m.MapFrom(p => p.TimeServer);
					})
			;
		CreateMap<Flex.EntityFrameworkCore.AxisController, ControllerCommunication>()
				.ForMember(p => p.Address, m =>
					{
						m.MapFrom(p => p.Address);
					})
				.ForMember(p => p.Username, m =>
					{
						m.MapFrom(p => p.Username);
					})
				.ForMember(p => p.Password, m =>
					{
						// The password is never copied out of the entity, so
						// ControllerCommunication never receives it.
						m.Ignore();
					})
			;

		CreateMap<Controller, Flex.EntityFrameworkCore.AxisController>()
				.ForMember(p => p.UniqueKey, m =>
					{
						// The entity's UniqueKey and CardFormats are left untouched; the data
						// object's key is written to ID instead.
						m.Ignore();
					})
				.ForMember(p => p.CardFormats, m =>
					{
						m.Ignore();
					})
				.ForMember(p => p.ID, m =>
					{
						m.MapFrom(p => p.UniqueKey);
					})
				.ForMember(p => p.Description, m =>
					{
						m.MapFrom(p => p.Description);
					})
				.ForMember(p => p.Name, m =>
					{
						m.MapFrom(p => p.Name);
					})
				.ForMember(p => p.UseFacilityCodes, m =>
					{
						m.MapFrom(p => p.UseFacilityCodes);
					})
				.ForMember(p => p.HostMacro, m =>
					{
						m.MapFrom(p => p.HostMacro);
					})
				.ForMember(p => p.HomePage, m =>
					{
						m.MapFrom(p => p.HomePage);
					})
				.AfterMap((src, dst, context) =>
					{
						// Time is mapped onto this same dst instance, so its fields land on the
						// entity being filled rather than on a new object.
						context.Mapper.Map(src.Time, dst);
					})
				.AfterMap((src, dst, context) =>
					{
						context.Mapper.Map(src.Communication, dst);
					})
				.IgnoreNullValues()
			;

		CreateMap<ControllerTime, Flex.EntityFrameworkCore.AxisController>()
				.ForMember(p => p.TimeScheduleSet, m =>
					{
						m.MapFrom(p => p.TimeScheduleSet);
					})
				.ForMember(p => p.HolidaySet, m =>
					{
						m.MapFrom(p => p.HolidaySet);
					})
				.ForMember(p => p.TimeZone, m =>
					{
						m.MapFrom(p => p.TimeZone);
					})
				.ForMember(p => p.DayLightSavings, m =>
					{
						m.MapFrom(p => p.DaylightSaving);
					})
				.ForMember(p => p.TimeSetBy, m =>
					{
						m.MapFrom(p => (int?)p.TimeSetBy);
					})
				.ForMember(p => p.TimeServer, m =>
					{
						m.MapFrom(p => p.TimeServer);
					})
				.IgnoreNullValues()
			;

		CreateMap<ControllerCommunication, Flex.EntityFrameworkCore.AxisController>()
				.ForMember(p => p.Address, m =>
					{
						m.MapFrom(p => p.Address);
					})
				.ForMember(p => p.Username, m =>
					{
						m.MapFrom(p => p.Username);
					})
				.ForMember(p => p.Password, m =>
					{
						// The password is written into the entity only here; no map reads it back
						// out.
						m.MapFrom(p => p.Password);
					})
				.IgnoreNullValues()
			;
	}
}
