/*
 * Defines test structures marked with data type and encoding attributes, publishes one of them
 * through a node manager, and checks that a client finds the type and lists its fields. Structures
 * with bits, nullable and switch members, or self-encoding must survive a binary round trip
 * through the OPC UA encoder. Other tests cover deep copies of data objects, dictionary lookup by
 * XML name, type lookup without a held lock, and refusal of unknown field types. RoundTrip wraps a
 * value, encodes it, decodes the bytes and unwraps the result, and the round-trip tests share it.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;
using Opc.Ua;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    /// <summary>
    /// Type and encoding ids are string identifiers in namespace 2, the namespace ShapeNodeManager
    /// publishes into.
    /// </summary>
    [OpcDataType("Test.Shape", 2)]
    [OpcDataTypeEncoding("Test.Shape-Binary", 2)]
    public class TestShape
    {
        public string Kind { get; set; }

        public double Size { get; set; }
    }

    [OpcDataType("Test.Flags", 2)]
    [OpcDataTypeEncoding("Test.Flags-Binary", 2)]
    public class TestFlags
    {
        public Bit Ready { get; set; }

        public Bit Busy { get; set; }

        public int Count { get; set; }

        public string Label { get; set; }
    }

    /// <summary>
    /// With the automatic mask, the nullable Size and the switch members Note and Source are
    /// written only when set, and a leading mask records which ones are present.
    /// </summary>
    [OpcDataType("Test.Reading", 2)]
    [OpcDataTypeEncoding("Test.Reading-Binary", 2)]
    [OpcDataTypeEncodingMask(OpcEncodingMaskKind.Auto)]
    public class TestReading
    {
        public int? Size { get; set; }

        public string Unit { get; set; }

        [OpcDataTypeMemberSwitch]
        public string Note { get; set; }

        [OpcDataTypeMemberSwitch]
        public string Source { get; set; }
    }

    /// <summary>
    /// Puts the bits after the last other field, a case tested apart from TestFlags, where the bits
    /// come first.
    /// </summary>
    [OpcDataType("Test.TrailingFlags", 2)]
    [OpcDataTypeEncoding("Test.TrailingFlags-Binary", 2)]
    public class TestTrailingFlags
    {
        public int Count { get; set; }

        public Bit Ready { get; set; }

        public Bit Busy { get; set; }
    }

    [OpcDataType("Test.Counter", 2)]
    [OpcDataTypeEncoding("Test.Counter-Binary", 2)]
    public class TestCounter : IEncodeable
    {
        public int Count { get; set; }

        ExpandedNodeId IEncodeable.TypeId => null;

        ExpandedNodeId IEncodeable.BinaryEncodingId => null;

        ExpandedNodeId IEncodeable.XmlEncodingId => null;

        void IEncodeable.Encode(IEncoder encoder) => encoder.WriteInt32("Count", this.Count);

        void IEncodeable.Decode(IDecoder decoder) => this.Count = decoder.ReadInt32("Count");

        bool IEncodeable.IsEqual(IEncodeable encodeable) => (encodeable as TestCounter)?.Count == this.Count;
    }

    /// <summary>A node manager that publishes the shape data type and a variable of it.</summary>
    internal class ShapeNodeManager : OpcNodeManager
    {
        /// <summary>Uses the example's namespace: the process-wide namespace cache maps one index to one URI.</summary>
        public ShapeNodeManager()
            : base(Opc.DaldaNix.Example.ExampleNodeManager.Namespace)
        {
        }

        protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            // The folder is named in the manager's default namespace and referenced from the
            // Objects folder, which makes it and its Square variable browsable.
            var shapes = new OpcFolderNode(new OpcName("Shapes", this.DefaultNamespaceIndex));
            references.Add(shapes, OpcObjectTypes.ObjectsFolder);
            new OpcDataVariableNode<TestShape>(shapes, "Square", new TestShape { Kind = "square", Size = 2 });

            // The data type node is returned alongside the folder, so the client can browse and
            // resolve ns=2;s=Test.Shape.
            return new IOpcNode[] { shapes, new OpcDataTypeNode<TestShape>() };
        }
    }

    public class DataTypeTests
    {
        /// <summary>
        /// Uses a port apart from ExampleSettings.Address; this class is not in the server
        /// collection.
        /// </summary>
        private const string Address = "opc.tcp://localhost:48017/";

        [Fact]
        public void ClientFindsAPublishedStructuredTypeByItsIdAndListsItsFields()
        {
            using (var server = new OpcServer(Address, new ShapeNodeManager()))
            using (var client = new OpcClient(Address))
            {
                server.Start();
                client.Connect();

                var typeId = OpcNodeId.Parse("ns=2;s=Test.Shape");
                // The browse name is the class name TestShape, while the node id comes from the
                // attribute's "Test.Shape".
                Assert.Equal("TestShape", client.BrowseNode(typeId).Name.Value);

                var type = client.GetDataType(typeId);
                Assert.NotNull(type);
                // The fields come back in the order Kind, then Size, matching the properties of
                // TestShape.
                Assert.Equal(new[] { "Kind", "Size" }, type.GetFields().Select(field => field.Name).ToArray());
                // The type list names the published type by its class name, and a built-in type
                // such as Int32 resolves too. Single then checks that the published type is listed
                // exactly once.
                Assert.Equal(new[] { "TestShape", "Int32" }, new[] { client.GetDataTypes().First(t => t.TypeId == typeId).Name.Value, client.GetDataType(OpcDataTypes.Int32)?.Name.Value });
                Assert.Single(client.GetDataTypes(), t => t.TypeId == typeId);

                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void StructuresWithBitsAndOptionalMembersSurviveABinaryRoundTrip()
        {
            var flags = RoundTrip(new TestFlags { Ready = true, Busy = false, Count = 7, Label = "pump" }, out _);
            Assert.Equal(new object[] { true, false, 7, "pump" }, new object[] { (bool)flags.Ready, (bool)flags.Busy, flags.Count, flags.Label });

            // Trace of the 16 bytes: each string takes a 4-byte length plus its characters, so
            // "mm" is 4 + 2 and "probe" is 4 + 5, and the mask adds 1.
            var absent = RoundTrip(new TestReading { Size = null, Unit = "mm", Source = "probe" }, out byte[] body);
            Assert.Equal(new object[] { null, "mm", null, "probe" }, new object[] { absent.Size, absent.Unit, absent.Note, absent.Source });
            // Mask byte, "mm" and "probe": the absent Size and Note take no bytes.
            Assert.Equal(1 + 6 + 9, body.Length);

            // The opposite case: Size and Note are present, Source is absent and comes back null.
            var present = RoundTrip(new TestReading { Size = 12, Unit = "cm", Note = "ok" }, out _);
            Assert.Equal(new object[] { 12, "cm", "ok", null }, new object[] { present.Size, present.Unit, present.Note, present.Source });
        }

        [Fact]
        public void BitsAfterTheLastOtherFieldSurviveABinaryRoundTrip()
        {
            var flags = RoundTrip(new TestTrailingFlags { Count = 3, Ready = false, Busy = true }, out _);
            Assert.Equal(new object[] { 3, false, true }, new object[] { flags.Count, (bool)flags.Ready, (bool)flags.Busy });
        }

        [Fact]
        public void AStructureThatEncodesItselfKeepsItsDecodedValues()
        {
            // A wrapper around a value that encodes and decodes itself.
            var context = new ServiceMessageContext();
            var encoder = new BinaryEncoder(context);
            // The wrapper is encoded under its own type, and the decoder is given the same type to
            // construct.
            encoder.WriteEncodeable(null, new OpcData.EncodeableWrapper<TestCounter> { Value = new TestCounter { Count = 9 } }, typeof(OpcData.EncodeableWrapper<TestCounter>));

            var decoded = new BinaryDecoder(encoder.CloseAndReturnBuffer(), context).ReadEncodeable(null, typeof(OpcData.EncodeableWrapper<TestCounter>));
            Assert.Equal(9, ((TestCounter)((OpcData.EncodeableWrapper<TestCounter>)decoded).Value).Count);
        }

        [Fact]
        public void ADeepCopyOfADataObjectKeepsFieldValuesApartFromTheOriginal()
        {
            var original = OpcData.New(OpcData.GetTypeInfo(typeof(TestPoint)));
            original["X"].Value = 1;
            // Setting X on the copy to 2 must leave the original's 1, so the copy holds its own
            // field values.
            var copy = (OpcDataObject)original.DeepCopy();
            copy["X"].Value = 2;
            Assert.Equal(new object[] { 1, 2 }, new[] { original["X"].Value, copy["X"].Value });
        }

        [Fact]
        public void ADictionaryFindsATypeByTheXmlNameItIsStoredUnder()
        {
            // A named dictionary in the empty type system stores the alias under an XML qualified
            // name, and a lookup by that same name must return it.
            var dictionary = OpcDataTypeDictionary.CreateNamed(OpcDataTypeSystem.Empty, OpcNodeId.Parse("i=1"), new OpcName("Types"));
            var xmlName = new System.Xml.XmlQualifiedName("Shape", "http://opcfoundation.org/");
            dictionary.AddType(OpcDataTypeInfo.CreateAlias(OpcDataTypes.Int32, dictionary, OpcNodeId.Parse("i=2"), new OpcName("Shape"), null, xmlName));
            Assert.Equal("Shape", dictionary.GetType(xmlName)?.Name.Value);
        }

        [Fact]
        public void NoLockOfTheTypeSystemIsHeldWhileItsDictionariesAreSearched()
        {
            // The dictionary's lookup lists the type system's dictionaries from another thread and
            // waits for it. If the type system held its lock during the search, that thread would
            // block, and the lookup would return null instead of "Listed".
            var typeSystem = new TestTypeSystem();
            typeSystem.AddDictionary(new ListingDictionary(typeSystem));
            Assert.Equal("Listed", typeSystem.GetType("Shape")?.Name.Value);
        }

        [Fact]
        public void AStructureFieldOfAnUnknownTypeIsRefused()
        {
            // A field of the built-in Int32 gives one field in the type info. A field naming an
            // unknown type id makes CreateTypeInfo throw InvalidOperationException.
            var known = OpcStruct.DefineType(new OpcName("Pair"), new OpcStructField("Left", OpcDataTypes.Int32));
            Assert.Single(known.CreateTypeInfo(OpcContext.Empty, OpcNodeId.Parse("ns=2;s=Pair")).GetFields());
            var unknown = OpcStruct.DefineType(new OpcName("Pair"), new OpcStructField("Left", OpcNodeId.Parse("ns=2;s=Unknown")));
            Assert.Throws<System.InvalidOperationException>(() => unknown.CreateTypeInfo(OpcContext.Empty, OpcNodeId.Parse("ns=2;s=Pair")));
        }

        private sealed class TestTypeSystem : OpcDataTypeSystem
        {
            public TestTypeSystem() : base(OpcNodeId.Null, OpcName.Null, OpcEncodingType.Binary) { }
        }

        /// <summary>A dictionary whose lookup waits for another thread that lists the type system's dictionaries.</summary>
        private sealed class ListingDictionary : OpcDataTypeDictionary
        {
            public ListingDictionary(OpcDataTypeSystem typeSystem) : base(typeSystem, OpcNodeId.Parse("i=1"), new OpcName("Types")) { }

            /// <summary>
            /// Waits up to 5000 ms for the other thread. The alias named "Listed" is returned only
            /// if GetDictionaries finished in that time.
            /// </summary>
            protected override OpcDataTypeInfo GetTypeCore(string name)
            {
                var other = new System.Threading.Thread(() => this.TypeSystem.GetDictionaries());
                other.Start();
                return other.Join(5000) ? OpcDataTypeInfo.CreateAlias(OpcDataTypes.Int32, this, OpcNodeId.Parse("i=2"), new OpcName("Listed"), null, null) : null;
            }
        }

        /// <summary>
        /// Wraps the value as an IEncodeable and encodes it with a fresh message context, returning
        /// the encoded bytes through body. It then decodes by the wrapper's type with the same
        /// context and unwraps the result to T.
        /// </summary>
        internal static T RoundTrip<T>(T value, out byte[] body)
        {
            var encodeable = (IEncodeable)OpcData.Wrap(value);
            var context = new ServiceMessageContext();
            var encoder = new BinaryEncoder(context);
            encoder.WriteEncodeable(null, encodeable, encodeable.GetType());
            body = encoder.CloseAndReturnBuffer();

            var decoder = new BinaryDecoder(body, context);
            return (T)OpcData.Unwrap(decoder.ReadEncodeable(null, encodeable.GetType()), typeof(T));
        }
    }
}
