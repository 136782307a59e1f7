/*
 * Holds two nullable string settings for a debug file name and path, each with a setting name, a
 * default string and a string value converter. After PrepareFlexJsonSerialize receives a
 * comparison Debug, it reports for each setting whether it differs from the comparison and so
 * should be written.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Helpers.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station
{
    public class Debug : IJsonSerialize<Debug>
    {
        private Debug _other;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(Debug other)
        {
            if (other == null)
            {
                return;
            }
            _other = other;
        }

        [Station(Name = "Debug File Name", DefaultValue = "DRARAVANCapture", ValueConverter = typeof(StringValueConverter))]
        public string? FileName { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFileName()
        {
            // String != compares contents, so equal text held in a separate string instance is
            // still skipped.
            return _other?.FileName == null || FileName != _other?.FileName;
        }

        [Station(Name = "Debug File Path", DefaultValue = @"\\LogPath", ValueConverter = typeof(StringValueConverter))]
        public string? FilePath { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFilePath()
        {
            return _other?.FilePath == null || FilePath != _other?.FilePath;
        }
    }
}
