using System;
using System.Collections.Generic;

namespace Opc.DaldaNix {

        /// Creates incremental node identifiers.
        public class OpcIncrementalNodeIdFactory : OpcNodeIdFactory {

                /// <summary>
                /// This map is keyed by namespace index and holds the next identifier to hand out
                /// in each namespace. It is static, so every factory instance shares one counter
                /// per namespace.
                /// </summary>
                private readonly static Dictionary<Int32, UInt32> identifier;
                private readonly static Object syncRoot;

                static OpcIncrementalNodeIdFactory() {

                        identifier = new Dictionary<Int32, UInt32>();
                        syncRoot = new Object();
                }

                /// Initializes a new instance of the OpcIncrementelNodeIdFactory class.
                public OpcIncrementalNodeIdFactory() { }

                /// Creates a node identifier for the specified context.
                ///  An OpcContext representing the information to use when generating a node
                /// identifier.
                /// An OpcNodeId representing an node identifier for the specified context.
                public override OpcNodeId Create(OpcContext context) {

                        return Create(context, OpcNamespace.Default);
                }

                /// Creates a node identifier for the specified context and namespace.
                ///  An OpcContext representing the information to use when generating a node
                /// identifier.
                ///  The namespace the node identifier will belong to.
                /// An OpcNodeId representing an node identifier for the specified context and
                /// namespace.
                /// 
                ///  This OpcNodeIdFactory implementation assumes that the node identifier is type
                /// of <see cref="T:System.UInt32"/> (<see cref="E:OpcIdentifierType.Numeric"/>).
                /// 
                public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace) {

                        // The lock is needed because the shared counter is read and then written
                        // back in two separate steps.
                        lock (syncRoot) {

                                var namespaceIndex = nodeNamespace.Index;

                                if (identifier.TryGetValue(namespaceIndex, out var nodeIdentifier)) {
                                        identifier[namespaceIndex] = nodeIdentifier + 1;
                                }
                                else {
                                        // On first use the local is 0, so 1 is handed out and 2 is
                                        // stored. For example, the first two calls in a namespace
                                        // return 1 and then 2, and leave 3 stored.
                                        identifier.Add(namespaceIndex, ++nodeIdentifier + 1);
                                }

                                // The identifier is returned from the local copy taken before the
                                // increment was stored, so it is the value the caller gets.
                                return new OpcNodeId(nodeIdentifier, nodeNamespace);
                        }
                }
        }
}
