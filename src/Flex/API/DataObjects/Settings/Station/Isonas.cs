/*
 * Three nullable integer station settings, for enrollment door, duration and duration type, each
 * with its own declared default. They use the same baseline-comparison scheme as the other station
 * settings: a baseline is registered first, and each property is then written only when it differs
 * from, or is absent in, that baseline.
 */
using Flex.API.Attributes.Settings;
using System.ComponentModel;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings.Station
{
    public class Isonas : IJsonSerialize<Isonas>
    {
        private Isonas Other;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(Isonas other)
        {
            if (other is null)
            {
                return;
            }

            Other = other;
        }
        
        /// <summary>
        /// Returns false only when the baseline's Door is non-null and equal to this Door. For
        /// example, 0 against 0 is skipped, and 2 against 0 is written.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDoor()
        {
            return Other == null || Other.Door == null || Door != Other.Door;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDuration()
        {
            return Other == null || Other.Duration == null || Duration != Other.Duration;
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public bool ShouldSerializeDurationType()
        {
            return Other == null || Other.DurationType == null || DurationType != Other.DurationType;
        }
        
        /// <summary>
        /// The defaults of 0, 1 and 2 are declared on the attribute. The properties themselves
        /// start as null.
        /// </summary>
        [Station(Name = "ISONAS ENROLLMENT DOOR", ValueConverter = typeof(IntValueConverter), DefaultValue = 0)]
        public int? Door { get; set; }
        
        [Station(Name = "ISONAS ENROLLMENT DURATION", ValueConverter = typeof(IntValueConverter), DefaultValue = 1)]
        public int? Duration { get; set; }
        
        [Station(Name = "ISONAS ENROLLMENT DURATION TYPE", ValueConverter = typeof(IntValueConverter), DefaultValue = 2)]
        public int? DurationType { get; set; }
    }
}
