/*
 * Defines door nodes and the Doors group node placed under a controller. BaseDoor is the
 * controller-level door, and Door is the BaseIo-derived door that monitor point groups hold. Both
 * derive SubType from the numeric Model. The Doors group hands the request's filter settings down
 * to each BaseDoor and exposes them as Items only while its own Include() passes.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class BaseDoor : HardwareTreeCollection<HardwareTreeItem>
    {
        private string _subType;

        public BaseDoor()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Door";
            // Items starts as an empty array rather than null.
            Items = new HardwareTreeItem[] { };
        }

        [JsonIgnore]
        public int Model { get; set; }

        public override string SubType
        {
            get
            {
                // The low seven bits of Model are tested first, so 101 and 229 (128 + 101) both
                // give the first fixed name. After that, the exact values 50, 55 and 102 map to
                // fixed names. Any other model returns the last value assigned to SubType, which
                // means an assignment has no effect while Model matches one of these cases.
                if ((Model & 127) == 101) return "PIM";

                switch (Model)
                {
                    case 50: return "Salto";
                    case 55: return "Aperio";
                    case 102: return "Engage";
                    default: return _subType;
                }
            }

            set
            {
                _subType = value;
            }
        }
    }

    public class Door : BaseIo
    {
        private string _subType;

        public Door()
        {
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Door";
        }

        [JsonIgnore]
        public int Model { get; set; }

        public override string SubType
        {
            get
            {
                // Uses the same Model mapping as BaseDoor.SubType; the two must be changed
                // together or they will disagree.
                if ((Model & 127) == 101) return "PIM";

                switch (Model)
                {
                    case 50: return "Salto";
                    case 55: return "Aperio";
                    case 102: return "Engage";
                    default: return _subType;
                }
            }

            set
            {
                _subType = value;
            }
        }
    }

    public class Doors : HardwareTreeCollection<HardwareTreeItem>
    {
        public Doors()
        {
            Description = "Doors";
            SourceSystem = Globals.SourceSystem;
            HardwareType = "Doors";
        }

        [JsonIgnore]
        public IEnumerable<BaseDoor> DoorsCollection { get; set; }

        public override IEnumerable<HardwareTreeItem> Items
        {
            get
            {
                // Include() is checked on every read; when it fails, the group shows no doors at
                // all.
                return Include() ? DoorsCollection : Array.Empty<HardwareTreeItem>();
            }

            // Assigned values are discarded; the doors come only from DoorsCollection.
            set
            {

            }
        }

        public override void SetFiltering(HashSet<string> filter, bool flatten, IQueryCollection query, IFiltering filtering)
        {
            Filter = filter;
            Flatten = flatten;
            Query = query;
            Filtering = filtering;

            if (DoorsCollection is null)
            {
                return;
            }

            // OfType passes on only non-null entries that are collections. Every BaseDoor
            // qualifies, since it derives from HardwareTreeCollection.
            foreach (HardwareTreeCollection<HardwareTreeItem> item in DoorsCollection.OfType<HardwareTreeCollection<HardwareTreeItem>>())
            {
                item.SetFiltering(filter, flatten, query, filtering);
            }
        }
    }
}
