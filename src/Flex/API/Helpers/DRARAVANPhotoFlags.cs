/*
 * Packs five photo flags into BitArray indices 0–4 and unpacks them again. Load reads only those
 * indices. ToInt writes them into a fresh 32-bit array, so every higher position is returned
 * clear.
 */
using System.Collections;
using Flex.Privileges.Extensions;

namespace Flex.API.Helpers
{
    public class DRARAVANPhotoFlags
    {
        public DRARAVANPhotoFlags()
        { }

        public DRARAVANPhotoFlags(int value)
        {
            Load(value);
        }

        public DRARAVANPhotoFlags(int? value)
        {
            // A null value leaves all five flags false.
            if (value.HasValue)
                Load(value.Value);
        }

        public void Load(int value)
        {
            var bits = new BitArray(32);
            bits.FromInt(value);

            this.Default = bits[0];
            this.Display = bits[1];
            this.Signature = bits[2];
            this.Biometric = bits[3];
            this.Badge = bits[4];
        }

        public int ToInt()
        {
            // The initializer sets the five flag bits on a new array; the other 27 stay false.
            var bits = new BitArray(32)
            {
                [0] = this.Default,
                [1] = this.Display,
                [2] = this.Signature,
                [3] = this.Biometric,
                [4] = this.Badge
            };

            return bits.ToInt();
        }

        public bool Default { get; set; }
        public bool Display { get; set; }
        public bool Signature { get; set; }
        public bool Biometric { get; set; }
        public bool Badge { get; set; }
    }
}
