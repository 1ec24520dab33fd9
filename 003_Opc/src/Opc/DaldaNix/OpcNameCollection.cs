using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix {
        /// Represents a strongly-typed collection of OpcName value.
        public class OpcNameCollection : OpcCollection<OpcName, QualifiedName, QualifiedNameCollection> {

                /// Initializes a new instance of the OpcNameCollection class.
                public OpcNameCollection() { }

                /// Initializes a new instance of the OpcNameCollection class.
                ///  A list to wrap.
                public OpcNameCollection(IList<OpcName> list) : base(list) { }

                private protected OpcNameCollection(QualifiedNameCollection content) : base(content) { }

                private protected override OpcName ConvertItem(QualifiedName content) {

                        // A null stack entry stays null, a stack null name maps to the shared
                        // OpcName.Null, and any other name gets a new wrapper.
                        if (content == null) {
                                return null;
                        }

                        if (QualifiedName.IsNull(content)) {
                                return OpcName.Null;
                        }

                        return new OpcName(content);
                }
        }
}
