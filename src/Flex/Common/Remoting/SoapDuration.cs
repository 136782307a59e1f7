using System;
using System.Xml;

namespace Flex.Common.Remoting
{
    /// <summary>
    /// Durations in the XML schema form (ISO 8601, "PT10S") that the AXIS settings hold.
    /// </summary>
    public static class SoapDuration
    {
        public static string ToString(TimeSpan timeSpan)
        {
            return XmlConvert.ToString(timeSpan);
        }
    }
}
