// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System.Collections.Generic;

namespace Opc.Ua
{
    public partial class EndpointDescriptionCollection : List<EndpointDescription>
    {
        public EndpointDescriptionCollection() { }
        public EndpointDescriptionCollection(int capacity) : base(capacity) { }
        public EndpointDescriptionCollection(IEnumerable<EndpointDescription> collection) : base(collection) { }
    }

    public partial class UserTokenPolicyCollection : List<UserTokenPolicy>
    {
        public UserTokenPolicyCollection() { }
        public UserTokenPolicyCollection(int capacity) : base(capacity) { }
        public UserTokenPolicyCollection(IEnumerable<UserTokenPolicy> collection) : base(collection) { }
    }
}
