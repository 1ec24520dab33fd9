// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;

namespace Opc.Ua
{
    /// <summary>A kind of user identity token that an endpoint accepts (OPC UA Part 4, 7.37).</summary>
    public partial class UserTokenPolicy : IEncodeable
    {
        public UserTokenPolicy() { }

        public UserTokenPolicy(UserTokenType tokenType)
        {
            TokenType = tokenType;
            PolicyId = tokenType.ToString();
        }

        public string PolicyId { get; set; }
        public UserTokenType TokenType { get; set; }
        public string IssuedTokenType { get; set; }
        public string IssuerEndpointUrl { get; set; }
        public string SecurityPolicyUri { get; set; }

        public ExpandedNodeId TypeId => new ExpandedNodeId(304u);
        public ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(306u);
        public ExpandedNodeId XmlEncodingId => new ExpandedNodeId(305u);

        /// <summary>
        /// This stub writes the five fields without pushing the OPC UA namespace on the encoder
        /// first. The stack's UserTokenPolicy pushes that namespace before writing and pops it
        /// after, and its Decode does the same.
        /// </summary>
        public void Encode(IEncoder encoder)
        {
            encoder.WriteString("PolicyId", PolicyId);
            encoder.WriteEnumerated("TokenType", TokenType);
            encoder.WriteString("IssuedTokenType", IssuedTokenType);
            encoder.WriteString("IssuerEndpointUrl", IssuerEndpointUrl);
            encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
        }

        public void Decode(IDecoder decoder)
        {
            PolicyId = decoder.ReadString("PolicyId");
            TokenType = (UserTokenType)decoder.ReadEnumerated("TokenType", typeof(UserTokenType));
            IssuedTokenType = decoder.ReadString("IssuedTokenType");
            IssuerEndpointUrl = decoder.ReadString("IssuerEndpointUrl");
            SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
        }

        public bool IsEqual(IEncodeable encodeable)
            => encodeable is UserTokenPolicy other && other.PolicyId == PolicyId && other.TokenType == TokenType && other.IssuedTokenType == IssuedTokenType
               && other.IssuerEndpointUrl == IssuerEndpointUrl && other.SecurityPolicyUri == SecurityPolicyUri;
    }
}
