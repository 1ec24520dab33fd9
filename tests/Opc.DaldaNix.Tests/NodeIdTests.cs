/*
 * Tests node ids and namespaces. Foundation text forms must parse and write back unchanged. The
 * identifier kind and namespace index must come from the text. Malformed text must be refused.
 * Equal ids and namespaces must be found in hash sets.
 */
using System;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    public class NodeIdTests
    {
        [Theory]
        [InlineData("i=2253", "i=2253")]
        [InlineData("ns=2;s=Machine/Speed", "ns=2;s=Machine/Speed")]
        [InlineData("ns=1;g=09087e75-8e5e-499b-954f-f2a9603db28a", "ns=1;g=09087e75-8e5e-499b-954f-f2a9603db28a")]
        [InlineData("ns=3;b=AQID", "ns=3;b=AQID")]
        public void FoundationFormsAreParsedAndWrittenBack(string text, string expected)
        {
            OpcNodeId nodeId = OpcNodeId.Parse(text);

            Assert.Equal(expected, nodeId.ToString(OpcNodeIdFormat.Foundation));
            // Parsing the written text again must give an equal id, so the Foundation format loses
            // nothing. For example, "ns=3;b=AQID" keeps its base64 bytes.
            Assert.Equal(nodeId, OpcNodeId.Parse(nodeId.ToString(OpcNodeIdFormat.Foundation)));
        }

        [Fact]
        public void TheKindOfIdentifierFollowsTheText()
        {
            Assert.Equal(OpcNodeIdType.Numeric, OpcNodeId.Parse("i=85").Type);
            // "s=85" stays a string identifier although its text is digits, so it never equals the
            // numeric "i=85".
            Assert.Equal(OpcNodeIdType.String, OpcNodeId.Parse("ns=2;s=85").Type);
            Assert.Equal(2, OpcNodeId.Parse("ns=2;s=85").NamespaceIndex);
            Assert.NotEqual(OpcNodeId.Parse("i=85"), OpcNodeId.Parse("ns=2;s=85"));
        }

        [Fact]
        public void TextThatIsNoNodeIdIsRefused()
        {
            // "x" is not a namespace index, so TryParse returns false and Parse throws
            // FormatException for the same text.
            Assert.False(OpcNodeId.TryParse("ns=x;i=1", out _));
            Assert.Throws<FormatException>(() => OpcNodeId.Parse("ns=x;i=1"));
        }

        [Fact]
        public void EqualIdsAndNamespacesFindEachOtherAndTextKeepsItsKind()
        {
            OpcNamespace windmills = OpcNamespace.Get(4711, "http://test.example/Windmills/");
            var ids = new System.Collections.Generic.HashSet<OpcNodeId> { new OpcNodeId(5, 4711) };
            // An id built from the namespace object must equal the one built with its bare index
            // 4711, and hash alike, to be found in the set.
            Assert.Contains(new OpcNodeId(5, windmills), ids);

            var namespaces = new System.Collections.Generic.HashSet<OpcNamespace> { OpcNamespace.Create("urn:Test:Pumps", 3) };
            // The two URIs differ only in case and share index 3, yet the set finds one from the
            // other.
            Assert.Contains(OpcNamespace.Create("URN:TEST:PUMPS", 3), namespaces);
            // Get keeps the index it is given, 4712, even for a name that is no URI.
            Assert.Equal(4712, OpcNamespace.Get(4712, "Pumps").Index);

            // The URI before '#' names the namespace, and "i=5" after it keeps its numeric kind
            // and value 5.
            OpcNodeId numeric = OpcNodeId.Parse("http://test.example/Windmills/#i=5");
            Assert.Equal(OpcNodeIdType.Numeric, numeric.Type);
            Assert.Equal(5u, numeric.Value);
            // "not base64!" cannot be decoded into bytes, so the "b=" form fails even with a valid
            // "2:" namespace prefix.
            Assert.False(OpcNodeId.TryParse("2:b=not base64!", out _));
        }
    }
}
