/*
 * Holds twenty-two nullable integer settings and decides, property by property, whether each one
 * needs to be written out. Each property carries a Station attribute with a label, an integer
 * value converter and a default of 0. A caller first hands PrepareFlexJsonSerialize a baseline
 * instance of the same type, and each ShouldSerializeValN method then compares its own property
 * with the baseline's. A property counts as needing output when there is no baseline, when the
 * baseline's value is null, or when the two values differ. Equal values against a baseline are the
 * only case left out.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using System.ComponentModel;

namespace Flex.API.DataObjects.Settings.Station
{
    /// <summary>
    /// The generic IJsonSerialize argument is the class itself, so the baseline passed in is
    /// another AlarmLoop with the same twenty-two properties.
    /// </summary>
    public class AlarmLoop : IJsonSerialize<AlarmLoop>
    {
        /// <summary>
        /// Baseline set by PrepareFlexJsonSerialize. It stays null until that method gets a
        /// non-null argument, and while it is null every ShouldSerializeValN returns true.
        /// </summary>
        private AlarmLoop _other;

        /// <summary>
        /// This must run before the ShouldSerialize methods are consulted, or no comparison takes
        /// place. EditorBrowsable Never only hides it from IntelliSense; it stays public and
        /// callable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PrepareFlexJsonSerialize(AlarmLoop other)
        {
            // A null argument returns early and leaves any earlier baseline in place rather than
            // clearing it, so a reused instance keeps comparing against the last non-null
            // baseline.
            if (other == null) return;

            // Stores the reference, not a copy, so edits made to the baseline object after this
            // call are seen by later comparisons.
            _other = other;
        }

        /// <summary>
        /// Returns true when Val1 should be written. With no baseline or a null baseline value it
        /// always does; otherwise it does only when the values differ. For example, this 5 against
        /// baseline 5 gives false, and this 5 against 3 gives true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal1()
        {
            // The null-conditional handles a missing baseline and a baseline whose Val1 is null in
            // one test, and it guarantees that _other is non-null on the next line.
            if (_other?.Val1 == null)
                return true;

            // Lifted int? inequality: this null against a baseline 0 counts as unequal and gives
            // true, so clearing a value the baseline holds still reports a difference.
            return this.Val1 != _other.Val1;
        }

        /// <summary>
        /// Val2 repeats the Val1 rule exactly. Each method is paired with its property only through
        /// its name and the property it reads, so renaming or adding a property needs a matching
        /// method written the same way.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal2()
        {
            if (_other?.Val2 == null)
                return true;

            return this.Val2 != _other.Val2;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal3()
        {
            if (_other?.Val3 == null)
                return true;

            return this.Val3 != _other.Val3;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal4()
        {
            if (_other?.Val4 == null)
                return true;

            return this.Val4 != _other.Val4;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal5()
        {
            if (_other?.Val5 == null)
                return true;

            return this.Val5 != _other.Val5;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal6()
        {
            if (_other?.Val6 == null)
                return true;

            return this.Val6 != _other.Val6;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal7()
        {
            if (_other?.Val7 == null)
                return true;

            return this.Val7 != _other.Val7;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal8()
        {
            if (_other?.Val8 == null)
                return true;

            return this.Val8 != _other.Val8;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal9()
        {
            if (_other?.Val9 == null)
                return true;

            return this.Val9 != _other.Val9;
        }

        /// <summary>
        /// The same rule continues through Val22. Check that each method reads the property
        /// matching its own name, because a copied body that compares the wrong ValN would still
        /// compile.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal10()
        {
            if (_other?.Val10 == null)
                return true;

            return this.Val10 != _other.Val10;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal11()
        {
            if (_other?.Val11 == null)
                return true;

            return this.Val11 != _other.Val11;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal12()
        {
            if (_other?.Val12 == null)
                return true;

            return this.Val12 != _other.Val12;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal13()
        {
            if (_other?.Val13 == null)
                return true;

            return this.Val13 != _other.Val13;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal14()
        {
            if (_other?.Val14 == null)
                return true;

            return this.Val14 != _other.Val14;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal15()
        {
            if (_other?.Val15 == null)
                return true;

            return this.Val15 != _other.Val15;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal16()
        {
            if (_other?.Val16 == null)
                return true;

            return this.Val16 != _other.Val16;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal17()
        {
            if (_other?.Val17 == null)
                return true;

            return this.Val17 != _other.Val17;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal18()
        {
            if (_other?.Val18 == null)
                return true;

            return this.Val18 != _other.Val18;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal19()
        {
            if (_other?.Val19 == null)
                return true;

            return this.Val19 != _other.Val19;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal20()
        {
            if (_other?.Val20 == null)
                return true;

            return this.Val20 != _other.Val20;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal21()
        {
            if (_other?.Val21 == null)
                return true;

            return this.Val21 != _other.Val21;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVal22()
        {
            if (_other?.Val22 == null)
                return true;

            // Val22 closes the set, giving one method for each of the twenty-two properties below.
            return this.Val22 != _other.Val22;
        }

        /// <summary>
        /// The property is nullable, so it can be left unset. The attribute's DefaultValue of 0
        /// plays no part in the ShouldSerialize comparisons, which see only null or the stored
        /// number.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 1", DefaultValue = 0)]
        public int? Val1 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 2", DefaultValue = 0)]
        public int? Val2 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 3", DefaultValue = 0)]
        public int? Val3 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 4", DefaultValue = 0)]
        public int? Val4 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 5", DefaultValue = 0)]
        public int? Val5 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 6", DefaultValue = 0)]
        public int? Val6 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 7", DefaultValue = 0)]
        public int? Val7 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 8", DefaultValue = 0)]
        public int? Val8 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 9", DefaultValue = 0)]
        public int? Val9 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 10", DefaultValue = 0)]
        public int? Val10 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 11", DefaultValue = 0)]
        public int? Val11 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 12", DefaultValue = 0)]
        public int? Val12 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 13", DefaultValue = 0)]
        public int? Val13 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 14", DefaultValue = 0)]
        public int? Val14 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 15", DefaultValue = 0)]
        public int? Val15 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 16", DefaultValue = 0)]
        public int? Val16 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 17", DefaultValue = 0)]
        public int? Val17 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 18", DefaultValue = 0)]
        public int? Val18 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 19", DefaultValue = 0)]
        public int? Val19 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 20", DefaultValue = 0)]
        public int? Val20 { get; set; }

        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 21", DefaultValue = 0)]
        public int? Val21 { get; set; }

        /// <summary>
        /// This is the last property, and its label ends the numbered run at 22, matching
        /// ShouldSerializeVal22 above.
        /// </summary>
        [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM LOOP 22", DefaultValue = 0)]
        public int? Val22 { get; set; }
    }
}
