/*
 * Plain data holder for a master group: its id, description, interface, and creation and update
 * times.
 */
using System;

namespace Flex.Hardware.Schindler.DataObjects
{
    public class MasterGroup
    {
        public int      Id { get; set; }
        public string   Description { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastUpdated { get; set; }
        public int      InterfaceId { get; set; }

    }
}
