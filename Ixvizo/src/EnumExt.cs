/*
 * Bit-flag helpers for enum values: one tests whether two values share any set bit, and the other
 * counts the set bits.
 */
using System;

namespace Ixvizo
{
    public static class EnumExt
    {
        public static bool IsSet(this Enum input, Enum matchTo)
        {
            return (Convert.ToUInt32(input) & Convert.ToUInt32(matchTo)) != 0;
        }

        public static int Length(this Enum input)
        {
            uint count = Convert.ToUInt32(input);
            // Parallel bit count over 32 bits; for example 0b1011 gives 3.
            count = count - ((count >> 1) & 0x55555555);
            count = (count & 0x33333333) + ((count >> 2) & 0x33333333);
            count = (((count + (count >> 4)) & 0xF0F0F0F) * 0x1010101) >> 24;

            return (int)count;
        }
    }
}
