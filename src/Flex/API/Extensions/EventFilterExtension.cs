/*
 * Maps each event filter category to a fixed set of integer event group ids. Callers can get the
 * ids for one filter or the combined, sorted ids for several filters. The table is static and
 * read-only after type initialization, and all lookups share it. A filter value with no entry in
 * the table makes the dictionary indexer throw KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Linq;
using Flex.API.Enumerations;

namespace Flex.API.Extensions
{
    public static class EventFilterExtension
    {
        /// <summary>
        /// Some ids appear under more than one filter. For example, 1 is in both Detailed and
        /// DoorEvents, and 10 is in both Operator and DoorEvents.
        /// </summary>
        private static readonly Dictionary<EventFilter, int[]> GroupDefinitions = new Dictionary<EventFilter, int[]>
        {
            { EventFilter.Access, new[] { 11, 12 } },
            { EventFilter.Comm, new[] { 6 } },
            { EventFilter.Detailed, new[] { 1, 2, 3, 4, 5, 7, 8, 9, 13, 14, 15 } },
            { EventFilter.Operator, new[] { 10 } },
            { EventFilter.AccessDenied, new[] { 49, 50, 51, 53, 54, 55, 56, 60, 61, 62, 63, 64, 65, 68, 73, 74, 75, 76, 77, 78, 80, 81, 83, 84, 85, 86, 90, 91, 92, 93, 94, 95, 98, 103, 104, 105, 106, 107, 301, 303, 304, 305, 307, 308, 309, 320, 321, 323, 324, 325, 330, 332, 333, 334, 335, 341, 342, 343, 346, 347, 348, 349, 350, 351, 352, 353, 356, 357, 1204, 1205, 1206, 1801, 1802, 1803, 1804, 1805, 1806, 1901, 1902, 6006, 6007, 6008, 7102, 7104, 7106, 7108, 7110, 7112 } },
            { EventFilter.AccessGranted, new[] { 52, 57, 58, 66, 67, 69, 70, 71, 72, 82, 87, 88, 96, 97, 99, 100, 101, 102, 108, 302, 306, 310, 322, 331, 336, 344, 345, 354, 355, 1800, 1900, 6000, 6001, 6002, 6003, 6004, 6005, 7114 } },
            { EventFilter.DoorEvents, new[] { 1, 2, 3, 4, 9, 10, 11, 12, 13, 21, 22, 35, 36, 37, 40, 41, 110, 111, 112, 113, 114, 115, 116, 117, 190, 191, 192, 193, 194, 195, 196, 197, 368, 369, 416, 417, 418, 419, 420, 424, 433, 434, 439, 1100, 1101, 1102, 1103 } },
        };

        /// <summary>
        /// Concatenates each filter's ids and sorts them ascending, without removing duplicates.
        /// For example, Comm plus Operator yields 6, 10, while Detailed plus DoorEvents yields 1
        /// twice. The sort is deferred until the result is enumerated.
        /// </summary>
        public static IEnumerable<int> GroupIDs(this IEnumerable<EventFilter> self)
        {
            var result = new List<int>();
            self.ForEach(p => result.AddRange(p.GroupIDs()));
            return result.OrderBy(p => p);
        }

        /// <summary>
        /// Returns the stored array for this filter directly, with no copy and no sorting beyond
        /// the table's own order.
        /// </summary>
        public static IEnumerable<int> GroupIDs(this EventFilter self)
        {
            return GroupDefinitions[self];
        }
    }
}
