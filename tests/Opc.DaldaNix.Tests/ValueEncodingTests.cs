/*
 * Tests how values move between the OPC UA stack types and this library's types. The covered cases
 * are a DataValue read into an OpcValue, ordering by server timestamp, default values on failed
 * conversion, element-wise array conversion, and binary round trips of attributed classes through
 * OpcData.Wrap and Unwrap. TestPoint, TestLevel and TestLevelLog exist only as sample data types
 * for those round trips. The last test changes a process-wide switch and restores it afterwards.
 */
using System;
using Opc.Ua;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    /// <summary>
    /// The data type and binary encoding attributes let OpcData.Wrap turn an instance into an
    /// IEncodeable that BinaryEncoder can write.
    /// </summary>
    [OpcDataType("Test.Point", 2)]
    [OpcDataTypeEncoding("Test.Point-Binary", 2)]
    public class TestPoint
    {
        public int X { get; set; }

        public double Y { get; set; }

        public string Label { get; set; }
    }

    /// <summary>
    /// The enum is byte-backed and uses 200, which lies above the signed byte range, so the array
    /// round trip also checks how such values are encoded.
    /// </summary>
    [OpcDataType("Test.Level", 2)]
    public enum TestLevel : byte
    {
        Low = 1,
        High = 200
    }

    [OpcDataType("Test.LevelLog", 2)]
    [OpcDataTypeEncoding("Test.LevelLog-Binary", 2)]
    public class TestLevelLog
    {
        public TestLevel[] Levels { get; set; }

        public string Label { get; set; }
    }

    public class ValueEncodingTests
    {
        [Fact]
        public void AValueAndItsStatusAreTakenFromADataValue()
        {
            var sourceTime = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc);
            // The server timestamp is one second after the source timestamp, so the assertion
            // below shows that SourceTimestamp takes the source time.
            var dataValue = new DataValue(new Variant(42), StatusCodes.UncertainLastUsableValue, sourceTime, sourceTime.AddSeconds(1));

            var value = new OpcValue(dataValue);

            Assert.Equal(42, value.Value);
            Assert.True(value.Status.IsUncertain);
            Assert.Equal(OpcStatusCode.UncertainLastUsableValue, value.Status.Code);
            Assert.Equal(sourceTime, value.SourceTimestamp);
        }

        [Fact]
        public void AnEarlierServerTimestampSortsFirstWhateverItsPicoseconds()
        {
            var time = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc);
            // Both values share a time, and only the third argument differs, by one second. The
            // 500 picoseconds on the earlier value must not outweigh that whole second.
            var earlier = new OpcValue(1, time, time) { ServerPicoseconds = 500 };
            var later = new OpcValue(1, time, time.AddSeconds(1));

            Assert.True(earlier < later);
        }

        [Fact]
        public void ANonNumericStringAsANumberGivesTheDefault()
        {
            // "open" cannot be read as an int, so As returns the supplied default of -1 instead of
            // throwing.
            Assert.Equal(-1, new OpcValue("open").As<int>(-1));
        }

        [Fact]
        public void ArraysOfStackAndSdkValuesAreConvertedElementByElement()
        {
            // The call turns stack NodeId elements into OpcNodeId elements, and the out value is
            // ignored.
            var nodeIds = ValueConversions.AsTypeWithOptionsChecked(new[] { new NodeId(5u) }, null, null, out _);
            Assert.Equal(new[] { OpcNodeId.Parse("i=5") }, Assert.IsType<OpcNodeId[]>(nodeIds));

            // This is the reverse direction, where OpcValue elements become stack DataValue
            // elements.
            var dataValues = ValueConversions.AsTypeValueChecked(new[] { new OpcValue(7) }, null, out _);
            Assert.Equal(7, Assert.IsType<DataValue[]>(dataValues)[0].Value);
        }

        [Fact]
        public void AStructuredValueIsEncodedAndDecodedBackEqual()
        {
            var point = new TestPoint { X = 3, Y = -1.5, Label = "corner" };
            var encodeable = (IEncodeable)OpcData.Wrap(point);
            // The encoder and decoder use the same message context.
            var context = new ServiceMessageContext();

            var encoder = new BinaryEncoder(context);
            encoder.WriteEncodeable(null, encodeable, encodeable.GetType());
            byte[] buffer = encoder.CloseAndReturnBuffer();

            var decoder = new BinaryDecoder(buffer, context);
            // The encodeable is read back as the wrapped type and then unwrapped into a TestPoint.
            var decoded = (TestPoint)OpcData.Unwrap(decoder.ReadEncodeable(null, encodeable.GetType()), typeof(TestPoint));

            Assert.Equal(3, decoded.X);
            Assert.Equal(-1.5, decoded.Y);
            Assert.Equal("corner", decoded.Label);
        }

        [Fact]
        public void AnArrayOfAByteBackedEnumIsEncodedAndDecodedBackEqual()
        {
            var reading = new TestLevelLog { Levels = new[] { TestLevel.High, TestLevel.Low, TestLevel.High }, Label = "line 1" };
            var decoded = DataTypeTests.RoundTrip(reading, out _);

            Assert.Equal(new[] { TestLevel.High, TestLevel.Low, TestLevel.High }, decoded.Levels);
            Assert.Equal("line 1", decoded.Label);
        }

        [Fact]
        public void ATruncatedValueReportsTheDecodingErrorWithStackTracesEnabled()
        {
            var point = new TestPoint { X = 3, Y = -1.5, Label = "corner" };
            DataTypeTests.RoundTrip(point, out byte[] buffer);
            // Keeping only 6 bytes makes decoding run out of data before all fields are read.
            Array.Resize(ref buffer, 6);

            // The global flag is saved and restored in finally so that other tests still see its
            // earlier setting.
            bool wasEnabled = OpcEncodingStackTrace.IsEnabled;
            OpcEncodingStackTrace.IsEnabled = true;
            try
            {
                var decoder = new BinaryDecoder(buffer, new ServiceMessageContext());

                Assert.Throws<ServiceResultException>(() => decoder.ReadEncodeable(null, OpcData.Wrap(point).GetType()));
            }
            finally
            {
                OpcEncodingStackTrace.IsEnabled = wasEnabled;
            }
        }
    }
}
