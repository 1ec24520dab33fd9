using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents a OPC UA address space reference from a node to another nodes
	/// and provides a source of references.
	/// </summary>
	public partial class OpcNodeReference : IOpcNodeReferenceAware
	{
		#region Fields

		/// <summary>
		/// Exactly one of sourceNodeId and sourceNode is set, depending on the constructor used.
		/// </summary>
		readonly OpcNodeId sourceNodeId;
		readonly IOpcNode sourceNode;
		readonly OpcReferenceCollection referenceCollection;

		#endregion

		#region Constructors

		/// <name node="OpcNodeReference.Constructor_IOpcNode">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeReference" />
		/// class with the specified source node.
		/// </summary>
		/// <param name="node">
		/// The node that is the source of the reference.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="node" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference(IOpcNode node) : this(node, Array.Empty<OpcReference>())
		{
		}

		/// <name node="OpcNodeReference.Constructor_IOpcNode_IEnumerable">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeReference" />
		/// class with the specified source node and collection of references.
		/// </summary>
		/// <param name="node">
		/// The node that is the source of the references.
		/// </param>
		/// <param name="references">
		/// The collection of references from this node.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="node" /> is <c>null</c> or the parameter
		/// <paramref name="references" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference(IOpcNode node, IEnumerable<OpcReference> references)
		{
			ArgumentValidator.NotNull(node, StringTable.Lookup(414793813), false);
			ArgumentValidator.NotNull(references, StringTable.Lookup(414782264), false);

			sourceNode = node;
			// The references are copied into a new list, so later changes to the caller's sequence
			// do not show here.
			referenceCollection = new OpcReferenceCollection(references.ToList());
		}

		/// <name node="OpcNodeReference.Constructor_IOpcNode_params">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeReference" />
		/// class with the specified source node and variable number of
		/// references.
		/// </summary>
		/// <param name="node">
		/// The node that is the source of the references.
		/// </param>
		/// <param name="references">
		/// The variable number of references from this node.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="node" /> is <c>null</c> or the parameter
		/// <paramref name="references" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference(IOpcNode node, params OpcReference[] references) : this(node, (IEnumerable<OpcReference>)references)
		{
		}

		/// <name node="OpcNodeReference.Constructor_OpcNodeId">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeReference" />
		/// class with the specified source node identifier.
		/// </summary>
		/// <param name="nodeId">
		/// The identifier for the node that is the source of the reference.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="nodeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference(OpcNodeId nodeId) : this(nodeId, Array.Empty<OpcReference>())
		{
		}

		/// <name node="OpcNodeReference.Constructor_OpcNodeId_IEnumerable">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeReference" />
		/// class with the specified source node identifier and collection of
		/// references.
		/// </summary>
		/// <param name="nodeId">
		/// The identifier for the node that is the source of the references.
		/// </param>
		/// <param name="references">
		/// The collection of references from this node.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="nodeId" /> is <c>null</c> or the parameter
		/// <paramref name="references" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference(OpcNodeId nodeId, IEnumerable<OpcReference> references)
		{
			ArgumentValidator.NotNull(nodeId, StringTable.Lookup(414794845), false);
			ArgumentValidator.NotNull(references, StringTable.Lookup(414782264), false);

			// Only the id is kept, so Node stays null for instances built this way.
			sourceNodeId = nodeId;
			referenceCollection = new OpcReferenceCollection(references.ToList());
		}

		/// <name node="OpcNodeReference.Constructor_OpcNodeId_params">
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeReference" />
		/// class with the specified source node identifier and variable number
		/// of references.
		/// </summary>
		/// <param name="nodeId">
		/// The identifier for the node that is the source of the references.
		/// </param>
		/// <param name="references">
		/// The variable number of references from this node.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="nodeId" /> is <c>null</c> or the parameter
		/// <paramref name="references" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference(OpcNodeId nodeId, params OpcReference[] references) : this(nodeId, (IEnumerable<OpcReference>)references)
		{
		}

		#endregion

		#region Properties

		/// <name node="OpcNodeReference.Property_Node">
		/// <summary>
		/// Gets the node that is the source of the references.
		/// </summary>
		/// <remarks>
		/// If the value of this property is <c>null</c>, the value of the property
		/// <see cref="OpcNodeReference.NodeId" /> cannot be <c>null</c>.
		/// </remarks>
		/// </name>
		public IOpcNode Node => sourceNode;

		/// <name node="OpcNodeReference.Property_NodeId">
		/// <summary>
		/// Gets the identifier for the node that is the source of the
		/// references.
		/// </summary>
		/// <remarks>
		/// If the value of this property is <c>null</c>, the value of the property
		/// <see cref="OpcNodeReference.Node" /> cannot be <c>null</c>.
		/// </remarks>
		/// </name>
		public OpcNodeId NodeId => sourceNodeId ?? Node?.Id;

		/// <name node="OpcNodeReference.Property_References">
		/// <summary>
		/// Gets the collection of references from this node.
		/// </summary>
		/// </name>
		public OpcReferenceCollection References => referenceCollection;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string NodeDebugInfo => "\"" + NodeId.ToString(OpcNodeIdFormat.Foundation) + "\"";

		#endregion

		#region Methods

		/// <name node="OpcNodeReference.From_OpcNodeId">
		/// <summary>
		/// Specifies the source OPC UA address space node of the specified
		/// identifier.
		/// </summary>
		/// <param name="nodeId">
		/// The identifier for the address space node to use as a source node.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="nodeId" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="nodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcNodeReferenceSource From(OpcNodeId nodeId)
		{
			return new OpcNodeReferenceSource(nodeId);
		}

		/// <name node="OpcNodeReference.From_IOpcNode">
		/// <summary>
		/// Specifies the source OPC UA address space node of the specified node
		/// instance.
		/// </summary>
		/// <param name="node">
		/// The node instance to use as the source.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="node" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public static OpcNodeReferenceSource From(IOpcNode node)
		{
			return new OpcNodeReferenceSource(node);
		}

		/// <name node="OpcNodeReference.To_IOpcNode(Default)">
		/// <summary>
		/// Gets a reference from a node that references a specified target node.
		/// </summary>
		/// <remarks>
		/// A bidirectional reference will be created to the specified target node.
		/// </remarks>
		/// <param name="targetNode">
		/// The address space node to use as the target.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNode" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public static OpcBidirectionalReference To(IOpcNode targetNode)
		{
			// Organizes is the default reference type of all target overloads without an explicit
			// type.
			return To(targetNode, OpcReferenceType.Organizes);
		}

		/// <name node="OpcNodeReference.To_IOpcNode_OpcReferenceType">
		/// <summary>
		/// Gets a reference from a node that references a specified target node.
		/// </summary>
		/// <remarks>
		/// A bidirectional reference will be created to the specified target node.
		/// </remarks>
		/// <param name="targetNode">
		/// The address space node to use as the target.
		/// </param>
		/// <param name="referenceType">
		/// The type of reference being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNode" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public static OpcBidirectionalReference To(IOpcNode targetNode, OpcReferenceType referenceType)
		{
			return To(targetNode, OpcReferenceTypes.GetNodeId(referenceType));
		}

		/// <name node="OpcNodeReference.To_IOpcNode_OpcNodeId">
		/// <summary>
		/// Gets a reference from a node that references a specified target node.
		/// </summary>
		/// <remarks>
		/// A bidirectional reference will be created to the specified target node.
		/// </remarks>
		/// <param name="targetNode">
		/// The address space node to use as the target.
		/// </param>
		/// <param name="referenceTypeId">
		/// The identifier of the reference type being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNode" /> is <c>null</c> or the
		/// parameter <paramref name="referenceTypeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public static OpcBidirectionalReference To(IOpcNode targetNode, OpcNodeId referenceTypeId)
		{
			return new OpcBidirectionalReference(targetNode, referenceTypeId);
		}

		/// <name node="OpcNodeReference.To_OpcNodeId(Default)">
		/// <summary>
		/// Gets a reference from a node that references a specified target node.
		/// </summary>
		/// <remarks>
		/// A bidirectional reference will be created to the specified target node.
		/// </remarks>
		/// <param name="targetNodeId">
		/// The identifier for the target address space node to use as the target.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcBidirectionalReference To(OpcNodeId targetNodeId)
		{
			return To(targetNodeId, OpcReferenceType.Organizes);
		}

		/// <name node="OpcNodeReference.To_OpcNodeId_OpcReferenceType">
		/// <summary>
		/// Gets a reference from a node that references a specified target node.
		/// </summary>
		/// <remarks>
		/// A bidirectional reference will be created to the specified target node.
		/// </remarks>
		/// <param name="targetNodeId">
		/// The identifier for the target address space node to use as the target.
		/// </param>
		/// <param name="referenceType">
		/// The type of reference being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcBidirectionalReference To(OpcNodeId targetNodeId, OpcReferenceType referenceType)
		{
			return To(targetNodeId, OpcReferenceTypes.GetNodeId(referenceType));
		}

		/// <name node="OpcNodeReference.To_OpcNodeId_OpcNodeId">
		/// <summary>
		/// Gets a reference from a node that references a specified target node.
		/// </summary>
		/// <remarks>
		/// A bidirectional reference will be created to the specified target node.
		/// </remarks>
		/// <param name="targetNodeId">
		/// The identifier for the target address space node to use as the target.
		/// </param>
		/// <param name="referenceTypeId">
		/// The identifier of the reference type being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c> or the
		/// parameter <paramref name="referenceTypeId" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcBidirectionalReference To(OpcNodeId targetNodeId, OpcNodeId referenceTypeId)
		{
			return new OpcBidirectionalReference(targetNodeId, referenceTypeId);
		}

		/// <name node="OpcNodeReference.ToChild_IOpcNode(Default)">
		/// <summary>
		/// Specifies a reference to a target child node.
		/// </summary>
		/// <param name="targetNode">
		/// The child address space node to use as the target.
		/// </param> <exception cref="ArgumentNullException">
		/// <para>
		/// The parameter <paramref name="targetNode" /> is <c>null</c>.
		/// </para>
		/// </exception>
		/// </name>
		public static OpcReference ToChild(IOpcNode targetNode)
		{
			return ToChild(targetNode, OpcReferenceType.Organizes);
		}

		/// <name node="OpcNodeReference.ToChild_IOpcNode_OpcReferenceType">
		/// <summary>
		/// Specifies a reference to a target child node.
		/// </summary>
		/// <param name="targetNode">
		/// The child address space node to use as the target.
		/// </param>
		/// <param name="referenceType">
		/// The type of reference being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNode" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public static OpcReference ToChild(IOpcNode targetNode, OpcReferenceType referenceType)
		{
			// ParentToChild makes this node the parent and the target its child.
			return new OpcReference(targetNode, OpcReferenceDirection.ParentToChild, referenceType);
		}

		/// <name node="OpcNodeReference.ToChild_IOpcNode_OpcNodeId">
		/// <summary>
		/// Specifies a reference to a target child node.
		/// </summary>
		/// <param name="targetNode">
		/// The child address space node to use as the target.
		/// </param>
		/// <param name="referenceTypeId">
		/// The identifier of the reference type being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para>
		/// The parameter <paramref name="targetNode" /> is <c>null</c>.
		/// </para>
		/// </exception>
		/// </name>
		public static OpcReference ToChild(IOpcNode targetNode, OpcNodeId referenceTypeId)
		{
			return new OpcReference(targetNode, OpcReferenceDirection.ParentToChild, referenceTypeId);
		}

		/// <name node="OpcNodeReference.ToChild_OpcNodeId(Default)">
		/// <summary>
		/// Specifies a reference to a target child node.
		/// </summary>
		/// <param name="targetNodeId">
		/// The identifier for the child address space node to use as the target.
		/// </param> <exception cref="ArgumentNullException">
		/// <para>
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </para>
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcReference ToChild(OpcNodeId targetNodeId)
		{
			return ToChild(targetNodeId, OpcReferenceType.Organizes);
		}

		/// <name node="OpcNodeReference.ToChild_OpcNodeId_OpcReferenceType">
		/// <summary>
		/// Specifies a reference to a target child node.
		/// </summary>
		/// <param name="targetNodeId">
		/// The identifier for the child address space node to use as the target.
		/// </param>
		/// <param name="referenceType">
		/// The type of reference being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcReference ToChild(OpcNodeId targetNodeId, OpcReferenceType referenceType)
		{
			return new OpcReference(targetNodeId, OpcReferenceDirection.ParentToChild, referenceType);
		}

		/// <name node="OpcNodeReference.ToChild_OpcNodeId_OpcNodeId">
		/// <summary>
		/// Specifies a reference to a target child node.
		/// </summary>
		/// <param name="targetNodeId">
		/// The identifier for the child address space node to use as the target.
		/// </param>
		/// <param name="referenceTypeId">
		/// The identifier of the reference type being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para>
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </para>
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcReference ToChild(OpcNodeId targetNodeId, OpcNodeId referenceTypeId)
		{
			return new OpcReference(targetNodeId, OpcReferenceDirection.ParentToChild, referenceTypeId);
		}

		/// <name node="OpcNodeReference.ToParent_IOpcNode(Default)">
		/// <summary>
		/// Specifies a reference to a target parent node.
		/// </summary>
		/// <param name="targetNode">
		/// The parent address space node to use as the target.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNode" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public static OpcReference ToParent(IOpcNode targetNode)
		{
			return ToParent(targetNode, OpcReferenceType.Organizes);
		}

		/// <name node="OpcNodeReference.ToParent_IOpcNode_OpcReferenceType">
		/// <summary>
		/// Specifies a reference to a target parent node.
		/// </summary>
		/// <param name="targetNode">
		/// The parent address space node to use as the target.
		/// </param>
		/// <param name="referenceType">
		/// The type of reference being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNode" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public static OpcReference ToParent(IOpcNode targetNode, OpcReferenceType referenceType)
		{
			// ChildToParent makes the target the parent of this node.
			return new OpcReference(targetNode, OpcReferenceDirection.ChildToParent, referenceType);
		}

		/// <name node="OpcNodeReference.ToParent_IOpcNode_OpcNodeId">
		/// <summary>
		/// Specifies a reference to a target parent node.
		/// </summary>
		/// <param name="targetNode">
		/// The parent address space node to use as the target.
		/// </param>
		/// <param name="referenceTypeId">
		/// The identifier of the reference type being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para>
		/// The parameter <paramref name="targetNode" /> is <c>null</c>.
		/// </para>
		/// </exception>
		/// </name>
		public static OpcReference ToParent(IOpcNode targetNode, OpcNodeId referenceTypeId)
		{
			return new OpcReference(targetNode, OpcReferenceDirection.ChildToParent, referenceTypeId);
		}

		/// <name node="OpcNodeReference.ToParent_OpcNodeId(Default)">
		/// <summary>
		/// Specifies a reference to a target parent node.
		/// </summary>
		/// <param name="targetNodeId">
		/// The identifier of parent address space node to use as the target.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcReference ToParent(OpcNodeId targetNodeId)
		{
			return ToParent(targetNodeId, OpcReferenceType.Organizes);
		}

		/// <name node="OpcNodeReference.ToParent_OpcNodeId_OpcReferenceType">
		/// <summary>
		/// Specifies a reference to a target parent node.
		/// </summary>
		/// <param name="targetNodeId">
		/// The identifier for the parent address space node to use as the target.
		/// </param>
		/// <param name="referenceType">
		/// The type of reference being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcReference ToParent(OpcNodeId targetNodeId, OpcReferenceType referenceType)
		{
			return new OpcReference(targetNodeId, OpcReferenceDirection.ChildToParent, referenceType);
		}

		/// <name node="OpcNodeReference.ToParent_OpcNodeId_OpcNodeId">
		/// <summary>
		/// Specifies a reference to a target parent node.
		/// </summary>
		/// <param name="targetNodeId">
		/// The identifier for the parent address space node to use as the target.
		/// </param>
		/// <param name="referenceTypeId">
		/// The identifier of the reference type being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para>
		/// The parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </para>
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="targetNodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public static OpcReference ToParent(OpcNodeId targetNodeId, OpcNodeId referenceTypeId)
		{
			return new OpcReference(targetNodeId, OpcReferenceDirection.ChildToParent, referenceTypeId);
		}

		/// <summary>
		/// A single node reference acts as a provider that always yields itself, whatever node or
		/// id is asked for.
		/// </summary>
		IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferences()
		{
			yield return this;
		}

		IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferences(IOpcNode node)
		{
			yield return this;
		}

		IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferences(OpcNodeId nodeId)
		{
			yield return this;
		}

		/// <name node="OpcNodeReference.ToString">
		/// <summary>
		/// Returns the node identifier and references as a formatted string.
		/// </summary>
		/// <returns>
		/// The node identifier and references that are source for the references.
		/// </returns>
		/// </name>
		public override string ToString()
		{
			var refs = References;
			var refC = refs.Count;

			// No references.
			if (refC == 0)
			{
				// Example: "node "i=85" with no references".
				return "node " + NodeDebugInfo + " with no references";
			}

			// Single reference.
			else if (refC == 1)
			{
				OpcReference reference = refs[0];

				// A single reference is written out in full: type, source and target.
				return reference.TypeDebugInfo + " ref from " + NodeDebugInfo + " to " + reference.TargetDebugInfo;
			}

			// Multiple references have occurred.
			else
			{
				// Two or more references give only their count, such as "node "i=85" with 3
				// references".
				return string.Format("node {0} with {1} references", NodeDebugInfo, refC);
			}
		}

		/// <summary>
		/// Represents a method that provides the references across all nodes,
		/// grouped by the identifier of their source node.
		/// </summary>
		internal delegate IDictionary<NodeId, IList<IReference>> ReferenceMapProvider();

		#endregion
	}
}
