/*
 * Holds station video settings (tooltip size, four window values and a visual style) as nullable
 * integers, each tagged with a Station attribute giving its display name, converter and default.
 * Calling PrepareFlexJsonSerialize with a baseline Video makes the ShouldSerialize methods, which
 * Newtonsoft.Json calls per property, leave out values equal to the baseline, so the output
 * carries only changed settings. Without a baseline every property is written.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Flex.API.Helpers.Settings;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Flex.API.DataObjects.Settings.Station
{
    public class Video : IJsonSerialize<Video>
    {
        /// <summary>
        /// Baseline to compare against; stays null until PrepareFlexJsonSerialize receives a
        /// non-null value, and is then kept for every later serialization of this instance.
        /// </summary>
        private Video _other;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(Video other)
        {
            // A null baseline leaves any earlier one in place rather than clearing it.
            if (other == null)
                return;

            _other = other;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeHeight()
        {
            // Written unless the baseline holds the same value: Height 200 against baseline 200 is
            // left out, 300 against 200 is written, and a null Height against baseline 200 is
            // written as null.
            return _other == null || _other.Height == null || Height != _other.Height;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWidth()
        {
            return _other == null || _other.Width == null || Width != _other.Width;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWindow1()
        {
            return _other == null || _other.Window1 == null || Window1 != _other.Window1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWindow2()
        {
            return _other == null || _other.Window2 == null || Window2 != _other.Window2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWindow3()
        {
            return _other == null || _other.Window3 == null || Window3 != _other.Window3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWindow4()
        {
            return _other == null || _other.Window4 == null || Window4 != _other.Window4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVisualStyle()
        {
            return _other == null || _other.VisualStyle == null || VisualStyle != _other.VisualStyle;
        }

        /// <summary>
        /// DefaultValue is metadata on the Station attribute; the property itself starts as null.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), DefaultValue = 200, Name = "Video Tooltip Height")]
        public int? Height { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), DefaultValue = 200, Name = "Video Tooltip Width")]
        public int? Width { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), DefaultValue = 0, Name = "VideoWindow1")]
        public int? Window1 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), DefaultValue = 0, Name = "VideoWindow2")]
        public int? Window2 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), DefaultValue = 0, Name = "VideoWindow3")]
        public int? Window3 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), DefaultValue = 0, Name = "VideoWindow4")]
        public int? Window4 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), DefaultValue = 12, Name = "Visual Style")]
        public int? VisualStyle { get; set; }
    }
}
