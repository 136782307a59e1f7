/*
 * Request shape for a bulk access-level assignment. It holds a list of access-level Guids and one
 * precision item, which pairs a single time schedule id with a list of door Guids.
 */
using System;
using System.Collections.Generic;

using Flex.API.DataObjects.Settings;

namespace Flex.API.DataObjects
{
    public class PrecisionAccessLevelItem
    {
        public int TimeScheduleId { get; set; }
        public List<Guid> DoorKeys { get; set; }
    }

    public class BulkAccessLevels
    {
        public List<Guid> AccessLevels { get; set; }

        public PrecisionAccessLevelItem PrecisionAccessLevels { get; set; }
    }
}
