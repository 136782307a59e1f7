/*
 * Builds one monitor point group node, whose children are doors, outputs and inputs. HardwareType
 * is computed from IsSecureArea instead of being set in the constructor. Items is rebuilt on every
 * read. Each door is shallow-copied and stripped of its inputs, outputs and readers before it is
 * added, and the outputs and inputs follow as given.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class MonitorPointGroup : HardwareTreeCollection<HardwareTreeItem>
    {
        public MonitorPointGroup()
        {
            SourceSystem = Globals.SourceSystem;
        }

        /// <summary>
        /// Evaluated on every read, so changing IsSecureArea later changes the reported type.
        /// </summary>
        public override string HardwareType => IsSecureArea ? "SecuredArea" : "MonitorPointGroup";

        [JsonIgnore]
        public bool IsSecureArea { get; set; }

        [JsonIgnore]
        public IEnumerable<Input> Inputs { get; set; }

        [JsonIgnore]
        public IEnumerable<Output> Outputs { get; set; }

        [JsonIgnore]
        public IEnumerable<Door> Doors { get; set; }

        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                // The order is fixed: doors first, then outputs, then inputs. A null or empty
                // sequence adds nothing.
                List<HardwareTreeItem> items = new();

                if (Doors is not null && Doors.Any())
                {
                    foreach (var sharedDoor in Doors)
                    {
                        // A shallow copy of the door is used here, so the shared door objects keep
                        // their IO lists wherever else they appear. Inside a group, a door is
                        // shown as a single leaf.
                        var door = ShallowCopy(sharedDoor);
                        door.Inputs = Enumerable.Empty<Input>();
                        door.Outputs = Enumerable.Empty<Output>();
                        door.Readers = Enumerable.Empty<Reader>();
                        items.Add(door);
                    }
                }

                if (Outputs is not null && Outputs.Any())
                {
                    items.AddRange(Outputs);
                }

                if (Inputs is not null && Inputs.Any())
                {
                    items.AddRange(Inputs);
                }

                return items;
            }

            set
            {

            }
        }

        /// <summary>
        /// Invokes the protected object.MemberwiseClone through reflection, because this class
        /// cannot call it directly on a Door. The copy shares every referenced object with the
        /// original, but reassigning a property on the copy leaves the original unchanged. Each
        /// call creates a new object, so each read of Items yields different door instances.
        /// </summary>
        private static Door ShallowCopy(Door door)
        {
            return (Door)typeof(object)
                .GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(door, null);
        }
    }
}
