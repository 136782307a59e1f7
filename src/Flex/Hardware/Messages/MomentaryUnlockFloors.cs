/*
 * MediatR notification carrying an elevator key and a list of floor numbers.
 */
using System.Collections.Generic;
using System;
using MediatR;

namespace Flex.Hardware.Messages
{
    public class MomentaryUnlockFloors : INotification
    {
        public Guid ElevatorKey { get; set; }
        public List<int> Floors { get; set; }
    }
}
