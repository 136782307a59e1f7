/*
 * Packs three card automation flags into bit positions 0, 1 and 2 of a 16-bit BitArray and unpacks
 * them again. Load reads only those three indices. ToInt builds a fresh array, so every other
 * position comes back clear.
 */
using System.Collections;
using Flex.Privileges.Extensions;

namespace Flex.API.Helpers
{
    public class DRARAVANCardAutoFlags
    {
        public DRARAVANCardAutoFlags() 
        { }

        public DRARAVANCardAutoFlags(int AValue)
        {
            Load(AValue);
        }

        /// <summary>
        /// A null value leaves all three flags false.
        /// </summary>
        public DRARAVANCardAutoFlags(int? AValue)
        {
            if (AValue.HasValue)
                Load(AValue.Value);
        }

        public void Load(int AValue)
        {
            var bits = new BitArray(16);
            bits.FromInt(AValue);

            this.AutoActivate = bits[0];
            this.AutoDeactivate = bits[1];
            this.TimeAttendance = bits[2];
        }

        /// <summary>
        /// Only the three flag bits are set, so bits outside indices 0–2 that were present in the
        /// loaded value are not reproduced.
        /// </summary>
        public int ToInt()
        {
            var bits = new BitArray(16)
            {
                [0] = this.AutoActivate,
                [1] = this.AutoDeactivate,
                [2] = this.TimeAttendance
            };

            return bits.ToInt();
        }

        public virtual bool AutoActivate { get; set; }
        public virtual bool AutoDeactivate { get; set; }
        public virtual bool TimeAttendance { get; set; }
    }
}
