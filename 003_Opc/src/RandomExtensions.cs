/*
 * Extension methods drawing random values of several widths from System.Random. Upper bounds are
 * exclusive, so NextByte() gives 0 to 254 and NextShort() gives 0 to 32766. Casts back from int
 * cannot overflow because every result stays below its bound.
 */
using System;

internal static class RandomExtensions
{
    public static byte NextByte(this Random random)
    {
        return random.NextByte(byte.MaxValue);
    }

    public static byte NextByte(this Random random, byte maxValue)
    {
        // A maxValue of 0 is allowed and always returns 0.
        return (byte) random.Next(maxValue);
    }

    public static byte NextByte(this Random random, byte minValue, byte maxValue)
    {
        return (byte) random.Next(minValue, maxValue);
    }

    public static short NextShort(this Random random)
    {
        return random.NextShort(short.MaxValue);
    }

    public static short NextShort(this Random random, short maxValue)
    {
        return (short) random.Next(maxValue);
    }

    public static short NextShort(this Random random, short minValue, short maxValue)
    {
        // Random.Next throws ArgumentOutOfRangeException when minValue exceeds maxValue.
        return (short) random.Next(minValue, maxValue);
    }

    public static int NextInt(this Random random)
    {
        return random.Next();
    }

    public static int NextInt(this Random random, int maxValue)
    {
        return random.Next(maxValue);
    }

    public static int NextInt(this Random random, int minValue, int maxValue)
    {
        return random.Next(minValue, maxValue);
    }

    public static long NextLong(this Random random)
    {
        byte[] buffer = new byte[4];
        random.NextBytes(buffer);
        // Shifts 32 random bits left by 31 into bits 31 to 62 and ORs in a non-negative 31-bit
        // value, so the result is never negative. All-0xFF bytes give 0x7FFFFFFF80000000 before
        // the OR.
        return (long) (uint) BitConverter.ToInt32(buffer, 0) << 31 | (long) random.Next();
    }

    public static float NextFloat(this Random random)
    {
        return (float) random.NextDouble();
    }
}
