/*
 * Holds the source-system number stamped on Schindler download queue entries.
 */
namespace Flex.Hardware.Schindler
{
    public static class Globals
    {
        public static readonly int SourceSystem = 14;
    }
}
