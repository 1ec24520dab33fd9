/*
 * Extends Random with typed draws for Byte, Int16, Int32, Int64 and Single, mostly by narrowing
 * results of Random.Next, whose upper bound is exclusive.
 */
using System;

internal static class RandomExtensions {
    /// <summary>
    /// Because the bound is exclusive, results run from 0 to 254 and never reach 255.
    /// </summary>
    public static Byte NextByte(this Random random) {
        return NextByte(random, Byte.MaxValue);
    }

    public static Byte NextByte(this Random random, Byte maxValue) {
        return (Byte)random.Next(maxValue);
    }

    public static Byte NextByte(this Random random, Byte minValue, Byte maxValue) {
        return (Byte)random.Next(minValue, maxValue);
    }

    /// <summary>
    /// Likewise, results run from 0 through 32766.
    /// </summary>
    public static Int16 NextInt16(this Random random) {
        return NextInt16(random, Int16.MaxValue);
    }

    public static Int16 NextInt16(this Random random, Int16 maxValue) {
        return (Int16)random.Next(maxValue);
    }

    public static Int16 NextInt16(this Random random, Int16 minValue, Int16 maxValue) {
        return (Int16)random.Next(minValue, maxValue);
    }

    public static Int32 NextInt32(this Random random) {
        return random.Next();
    }

    public static Int32 NextInt32(this Random random, Int32 maxValue) {
        return random.Next(maxValue);
    }

    public static Int32 NextInt32(this Random random, Int32 minValue, Int32 maxValue) {
        return random.Next(minValue, maxValue);
    }

    public static Int64 NextInt64(this Random random) {
        var buffer = new byte[4];
        random.NextBytes(buffer);

        // Four random bytes, read as an unsigned 32-bit value, are shifted left by 31 and OR-ed
        // with a non-negative Next() result. The shifted part reaches bit 62 at most, so the
        // result is never negative.
        return (Int64)(UInt32)BitConverter.ToInt32(buffer, 0) << 31 | random.Next();
    }

    public static Single NextSingle(this Random random) {
        return (Single)random.NextDouble();
    }
}
