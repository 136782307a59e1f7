/*
 * MediatR notification carrying a door key, a command code, a mode string and a whole-number
 * duration.
 */
using System;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.API.Enumerations;
using MediatR;

namespace Flex.Hardware.Messages
{
    public class DoorMode : INotification
    {
        public Guid DoorKey { get; set; }
        public int Duration { get; set; }
        public CommandCode CommandCode { get; set; }
        public string Mode { get; set; }
    }
}
