/*
 * Tests the argument guards and string helpers of the LabView assembly, reached through the extern
 * alias. The checks cover null elements of a sequence, inclusive and exclusive ranges, undefined
 * enum values, and grouping characters in fours.
 */
extern alias LabView;

using System;
using System.ComponentModel;
using Xunit;
using LabViewGuard = LabView::Guard;
using LabViewStrings = LabView::StringExtensions;

namespace Opc.DaldaNix.Tests
{
    public class LabViewHelperTests
    {
        private enum Color { Red = 1 }

        [Fact]
        public void GuardNamesTheNullElementOfASequence()
        {
            // With true, the elements are checked as well, and the parameter name gives the index
            // of the null one; with false, a null element passes.
            var error = Assert.Throws<ArgumentNullException>(
                () => LabViewGuard.ValidateNotNull(new object[] { "a", null }, "items", true));
            Assert.Equal("items[1]", error.ParamName);

            LabViewGuard.ValidateNotNull(new object[] { null }, "items", false);
        }

        [Fact]
        public void GuardRangesAreInclusiveOrExclusiveAsNamed()
        {
            LabViewGuard.ValidateRange(5, "value", 0, 5);
            // 5 is the top of the range, accepted by the inclusive check but rejected by the
            // exclusive one.
            Assert.Throws<ArgumentOutOfRangeException>(() => LabViewGuard.ValidateExclusiveRange(5, "value", 0, 5));
            Assert.Throws<ArgumentOutOfRangeException>(() => LabViewGuard.ValidateRange(6, "value", 0, 5));
        }

        [Fact]
        public void GuardRejectsAnEnumValueWithoutName()
        {
            LabViewGuard.ValidateEnum(Color.Red, "color");
            // 7 has no named member in Color, whose only member is Red = 1.
            Assert.Throws<InvalidEnumArgumentException>(() => LabViewGuard.ValidateEnum((Color)7, "color"));
        }

        [Fact]
        public void SplitIntoFoursGroupsFromTheRight()
        {
            // Six characters split from the right into "3456" and "12", and the shorter left group
            // is padded with spaces to four.
            Assert.Equal("  12 3456", LabViewStrings.SplitIntoFours("123456"));
            Assert.Throws<ArgumentOutOfRangeException>(() => LabViewStrings.SplitAndPad("12", 0));
        }
    }
}
