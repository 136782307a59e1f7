/*
 * Holds five text settings, each tagged with a display name, a default and a string converter, and
 * can write out only the values that differ from a baseline instance. A caller first passes the
 * baseline to PrepareFlexJsonSerialize. The ShouldSerialize methods then compare each property
 * against that baseline while serialization runs.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings
{
    public class ManagerText : IJsonSerialize<ManagerText>
    {
        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Text 1", DefaultValue = "Severe")]
        public string Text1 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Text 2", DefaultValue = "High")]
        public string Text2 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Text 3", DefaultValue = "Elevated")]
        public string Text3 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Text 4", DefaultValue = "Guarded")]
        public string Text4 { get; set; }

        [Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Text 5", DefaultValue = "Low")]
        public string Text5 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(ManagerText other)
        {
            // A null argument keeps any earlier baseline rather than clearing it. With no baseline
            // at all, every property is written.
            if (other is null)
                return;
                
            // Keeps a reference, not a copy, so later edits to the baseline change what the
            // comparisons see.
            _other = other;
        }

        ManagerText _other;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeText1() => _other?.Text1 is not null ? Text1 != _other.Text1 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeText2() => _other?.Text2 is not null ? Text2 != _other.Text2 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeText3() => _other?.Text3 is not null ? Text3 != _other.Text3 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeText4() => _other?.Text4 is not null ? Text4 != _other.Text4 : true;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeText5() => _other?.Text5 is not null ? Text5 != _other.Text5 : true;
    }
}
