/*
 * Checks how bits pack into an encoding mask, how bits convert from numbers and text, how Number
 * keeps its source type in casts, equality and comparison, and how nested OpcRange dimensions
 * print and compare.
 */
using System;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    public class BitAndNumberTests
    {
        [Fact]
        public void AnEncodingMaskPutsTheFirstFieldIntoTheLowestBit()
        {
            // OpcDataStore packs the optional-field mask of a structure this way and reads the
            // bytes big-endian into a UInt32, so field 0 is bit 0 and field 9 is bit 9.
            var bits = new Bit[32];
            bits[0] = true;
            bits[9] = true;

            // Trace: with big-endian byte order the last byte holds bits 0 to 7, so bit 0 gives
            // 0x01, and the third byte holds bits 8 to 15, so bit 9 gives 0x02. Read big-endian,
            // the four bytes are 0x201.
            byte[] mask = Bit.ToBytesWithOrder(bits, BitOrder.BigEndian, BitOrder.LittleEndian);

            Assert.Equal(new byte[] { 0x00, 0x00, 0x02, 0x01 }, mask);
        }

        [Fact]
        public void BitsConvertFromNumbersAndText()
        {
            // A nonzero value, even a negative one like -3, converts to true, and zero converts to
            // false.
            Assert.True((bool)(Bit)(-3));
            Assert.False((bool)(Bit)0);
            Assert.Equal(1, (int)Bit.Parse("True"));
            Assert.Throws<FormatException>(() => Bit.Parse("maybe"));
        }

        [Fact]
        public void NumberKeepsTheTypeItWasMadeFrom()
        {
            Number number = 5;

            Assert.Equal(TypeCode.Int32, number.GetTypeCode());
            Assert.Equal(5, (int)number);
            // The value made from an int keeps TypeCode Int32, so a cast to long throws instead of
            // widening.
            Assert.Throws<InvalidCastException>(() => (long)number);
            Assert.True(number < (Number)7);
        }

        [Fact]
        public void NumbersOfDifferentTypesAreNotEqual()
        {
            Number integer = 1;
            Number real = 1.0;

            // 1 and 1.0 have the same magnitude but different types, so both Equals and == treat
            // them as unequal.
            Assert.False(integer.Equals(real));
            Assert.True(integer != real);
            Assert.True(integer == (Number)1);
        }

        [Fact]
        public void ARangeBuiltOfDimensionsCountsThemAllAndOrdersByStartFirst()
        {
            var range = new OpcRange(1, 3, new OpcRange(5, new OpcRange(7)));

            Assert.Equal(3, range.Dimensions);
            Assert.Equal("7", range.Of(2).ToString());
            Assert.Equal("1:3,5,7", range.ToString());

            // Ranges order by start first: 1:9 sorts before 2:3 even though its end is larger.
            Assert.True(new OpcRange(1, 9) < new OpcRange(2, 3));
            Assert.False(new OpcRange(2, 3) < new OpcRange(1, 9));
        }
    }
}
