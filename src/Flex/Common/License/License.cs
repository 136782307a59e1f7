/*
 * Holds a license as a set of sections and reads and writes it as XML. Config, Demo, Holder and
 * SoftwareMaintenance go through the Serialization helper, which is given this instance.
 * LoadFromStream then parses the same stream again with XDocument for Features, CustomOptions and
 * Integrations, and finally calls the CustomLoadFromStream hook that subclasses override. Before
 * each pass the stream is rewound to its start, so it must be seekable. The file also holds
 * SoftwareMaintenance, which decides whether a version falls outside the maintenance window, and
 * BinHelpers, which packs integers, currency, strings and day-count dates into byte buffers.
 */
namespace Flex.Common.License
{
    using Flex.Xml;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Linq;

    using Newtonsoft.Json;

    [Obfuscation(Exclude = true)]
    public class License
    {
        /// <summary>
        /// Every section and collection is created here, so callers and the load passes can use
        /// them without null checks.
        /// </summary>
        public License()
        {
            Serialization = new XmlSerializableAggregateObject(this);
            Config = new Config();
            Holder = new Holder();
            Demo = new Demo();
            SoftwareMaintenance = new SoftwareMaintenance();
            CustomOptions = new NameValueCollection();
            Features = new List<Feature>();
            Integrations = new List<Integration>();
        }

        public virtual Config Config { get; set; }

        public virtual Demo Demo { get; set; }

        public virtual Holder Holder { get; set; }

        public virtual SoftwareMaintenance SoftwareMaintenance { get; set; }

        [XmlSkip(false)]
        [IgnoreDataMember]
        [JsonIgnore]
        public virtual NameValueCollection CustomOptions { get; internal set; }

        [XmlSkip(false)]
        [IgnoreDataMember]
        [JsonIgnore]
        public virtual List<Feature> Features { get; internal set; }

        [XmlSkip(false)]
        [IgnoreDataMember]
        [JsonIgnore]
        public virtual List<Integration> Integrations { get; internal set; }

