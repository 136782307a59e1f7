/*
 * Resolves a SecurityLevel for a context object by reflection. The level stays Normal when the
 * context is null or none of the lookups succeed. A managed context is read through a
 * SecurityLevel property first, and otherwise through bits 20 to 31 of a RightsMask property. A
 * COM context is read only through a late-bound RightsMask.
 */
using System;
using System.Reflection;
using Flex.Privileges.Extensions;
using Flex.Privileges.Enumerators;

namespace Flex.Privileges
{
    internal class SecurityLevelElement
    {
        public SecurityLevel SecurityLevel { get; private set; }
        /// <summary>
        /// Gets a value from a DWord.
        /// </summary>
        /// <param name="bits">The bits.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        static private uint GetDWordBits(uint bits, int index)
        {
            // The index packs two values: its upper bits give the shift and its low byte gives the
            // field width. For (20 << 8) | 0x0C the shift is 20 and the mask (1 << 12) - 1 is
            // 0xFFF.
            return (uint) ((bits >> (index >> 8)) & ((1 << (byte) index) - 1));
        }

        public SecurityLevelElement(object context)
        {
            SecurityLevel = SecurityLevel.Normal;
            if (context != null)
            {
                Type type = context.GetType();

                if (! type.IsCOMObject)
                {
                    PropertyInfo SecurityLevelProperty = type.GetProperty("SecurityLevel");
                    if (SecurityLevelProperty != null)
                    {
                        SecurityLevel = (SecurityLevel)SecurityLevelProperty.GetValue(context, null);
                    }
                    else
                    {
                        PropertyInfo RightsMaskProperty = type.GetProperty("RightsMask");
                        if (RightsMaskProperty != null)
                        {
                            // The value must be boxed as a UInt32 for this unboxing cast to
                            // succeed; a mask of 0x12345678 yields level 0x123.
                            UInt32 rightsMask = (UInt32)RightsMaskProperty.GetValue(context, null);
                            SecurityLevel = (SecurityLevel)GetDWordBits(rightsMask, (20 << 8) | 0x0C);
                        }
                    }
                }
                else
                {
                    //     Invokes the specified member, using the specified binding constraints and
                    //     matching the specified argument list and culture.
                    try
                    {
                        // Any failure of the late-bound call or of the int cast is swallowed,
                        // leaving the level at Normal.
                        object result = type.InvokeMember("RightsMask",
                            BindingFlags.GetProperty,
                            null,
                            context,
                            null);
                        if (result != null)
                        {
                            // 20 bit shifting, net 0xFFF valid bits.
                            int security = ((int) result >> 20) & 0xFFF;
                            // Masking after the shift removes the sign bits that an arithmetic
                            // shift copies in, so the result matches the unsigned path.
                            SecurityLevel = (SecurityLevel)security;
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }

    }
}
