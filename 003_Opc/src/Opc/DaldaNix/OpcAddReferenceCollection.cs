/*
 * Holds add-reference requests. The internal constructor rebuilds each request from the stack's
 * AddReferencesItem list, undoing the mapping done by OpcAddReference.ToReferencesItem.
 */
using System;
using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    /// This class represents a collection of <see cref="OpcAddReference"/> objects.
    /// </summary>
    public class OpcAddReferenceCollection : Collection<OpcAddReference> {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddReferenceCollection"/> class.
        /// </summary>
        public OpcAddReferenceCollection() {
        }

        internal OpcAddReferenceCollection(AddReferencesItemCollection list) {
            ArgumentChecker.ThrowIfNullDeep(list, nameof(list), false);

            foreach(var item in list) {
                // IsForward true maps back to ParentToChild and false to ChildToParent, matching
                // how ToReferencesItem sets IsForward.
                var direction = OpcReferenceDirection.ParentToChild;

                if(!item.IsForward) {
                    direction = OpcReferenceDirection.ChildToParent;
                }

                // The five-argument constructor's checks on the target and reference type IDs
                // apply to every item read here.
                var resultItem = new OpcAddReference((OpcNodeId)item.SourceNodeId,
                    (OpcNodeId)item.TargetNodeId,
                    (OpcNodeCategory)item.TargetNodeClass,
                    direction,
                    (OpcNodeId)item.ReferenceTypeId);

                // Only absolute URIs are kept. A null, empty or relative TargetServerUri leaves
                // the property null.
                if(Uri.TryCreate(item.TargetServerUri, UriKind.Absolute, out var targetServerUri)) {
                    resultItem.TargetServerUri = targetServerUri;
                }

                Add(resultItem);
            }
        }
    }
}
