/*
 * Checks the library's argument guards, the split of attribute flags into single attribute values,
 * and how an argument's array dimensions give its rank and length. Every test calls library code
 * directly, with no server.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    public class ArgumentAndAttributeTests
    {
        private enum Mode { On = 1 }

        [Fact]
        public void TheLibrarysArgumentChecksKeepTheirRulesUnderEveryName()
        {
            // With the third argument true, a null inside the array is reported with its index, so
            // the expected parameter name is "values[2]".
            var error = Assert.Throws<ArgumentNullException>(
                () => Guard.ThrowIfNull(new object[] { 1, 2, null }, "values", true));
            Assert.Equal("values[2]", error.ParamName);
            Assert.Throws<ArgumentNullException>(() => Guard.NotNull(null, "value", false));

            // The inclusive check accepts 5 as the upper bound of 0 to 5, while the exclusive
            // check below rejects the same value.
            Guard.InRange(5, "value", 0, 5);
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ThrowIfOutOfRangeExclusive(5, "value", 0, 5));
            // Mode defines only 1, so 4 cast to it is undefined and the enum check refuses it.
            Assert.Throws<InvalidEnumArgumentException>(() => Guard.ThrowIfInvalidEnum((Mode)4, "mode"));
        }

        [Fact]
        public void AttributeFlagsSplitIntoTheAttributesOfTheSpecification()
        {
            var attributes = (OpcAttributes.BrowseName | OpcAttributes.Value).GetAttributeValues().ToArray();

            Assert.Equal(2, attributes.Length);
            Assert.Contains(OpcAttribute.BrowseName, attributes);
            Assert.Contains(OpcAttribute.Value, attributes);
            Assert.Equal(3, (int)OpcAttribute.BrowseName);
            Assert.Equal(13, (int)OpcAttribute.Value);
            Assert.Empty(OpcAttributes.None.GetAttributeValues());
        }

        [Fact]
        public void AnArgumentOfThreeDimensionsHasThatRankAndTheirProductAsLength()
        {
            // Dimensions 2, 3 and 4 give rank 3 and length 2 × 3 × 4 = 24, and GetArrayLength(2)
            // is the third dimension, 4.
            var cube = new OpcArgument("Cube", OpcDataTypes.Int32, new uint[] { 2, 3, 4 }, null, "A cube of values");

            Assert.True(cube.IsArray);
            Assert.Equal(3, cube.ArrayRank);
            Assert.Equal(24, cube.ArrayLength);
            Assert.Equal(4, cube.GetArrayLength(2));
            Assert.Equal(6, new OpcArrayDimensions(2, 3).Length);
            // A single dimension of length 0 has upper bound -1, one less than its length.
            Assert.Equal(-1, new OpcArrayDimensions(0).GetUpperBound(0));
        }
    }
}
