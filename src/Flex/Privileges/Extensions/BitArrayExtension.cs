using System;
using System.Collections;
using System.Text;

namespace Flex.Privileges.Extensions
{
    /// <summary>
    /// BitArrayExtension.
    /// </summary>
    public static class BitArrayExtension
    {
        /// <summary>
        /// Gets the bits.
        /// </summary>
        /// <param name="self">The self.</param>
        /// <param name="startBit">The start bit.</param>
        /// <param name="length">The length.</param>
        /// <returns>T.</returns>
        public static T GetBits<T>(this BitArray self, int startBit, int length)
        {
            // resultBit is the target bit position, so the bit at startBit becomes bit 0 of the
            // result.
            int resultBit = 0;
            ulong value = 0;
            // A range that runs past the end of the array returns 0 and does not throw.
            if (self.Length >= startBit + length)
            {
                for (int index = startBit; index < startBit + length; index++)
                {
                    // The value is accumulated in a ulong, so only the first 64 bits of the range
                    // have an effect.
                    value |= (Convert.ToUInt64(self[index])) << resultBit;
                    resultBit++;
                }
            }
            return (T) Convert.ChangeType(value, typeof(T));
        }

        // ReSharper disable once InconsistentNaming
        public static ulong GetBits(this BitArray self, int startBit, int length)
        {
            // Convenience overload that returns the field as ulong.
            return GetBits<ulong>(self, startBit, length);
        }

        /// <summary>
        /// Sets the bits.
        /// </summary>
        /// <param name="self">The self.</param>
        /// <param name="startBit">The start bit.</param>
        /// <param name="length">The length.</param>
        /// <param name="value">The value.</param>
        public static void SetBits(this BitArray self, int startBit, int length, Int32 value)
        {
            // Bits are written least significant first, starting at startBit. Bits of value above
            // length are ignored.
            Int32 valueBits = value;
            for (int index = startBit; index < startBit + length; index++)
            {
                self[index] = Convert.ToBoolean(valueBits & 0x01);
                valueBits >>= 1;
            }
        }


        /// <summary>
        /// Converts bit field into byte array.
        /// </summary>
        /// <returns>ValueType: byte[] <br /> Byte array with the value</returns>
        public static Byte[] ToByteArray(this BitArray self)
        {
            // Rounds up to whole bytes. For example, 12 bits give (12 + 7) / 8 = 2 bytes.
            Byte[] byteReturn = new Byte[(self.Length + 7) / 8];
            self.CopyTo(byteReturn, 0);
            return byteReturn;
        }


        /// <summary>
        /// Convert value of a bit array to a binary number representation.
        /// </summary>
        /// <returns>ValueType: string <br /> </returns>
        public static String ToBinaryString(this BitArray self)
        {
            // Each bit is inserted at the front, so index 0 ends up as the rightmost character.
            // For example, bits [1,0,0] give "001".
            StringBuilder sbBldr = new StringBuilder();
            // Iterate each bit 
            for (int index = 0; index < self.Length; index++)
            {
                // Right align value to first byte read
                sbBldr.Insert(0, self[index] ? "1" : "0");
            }

            return sbBldr.ToString();
        }

        // ReSharper disable once InconsistentNaming
        public static int ToInt(this BitArray self)
        {
            // Reads the whole array as one number, with bit 0 as the least significant bit.
            return (int) GetBits(self, 0, self.Length);
        }

        /// <summary>
        /// Overwrites every bit of the array with the low bits of value.
        /// </summary>
        public static void FromInt(this BitArray self, int value)
        {
            SetBits(self, 0, self.Length, value);
        }
    }
}
