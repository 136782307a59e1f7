/*
 * Holds one named license feature whose effective text switches on an optional expiry and can be
 * read back as text, numbers, a flag or a date. While Expires lies in the future the feature
 * reports TemporaryValue; once it has passed, or when no expiry is set, it reports Value. Each
 * typed accessor reads AsString and converts it, and they are all kept out of data-contract
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using Flex.Xml;

namespace Flex.Common.License
{
    public class Feature
    {
        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
        public virtual DateTime? Expires { get; set; }
        public virtual string TemporaryValue { get; set; }

        public override string ToString()
        {
            // Falls back to object.ToString, which gives the type name, when no name has been set.
            return Name ?? base.ToString();
        }

        internal void Reset()
        {
            // Clears Value and Expires, which makes CanExpire false; Name and TemporaryValue stay
            // as they were.
            Value = null;
            Expires = null;
        }

        public virtual bool CanExpire()
        {
            return Expires.HasValue;
        }

        public virtual bool HasExpired()
        {
            // Compares against local time and counts the exact expiry instant as expired.
            return (CanExpire()) && (DateTime.Now >= Expires);
        }

        string CurrentValue()
        {
            if (!CanExpire())
                return Value;

            // With Expires set to tomorrow this returns TemporaryValue; with Expires set to
            // yesterday it returns Value.
            return (HasExpired()) ? Value : TemporaryValue;
        }

        [IgnoreDataMember]
        [XmlSkip(false)]
        public virtual string AsString
        {
            get { return CurrentValue(); }
        }

        [IgnoreDataMember]
        [XmlSkip(false)]
        public virtual uint AsUInt32
        {
            // Parse throws when the current value is null or not numeric; the same holds for the
            // Int32 and Int64 accessors below.
            get { return UInt32.Parse(AsString); }
        }

        [IgnoreDataMember]
        [XmlSkip(false)]
        public virtual int AsInt32
        {
            get { return Int32.Parse(AsString); }
        }

        [IgnoreDataMember]
        [XmlSkip(false)]
        public virtual long AsInt64
        {
            get { return Int64.Parse(AsString); }
        }

        [IgnoreDataMember]
        [XmlSkip(false)]
        public virtual bool AsBool
        {
            get
            {
                var value = AsString;
                // Any integer text counts as a flag: "0" gives false, and "1" or "-1" give true.
                // Any other text must be "True" or "False" in any letter case, or Boolean.Parse
                // throws.
                return (StrIsInt(value)) ? (value != "0") : Boolean.Parse(value);
            }
        }

        [IgnoreDataMember]
        [XmlSkip(false)]
        public virtual DateTime AsDateTime
        {
            get
            {
                //--- MM/dd/yyyy or MM/dd/yy ---
                try
                {
                    // "03/07/2024" parses here as March 7. A single-digit "3/7/2024" fails this
                    // step and falls through to the manual split.
                    return DateTime.ParseExact(AsString, new[] {"MM/dd/yyyy", "MM/dd/yy"},
                                               System.Globalization.CultureInfo.InvariantCulture,
                                               System.Globalization.DateTimeStyles.None);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error parsing exact date time value '{0}'", AsString);
                    Console.WriteLine(ex);
                }

                //--- *m/*d/yyyy ---
                try
                {
                    // "3/7/2024" splits into month 3, day 7 and year 2024. A value with fewer than
                    // three parts throws on indexing, which the catch below logs before MinValue
                    // is returned.
                    var parts = AsString.Split('/');
                    int month, day, year;
                    if (!Int32.TryParse(parts[0], out month))
                        return DateTime.MinValue;

                    if (!Int32.TryParse(parts[1], out day))
                        return DateTime.MinValue;

                    if (!Int32.TryParse(parts[2], out year))
                        return DateTime.MinValue;

                    return new DateTime(year, month, day);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error manually parsing date time value '{0}'", AsString);
                    Console.WriteLine(ex);
                }

                // MinValue is the result of every failed parse, including a null value.
                return DateTime.MinValue;
            }
        }

        bool StrIsInt(string value)
        {
            int num;
            return Int32.TryParse(value, out num);
        }
    }
}
