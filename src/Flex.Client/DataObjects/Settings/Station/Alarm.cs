/*
 * Holds station alarm settings as plain property bags with no methods, so there is no call order
 * and no shared state between instances. Alarm bundles three settings groups that exist from
 * construction. A family of parallel classes each carries sixteen nullable integer slots named PRI
 * plus an index from 0 to 15: background and blink variants for ack, alarm, clear and trouble, and
 * foreground variants for ack and alarm. Debug and Epad hold a few file and display options. Every
 * value type here is nullable, so an unset value stays distinguishable from an explicit zero or
 * false.
 */
#region Using Directives


using System.Text.Json.Serialization;

#endregion Using Directives

namespace Flex.Client.DataObjects.Settings.Station
{
    /// <summary>
    /// Aggregates three settings groups. Each is a get-only property assigned in its initializer,
    /// so it is non-null on every new Alarm and can never be swapped for another object; callers
    /// change settings by assigning members of the existing sub-object.
    /// </summary>
    public class Alarm
    {
        /// <summary>
        /// AlarmAttribute suffixes start at 0 while AlarmLoop suffixes start at 1, so a value with
        /// the same suffix number has to be looked up by property name in each class, not by
        /// position.
        /// </summary>
        public AlarmAttribute AlarmAttribute { get; } = new AlarmAttribute();
        public AlarmLoop AlarmLoop { get; } = new AlarmLoop();
        public AlarmSound AlarmSound { get; } = new AlarmSound();
    }

    /// <summary>
    /// Integer values keyed by a numeric suffix; a null entry means the value was never supplied,
    /// which readers must treat differently from an explicit 0.
    /// </summary>
    public class AlarmAttribute
    {
        public int? Val0 { get; set; }
        public int? Val2 { get; set; }
        public int? Val3 { get; set; }
        public int? Val4 { get; set; }
        public int? Val5 { get; set; }
        public int? Val6 { get; set; }
        public int? Val7 { get; set; }
        public int? Val8 { get; set; }
        public int? Val9 { get; set; }
        public int? Val10 { get; set; }
        public int? Val11 { get; set; }
        public int? Val12 { get; set; }
        public int? Val13 { get; set; }
        public int? Val14 { get; set; }
        public int? Val15 { get; set; }
        public int? Val16 { get; set; }
        public int? Val17 { get; set; }
        public int? Val18 { get; set; }
        public int? Val19 { get; set; }
        public int? Val20 { get; set; }
        public int? Val21 { get; set; }
        public int? Val22 { get; set; }
    }

    /// <summary>
    /// Per-index loop values numbered 1 through 22, each nullable, following the same
    /// unset-versus-zero rule as AlarmAttribute.
    /// </summary>
    public class AlarmLoop
    {
        public int? Val1 { get; set; }
        public int? Val2 { get; set; }
        public int? Val3 { get; set; }
        public int? Val4 { get; set; }
        public int? Val5 { get; set; }
        public int? Val6 { get; set; }
        public int? Val7 { get; set; }
        public int? Val8 { get; set; }
        public int? Val9 { get; set; }
        public int? Val10 { get; set; }
        public int? Val11 { get; set; }
        public int? Val12 { get; set; }
        public int? Val13 { get; set; }
        public int? Val14 { get; set; }
        public int? Val15 { get; set; }
        public int? Val16 { get; set; }
        public int? Val17 { get; set; }
        public int? Val18 { get; set; }
        public int? Val19 { get; set; }
        public int? Val20 { get; set; }
        public int? Val21 { get; set; }
        public int? Val22 { get; set; }
    }

    /// <summary>
    /// Sixteen independent nullable slots, PRI0 to PRI15. A near-identical layout repeats in each
    /// Background, Blink and Foreground class below, so widening or narrowing the index range has
    /// to be done in every one of them to keep them aligned.
    /// </summary>
    public class BackgroundAck
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Background slots for the alarm state, laid out like BackgroundAck; nothing here limits the
    /// range of an assigned value.
    /// </summary>
    public class BackgroundAlarm
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Background slots for the clear state, sixteen nullable values laid out like the other
    /// Background classes.
    /// </summary>
    public class BackgroundClear
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Background slots for the trouble state, completing the four Background variants that share
    /// the PRI0 to PRI15 layout.
    /// </summary>
    public class BackgroundTrouble
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Blink counterpart of BackgroundAck, kept as a separate class so a slot can hold a different
    /// value here than in the matching Background slot.
    /// </summary>
    public class BlinkAck
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Blink slots for the alarm state; each slot is independent and may be left null.
    /// </summary>
    public class BlinkAlarm
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Blink slots for the clear state, same sixteen-slot shape as the other Blink classes.
    /// </summary>
    public class BlinkClear
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Blink slots for the trouble state, completing the four Blink variants.
    /// </summary>
    public class BlinkTrouble
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Two strings with no initializer, so both start as null; nothing here joins FilePath and
    /// FileName or checks that the location exists.
    /// </summary>
    public class Debug
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>
    /// Mixes one nullable bool with nullable ints. RemoveWhiteSpace and EoadRemoveWhiteSpace are
    /// separate members of different types, so setting one leaves the other unchanged.
    /// </summary>
    public class Epad
    {
        public bool? RemoveWhiteSpace { get; set; }
        /// <summary>
        /// No bounds are checked on PinWidth or PinColor: null, negative and any other int value
        /// are all accepted as stored.
        /// </summary>
        public int? PinWidth { get; set; }
        public int? UseAntiAlias { get; set; }
        public int? TransparentGif { get; set; }
        public int? EoadRemoveWhiteSpace { get; set; }
        public int? PinColor { get; set; }
    }

    /// <summary>
    /// Foreground slots for the ack state, parallel to BackgroundAck and BlinkAck.
    /// </summary>
    public class ForegroundAck
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI9 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }

    /// <summary>
    /// Foreground slots for the alarm state; like every class in this family, a null slot means
    /// unset rather than zero.
    /// </summary>
    public class ForegroundAlarm
    {
        public int? PRI0 { get; set; }
        public int? PRI1 { get; set; }
        public int? PRI2 { get; set; }
        public int? PRI3 { get; set; }
        public int? PRI4 { get; set; }
        public int? PRI5 { get; set; }
        public int? PRI6 { get; set; }
        public int? PRI7 { get; set; }
        public int? PRI8 { get; set; }
        public int? PRI09 { get; set; }
        public int? PRI10 { get; set; }
        public int? PRI11 { get; set; }
        public int? PRI12 { get; set; }
        public int? PRI13 { get; set; }
        public int? PRI14 { get; set; }
        public int? PRI15 { get; set; }
    }
}
