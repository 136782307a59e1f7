/*
 * MediatR notification carrying an output point key and a ControlPointMode value.
 */
using System;
using Flex.Hardware.DataObjects.Enumerations;
using MediatR;

namespace Flex.Hardware.Messages
{
    public class OutputPointMode : INotification
    {
        public Guid OutputPointKey { get; set; }
        public ControlPointMode Mode { get; set; }
    }
}
