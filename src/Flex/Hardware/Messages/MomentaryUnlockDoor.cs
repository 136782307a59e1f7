/*
 * MediatR notification whose only data is a door key.
 */
using MediatR;
using System;

namespace Flex.Hardware.Messages
{
    public class MomentaryUnlockDoor : INotification
    {
        public Guid DoorKey { get; set; }
    }
}
