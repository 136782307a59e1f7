/*
 * MediatR notification carrying an elevator key and a door mode value for it.
 */
using System;
using Flex.Hardware.DataObjects.Enumerations;
using MediatR;

namespace Flex.Hardware.Messages
{
    public class ElevatorMode : INotification
    {
        public Guid ElevatorKey { get; set; }
        public Flex.Hardware.DataObjects.Enumerations.DoorMode Mode { get; set; }
    }
}