        /// <summary>
        /// Finds a feature by comparing Feature.ToString() with the key, ignoring case under the
        /// invariant culture. It returns the first match when names repeat, and null when there is
        /// none.
        /// </summary>
        [XmlSkip(false)]
        [IgnoreDataMember]
        [JsonIgnore]
        public virtual Feature this[string index]
        {
            get
            {
                return Features.FirstOrDefault(p => p.ToString().Equals(index, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        [XmlSkip(false)]
        public virtual DateTime LastModified { get; internal set; }

        /// <summary>
        /// The base class returns null for this and for ProductName; subclasses supply the values.
        /// </summary>
        public virtual string InstallationDirectory { get; }

        public virtual string ProductName { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlSkip(false)]
        [IgnoreDataMember]
        [JsonIgnore]
        internal XmlSerializableAggregateObject Serialization { get; private set; }

        /// <summary>
        /// The element is turned back into text and parsed again through LoadFromString, so every
        /// load pass runs on it.
        /// </summary>
        internal void LoadFromXml(XElement aXmlNode)
        {
            LoadFromString(aXmlNode.ToString());
        }

        /// <summary>
        /// Only the Serialization helper reads the file here. Unlike LoadFromStream, this path does
        /// not run the Features, CustomOptions, Integrations or CustomLoadFromStream passes.
        /// </summary>
        internal void LoadFromFile(string aFilename)
        {
            Serialization.LoadFromFile(aFilename);
        }

        /// <summary>
        /// Runs last in LoadFromStream, with the stream already at position 0, so an override can
        /// parse the whole document again.
        /// </summary>
        protected virtual void CustomLoadFromStream(Stream stream)
        {

        }

        /// <summary>
        /// Each pass appends to the existing collections, so loading twice into one instance
        /// without clearing them gives repeated entries.
        /// </summary>
        internal void LoadFromStream(Stream aStream)
        {
            Serialization.LoadFromStream(aStream);

            // The previous reader may have left the stream at its end. Without this rewind,
            // XDocument.Load would find no content.
            aStream.Position = 0;
            LoadFeatures(aStream);

            aStream.Position = 0;
            LoadCustomOptions(aStream);

            aStream.Position = 0;
            LoadIntegrations(aStream);

            aStream.Position = 0;
            CustomLoadFromStream(aStream);
        }

        internal void LoadFromString(string aString)
        {
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(aString)))
            {
                stream.Position = 0;
                LoadFromStream(stream);
            }
        }

        internal void LoadFromBytes(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                stream.Position = 0;
                LoadFromStream(stream);
            }
        }

        internal void SaveToXml(XmlNode aXmlNode)
        {
            Serialization.SaveToXml(aXmlNode);
        }

        internal void SaveToFile(string aFilename)
        {
            Serialization.SaveToFile(aFilename);
        }

        internal void SaveToStream(Stream aStream)
        {
            Serialization.SaveToStream(aStream);
        }

        /// <summary>
        /// The stream is rewound after writing, because otherwise the reader would start at the end
        /// and return an empty string.
        /// </summary>
        internal string SaveToString()
        {
            using (MemoryStream vStream = new MemoryStream())
            {
                SaveToStream(vStream);
                vStream.Seek(0, SeekOrigin.Begin);
                using (StreamReader vStreamReader = new StreamReader(vStream))
                {
                    return vStreamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// The element overload runs only when the document root is named License. Any other root
        /// adds no features.
        /// </summary>
        private void LoadFeatures(Stream aStream)
        {
            XDocument Document = XDocument.Load(aStream);
            var Root = Document.Element("License");
            if (Root != null)
                LoadFeatures(Root);
        }

        /// <summary>
        /// Each child of Features becomes one Feature, named after the element and taking its text
        /// as Value. For the expires attribute, DateTime.Parse under the current culture is tried
        /// first. Only if that fails are the fixed formats tried, in array order, with the
        /// invariant culture. An attribute that neither parse accepts leaves Expires null. A
        /// missing or empty tempValue attribute gives an empty TemporaryValue.
        /// </summary>
        private void LoadFeatures(XElement AParentNode)
        {
            XElement vNode = AParentNode.Element("Features");
            if (vNode != null)
            {
                foreach (XElement vSetting in vNode.Elements())
                {
                    var name = vSetting.Name;
                    var value = vSetting.Value ?? string.Empty;
                    var expires = default(DateTime?);
                    var expiresAttribute = vSetting.Attribute("expires");
                    if (expiresAttribute != null && !string.IsNullOrEmpty(expiresAttribute.Value))
                    {
                        try
                        {
                            expires = DateTime.Parse(expiresAttribute.Value);
                        }
                        catch
                        {
                            try
                            {
                                // ParseExact takes the first format in the array that matches. So
                                // a value both orders could read, with both parts 12 or less, is
                                // taken month-first.
                                expires = DateTime.ParseExact(expiresAttribute.Value, new string[] { "M/d/yyyy", "M/d/yy", "M/d/yyyy H:m:s", "M/d/yy H:m:s", "d/M/yy", "d/M/yyyy", "d/M/yy H:m:s", "d/M/yyyy H:m:s" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
                            }
                            catch
                            {
                                // ignore cannot parse it do not apply
                            }
                        }
                    }

                    var temporaryValue = string.Empty;
                    var temporary = vSetting.Attribute("tempValue");
                    if(temporary != null && !string.IsNullOrEmpty(temporary.Value))
                    {
                        temporaryValue = temporary.Value;
                    }

                    Features.Add(new Feature { Name = name.ToString(), Value = value, Expires = expires, TemporaryValue = temporaryValue });
                }
            }
        }

        private void LoadIntegrations(Stream aStream)
        {
            XDocument Document = XDocument.Load(aStream);
            var Root = Document.Element("License");
            if (Root != null)
                LoadIntegrations(Root);
        }

        /// <summary>
        /// Each child of Integrations becomes one Integration, with the element name as Id. Missing
        /// name or description attributes give null. A missing or non-numeric systemId gives 0,
        /// because TryParse sets its output to 0 on failure. Among the children, only FlexV1 and
        /// FlexV2 are read, and a repeated one keeps its last value.
        /// </summary>
        private void LoadIntegrations(XElement AParentNode)
        {
            XElement vNode = AParentNode.Element("Integrations");
            if (vNode != null)
            {
                foreach (XElement vSetting in vNode.Elements())
                {
                    var name = vSetting.Attribute("name")?.Value;
                    var description = vSetting.Attribute("description")?.Value;
                    var systemId = vSetting.Attribute("systemId");

                    int id;
                    int.TryParse(systemId?.Value, out id);

                    var integration = new Integration()
                    {
                        Id = vSetting.Name.ToString(),
                        Name = name,
                        Description = description,
                        SystemId = id
                    };

                    foreach (var item in vSetting.Elements())
                    {
                        if (item.Name == "FlexV1")
                        {
                            integration.FlexV1 = item.Value;
                        }
                        else if (item.Name == "FlexV2")
                        {
                            integration.FlexV2 = item.Value;
                        }
                    }

                    Integrations.Add(integration);
                }
            }
        }

        private void LoadCustomOptions(Stream aStream)
        {
            XDocument Document = XDocument.Load(aStream);
            var Root = Document.Element("License");
            if (Root != null)
                LoadCustomOptions(Root);
        }

        /// <summary>
        /// Each child of CustomOptions must carry a Name attribute; without it, reading .Value
        /// throws. NameValueCollection.Add keeps repeated names under one key, and the indexer then
        /// returns their values joined by commas.
        /// </summary>
        private void LoadCustomOptions(XElement AParentNode)
        {
            XElement vNode = AParentNode.Element("CustomOptions");
            if (vNode == null)
                return;

            foreach (XElement vSetting in vNode.Elements())
            {
                var name = vSetting.Attribute("Name").Value;
                var value = string.Empty;
                if (vSetting.Value != null)
                    value = vSetting.Value;

                CustomOptions.Add(name, value);
            }
        }

        /// <summary>
        /// Throws when no SignatureAttribute is found, so any type whose Signature is read must
        /// carry the attribute.
        /// </summary>
        public string Signature()
        {
            var attr = this.GetAttribute<SignatureAttribute>();
            if (attr != null)
                return attr.Signature;
            throw new Exception("Required attribute 'Signature' was not found on '" + ToString() + "'");
        }

        /// <summary>
        /// Resets the four sections and empties CustomOptions and Features. Integrations and
        /// LastModified are left as they are.
        /// </summary>
        protected virtual void Reset()
        {
            this.Config.Reset();
            this.Demo.Reset();
            this.Holder.Reset();
            this.SoftwareMaintenance.Reset();
            this.CustomOptions.Clear();
            this.Features.Clear();
        }

        /// <summary>
        /// Only a license whose holder kind is Permanent can be out of maintenance. For any other
        /// kind, the version is not checked.
        /// </summary>
        public virtual bool IsOutOfMaintenance(string version)
        {
            return Holder.Kind == LicenseKind.Permanent && SoftwareMaintenance.IsOutOfMaintenance(version);
        }
    }

    /// <summary>
    /// Holds the maintenance expiry and the last version the license covers, and compares dotted
    /// version strings one numeric segment at a time.
    /// </summary>
    public class SoftwareMaintenance
    {
        /// <summary>
        /// The attribute carries the same format list that feature expiry parsing falls back to.
        /// </summary>
        [XmlFormat("ToString", new string[] { "M/d/yyyy", "M/d/yy", "M/d/yyyy H:m:s", "M/d/yy H:m:s", "d/M/yy", "d/M/yyyy", "d/M/yy H:m:s", "d/M/yyyy H:m:s" })]
        public virtual DateTime Expires { get; set; }

        public virtual string Version { get; set; }

        /// <summary>
        /// After a reset Version is empty, so IsOutOfMaintenance returns false until a version is
        /// loaded.
        /// </summary>
        internal virtual void Reset()
        {
            Expires = DateTime.Now;
            Version = string.Empty;
        }

        /// <summary>
        /// Takes the leading dot-separated segment off version and returns it as a number, or -1
        /// when nothing is left. For "10.2.5" it returns 10 and leaves "2.5". A segment that is not
        /// numeric, including the empty one in "1..2", makes Convert.ToInt32 throw.
        /// </summary>
        private int ToVersion(ref string version)
        {
            if (string.IsNullOrEmpty(version))
                return -1;

            var index = version.IndexOf('.');
            if (index == -1)
            {
                var result = Convert.ToInt32(version);
                version = string.Empty;
                return result;
            }
            else
            {
                var x = version.Substring(0, index);
                version = version.Substring(index + 1);
                return Convert.ToInt32(x);
            }
        }

        /// <summary>
        /// Compares segments left to right and stops at the first that differs. For "5.2" against
        /// "5.10", 5 equals 5, then 2 &lt; 10, so the result is -1. If either string runs out
        /// first, the result is 0, so "5.1" and "5.1.3" count as equal.
        /// </summary>
        private int CompareInnerVersion(ref string x, ref string y)
        {
            var xVersion = ToVersion(ref x);
            var yVersion = ToVersion(ref y);

            if (xVersion == -1 || yVersion == -1)
                return 0;

            if (xVersion < yVersion)
                return -1;

            else if (xVersion > yVersion)
                return 1;

            else
                return CompareInnerVersion(ref x, ref y);
        }

        private int CompareVersion(string versionA, string versionB)
        {
            var x = versionA;
            var y = versionB;
            return CompareInnerVersion(ref x, ref y);
        }

        /// <summary>
        /// True only when all three hold: today is past Expires, a covered Version is set, and the
        /// given version is newer. With Version "5.1", the input "5.2" qualifies. DateTime.Today is
        /// midnight, so an Expires later on the current day does not yet count as passed.
        /// </summary>
        internal bool IsOutOfMaintenance(string version)
        {
            return ((DateTime.Today > Expires) && !string.IsNullOrEmpty(Version) && CompareVersion(version, Version) > 0);
        }
    }

    /// <summary>
    /// Converts between values and byte buffers. Multi-byte integers are little-endian, least
    /// significant byte first, except in the BigEndian methods.
    /// </summary>
    internal class BinHelpers
    {
        /// <summary>
        /// Added as a whole number of days to a day count before it is scaled to ticks, and
        /// subtracted in the reverse conversion.
        /// </summary>
        internal static int DateDelta = 693593;
        /// <summary>
        /// 24 × 60 × 60 × 1000 ms × 10000 ticks per ms = 864,000,000,000 ticks in one day.
        /// </summary>
        internal static double TicksPerDay = 24d * 60 * 60 * 1000 * 10000;

        public const int SIZE_BYTE = 1;
        public const int SIZE_INT16 = 2;
        public const int SIZE_INT32 = 4;
        public const int SIZE_INT64 = 8;
        public const int SIZE_CURRENCY = 8;
        public const int SIZE_GUID = 16;
        public const int SIZE_DOUBLE = 8;

        public const byte FLAG_OBJECT_UNASSIGNED = 0;
        public const byte FLAG_OBJECT_ASSIGNED = 1;

        public static void UnexpectedEndOfStream()
        {
            throw new Exception("BinMessage: Unexpected end of stream.");
        }

        /// <summary>
        /// Keeps only the low 16 bits, low byte first, so 0x1234 gives { 0x34, 0x12 }.
        /// </summary>
        public static byte[] Int16ToBuffer(int aValue)
        {
            byte[] vResult = new byte[2];
            vResult[0] = (byte)(aValue & 0xff);
            vResult[1] = (byte)((aValue & 0xff00) >> 8);
            return vResult;
        }

        public static byte[] Int32ToBuffer(int aValue)
        {
            byte[] vResult = new byte[4];
            vResult[0] = (byte)(aValue & 0xff);
            vResult[1] = (byte)((aValue & 0xff00) >> 8);
            vResult[2] = (byte)((aValue & 0xff0000) >> 16);
            vResult[3] = (byte)((aValue & 0xff000000) >> 24);
            return vResult;
        }

        /// <summary>
        /// Writes indices 0 to 3 of a caller-supplied buffer, which must hold at least 4 bytes, and
        /// leaves any later bytes untouched.
        /// </summary>
        public static void Int32ToBuffer(int aValue, byte[] aBuffer)
        {
            aBuffer[0] = (byte)(aValue & 0xff);
            aBuffer[1] = (byte)((aValue & 0xff00) >> 8);
            aBuffer[2] = (byte)((aValue & 0xff0000) >> 16);
            aBuffer[3] = (byte)((aValue & 0xff000000) >> 24);
        }

        /// <summary>
        /// Same bytes as Int32ToBuffer in reverse order, most significant first, so 0x01020304
        /// gives { 1, 2, 3, 4 }.
        /// </summary>
        public static void Int32ToBigEndianBuffer(int aValue, byte[] aBuffer)
        {
            aBuffer[3] = (byte)(aValue & 0xff);
            aBuffer[2] = (byte)((aValue & 0xff00) >> 8);
            aBuffer[1] = (byte)((aValue & 0xff0000) >> 16);
            aBuffer[0] = (byte)((aValue & 0xff000000) >> 24);
        }

        public static byte[] Int64ToBuffer(long aValue)
        {
            byte[] vResult = new byte[8];
            vResult[0] = (byte)(aValue & 0xff);
            vResult[1] = (byte)((aValue & 0xff00) >> 8);
            vResult[2] = (byte)((aValue & 0xff0000) >> 16);
            vResult[3] = (byte)((aValue & 0xff000000) >> 24);
            vResult[4] = (byte)((aValue & 0xff00000000) >> 32);
            vResult[5] = (byte)((aValue & 0xff0000000000) >> 40);
            vResult[6] = (byte)((aValue & 0xff000000000000) >> 48);
            // The mask does not fit a signed long, so it is cast unchecked. The arithmetic shift
            // then fills with sign bits, but the byte cast keeps only the low 8 bits, so the
            // result is still correct.
            vResult[7] = (byte)((aValue & unchecked((long) 0xff00000000000000)) >> 56);
            return vResult;
        }

        /// <summary>
        /// decimal.ToOACurrency scales by 10000 to a long, so 1.5m becomes 15000 and is then
        /// written as 8 little-endian bytes. Values outside the currency range throw
        /// OverflowException.
        /// </summary>
        public static byte[] CurrencyToBuffer(decimal aValue)
        {
            return Int64ToBuffer(decimal.ToOACurrency(aValue));
        }

        /// <summary>
        /// Encoding.Default depends on the runtime and platform, so the bytes for non-ASCII text
        /// can differ between machines.
        /// </summary>
        public static byte[] StringToAnsiStringBuffer(string aValue)
        {
            return System.Text.Encoding.Default.GetBytes(aValue);
        }

        public static byte[] StringToWideStringBuffer(string aValue)
        {
            return System.Text.Encoding.Unicode.GetBytes(aValue);
        }

        public static byte[] StringToUtf8StringBuffer(string aValue)
        {
            return System.Text.Encoding.UTF8.GetBytes(aValue);
        }

        /// <summary>
        /// Requires exactly 2 bytes and returns an unsigned value from 0 to 65535. For example, {
        /// 0x34, 0x12 } gives 4660.
        /// </summary>
        public static int Int16FromBuffer(byte[] aBuffer)
        {
            if (aBuffer.Length != SIZE_INT16)
                throw new Exception("Invalid buffer size passed to BinHelpers.Int16FromBuffer");
            return (int)aBuffer[0] + ((int)aBuffer[1] * 256);
        }

        /// <summary>
        /// Requires exactly 4 bytes. When the top byte is 128 or more, the last product overflows
        /// int; in the default unchecked context it wraps, so the result is the two's-complement
        /// value and { 0xFF, 0xFF, 0xFF, 0xFF } gives -1.
        /// </summary>
        public static int Int32FromBuffer(byte[] iBuffer)
        {
            if (iBuffer.Length != SIZE_INT32)
                throw new Exception("Invalid buffer size passed to BinHelpers.Int32FromBuffer");
            return (int)iBuffer[0] + ((int)iBuffer[1] * 256) + ((int)iBuffer[2] * 65536) + ((int)iBuffer[3] * 16777216);
        }

        /// <summary>
        /// Reads the most significant byte from index 0, mirroring Int32ToBigEndianBuffer.
        /// </summary>
        public static int Int32FromBigEndianBuffer(byte[] aBuffer)
        {
            if (aBuffer.Length != SIZE_INT32)
                throw new Exception("Invalid buffer size passed to BinHelpers.Int32FromBuffer");
            return (int)aBuffer[3] + ((int)aBuffer[2] * 256) + ((int)aBuffer[1] * 65536) + ((int)aBuffer[0] * 16777216);
        }

        /// <summary>
        /// Requires exactly 8 bytes. A top byte of 128 or more wraps the sum to a negative long,
        /// the same way Int32FromBuffer does.
        /// </summary>
        public static long Int64FromBuffer(byte[] aBuffer)
        {
            if (aBuffer.Length != SIZE_INT64)
                throw new Exception("Invalid buffer size passed to BinHelpers.Int64FromBuffer");
            return (long)aBuffer[0] + ((long)aBuffer[1] * 256) + ((long)aBuffer[2] * 65536) + ((long)aBuffer[3] * 16777216) +
                  ((long)aBuffer[4] * 4294967296) + ((long)aBuffer[5] * 1099511627776) + ((long)aBuffer[6] * 281474976710656) +
                  ((long)aBuffer[7] * 72057594037927936);
        }

        public static decimal CurrencyFromBuffer(byte[] aBuffer)
        {
            return decimal.FromOACurrency(Int64FromBuffer(aBuffer));
        }

        public static string AnsiStringFromBuffer(byte[] aBuffer)
        {
            return System.Text.Encoding.Default.GetString(aBuffer, 0, aBuffer.Length);
        }

        public static string WideStringFromBuffer(byte[] aBuffer)
        {
            return System.Text.Encoding.Unicode.GetString(aBuffer, 0, aBuffer.Length);
        }

        public static string Utf8StringFromBuffer(byte[] aBuffer)
        {
            return System.Text.Encoding.UTF8.GetString(aBuffer, 0, aBuffer.Length);
        }

        /// <summary>
        /// Copies forward one byte at a time. Indexes out of range throw, and when both buffers are
        /// the same array, an overlapping forward copy rereads bytes it has already written.
        /// </summary>
        public static void CopyBuffer(byte[] aSourceBuffer, byte[] aDestBuffer, int aSourceOffSet, int aDestOffSet, int aLength)
        {
            for (int i = 0; i < aLength; i++)
            {
                aDestBuffer[aDestOffSet + i] = aSourceBuffer[aSourceOffSet + i];
            }
        }

        /// <summary>
        /// The double is a day count whose fraction is the time of day: 1.5 means DateDelta + 1
        /// days plus noon. It is scaled to ticks and rounded to the nearest tick by
        /// Convert.ToInt64.
        /// </summary>
        public static DateTime DelphiDateToDateTime(double aDate)
        {
            return new DateTime(Convert.ToInt64((DateDelta + aDate) * TicksPerDay));
        }

        /// <summary>
        /// Inverse of DelphiDateToDateTime: ticks are divided into fractional days and DateDelta is
        /// subtracted. A round trip can differ by floating-point rounding.
        /// </summary>
        public static double DateTimeToDelphiDate(DateTime aDate)
        {
            return (aDate.Ticks / TicksPerDay) - DateDelta;
        }
    }
}
