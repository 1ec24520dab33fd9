namespace Opc.DaldaNix.Server
{
    using System;

    /// <summary>
    /// Represents the address space of a  <see cref="OpcNodeManager"/> instance.
    /// </summary>
    public class OpcAddressSpace
    {
        /// <summary>
        /// All namespace members below just forward to this manager, so they reflect its current
        /// state rather than a snapshot.
        /// </summary>
        readonly OpcNodeManager manager;
        readonly OpcNodeCollection nodes;
        readonly OpcNodeReferenceCollection references;

        internal OpcAddressSpace(OpcNodeManager manager, OpcNodeReferenceCollection references)
        {
            // The trailing false is passed to both checks alike.
            ArgumentValidator.ArgumentNotNull(manager, nameof(manager), false);
            ArgumentValidator.ArgumentNotNull(references, nameof(references), false);

            this.manager = manager;
            this.references = references;

            // Build a collection which initially includes the nodes
            // of the wrapped manager object.
            var collection = new OpcNodeCollection();
            // The nodes are copied once, here. Nodes added or removed later through this address
            // space change only this collection, not manager.Nodes, and nodes the manager gains
            // afterwards do not show up here.
            foreach (IOpcNode node in manager.Nodes) collection.Add(node);
            this.nodes = collection;
        }

        /// <summary>
        /// Gets the default namespace of the node manager.
        /// </summary>
        /// <value>
        /// The <see cref="OpcNamespace"/> object which compasses all nodes of the application namespace
        /// registered with the node manager.
        /// </value>
        public OpcNamespace DefaultNamespace
        {
            get { return Manager.DefaultNamespace; }
        }

        /// <summary>
        /// Gets the index of the default namespace of the node manager.
        /// </summary>
        /// <value>
        /// The zero-based index of the <see cref="DefaultNamespaceUri"/>.
        /// </value>
        public Int32 DefaultNamespaceIndex
        {
            get { return Manager.DefaultNamespaceIndex; }
        }

        /// <summary>
        /// Gets the Uri of the default namespace of the node manager.
        /// </summary>
        /// <value>
        /// The <see cref="Uri"/> of the application namespace.
        /// </value>
        public Uri DefaultNamespaceUri
        {
            get { return Manager.DefaultNamespaceUri; }
        }

        /// <summary>
        /// Gets the node manager that owns this address space.
        /// </summary>
        /// <value>
        /// The <see cref="OpcNodeManager"/> instance that owns this address space.
        /// </value>
        public OpcNodeManager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Gets a collection containing all namespaces held by the node manager.
        /// </summary>
        /// <value>
        /// A read-only <see cref="OpcReadOnlyNamespaceCollection"/> collection containing
        /// all <see cref="OpcNamespace"/> objects held by the node manager.
        /// </value>
        public OpcReadOnlyNamespaceCollection Namespaces
        {
            get { return Manager.Namespaces; }
        }

        /// <summary>
        /// Gets a collection containing all nodes of the address space.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeCollection"/> collection containing all nodes
        /// of the address space.
        /// </value>
        public OpcNodeCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// Gets a collection containing all node reference of the address space.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeReferenceCollection"/> collection containing all node references
        /// of the address space.
        /// </value>
        public OpcNodeReferenceCollection References
        {
            get { return references; }
        }

        /// <summary>
        /// Adds a node to the root of the objects folder of the address space.
        /// </summary>
        /// <param name="node">
        /// The <see cref="IOpcNode"/> to add to the address space.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="node"/> is <c>null</c> (<c>Nothing</c> in Visual Basic.NET).
        /// </exception>
        public void AddNode(IOpcNode node)
        {
            // Passes the objects folder as the parent, so a top-level node ends up under it unless
            // its id already has a reference.
            AddNode(node, OpcObjectTypes.ObjectsFolder);
        }

        /// <summary>
        /// Adds a node to the address space.
        /// </summary>
        /// <param name="node">
        /// The <see cref="IOpcNode"/> to add to the address space.
        /// </param>
        /// <param name="parentNodeId">
        /// The <see cref="OpcNodeId"/> of the parent node to append the added node to.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="node"/> is <c>null</c> (<c>Nothing</c> in Visual Basic.NET). -or-
        /// <paramref name="parentNodeId"/> is <c>null</c> (<c>Nothing</c> in Visual Basic.NET).
        /// </exception>
        public void AddNode(IOpcNode node, OpcNodeId parentNodeId)
        {
            ArgumentValidator.ArgumentNotNull(node, nameof(node), false);
            ArgumentValidator.ArgumentNotNull(parentNodeId, nameof(parentNodeId), false);

            // Let the manager register the node when the automatism is enabled.
            if (OpcAutomatism.AssignDefaultNamespaceOfManager)
            {
                manager.RegisterNode(node);
            }

            // Check if the node is already registered. Only new nodes are added to the address space.
            var references = References;

            // Type nodes get no reference entry, and a node whose id already has one keeps its
            // existing parent, so calling this again with another parent does not move it.
            if ((node is OpcTypeNode) == false && references.Contains(node.Id) == false)
            {
                references.Add(node, parentNodeId);
            }

            var nodes = Nodes;

            // Node and reference bookkeeping are separate: a type node still lands in Nodes, and a
            // node already in Nodes is not added twice, so repeated calls for the same node leave
            // both collections unchanged.
            if (nodes.Contains(node) == false)
            {
                nodes.Add(node);
            }
        }

        /// <summary>
        /// Removes a node from the address space.
        /// </summary>
        /// <param name="node">
        /// The <see cref="IOpcNode"/> to remove from the address space.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="node"/> is <c>null</c> (<c>Nothing</c> in Visual Basic.NET).
        /// </exception>
        public void RemoveNode(IOpcNode node)
        {
            ArgumentValidator.ArgumentNotNull(node, nameof(node), false);

            // Removal does not check membership and touches both collections independently, so a
            // node present in only one of them is still removed from that one.
            Nodes.Remove(node);
            // The reference is removed by id, so any node sharing that id loses its reference
            // entry too.
            References.Remove(node.Id);
        }
    }
}
