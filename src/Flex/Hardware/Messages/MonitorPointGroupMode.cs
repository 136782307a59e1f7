/*
 * MediatR notification carrying a monitor point group key and a ControlMPG mode.
 */
using System;
using Flex.Hardware.DataObjects.Enumerations;
using MediatR;

namespace Flex.Hardware.Messages
{
    public class MonitorPointGroupMode : INotification
    {
        public Guid MonitorPointGroupKey { get; set; }
        public ControlMPG Mode { get; set; }
    }
}
