/*
 * Holds two groups of eight nullable integer settings, each with a display name, a default and an
 * integer converter, and lets serialization emit only the entries that differ from a baseline.
 * PrepareFlexJsonSerialize records the baseline, and each ShouldSerialize method reads it for its
 * own property. The baseline must therefore be set before serialization begins. With no baseline,
 * or a null baseline entry, an entry is always written.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings
{
    /// <summary>
    /// Follows the same baseline and ShouldSerialize rules as ManagerText, applied to sixteen
    /// properties instead of five.
    /// </summary>
    public class ReportPriority : IJsonSerialize<ReportPriority>
    {
        #region Priority0
        
        /// <summary>
        /// Nullable, so an entry can be left unset; under lifted comparison a null value against a
        /// non-null baseline counts as different and is written.
        /// </summary>
        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 0 1", DefaultValue = 1)]
        public int? Priority0_1 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 0 2", DefaultValue = 1)]
        public int? Priority0_2 { get; set; }

        /// <summary>
        /// Defaults in this group run 1, 1, 2, 1, 0, 1, 1, 1 across entries 1 to 8, and the
        /// Priority1 group repeats the same sequence.
        /// </summary>
        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 0 3", DefaultValue = 2)]
        public int? Priority0_3 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 0 4", DefaultValue = 1)]
        public int? Priority0_4 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 0 5", DefaultValue = 0)]
        public int? Priority0_5 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 0 6", DefaultValue = 1)]
        public int? Priority0_6 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 0 7", DefaultValue = 1)]
        public int? Priority0_7 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 0 8", DefaultValue = 1)]
        public int? Priority0_8 { get; set; }
        
        #endregion Priority0
        
        #region Priority1
        
        /// <summary>
        /// Mirrors the Priority0 block entry for entry, differing only in the name prefix and the
        /// first index in the Name string. A property added without a matching ShouldSerialize
        /// method below gets no baseline comparison.
        /// </summary>
        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 1 1", DefaultValue = 1)]
        public int? Priority1_1 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 1 2", DefaultValue = 1)]
        public int? Priority1_2 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 1 3", DefaultValue = 2)]
        public int? Priority1_3 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 1 4", DefaultValue = 1)]
        public int? Priority1_4 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 1 5", DefaultValue = 0)]
        public int? Priority1_5 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 1 6", DefaultValue = 1)]
        public int? Priority1_6 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 1 7", DefaultValue = 1)]
        public int? Priority1_7 { get; set; }

        [Settings(ValueConverter = typeof(IntValueConverter), Name = "Input Conversion Table Report Priority 1 8", DefaultValue = 1)]
        public int? Priority1_8 { get; set; }
        
        #endregion Priority1
        
        /// <summary>
        /// Accepts the instance whose values count as already known; called with null it does
        /// nothing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(ReportPriority other)
        {
            // Returning early keeps any baseline from an earlier call, so passing null cannot
            // switch an instance back to full output.
            if (other is null)
                return;

            // Stored by reference, so edits to the baseline after this call alter which entries
            // are written.
            _other = other;
        }

        /// <summary>
        /// Null until a non-null baseline is passed, and every ShouldSerialize method treats null
        /// here as writing its entry.
        /// </summary>
        ReportPriority _other;
        
        #region Priority0_Serialize
        
        /// <summary>
        /// Priority0_1 = 1 against a baseline of 1 returns false and the entry is omitted, while 3
        /// against 1 returns true. If the baseline's Priority0_1 is null, the result is true
        /// whatever this value is.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority0_1() => _other?.Priority0_1 is not null ? Priority0_1 != _other.Priority0_1 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority0_2() => _other?.Priority0_2 is not null ? Priority0_2 != _other.Priority0_2 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority0_3() => _other?.Priority0_3 is not null ? Priority0_3 != _other.Priority0_3 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority0_4() => _other?.Priority0_4 is not null ? Priority0_4 != _other.Priority0_4 : true;

        /// <summary>
        /// The test compares with the baseline, not with zero or the declared default: a 0 here
        /// against a baseline of 1 is written.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority0_5() => _other?.Priority0_5 is not null ? Priority0_5 != _other.Priority0_5 : true;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority0_6() => _other?.Priority0_6 is not null ? Priority0_6 != _other.Priority0_6 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority0_7() => _other?.Priority0_7 is not null ? Priority0_7 != _other.Priority0_7 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority0_8() => _other?.Priority0_8 is not null ? Priority0_8 != _other.Priority0_8 : true;
        
        #endregion Priority0_Serialize
        
        #region Priority1_Serialize
        
        /// <summary>
        /// Same rule as the Priority0 methods; each reads only its own property, so entries are
        /// included or omitted independently.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority1_1() => _other?.Priority1_1 is not null ? Priority1_1 != _other.Priority1_1 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority1_2() => _other?.Priority1_2 is not null ? Priority1_2 != _other.Priority1_2 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority1_3() => _other?.Priority1_3 is not null ? Priority1_3 != _other.Priority1_3 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority1_4() => _other?.Priority1_4 is not null ? Priority1_4 != _other.Priority1_4 : true;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority1_5() => _other?.Priority1_5 is not null ? Priority1_5 != _other.Priority1_5 : true;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority1_6() => _other?.Priority1_6 is not null ? Priority1_6 != _other.Priority1_6 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority1_7() => _other?.Priority1_7 is not null ? Priority1_7 != _other.Priority1_7 : true;
        
        /// <summary>
        /// Completes the set: each of the sixteen properties has exactly one ShouldSerialize
        /// counterpart across these two regions.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePriority1_8() => _other?.Priority1_8 is not null ? Priority1_8 != _other.Priority1_8 : true;
        
        #endregion Priority1_Serialize
    }
}
