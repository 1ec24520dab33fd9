extern alias LabView;

using System;
using System.ComponentModel;
using Xunit;
using Guard = LabView::Guard;
using StringExtensions = LabView::StringExtensions;

namespace Opc.DaldaNix.Tests
{
    public class LabViewHelperTests
    {
        private enum Color { Red = 1 }

        [Fact]
        public void GuardNamesTheNullElementOfASequence()
        {
            var error = Assert.Throws<ArgumentNullException>(
                () => Guard.ValidateNotNull(new object[] { "a", null }, "items", true));
            Assert.Equal("items[1]", error.ParamName);

            Guard.ValidateNotNull(new object[] { null }, "items", false);
        }

        [Fact]
        public void GuardRangesAreInclusiveOrExclusiveAsNamed()
        {
            Guard.ValidateRange(5, "value", 0, 5);
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ValidateExclusiveRange(5, "value", 0, 5));
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.ValidateRange(6, "value", 0, 5));
        }

        [Fact]
        public void GuardRejectsAnEnumValueWithoutName()
        {
            Guard.ValidateEnum(Color.Red, "color");
            Assert.Throws<InvalidEnumArgumentException>(() => Guard.ValidateEnum((Color)7, "color"));
        }

        [Fact]
        public void SplitIntoFoursGroupsFromTheRight()
        {
            Assert.Equal("  12 3456", StringExtensions.SplitIntoFours("123456"));
            Assert.Throws<ArgumentOutOfRangeException>(() => StringExtensions.SplitAndPad("12", 0));
        }
    }
}
