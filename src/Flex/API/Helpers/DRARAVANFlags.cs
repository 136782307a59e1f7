/*
 * Converts a 32-bit card status word to and from named flags and small integer fields. The bit
 * layout is shared by Load and ToInt. Indices 0–1 and 6–20 are single booleans. Priority, PerType
 * and CardType are multi-bit fields placed in the gaps, so together the positions cover all 32
 * bits of the array. Any change to one index must be mirrored in the other method.
 */
using System.Collections;
using Flex.Privileges.Extensions;

namespace Flex.API.Helpers
{
    public class DRARAVANFlags
    {
        public DRARAVANFlags()
        { }

        public DRARAVANFlags(int value)
        {
            Load(value);
        }

        /// <summary>
        /// A null value leaves every flag false and every integer field zero.
        /// </summary>
        public DRARAVANFlags(int? value)
        {
            if (value.HasValue)
                Load(value.Value);
        }

        public void Load(int value)
        {
            var bits = new BitArray(32);
            bits.FromInt(value);

            this.Watched = bits[0];
            this.AlarmCard = bits[1];
            // The two arguments act as start index and width. Priority spans indices 2–5 (2 + 4 =
            // 6), so Note starts at 6. A 4-bit field can hold only 0–15.
            this.Priority = bits.GetBits<int>(2, 4);
            this.Note = bits[6];
            this.Other = bits[7];
            this.Temporary = bits[8];
            this.Contract = bits[9];
            this.Visitor = bits[10];
            this.Photos = bits[11];
            this.Disabled = bits[12];
            this.Lost = bits[13];
            this.Stolen = bits[14];
            this.Expired = bits[15];
            this.Manage = bits[16];
            this.Suspended = bits[17];
            this.Terminated = bits[18];
            this.Range = bits[19];
            this.NoDemand = bits[20];
            // PerType spans 21–25 (5 bits, 0–31) and CardType spans 26–31 (6 bits, 0–63). 26 + 6 =
            // 32, so CardType ends exactly at the array's last index.
            this.PerType = bits.GetBits<int>(21, 5);
            this.CardType = bits.GetBits<int>(26, 6);
        }

        public int ToInt()
        {
            // Starts from an all-false array and writes every field back at the same positions
            // Load reads from. How values wider than a field's width are handled depends on
            // SetBits.
            var bits = new BitArray(32);
            bits[0] = this.Watched;
            bits[1] = this.AlarmCard;
            bits.SetBits(2, 4, this.Priority);
            bits[6] = this.Note;
            bits[7] = this.Other;
            bits[8] = this.Temporary;
            bits[9] = this.Contract;
            bits[10] = this.Visitor;
            bits[11] = this.Photos;
            bits[12] = this.Disabled;
            bits[13] = this.Lost;
            bits[14] = this.Stolen;
            bits[15] = this.Expired;
            bits[16] = this.Manage;
            bits[17] = this.Suspended;
            bits[18] = this.Terminated;
            bits[19] = this.Range;
            bits[20] = this.NoDemand;
            bits.SetBits(21, 5, this.PerType);
            bits.SetBits(26, 6, this.CardType);

            return bits.ToInt();
        }

        /// <summary>
        /// Properties are virtual, so derived types can override them.
        /// </summary>
        public virtual bool AlarmCard { get; set; }
        public virtual int CardType { get; set; }
        public virtual bool Contract { get; set; }
        public virtual bool Disabled { get; set; }
        public virtual bool Expired { get; set; }
        public virtual bool Lost { get; set; }
        public virtual bool Manage { get; set; }
        public virtual bool NoDemand { get; set; }
        public virtual bool Note { get; set; }
        public virtual bool Other { get; set; }
        public virtual int PerType { get; set; }
        public virtual bool Photos { get; set; }
        public virtual int Priority { get; set; }
        public virtual bool Range { get; set; }
        public virtual bool Stolen { get; set; }
        public virtual bool Suspended { get; set; }
        public virtual bool Temporary { get; set; }
        public virtual bool Terminated { get; set; }
        public virtual bool Visitor { get; set; }
        public virtual bool Watched { get; set; }
    }
}
