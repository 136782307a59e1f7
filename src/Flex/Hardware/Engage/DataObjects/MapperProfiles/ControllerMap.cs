/*
 * Maps an EngageSite to a Controller tree node with AutoMapper. The site number becomes a "Site N"
 * address. Doors tied to no gateway are split into unlinked and wifi lists, and each gateway
 * becomes a child node that holds its own doors.
 */
using System.Linq;
using AutoMapper;
using Flex.Hardware.Engage.TreeBuilder;
using Controller = Flex.Hardware.Engage.TreeBuilder.Controller;
using Door = Flex.Hardware.Engage.TreeBuilder.Door;
using Flex.Hardware.DataObjects;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.Engage.DataObjects.MapperProfiles
{
    public class ControllerMap : Profile
    {
        public ControllerMap()
        {
            CreateMap<EngageSite, Controller>()
                .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("Site {0}", p.SiteNumber)))
                .ForMember(p => p.Description, m => m.MapFrom(p => string.Format("{0}", p.SiteName)))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.UnlinkedDoors, m => m.MapFrom(p => p.EngageDoors.Where(d => string.IsNullOrEmpty(d.GatewayReference) && d.GatewayID == 0 && d.Wifi == false)))
                .ForMember(p => p.WifiDoors, m => m.MapFrom(p => p.EngageDoors.Where(d => string.IsNullOrEmpty(d.GatewayReference) && d.GatewayID == 0 && d.Wifi == true)))
                .ForMember(p => p.GateWays, m => m.MapFrom(p => p.EngageGateways.OrderBy(o => o.ID).Select(f => new Gateway
                {
                    UniqueKey = f.UniqueKey,
                    Description = string.Format("{0}", f.Name),
                    DoorsCollection = f.EngageDoors.Select(r => new Flex.Hardware.Engage.TreeBuilder.Door
                    {
                        Address = string.Format("{0}.G{1}.D{2}", r.Site, r.GatewayID, r.DoorId),
                        Description = r.Name,
                        UniqueKey = r.UniqueKey
                    })
                })))
            ;
        }
    }
}
