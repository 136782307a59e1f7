/*
 * Maps the KoneCallType entity to the CallType data object using AutoMapper's default member
 * matching.
 */
using AutoMapper;
using FlexDev = Flex.EntityFrameworkCore;

namespace Flex.Hardware.Kone.DataObjects.MapperProfiles
{
    //Automapper profile for entity object KoneCallType
    public class CallTypeMap : Profile
    {
        public CallTypeMap()
        {
            CreateMap<FlexDev.KoneCallType, CallType>();
        }
    }
}
