/*
 * MediatR notification carrying a door key, a door alarm kind and a flag for whether that alarm is
 * masked.
 */
using Flex.Hardware.DataObjects.Enumerations;
using MediatR;
using System;

namespace Flex.Hardware.Messages
{
    public class DoorMask : INotification
    {
        public Guid DoorKey { get; set; }
        public DoorAlarm Alarm { get; set; }
        public bool Mask { get; set; }
    }
}
