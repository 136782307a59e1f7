/*
 * Reads a node's Value as various types, returning the caller's default only when the node itself
 * is null. Conversions go through Convert, which parses with the current culture and throws on
 * malformed text. Value holds the text of attribute and text nodes; for an element it is null, so
 * the numeric readers return zero rather than the default and GetValueAsString returns null.
 */
using System;
using System.Xml;

namespace Flex.Xml
{
    public static class NodeHelper
    {
        public static string GetValueAsString(XmlNode aNode, string aDefault)
        {
            return aNode != null ? Convert.ToString(aNode.Value) : aDefault;
        }
        public static short GetValueAsInt16(XmlNode aNode, short aDefault)
        {
            return aNode != null ? Convert.ToInt16(aNode.Value) : aDefault;
        }
        public static int GetValueAsInt32(XmlNode aNode, int aDefault)
        {
            return aNode != null ? Convert.ToInt32(aNode.Value) : aDefault;
        }
        public static long GetValueAsInt64(XmlNode aNode, long aDefault)
        {
            return aNode != null ? Convert.ToInt64(aNode.Value) : aDefault;
        }
        public static double GetValueAsDouble(XmlNode aNode, double aDefault)
        {
            return aNode != null ? Convert.ToDouble(aNode.Value) : aDefault;
        }
        public static bool GetValueAsBoolean(XmlNode aNode, bool aDefault)
        {
            if (aNode == null)
            {
                return aDefault;
            }
            // Only TRUE or YES, in any case, give true; any other text, including 1, gives false
            // instead of the default.
            string upperValue = aNode.Value.ToUpperInvariant();
            return "TRUE" == upperValue || "YES" == upperValue;
        }
        public static byte GetValueAsByte(XmlNode aNode, byte aDefault)
        {
            return aNode != null ? Convert.ToByte(aNode.Value) : aDefault;
        }
        public static DateTime GetValueAsDateTime(XmlNode aNode, DateTime aDefault)
        {
            return aNode != null ? Convert.ToDateTime(aNode.Value) : aDefault;
        }
        public static char GetValueAsChar(XmlNode aNode, char aDefault)
        {
            return aNode != null ? Convert.ToChar(aNode.Value) : aDefault;
        }
        public static decimal GetValueAsDecimal(XmlNode aNode, decimal aDefault)
        {
            return aNode != null ? Convert.ToDecimal(aNode.Value) : aDefault;
        }
        public static sbyte GetValueAsSByte(XmlNode aNode, sbyte aDefault)
        {
            return aNode != null ? Convert.ToSByte(aNode.Value) : aDefault;
        }

        public static float GetValueAsSingle(XmlNode aNode, float aDefault)
        {
            return aNode != null ? Convert.ToSingle(aNode.Value) : aDefault;
        }

        public static ushort GetValueAsUInt16(XmlNode aNode, ushort aDefault)
        {
            return aNode != null ? Convert.ToUInt16(aNode.Value) : aDefault;
        }
        public static uint GetValueAsUInt32(XmlNode aNode, uint aDefault)
        {
            return aNode != null ? Convert.ToUInt32(aNode.Value) : aDefault;
        }
        public static ulong GetValueAsUInt64(XmlNode aNode, ulong aDefault)
        {
            return aNode != null ? Convert.ToUInt64(aNode.Value) : aDefault;
        }

        /// <summary>
        /// Prefers an attribute named Value and otherwise uses InnerText, so &lt;Item
        /// Value="a"&gt;b&lt;/Item&gt; gives a and &lt;Item&gt;b&lt;/Item&gt; gives b. A node
        /// without an attribute collection, such as a text node, returns null rather than aDefault.
        /// </summary>
        public static string GetValueOrInnerAsString(XmlNode aNode, string aDefault)
        {
            if (aNode == null)
            {
                return aDefault;
            }
            if (aNode.Attributes == null)
            {
                return null;
            }
            System.Xml.XmlAttribute attribute = aNode.Attributes["Value"];
            return attribute == null ? aNode.InnerText : attribute.Value;
        }

    }
}
