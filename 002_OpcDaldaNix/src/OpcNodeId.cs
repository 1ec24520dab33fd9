using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Opc.DaldaNix
{
	/// <summary>
	/// The unique identifier for a node in an address space.
	/// </summary>
	[OpcDataType(17)]
	public partial class OpcNodeId :
		IOpcContainer<Opc.Ua.NodeId>,
		IOpcContainer,
		IOpcContainer<Opc.Ua.ExpandedNodeId>,
		IEquatable<OpcNodeId>,
		IComparable,
		IComparable<OpcNodeId>
	{
		#region Static

		public static readonly Char DefaultSeparator = '/';
		public static readonly Char DefaultSeparatorOfPath = '#';

		private static OpcNodeIdFactory s_factory;
		private static OpcNodeId s_null;

		/// <summary>
		/// Gets a <see cref="OpcNodeId"/> object representing a nullified nodeId.
		/// </summary>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object representing a nullified nodeId.
		/// </returns>
		public static OpcNodeId Null
		{
			get
			{
				// Lazy creation without locking; concurrent first calls may create separate
				// instances, but any of them represents the same null identifier.
				if (s_null == null)
				{
					s_null = new OpcNodeId(Opc.Ua.NodeId.Null);
				}

				return s_null;
			}
		}

		/// <summary>
		/// Gets or initializes the factory for <see cref="OpcNodeId"/> objects.
		/// </summary>
		/// <returns>
		/// An <see cref="OpcNodeIdFactory"/>.
		/// </returns>
		public static OpcNodeIdFactory Factory
		{
			get
			{
				// The default factory is created on first use unless one was assigned earlier;
				// assigning null makes the next read create the default again.
				if (s_factory == null)
				{
					s_factory = new OpcNominalNodeIdFactory();
				}

				return s_factory;
			}
			set
			{
				s_factory = value;
			}
		}

		private OpcNodeIdFlags flags;

		private Opc.Ua.NodeId content;
		private Opc.Ua.ExpandedNodeId expandedContent;
		private Int32 hashCode;
		private OpcNamespace ownerNamespace;
		private OpcNodeIdFormat originalFormat;
		private String originalString;
		private OpcNamePath namePath;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Byte"/> value.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Byte"/> value as the identifier for the node.
		/// </param>
		[DebuggerStepThrough]
		public OpcNodeId(Byte[] value) : this(value, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Byte"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Byte"/> value as the identifier for the node.
		/// </param>
		/// <param name="namespaceIndex">
		/// An <see cref="Int32"/> value specifying the index of the encompassing namespace.
		/// </param>
		/// <remarks>
		/// Use the index <c>0</c> to specify the common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(Byte[] value, Int32 namespaceIndex) : this(new Opc.Ua.NodeId(
			value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Byte"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Byte"/> value as the identifier for the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		/// <remarks>
		/// If set to <c>null</c> the index <c>0</c> will be used, which specifies the
		/// common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(Byte[] value, OpcNamespace nodeNamespace) : this(
			new Opc.Ua.NodeId(value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Guid"/> value.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Guid"/> value as the identifier for the node.
		/// </param>
		[DebuggerStepThrough]
		public OpcNodeId(Guid value) : this(value, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Guid"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Guid"/> value as the identifier for the node.
		/// </param>
		/// <param name="namespaceIndex">
		/// An <see cref="Int32"/> value specifying the index of the encompassing namespace.
		/// </param>
		/// <remarks>
		/// Use the index <c>0</c> to specify the common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(Guid value, Int32 namespaceIndex) : this(new Opc.Ua.NodeId(
			value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Guid"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Guid"/> value as the identifier for the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		/// <remarks>
		/// If set to <c>null</c> the index <c>0</c> will be used, which specifies the
		/// common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(Guid value, OpcNamespace nodeNamespace) : this(
			new Opc.Ua.NodeId(value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Int32"/> value.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Int32"/> value as the identifier for the node.
		/// </param>
		[DebuggerStepThrough]
		public OpcNodeId(Int32 value) : this(value, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Int32"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Int32"/> value as the identifier for the node.
		/// </param>
		/// <param name="namespaceIndex">
		/// An <see cref="Int32"/> value specifying the index of the encompassing namespace.
		/// </param>
		/// <remarks>
		/// Use the index <c>0</c> to specify the common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(Int32 value, Int32 namespaceIndex) : this(new Opc.Ua.NodeId(
			(UInt32)value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="Int32"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="Int32"/> value as the identifier for the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		/// <remarks>
		/// If set to <c>null</c> the index <c>0</c> will be used, which specifies the
		/// common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(Int32 value, OpcNamespace nodeNamespace) : this(
			new Opc.Ua.NodeId((UInt32)value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="UInt32"/> value.
		/// </summary>
		/// <param name="value">
		/// A <see cref="UInt32"/> value as the identifier for the node.
		/// </param>
		[DebuggerStepThrough]
		[CLSCompliant(false)]
		public OpcNodeId(UInt32 value) : this(value, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="UInt32"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="UInt32"/> value as the identifier for the node.
		/// </param>
		/// <param name="namespaceIndex">
		/// An <see cref="Int32"/> value specifying the index of the encompassing namespace.
		/// </param>
		/// <remarks>
		/// Use the index <c>0</c> to specify the common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		[CLSCompliant(false)]
		public OpcNodeId(UInt32 value, Int32 namespaceIndex) : this(new Opc.Ua.NodeId(
			value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="UInt32"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="UInt32"/> value as the identifier for the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		/// <remarks>
		/// If set to <c>null</c> the index <c>0</c> will be used, which specifies the
		/// common namespace.
		/// </remarks>
		[CLSCompliant(false)]
		[DebuggerStepThrough]
		public OpcNodeId(UInt32 value, OpcNamespace nodeNamespace) : this(
			new Opc.Ua.NodeId(value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		[DebuggerStepThrough]
		public OpcNodeId(String value) : this(value, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value and <see cref="OpcNamePath"/> value.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		/// <param name="path">
		/// An <see cref="OpcNamePath"/> object representing the path hierarchy of the node.
		/// </param>
		/// <remarks>
		/// Use the index <c>0</c> to specify the common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(String value, OpcNamePath path) : this(value, 0, path)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value and sequence of names.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		/// <param name="pathElements">
		/// A sequence of <see cref="OpcName"/> elements representing the hierarchy level of the node.
		/// </param>
		/// <remarks>
		/// Use the index <c>0</c> to specify the common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(String value, params OpcName[] pathElements) : this(value, new OpcNamePath(pathElements))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value within the specified namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		/// <param name="namespaceIndex">
		/// An <see cref="Int32"/> value specifying the index of the encompassing namespace.
		/// </param>
		/// <remarks>
		/// Use the index <c>0</c> to specify the common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(String value, Int32 namespaceIndex) : this(new Opc.Ua.NodeId(
			value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
		{
			ApplyParseStringIdentifiersAutomatismIfEnabled();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value, namespace index and <see cref="OpcNamePath"/> value.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		/// <param name="namespaceIndex">
		/// An <see cref="Int32"/> value specifying the index of the encompassing namespace.
		/// </param>
		/// <param name="path">
		/// An <see cref="OpcNamePath"/> object representing the path hierarchy of the node.
		/// </param>
		/// <remarks>
		/// Use the index <c>0</c> to specify the common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(String value, Int32 namespaceIndex, OpcNamePath path) : this(new Opc.Ua.NodeId(
			OpcNodeId.Format(value, path), (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)), path)
		{
			ApplyParseStringIdentifiersAutomatismIfEnabled();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value, namespace index and sequence of names.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		/// <param name="namespaceIndex">
		/// An <see cref="Int32"/> value specifying the index of the encompassing namespace.
		/// </param>
		/// <param name="pathElements">
		/// A sequence of <see cref="OpcName"/> elements representing the hierarchy level of the node.
		/// </param>
		[DebuggerStepThrough]
		public OpcNodeId(String value, Int32 namespaceIndex, params OpcName[] pathElements) :
			this(value, namespaceIndex, new OpcNamePath(pathElements))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value and namespace.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		/// <remarks>
		/// If set to <c>null</c> the index <c>0</c> will be used, which specifies the
		/// common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(String value, OpcNamespace nodeNamespace) : this(
			new Opc.Ua.NodeId(value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
		{
			ApplyParseStringIdentifiersAutomatismIfEnabled();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value, namespace and <see cref="OpcNamePath"/> value.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		/// <param name="path">
		/// An <see cref="OpcNamePath"/> object representing the path hierarchy of the node.
		/// </param>
		/// <remarks>
		/// If set to <c>null</c> the index <c>0</c> will be used, which specifies the
		/// common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(String value, OpcNamespace nodeNamespace, OpcNamePath path) : this(new Opc.Ua.NodeId(
			OpcNodeId.Format(value, path), (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace, path)
		{
			ApplyParseStringIdentifiersAutomatismIfEnabled();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class with the specified
		/// <see cref="String"/> value, namespace and sequence of names.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> value as the identifier for the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		/// <param name="pathElements">
		/// A sequence of <see cref="OpcName"/> elements representing the hierarchy level of the node.
		/// </param>
		/// <remarks>
		/// If set to <c>null</c> the index <c>0</c> will be used, which specifies the
		/// common namespace.
		/// </remarks>
		[DebuggerStepThrough]
		public OpcNodeId(String value, OpcNamespace nodeNamespace, params OpcName[] pathElements) :
			this(value, nodeNamespace, new OpcNamePath(pathElements))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <param name="other">
		/// An <see cref="OpcNodeId"/> object that specifies the node.
		/// </param>
		public OpcNodeId(OpcNodeId other)
		{
			ArgumentValidator.NotArgumentNull(other, "other", false);

			content = new Opc.Ua.NodeId(other.content);
			// The copy gets its own Opc.Ua.NodeId so the Handle points to the new wrapper and not
			// to the source instance.
			content.Handle = this;

			expandedContent = other.expandedContent;
			ownerNamespace = other.ownerNamespace;
			originalFormat = other.originalFormat;
			originalString = other.originalString;
			namePath = other.namePath;
			hashCode = other.hashCode;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <param name="wrapped">
		/// An <see cref="Opc.Ua.NodeId"/> object that specifies the node.
		/// </param>
		[DebuggerStepThrough]
		internal OpcNodeId(Opc.Ua.NodeId wrapped) : this(wrapped, (OpcNamePath)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <param name="wrapped">
		/// An <see cref="Opc.Ua.NodeId"/> object that specifies the node.
		/// </param>
		/// <param name="path">
		/// An <see cref="OpcNamePath"/> object that specifies the path hierarchy.
		/// </param>
		[DebuggerStepThrough]
		internal OpcNodeId(Opc.Ua.NodeId wrapped, OpcNamePath path)
		{
			ArgumentValidator.NotArgumentNull(wrapped, "wrapped", false);

			content = wrapped;
			// The wrapped object is taken over, not copied; its Handle now points to this
			// instance, replacing any earlier wrapper.
			content.Handle = this;

			expandedContent = null;
			ownerNamespace = OpcNamespace.Get(wrapped.NamespaceIndex);
			originalFormat = OpcNodeIdFormat.Foundation;
			// Without an explicit path, the path is recovered from any text after the path
			// separator in the identifier.
			namePath = path ?? this.CreateNamePathFromValueAsString();

			// By C# precedence the addition binds first, so this is index hash XOR (identifier
			// hash + 10000) XOR path hash; for example hashes 1, 5 and 0 give 1 ^ 10005 ^ 0 =
			// 10004.
			hashCode = wrapped.NamespaceIndex.GetHashCode() ^ wrapped.GetHashCode() + 10000 ^ namePath.GetHashCode();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <param name="wrapped">
		/// An <see cref="Opc.Ua.NodeId"/> object that specifies the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		[DebuggerStepThrough]
		internal OpcNodeId(Opc.Ua.NodeId wrapped, OpcNamespace nodeNamespace) : this(wrapped)
		{
			hashCode ^= ownerNamespace.Value?.GetHashCode() ?? 0;
			ownerNamespace = nodeNamespace ?? ownerNamespace;
			// The namespace value is mixed into the hash computed by the chained constructor, so
			// the same identifier in two named namespaces hashes differently. A null namespace
			// value adds nothing.
			hashCode ^= ownerNamespace.Value?.GetHashCode() ?? 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <param name="wrapped">
		/// An <see cref="Opc.Ua.NodeId"/> object that specifies the node.
		/// </param>
		/// <param name="nodeNamespace">
		/// An <see cref="OpcNamespace"/> object that encompasses the node.
		/// </param>
		/// <param name="path">
		/// An <see cref="OpcNamePath"/> object that specifies the path hierarchy.
		/// </param>
		[DebuggerStepThrough]
		internal OpcNodeId(Opc.Ua.NodeId wrapped, OpcNamespace nodeNamespace, OpcNamePath path) :
			this(wrapped, path)
		{
			hashCode ^= ownerNamespace.Value?.GetHashCode() ?? 0;
			ownerNamespace = nodeNamespace ?? ownerNamespace;
			hashCode ^= ownerNamespace.Value?.GetHashCode() ?? 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <param name="wrapped">
		/// An <see cref="Opc.Ua.ExpandedNodeId"/> object that specifies the node.
		/// </param>
		[DebuggerStepThrough]
		internal OpcNodeId(Opc.Ua.ExpandedNodeId wrapped) : this(wrapped, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <param name="wrapped">
		/// An <see cref="Opc.Ua.ExpandedNodeId"/> object that specifies the node.
		/// </param>
		/// <param name="path">
		/// An <see cref="OpcNamePath"/> object that specifies the path hierarchy.
		/// </param>
		[DebuggerStepThrough]
		internal OpcNodeId(Opc.Ua.ExpandedNodeId wrapped, OpcNamePath path)
		{
			ArgumentValidator.NotArgumentNull(wrapped, "wrapped", false);

			expandedContent = wrapped;
			// The plain content is rebuilt from the identifier and index only; the namespace URI
			// stays in expandedContent.
			content = new Opc.Ua.NodeId(wrapped.Identifier, wrapped.NamespaceIndex);
			content.Handle = this;

			int nsindex = wrapped.NamespaceIndex;
			// Without a URI the namespace is resolved from the index alone; otherwise the URI is
			// passed to the lookup together with the index.
			if (wrapped.NamespaceUri == null)
			{
				ownerNamespace = OpcNamespace.Get(nsindex);
			}
			else
			{
				ownerNamespace = OpcNamespace.Get(nsindex, wrapped.NamespaceUri);
			}
							
			originalFormat = OpcNodeIdFormat.FoundationExpanded;

			namePath = path ?? this.CreateNamePathFromValueAsString();

			// The namespace URI of the expanded identifier is mixed in as well; a missing URI
			// contributes zero.
			hashCode = wrapped.NamespaceIndex.GetHashCode() ^ wrapped.GetHashCode() + 10000 ^ namePath.GetHashCode()
				^ (wrapped.NamespaceUri?.GetHashCode() ?? 0);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets whether the namespace the encompasses this node is absolute.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the encompassing namespace is absolute; otherwise, <c>false</c>.
		/// </returns>
		public Boolean IsAbsolute
		{
			get
			{
				return ownerNamespace.IsAbsolute;
			}
		}

		/// <summary>
		/// Gets the stack's node id that this instance wraps.
		/// </summary>
		internal Opc.Ua.NodeId Content => content;

		Opc.Ua.NodeId IOpcContainer<Opc.Ua.NodeId>.Content
		{
			get
			{
				return content;
			}
		}

		Opc.Ua.ExpandedNodeId IOpcContainer<Opc.Ua.ExpandedNodeId>.Content
		{
			get
			{
				return expandedContent;
			}
		}

		Object IOpcContainer.Content
		{
			get
			{
				return content;
			}
		}

		/// <summary>
		/// Gets whether this node is a nullified node.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this node is nullified; otherwise, <c>false</c>.
		/// </returns>
		public Boolean IsNull
		{
			get
			{
				return content.IsNullNodeId;
			}
		}

		/// <summary>
		/// Gets the <see cref="OpcNamespace"/> of the encompassing node space.
		/// </summary>
		/// <returns>
		/// An <see cref="OpcNamespace"/> object.
		/// </returns>
		public OpcNamespace Namespace
		{
			get
			{
				return ownerNamespace;
			}
		}

		/// <summary>
		/// Gets the index of the encompassing namespace.
		/// </summary>
		/// <returns>
		/// An <see cref="Int32"/> value.
		/// </returns>
		public Int32 NamespaceIndex
		{
			get
			{
				return content.NamespaceIndex;
			}
		}

		/// <summary>
		/// Gets the <see cref="Uri"/> of the encompassing namespace.
		/// </summary>
		/// <returns>
		/// An <see cref="Uri"/> object.
		/// </returns>
		public Uri NamespaceUri
		{
			get
			{
				return ownerNamespace.Uri;
			}
		}

		/// <summary>
		/// Gets the format that was used to initialize this <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <returns>
		/// An <see cref="OpcNodeIdFormat"/> value.
		/// </returns>
		public OpcNodeIdFormat OriginalFormat
		{
			get
			{
				return originalFormat;
			}
		}

		/// <summary>
		/// Gets the string that was used to initialize this <see cref="OpcNodeId"/> class.
		/// </summary>
		/// <returns>
		/// A <see cref="String"/> value.
		/// </returns>
		public String OriginalString
		{
			get
			{
				// Instances not created by parsing report an empty string rather than null.
				return originalString ?? String.Empty;
			}
		}

		/// <summary>
		/// Gets the path part of the node identifier.
		/// </summary>
		/// <returns>
		/// An <see cref="OpcNamePath"/> object.
		/// </returns>
		public OpcNamePath Path
		{
			get
			{
				return namePath;
			}
		}

		/// <summary>
		/// Gets the type of this node.
		/// </summary>
		/// <returns>
		/// A <see cref="OpcNodeIdType"/> value.
		/// </returns>
		public OpcNodeIdType Type
		{
			get
			{
				return (OpcNodeIdType)content.IdType;
			}
		}

		/// <summary>
		/// Gets the value of this node as an <see cref="Object"/> reference.
		/// </summary>
		/// <returns>
		/// An <see cref="Object"/> reference.
		/// </returns>
		public Object Value
		{
			get
			{
				return content.Identifier;
			}
		}

		/// <summary>
		/// Gets the value of this node as a <see cref="String"/> reference.
		/// </summary>
		/// <returns>
		/// An <see cref="String"/> reference.
		/// </returns>
		public String ValueAsString
		{
			get
			{
				Object value = this.Value;

				if (this.Type == OpcNodeIdType.Opaque)
				{
					// Opaque identifiers are printed as base64; all others use the invariant
					// culture so numbers do not depend on the machine's locale.
					return Convert.ToBase64String((Byte[])value);
				}

				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		#endregion

        /// <summary>
        /// Re-parses the string identifier of this instance, if the global automatism to always parse
        /// string identifiers is enabled, and takes over the parsed format, identifier and namespace.
        /// </summary>
        private void ApplyParseStringIdentifiersAutomatismIfEnabled()
        {
            // This re-parse only runs when the global automatism is on; otherwise the string
            // identifier is used exactly as given.
            if (!OpcAutomatism.AlwaysParseStringIdentifiers)
            {
                return;
            }

            OpcNodeId parsedId;
            // A string that does not parse leaves the instance as constructed.
            if (OpcNodeId.TryParse(this.ValueAsString, out parsedId))
            {
                // Takes over the hash of the parsed identifier, so two instances built from the
                // same text hash alike no matter which constructor was used; the hash is not
                // recomputed from the rewritten content below.
                hashCode = parsedId.hashCode;
                originalFormat = parsedId.originalFormat;
                originalString = parsedId.originalString;

                // If no namespace index has been defined at construction,
                //   * reset the value without the fragment / path
                //   * take over the namespace index of the parsed node
                if (content.NamespaceIndex == 0)
                {
                    if (parsedId.Type == OpcNodeIdType.String)
                    {
                        // For string identifiers the value is rebuilt without the path part, so a
                        // parsed path suffix after the path separator is not stored twice in the
                        // identifier.
                        content = new Opc.Ua.NodeId(parsedId.CreateValueAsString(), parsedId.content.NamespaceIndex);
                    }
                    else
                    {
                        content = new Opc.Ua.NodeId(parsedId.Value, parsedId.content.NamespaceIndex);
                    }

                    // As there is not deliberately defined namespace index at construction, and by using the automatism, the value has been defined, 
                    // change the namespace of the global identifier as well
                    if (content.NamespaceIndex != 0)
                    {
                        ownerNamespace = parsedId.ownerNamespace;
                    }
                    else if (!this.ownerNamespace.IsDefault)
                    {
                        // A namespace that index zero alone cannot express needs the expanded form
                        // to be printed, so the plain foundation format is upgraded.
                        if (this.originalFormat == OpcNodeIdFormat.Foundation)
                        {
                            this.originalFormat = OpcNodeIdFormat.FoundationExpanded;
                        }
                        if (content.NamespaceIndex == 0)
                        {
                            content.NamespaceIndex = (UInt16)this.ownerNamespace.Index;
                        }
                    }
                }
                else
                {
                    // The caller set a namespace index explicitly, so only the identifier value is
                    // taken from the parsed text and the caller's index wins.
                    if (parsedId.Type == OpcNodeIdType.String)
                    {
                        content = new Opc.Ua.NodeId(parsedId.CreateValueAsString(), content.NamespaceIndex);
                        content.NamespaceIndex = content.NamespaceIndex;
                    }
                    else
                    {
                        content = new Opc.Ua.NodeId(parsedId.Value, content.NamespaceIndex);
                    }


                    if (content.NamespaceIndex != 0)
                    {
                        // The owner namespace is looked up again from the kept index so that it
                        // matches the content.
                        ownerNamespace = OpcNamespace.Get(content.NamespaceIndex);
                    }
                    // Namespace still default index -> if namespace has been deliberately defined by constructor & namespace is not default, use this value
                    else if (!this.ownerNamespace.IsDefault)
                    {
                        if (this.originalFormat == OpcNodeIdFormat.Foundation)
                        {
                            this.originalFormat = OpcNodeIdFormat.FoundationExpanded;
                        }
                        if (content.NamespaceIndex == 0)
                        {
                            content.NamespaceIndex = (UInt16)this.ownerNamespace.Index;
                        }
                    }
                }

                // Reassign wrapper object back
                content.Handle = this;
            }
        }

		#region Operators

		/// <summary>
		/// Determines if one <see cref="OpcNodeId"/> instance is less than
		/// another <see cref="OpcNodeId"/> instance.
		/// </summary>
		/// <param name="left">
		/// An <see cref="OpcNodeId"/> object on the left of the inequality symbol.
		/// </param>
		/// <param name="right">
		/// An <see cref="OpcNodeId"/> object on the right of the inequality symbol.
		/// </param>
		/// <returns>
		/// <c>true</c> if the operand on the left is less than the
		/// operand on the right; otherwise, <c>false</c>.
		/// </returns>
		[DebuggerStepThrough]
		public static Boolean operator <(OpcNodeId left, OpcNodeId right)
		{
			// A null operand on either side makes every ordering operator false, so for null both
			// a < b and a >= b are false.
			return null != left && null != right && left.CompareTo(right) < 0;
		}

		/// <summary>
		/// Determines if one <see cref="OpcNodeId"/> instance is less than or equal to
		/// another <see cref="OpcNodeId"/> instance.
		/// </summary>
		/// <param name="left">
		/// An <see cref="OpcNodeId"/> object on the left of the inequality symbol.
		/// </param>
		/// <param name="right">
		/// An <see cref="OpcNodeId"/> object on the right of the inequality symbol.
		/// </param>
		/// <returns>
		/// <c>true</c> if the operand on the left is less than or equal to the
		/// operand on the right; otherwise, <c>false</c>.
		/// </returns>
		[DebuggerStepThrough]
		public static Boolean operator <=(OpcNodeId left, OpcNodeId right)
		{
			return null != left && null != right && left.CompareTo(right) <= 0;
		}

		/// <summary>
		/// Determines if a <see cref="OpcNodeId"/> instance is not equal to another
		/// <see cref="OpcNodeId"/> instance.
		/// </summary>
		/// <param name="left">
		/// An <see cref="OpcNodeId"/> object on the left of the inequality symbol.
		/// </param>
		/// <param name="right">
		/// An <see cref="OpcNodeId"/> object on the right of the inequality symbol.
		/// </param>
		/// <returns>
		/// <c>true</c> if the operand on the left is not equal to the operand on
		/// the right; otherwise, <c>false</c>.
		/// </returns>
		[DebuggerStepThrough]
		public static Boolean operator !=(OpcNodeId left, OpcNodeId right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Determines if a <see cref="OpcNodeId"/> instance equals to another
		/// <see cref="OpcNodeId"/> instance.
		/// </summary>
		/// <param name="left">
		/// An <see cref="OpcNodeId"/> object on the left of the equality symbol.
		/// </param>
		/// <param name="right">
		/// An <see cref="OpcNodeId"/> object on the right of the equality symbol.
		/// </param>
		/// <returns>
		/// <c>true</c> if the operand on the left is equal to the operand on
		/// the right; otherwise, <c>false</c>.
		/// </returns>
		[DebuggerStepThrough]
		public static Boolean operator ==(OpcNodeId left, OpcNodeId right)
		{
			// Casting to object avoids calling this operator again recursively.
			if (null == (object)left)
			{
				return null == (object)right;
			}

			return left.Equals(right);
		}

		/// <summary>
		/// Determines if one <see cref="OpcNodeId"/> instance is greater than
		/// another <see cref="OpcNodeId"/> instance.
		/// </summary>
		/// <param name="left">
		/// An <see cref="OpcNodeId"/> object on the left of the inequality symbol.
		/// </param>
		/// <param name="right">
		/// An <see cref="OpcNodeId"/> object on the right of the inequality symbol.
		/// </param>
		/// <returns>
		/// <c>true</c> if the operand on the left is greater than the
		/// operand on the right; otherwise, <c>false</c>.
		/// </returns>
		[DebuggerStepThrough]
		public static Boolean operator >(OpcNodeId left, OpcNodeId right)
		{
			// Swapping the operands reuses the less-than rules, including false for any null
			// operand.
			return right < left;
		}

		/// <summary>
		/// Determines if one <see cref="OpcNodeId"/> instance is greater than or equal to
		/// another <see cref="OpcNodeId"/> instance.
		/// </summary>
		/// <param name="left">
		/// An <see cref="OpcNodeId"/> object on the left of the inequality symbol.
		/// </param>
		/// <param name="right">
		/// An <see cref="OpcNodeId"/> object on the right of the inequality symbol.
		/// </param>
		/// <returns>
		/// <c>true</c> if the operand on the left is greater than or equal to the
		/// operand on the right; otherwise, <c>false</c>.
		/// </returns>
		[DebuggerStepThrough]
		public static Boolean operator >=(OpcNodeId left, OpcNodeId right)
		{
			return right <= left;
		}

		/// <summary>
		/// Converts <see cref="String"/> value to a <see cref="OpcNodeId"/> object.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> specifying the node identifier.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		[DebuggerStepThrough]
		public static implicit operator OpcNodeId(String value)
		{
			if (null == value)
			{
				return null;
			}

			return OpcNodeId.Parse(value);
		}

		/// <summary>
		/// Converts <see cref="Int32"/> value to a <see cref="OpcNodeId"/> object.
		/// </summary>
		/// <param name="value">
		/// An <see cref="Int32"/> specifying the node identifier.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		[DebuggerStepThrough]
		public static implicit operator OpcNodeId(Int32 value)
		{
			return new OpcNodeId(value);
		}

		/// <summary>
		/// Converts <see cref="Opc.Ua.NodeId"/> object to a <see cref="OpcNodeId"/> object.
		/// </summary>
		/// <param name="value">
		/// An <see cref="Opc.Ua.NodeId"/> object specifying the node.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		[DebuggerStepThrough]
		[CLSCompliant(false)]
		public static implicit operator OpcNodeId(Opc.Ua.NodeId value)
		{
			if (value == null)
			{
				return null;
			}

			// An Opc.Ua.NodeId created by this class carries its wrapper in Handle, so converting
			// it back returns the same instance instead of a new one and keeps its path, format
			// and original string.
			var optional = value.Handle as OpcNodeId;
			if ((object)optional != null)
			{
				return optional;
			}
			// A foreign Opc.Ua.NodeId gets a new wrapper, which also claims the Handle of that
			// object.
			return new OpcNodeId(value);
		}

		/// <summary>
		/// Converts <see cref="Opc.Ua.ExpandedNodeId"/> object to a <see cref="OpcNodeId"/> object.
		/// </summary>
		/// <param name="value">
		/// An <see cref="Opc.Ua.ExpandedNodeId"/> object specifying the node.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		[CLSCompliant(false)]
		[DebuggerStepThrough]
		public static implicit operator OpcNodeId(Opc.Ua.ExpandedNodeId value)
		{
			if (value == null)
			{
				return null;
			}
			return new OpcNodeId(value);
		}

		/// <summary>
		/// Gets the <see cref="Opc.Ua.NodeId"/> encapsulate in the <see cref="OpcNodeId" />
		/// object if specified.
		/// </summary>
		/// <param name="value">
		/// A <see cref="OpcNodeId"/> object.
		/// </param>
		/// <returns>
		/// A <see cref="Opc.Ua.NodeId"/> object if <paramref name="value"/>
		/// is not <c>null</c>; otherwise, <c>null</c>.
		/// </returns>
		[DebuggerStepThrough]
		[CLSCompliant(false)]
		public static explicit operator Opc.Ua.NodeId(OpcNodeId value)
		{
			if (null == value)
			{
				return null;
			}

			// The wrapped object itself is returned, so changes to it affect this instance too.
			return value.content;
		}

		/// <summary>
		/// Gets the <see cref="Opc.Ua.ExpandedNodeId"/> encapsulate in the <see cref="OpcNodeId" />
		/// object if specified.
		/// </summary>
		/// <param name="value">
		/// A <see cref="OpcNodeId"/> object.
		/// </param>
		/// <returns>
		/// A <see cref="Opc.Ua.ExpandedNodeId"/> object if <paramref name="value"/>
		/// is not <c>null</c>; otherwise, <c>null</c>.
		/// </returns>
		[DebuggerStepThrough]
		[CLSCompliant(false)]
		public static explicit operator Opc.Ua.ExpandedNodeId(OpcNodeId value)
		{
			if (null == value)
			{
				return null;
			}
			// The stored expanded identifier is preferred; otherwise one is built from the content
			// and the namespace value.
			return value.expandedContent ?? value.GetExpandedNodeId();
		}

		#endregion

		#region Methods

		public static Boolean Equals(OpcNodeId first, OpcNodeId second)
		{
			return OpcNodeId.Equals(first, second, OpcNodeIdComparison.Default);
		}

		/// <summary>
		/// Determines whether two <see cref="OpcNodeId"/> instances based on comparison rule.
		/// </summary>
		/// <param name="first">
		/// A <see cref="OpcNodeId"/> object to compare.
		/// </param>
		/// <param name="second">
		/// A <see cref="OpcNodeId"/> object to compare.
		/// </param>
		/// <param name="comparisonType">
		/// One of the <see cref="OpcNodeIdComparison"/> values.
		/// </param>
		/// <returns>
		/// <c>true</c> if the instance equals the second instance; otherwise,
		/// <c>false</c>.
		/// </returns>
		public static Boolean Equals(OpcNodeId first, OpcNodeId second, OpcNodeIdComparison comparisonType)
		{
			if (null == (object)first && null == (object)second)
			{
				return true;
			}

			if (null == (object)first || null == (object)second)
			{
				return false;
			}

			return first.Equals(second, comparisonType);
		}

		/// <summary>
		/// Determines whether an identifier of a <see cref="OpcNodeId"/> object is
		/// <c>null</c> or <see cref="String.Empty"/>.
		/// </summary>
		/// <param name="identifier">
		/// A <see cref="OpcNodeId"/> object.
		/// </param>
		/// <returns>
		/// <c>true</c> if the identifier of the specifies node is <c>null</c> or
		/// <see cref="String.Empty"/>; otherwise, <c>false</c>.
		/// </returns>
		public static Boolean IsNullOrEmpty(OpcNodeId identifier)
		{
			if (null == (object)identifier)
			{
				return true;
			}

			Object value = identifier.Value;
			if (null == value)
			{
				return true;
			}

			String text = value as String;
			if (null != text && String.IsNullOrEmpty(text))
			{
				return true;
			}

			// Zero counts as empty for numeric identifiers, as do an empty GUID, an empty string
			// and an empty byte array.
			if (value is UInt32)
			{
				UInt32 number = (UInt32)value;
				if (0 == number)
				{
					return true;
				}
			}

			if (value is Guid)
			{
				Guid guid = (Guid)value;
				if (guid.Equals(Guid.Empty))
				{
					return true;
				}
			}

			Byte[] buffer = value as Byte[];
			if (null != buffer && 0 == buffer.Length)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Creates a <see cref="OpcNodeId"/> object that decapsulate the specifies
		/// <see cref="OpcName"/> object.
		/// </summary>
		/// <param name="name">
		/// An <see cref="OpcName"/> object to identify the node.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		public static OpcNodeId Of(OpcName name)
		{
			ArgumentValidator.NotArgumentNull(name, "name", false);

			if (name.IsNull)
			{
				throw new ArgumentException("The name object is invalid");
			}
			// The name's namespace is passed on, so a null namespace falls back to index zero.
			return new OpcNodeId(name.Value, name.Namespace);
		}

		/// <summary>
		/// Creates a <see cref="OpcNodeId"/> object that decapsulate the specifies
		/// <see cref="OpcName"/> object.
		/// </summary>
		/// <param name="name">
		/// An <see cref="OpcName"/> object to identify the node.
		/// </param>
		/// <param name="parentNodeId">
		/// An <see cref="OpcNodeId"/> object that identifies the parent node. This lets
		/// the node be organized in a hierarchical address space.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		public static OpcNodeId Of(OpcName name, OpcNodeId parentNodeId)
		{
			return OpcNodeId.Of(name, parentNodeId, OpcNodeId.DefaultSeparator);
		}

		/// <summary>
		/// Creates a <see cref="OpcNodeId"/> object that decapsulate the specifies
		/// <see cref="OpcName"/> object.
		/// </summary>
		/// <param name="name">
		/// An <see cref="OpcName"/> object to identify the node.
		/// </param>
		/// <param name="parentNodeId">
		/// An <see cref="OpcNodeId"/> object that identifies the parent node. This lets
		/// the node be organized in a hierarchical address space.
		/// </param>
		/// <param name="separator">
		/// A <see cref="Char"/> to use as a separator between two level.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		public static OpcNodeId Of(OpcName name, OpcNodeId parentNodeId, Char separator)
		{
			ArgumentValidator.NotArgumentNull(name, "name", false);
			ArgumentValidator.NotArgumentNull(parentNodeId, "parentNodeId", false);

			if (parentNodeId.IsNull)
			{
				throw new ArgumentException("The parent node object is invalid");
			}

			if (name.IsNull)
			{
				throw new ArgumentException("The name object is invalid");
			}

			String value = name.Value;
			String parentValue = parentNodeId.CreateValueAsString();

			OpcNamespace ns = name.Namespace;
			// A name in the default namespace inherits the parent namespace.
			if (ns.IsDefault)
			{
				ns = parentNodeId.ownerNamespace;
			}

			OpcNamePath path = parentNodeId.namePath;
			if (path.IsEmpty)
			{
				// With no parent path, the child name is joined to the parent value as plain text,
				// for example "Plant" and "Pump" with the default separator give "Plant/Pump".
				value = parentValue + separator.ToString() + value;
			}
			else
			{
				// With a parent path, the name is appended to that path instead and the parent
				// value is kept without its path part.
				name = ns.GetName(value);

				path = OpcNamePath.Combine(path, (OpcNamePath)name);
				value = parentValue;
			}

			return new OpcNodeId(value, ns, path);
		}

		/// <summary>
		/// Converts the specified string to a <see cref="OpcNodeId" /> object.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> object specifying the node identifier.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		/// <exception cref="FormatException">
		/// <paramref name="value"/> is no valid format.
		/// </exception>
		[DebuggerStepThrough]
		public static OpcNodeId Parse(String value)
		{
			OpcNodeId result;
			if (!OpcNodeId.TryParse(value, out result))
			{
				throw new FormatException("The string is not valid format");
			}
			return result;
		}

		/// <summary>
		/// Converts the specified string to a <see cref="OpcNodeId" /> object.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String" /> value specifying the node identifier.
		/// </param>
		/// <param name="nodeId">
		/// A <see cref="OpcNodeId"/> object.
		/// </param>
		/// <returns>
		/// <c>true</c> if the convertion was successfull; otherwise, <c>false</c>.
		/// </returns>
		public static Boolean TryParse(String value, out OpcNodeId nodeId)
		{
			nodeId = null;

			Uri uri;
			// Parsing tries the URI form first, then the compound "index:value" form, then the
			// stack's own notation; the first that yields an instance wins.
			if (Uri.TryCreate(value, UriKind.Absolute, out uri))
			{
				nodeId = ParseFormatUri(uri);
			}

			// An empty or null string skips the compound form and goes straight to the stack
			// parser.
			if (nodeId == null && !String.IsNullOrEmpty(value))
			{
				nodeId = ParseFormatCompound(value);
			}

			if (nodeId == null)
			{
				nodeId = ParseFormatFoundation(value);
			}

			if (nodeId != null)
			{
				// The raw input is kept so OriginalString can return exactly what was parsed.
				nodeId.originalString = value;
			}

			return nodeId != null;
		}

		/// <summary>
		/// Returns an instance of the <see cref="Uri"/> class that represents the path of
		/// the specifies <see cref="OpcNodeId"/> object.
		/// </summary>
		/// <param name="nodeId">
		/// A <see cref="OpcNodeId"/> object that represents a node identifier.
		/// </param>
		/// <returns>
		/// A <see cref="Uri"/> object.
		/// </returns>
		public static Uri UriIdentifier(OpcNodeId nodeId)
		{
			ArgumentValidator.NotArgumentNull(nodeId, "nodeId", false);

			if (nodeId.IsNull)
			{
				return null;
			}

			if (nodeId.Type != OpcNodeIdType.String)
			{
				return null;
			}

			String value = nodeId.Value as String;
			if (null != value && Uri.TryCreate(value, UriKind.Absolute, out Uri uri))
			{
				return uri;
			}

			return null;
		}
		
		#endregion
		
		#region Helper methods

		/// <summary>
		/// Converts the specified string to a <see cref="OpcNodeId" /> object.
		/// </summary>
		/// <param name="value">
		/// A <see cref="String"/> object specifying the node identifier.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		/// <exception cref="FormatException">
		/// <paramref name="value"/> is no valid format.
		/// </exception>
		internal static OpcNodeId FromText(String value)
		{
			// With the automatism on, the string constructor already parses the text, and strings
			// that do not parse are kept as plain values instead of throwing.
			if (OpcAutomatism.AlwaysParseStringIdentifiers)
			{
				return new OpcNodeId(value);
			}
			return OpcNodeId.Parse(value);
		}

		internal Boolean IsFlagOneSet()
		{
			return (flags & OpcNodeIdFlags.FlagOne) == OpcNodeIdFlags.FlagOne;
		}

		internal Boolean IsFlagTwoSet()
		{
			return (flags & OpcNodeIdFlags.FlagTwo) == OpcNodeIdFlags.FlagTwo;
		}

		internal OpcNodeId SetFlagOne()
		{
			flags |= OpcNodeIdFlags.FlagOne;
			return this;
		}

		internal OpcNodeId SetFlagTwo()
		{
			flags |= OpcNodeIdFlags.FlagTwo;
			return this;
		}

		/// <summary>
		/// Compares the current instance with another object of the same type and returns
		/// an integer that indicates whether the current instance precedes, follows, or
		/// occurs in the same position in the sort order as the other object.
		/// </summary>
		/// <param name="other">
		/// An <see cref="Object"/> to compare with this instance.
		/// </param>
		/// <returns>
		/// A signed integer that indicates the relative values of the two string, being compared.
		/// </returns>
		public Int32 CompareTo(Object other)
		{
			return CompareTo(other as OpcNodeId);
		}

		/// <summary>
		/// Compares the current instance with another object of the same type and returns
		/// an integer that indicates whether the current instance precedes, follows, or
		/// occurs in the same position in the sort order as the other object.
		/// </summary>
		/// <param name="other">
		/// An <see cref="Object"/> to compare with this instance.
		/// </param>
		/// <returns>
		/// A signed integer that indicates the relative values of the two string, being compared.
		/// </returns>
		public Int32 CompareTo(OpcNodeId other)
		{
			if (null == other)
			{
				// Any instance sorts after null, which also makes CompareTo(Object) return 1 for
				// objects of other types.
				return 1;
			}

			int result;

			// Ordering compares in stages: runtime type code of the identifier, then id type, then
			// the value itself, then raw bytes, then namespace index, and last the namespace
			// value.
			System.Type left = this.content.Identifier.GetType();
			System.Type right = other.content.Identifier.GetType();

			TypeCode leftCode = System.Type.GetTypeCode(left);
			TypeCode rightCode = System.Type.GetTypeCode(right);

			if (leftCode != rightCode)
			{
				// Identifiers of different runtime types never compare equal; the type code alone
				// decides their order.
				return (leftCode > rightCode) ? 1 : -1;
			}

			Opc.Ua.IdType lvalue = this.content.IdType;
			Opc.Ua.IdType rvalue = other.content.IdType;

			if (lvalue != rvalue)
			{
				return (lvalue > rvalue) ? 1 : -1;
			}

			IComparable leftComparable = (this.content.Identifier as IComparable);
			IComparable rightComparable = (other.content.Identifier as IComparable);

			if (leftComparable != null && rightComparable != null)
			{
				result = 0;
				// Strings compare case sensitively under the current culture here, unlike the
				// ordinal comparison used for namespace values in the equality with comparison
				// rule.
				if (leftComparable is String leftString && rightComparable is String rightString)
				{
					result = String.Compare(leftString, rightString, false);
				}
				else
				{
					result = leftComparable.CompareTo(rightComparable);
				}

				if (result != 0)
				{
					return result;
				}
			}

			// Byte arrays are not IComparable, so opaque identifiers are ordered lexicographically
			// by their bytes here; a shorter prefix sorts first.
			var leftBytes = this.content.Identifier as Byte[];
			var rightBytes = other.content.Identifier as Byte[];
			if (leftBytes != null && rightBytes != null)
			{
				var seq = new ReadOnlySpan<byte>(leftBytes).SequenceCompareTo(new ReadOnlySpan<byte>(rightBytes));
				if (seq != 0)
					return seq;
			}

			if (this.content.NamespaceIndex != other.content.NamespaceIndex)
			{
				return (this.content.NamespaceIndex > other.content.NamespaceIndex) ? 1 : -1;
			}

			// With equal identifier and index, the namespace value decides; a null value sorts
			// before any text.
			return String.Compare(this.ownerNamespace.Value, other.ownerNamespace.Value, false);
		}

		/// <summary>
		/// Determines whether this instance and another specified <see cref="Object"/> object
		/// have the same values.
		/// </summary>
		/// <param name="other">
		/// An <see cref="Object"/> object to compares with this instance.
		/// </param>
		/// <returns>
		/// <c>true</c> if the value of the <paramref name="other"/> parameter is the same
		/// as the value of this instance; otherwise, <c>false</c>.
		/// </returns>
		public override Boolean Equals(Object other)
		{
			return Equals(other as OpcNodeId);
		}

		/// <summary>
		/// Determines whether this instance and another specified <see cref="OpcNodeId"/> object
		/// have the same values.
		/// </summary>
		/// <param name="other">
		/// An <see cref="OpcNodeId"/> object to compares with this instance.
		/// </param>
		/// <returns>
		/// <c>true</c> if the value of the <paramref name="other"/> parameter is the same
		/// as the value of this instance; otherwise, <c>false</c>.
		/// </returns>
		public Boolean Equals(OpcNodeId other)
		{
			// Equality is defined through ordering, so it also includes the namespace value, and
			// two equal instances must also give equal hash codes for use as dictionary keys.
			return CompareTo(other) == 0;
		}

		/// <summary>
		/// Determines whether this instance and another specified <see cref="OpcNodeId"/> object
		/// have the same values based on comparison rule.
		/// </summary>
		/// <param name="other">
		/// A <see cref="OpcNodeId"/> object to compare.
		/// </param>
		/// <param name="comparisonType">
		/// One of the <see cref="OpcNodeIdComparison"/> values.
		/// </param>
		/// <returns>
		/// <c>true</c> if the instance equals the second instance; otherwise,
		/// <c>false</c>.
		/// </returns>
		public Boolean Equals(OpcNodeId other, OpcNodeIdComparison comparisonType)
		{
			// Only the four IgnoreCase variants compare string identifiers and namespace values
			// without regard to case.
			Boolean ignoreCase = comparisonType == OpcNodeIdComparison.IgnoreCase
				|| comparisonType == OpcNodeIdComparison.IgnoreNamespaceIgnoreCase
				|| comparisonType == OpcNodeIdComparison.IgnoreNamespaceIndexIgnoreCase
				|| comparisonType == OpcNodeIdComparison.IgnoreNamespaceUriIgnoreCase;

			if (null == other)
			{
				return false;
			}

			System.Type left = this.content.Identifier.GetType();
			System.Type right = other.content.Identifier.GetType();

			TypeCode leftCode = System.Type.GetTypeCode(left);
			TypeCode rightCode = System.Type.GetTypeCode(right);

			if (leftCode != rightCode)
			{
				// Unlike CompareTo, only equality is needed here, so differing types end the check
				// at once.
				return false;
			}

			Opc.Ua.IdType lvalue = this.content.IdType;
			Opc.Ua.IdType rvalue = other.content.IdType;

			if (lvalue != rvalue)
			{
				return false;
			}

			IComparable leftComparable = (this.content.Identifier as IComparable);
			IComparable rightComparable = (other.content.Identifier as IComparable);

			if (leftComparable != null && rightComparable != null)
			{
				int result = 0;
				if (leftComparable is String leftString && rightComparable is String rightString)
				{
					result = String.Compare(leftString, rightString, ignoreCase);
				}
				else
				{
					result = leftComparable.CompareTo(rightComparable);
				}

				if (result != 0)
				{
					return false;
				}
			}

			var leftBytes = this.content.Identifier as Byte[];
			var rightBytes = other.content.Identifier as Byte[];
			if (leftBytes != null && rightBytes != null)
			{
				var seq = new ReadOnlySpan<byte>(leftBytes).SequenceCompareTo(new ReadOnlySpan<byte>(rightBytes));
				if (seq != 0)
					return false;
			}

			// IgnoreNamespace skips both the index and the value check; IgnoreNamespaceIndex only
			// skips the index, IgnoreNamespaceUri only skips the value.
			if (comparisonType != OpcNodeIdComparison.IgnoreNamespace && comparisonType != OpcNodeIdComparison.IgnoreNamespaceIgnoreCase)
			{
				if (comparisonType != OpcNodeIdComparison.IgnoreNamespaceIndex && comparisonType != OpcNodeIdComparison.IgnoreNamespaceIndexIgnoreCase)
				{
					if (this.content.NamespaceIndex != other.content.NamespaceIndex)
					{
						return false;
					}
				}

				if (comparisonType != OpcNodeIdComparison.IgnoreNamespaceUri && comparisonType != OpcNodeIdComparison.IgnoreNamespaceUriIgnoreCase)
				{
					// The namespace value check is the last decisive step, so its outcome is the
					// result.
					return String.Equals(this.ownerNamespace.Value, other.ownerNamespace.Value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
				}
			}

			return true;
		}

		/// <summary>
		/// Creates a copy of this instance without the path part of its identifier.
		/// </summary>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		public OpcNodeId ExcludePath()
		{
			// The path text is stripped from the value and the new instance gets no path, while
			// the format and original string of this instance are kept.
			return new OpcNodeId(this.CreateValueAsString(), this.ownerNamespace)
			{
				originalFormat = this.originalFormat,
				originalString = this.originalString
			};
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>
		/// An <see cref="Int32"/> object containing the hash code.
		/// </returns>
		public override Int32 GetHashCode()
		{
			return this.hashCode;
		}

		/// <summary>
		/// Adjusts the namespace of the <see cref="OpcNodeId" />.
		/// </summary>
		/// <param name="resolver">
		/// A <see cref="IOpcNamespaceResolver" /> that adjusts the namespace
		/// of the encompassing node.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId" /> object.
		/// </returns>
		public OpcNodeId Resolve(IOpcNamespaceResolver resolver)
		{
			ArgumentValidator.NotArgumentNull(resolver, "resolver", false);

			// A resolver returning null leaves the namespace unchanged.
			OpcNamespace nodeNamespace = resolver.Resolve(ownerNamespace) ?? ownerNamespace;
			// The identifier value is kept and only the namespace index is replaced; the path is
			// recomputed from the value text by the constructor.
			return new OpcNodeId(new Opc.Ua.NodeId(content.Identifier, (UInt16)nodeNamespace.Index), nodeNamespace)
			{
				originalFormat = this.originalFormat,
				originalString = this.originalString
			};
		}

		/// <summary>
		/// Converts the value of this instance to its equivalent string representation.
		/// </summary>
		/// <returns>
		/// A <see cref="String"/> containing the string representation.
		/// </returns>
		public override String ToString()
		{
			return ToString(originalFormat);
		}

		/// <summary>
		/// Converts the value of this instance to its equivalent string representation.
		/// </summary>
		/// <param name="format">
		/// One of the <see cref="OpcNodeIdFormat"/> values.
		/// </param>
		/// <returns>
		/// A <see cref="String"/> containing the string representation.
		/// </returns>
		public String ToString(OpcNodeIdFormat format)
		{
			if (format == OpcNodeIdFormat.Foundation)
			{
				return this.CreateFoundationFormatString(false);
			}
			if (format == OpcNodeIdFormat.FoundationExpanded)
			{
				return this.CreateFoundationFormatString(true);
			}
			if (format == OpcNodeIdFormat.Advanced)
			{
				return this.CreateAdvancedFormatString(false);
			}
			if (format == OpcNodeIdFormat.AdvancedExplicit)
			{
				return this.CreateAdvancedFormatString(true);
			}
			if (format == OpcNodeIdFormat.Compound)
			{
				return this.CreateCompoundFormatString(false);
			}
			if (format == OpcNodeIdFormat.CompoundExplicit)
			{
				return this.CreateCompoundFormatString(true);
			}
			// An unknown format falls back to the type name from object.ToString.
			return base.ToString();
		}

		/// <summary>
		/// Combines the specifies <see cref="OpcNamePath"/> object to the path of
		/// this instance.
		/// </summary>
		/// <param name="path">
		/// An <see cref="OpcNamePath"/> to combine.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		public OpcNodeId WithPath(OpcNamePath path)
		{
			// The value is stripped of the current path first, then the combined path is appended
			// again by the constructor.
			return new OpcNodeId(this.CreateValueAsString(), this.ownerNamespace, OpcNamePath.Combine(this.namePath, path))
			{
				originalFormat = this.originalFormat,
				originalString = this.originalString
			};
		}

		/// <summary>
		/// Combines the specifies sequence of names to the path of
		/// this instance.
		/// </summary>
		/// <param name="pathElements">
		/// A sequence of <see cref="OpcName"/> elements representing the hierarchy
		/// level of the node.
		/// </param>
		/// <returns>
		/// A <see cref="OpcNodeId"/> object.
		/// </returns>
		public OpcNodeId WithPath(params OpcName[] pathElements)
		{
			return WithPath(new OpcNamePath(pathElements));
		}

		#endregion

		#region 4 formats

		private static OpcNodeId ParseFormatUri(Uri value)
		{
			OpcNodeId nodeId = null;
			OpcNamespace nodeNamespace = OpcNamespace.Get(value);
			if (nodeNamespace is OpcNamespace)
			{
				// Query and fragment are joined so both printed forms can be read back: a path
				// puts the value in the query, no path puts it in the fragment (without its '#').
				if (ParseFormatAdvancedOrAdvancedExplicit(Uri.UnescapeDataString(value.Query.Length > 0 ? value.Query.TrimStart('?') + value.Fragment : value.Fragment.TrimStart('#')), nodeNamespace, out nodeId, out bool explicited))
				{
					if (nodeId is OpcNodeId)
					{
						if (explicited)
						{
							nodeId.originalFormat = OpcNodeIdFormat.AdvancedExplicit;
						}
						else
						{
							nodeId.originalFormat = OpcNodeIdFormat.Advanced;
						}
					}
				}
			}

			return nodeId;
		}

		private static OpcNodeId ParseFormatCompound(String value)
		{
			OpcNodeId nodeId = null;

			Int32 colon = value.IndexOf(':');
			// Only text before the first colon that fits an unsigned 16-bit number counts as an
			// index; for "2:s=Pump" the index is 2 and "s=Pump" is parsed further.
			if (colon != -1 && UInt16.TryParse(value.Substring(0, colon), out UInt16 index))
			{
				value = value.Substring(colon + 1);

				OpcNamespace nodeNamespace = OpcNamespace.Get(index);
				if (nodeNamespace is OpcNamespace)
				{
					if (ParseFormatAdvancedOrAdvancedExplicit(value, nodeNamespace, out nodeId, out bool explicited))
					{
						if (nodeId is OpcNodeId)
						{
							if (explicited)
							{
								nodeId.originalFormat = OpcNodeIdFormat.CompoundExplicit;
							}
							else
							{
								nodeId.originalFormat = OpcNodeIdFormat.Compound;
							}
						}
					}
				}
			}

			return nodeId;
		}

		private static OpcNodeId ParseFormatFoundation(String value)
		{
			OpcNodeId nodeId;

			// The expanded parser is tried first; the plain parser only runs when it produced
			// nothing.
			if (!TryParseFormatFoundationExpanded(value, out nodeId))
			{
				TryParseFormatFoundationBinary(value, out nodeId);
			}

			return nodeId;
		}

		private static Boolean TryParseFormatFoundationExpanded(String value, out OpcNodeId nodeId)
		{
			nodeId = null;
			try
			{
				var expandedNode = Opc.Ua.ExpandedNodeId.Parse(value);
				// Without a namespace URI the result is the plain identifier with foundation
				// format, so no expanded content is stored.
				if (String.IsNullOrEmpty(expandedNode.NamespaceUri))
				{
					if (null != expandedNode.InnerNodeId)
					{
						nodeId = new OpcNodeId(expandedNode.InnerNodeId)
						{
							originalFormat = OpcNodeIdFormat.Foundation
						};
					}
				}
				else
				{
					nodeId = new OpcNodeId(expandedNode)
					{
						originalFormat = OpcNodeIdFormat.FoundationExpanded
					};
				}
			}
			catch (Opc.Ua.ServiceResultException e)
			{
				// Only this one status code means the text could not be parsed and yields false;
				// every other service error is passed on to the caller.
				if (e.StatusCode != Opc.Ua.StatusCodes.BadNodeIdInvalid)
				{
					throw;
				}
			}

			return nodeId != null;
		}

		private static Boolean TryParseFormatFoundationBinary(String value, out OpcNodeId nodeId)
		{
			nodeId = null;
			try
			{
				nodeId = new OpcNodeId(Opc.Ua.NodeId.Parse(value))
				{
					originalFormat = OpcNodeIdFormat.Foundation
				};
			}
			catch (Opc.Ua.ServiceResultException e)
			{
				// Same rule as the expanded parser: only this status is swallowed, others
				// propagate.
				if (e.StatusCode != Opc.Ua.StatusCodes.BadNodeIdInvalid)
				{
					throw;
				}
			}

			return nodeId != null;
		}

		#endregion

		#region Methods

		private static String Format(String value, OpcNamePath path)
		{
			if (path == null || path.IsEmpty)
			{
				// Without a path the value is used unchanged; otherwise it gets the path separator
				// and the path, for example "Pump" and "A/B" give "Pump#A/B".
				return value;
			}

			return String.Format("{0}{1}{2}",
				value,
				OpcNodeId.DefaultSeparatorOfPath,
				path);
		}

		private static Boolean ParseFormatAdvancedOrAdvancedExplicit(
			String value,
			OpcNamespace nodeNamespace,
			out OpcNodeId nodeId,
			out Boolean explicited)
		{
			nodeId = null;

			// Every typed prefix counts as explicit; only a string without "s=" is reported as not
			// explicit.
			explicited = true;
			if (value.StartsWith("i="))
			{
				value = value.Substring(2);

				// Numeric text that is not a valid unsigned 32-bit number leaves nodeId null, so
				// the method reports failure.
				if (UInt32.TryParse(value, out UInt32 identifier))
				{
					nodeId = new OpcNodeId(identifier, nodeNamespace);
				}
			}
			else if (value.StartsWith("g="))
			{
				value = value.Substring(2);

				if (Guid.TryParse(value, out Guid identifier))
				{
					nodeId = new OpcNodeId(identifier, nodeNamespace);
				}
			}
			else if (value.StartsWith("b="))
			{
				value = value.Substring(2);

				// Invalid base64 text leaves nodeId null, so the method reports failure.
				try
				{
					Byte[] buffer = Convert.FromBase64String(value);

					nodeId = new OpcNodeId(buffer, nodeNamespace);
				}
				catch (FormatException)
				{
				}
			}
			else
			{
				if (value.StartsWith("s="))
				{
					value = value.Substring(2);
				}
				else
				{
					explicited = false;
				}

				Int32 separator = value.IndexOf(OpcNodeId.DefaultSeparatorOfPath);
				if (-1 == separator)
				{
					nodeId = new OpcNodeId(value, nodeNamespace);
				}
				else if (0 == separator)
				{
					value = value.Substring(separator + 1);
					nodeId = new OpcNodeId(value, nodeNamespace);
				}
				else
				{
					String path = value.Substring(separator + 1);
					value = value.Substring(0, separator);

					// A path part that does not parse makes the whole string fail, rather than
					// being kept as part of the value.
					if (OpcNamePath.TryParse(path, out OpcNamePath hierarchy))
					{
						nodeId = new OpcNodeId(value, nodeNamespace, hierarchy);
					}
				}
			}

			return nodeId != null;
		}

		private OpcNamePath CreateNamePathFromValueAsString()
		{
			OpcNamePath path = OpcNamePath.Empty;

			String value = this.ValueAsString;
			Int32 separator = value.IndexOf(OpcNodeId.DefaultSeparatorOfPath);
			if (separator != -1)
			{
				// A path suffix that fails to parse leaves path as set by TryParse; the identifier
				// text itself is not changed.
				OpcNamePath.TryParse(value.Substring(separator + 1), out path);
			}

			return path;
		}

		private String CreateValueAsString()
		{
			String text = this.ValueAsString;
			if (null != this.namePath && !this.namePath.IsEmpty)
			{
				String postfix = this.namePath.ToString();
				// The path is removed only when the value really ends with it; the extra one
				// accounts for the separator, so "Pump#A/B" with path "A/B" gives "Pump".
				if (text.EndsWith(postfix))
				{
					Int32 length = 1 + postfix.Length;
					text = text.Substring(0, text.Length - length);
				}
			}
			return text;
		}

		private String CreateAdvancedFormatString(Boolean explicited)
		{
			var builder = new UriBuilder(this.ownerNamespace.ToString());
			if (this.NamespaceIndex == 0)
			{
				// With index zero the port is removed from the URI, so the printed form does not
				// carry a port.
				builder.Port = -1;
			}

			Object value = this.Value;

			OpcNodeIdType type = this.Type;
			String prefix = String.Empty;
			if (OpcNodeIdType.String == type)
			{
				if (explicited)
				{
					prefix = "s=";
				}
			}
			else if (OpcNodeIdType.Numeric == type)
			{
				prefix = "i=";
			}
			else if (OpcNodeIdType.Guid == type)
			{
				prefix = "g=";
			}
			else if (OpcNodeIdType.Opaque == type)
			{
				prefix = "b=";
				if (null != value)
				{
					value = Convert.ToBase64String((Byte[])value);
				}
			}

			// The invariant culture keeps numbers and GUIDs in the same text form on every
			// machine.
			String postfix = String.Format(CultureInfo.InvariantCulture, prefix + "{0}", value);

			// Without a path the value goes into the fragment; with one it goes into the query,
			// matching what the URI parser reads back.
			if (this.namePath.IsEmpty)
			{
				builder.Fragment = postfix;
			}
			else
			{
				builder.Query = postfix;
			}

			return builder.ToString();
		}

		private String CreateCompoundFormatString(Boolean explicited)
		{
			Object value = this.Value;

			OpcNodeIdType type = this.Type;
			String prefix = String.Empty;
			if (OpcNodeIdType.String == type)
			{
				if (explicited)
				{
					prefix = "s=";
				}
			}
			else if (OpcNodeIdType.Numeric == type)
			{
				prefix = "i=";
			}
			else if (OpcNodeIdType.Guid == type)
			{
				prefix = "g=";
			}
			else if (OpcNodeIdType.Opaque == type)
			{
				prefix = "b=";
				if (null != value)
				{
					value = Convert.ToBase64String((Byte[])value);
				}
			}

			// For example index 3 and number 42 give "ns=3;i=42"; a string id without explicit
			// mode gives "ns=3;Pump".
			return String.Format(CultureInfo.InvariantCulture, "ns={0};" + prefix + "{1}", this.NamespaceIndex, value);
		}

		private String CreateFoundationFormatString(Boolean expanded)
		{
			if (expanded)
			{
				return this.GetExpandedNodeId().ToString();
			}
			else
			{
				return this.content.ToString();
			}
		}

		internal Opc.Ua.ExpandedNodeId GetExpandedNodeId()
		{
			// A stored expanded identifier is returned as is; otherwise one is built and not
			// cached, so each call creates a new object.
			if (expandedContent is null)
			{
				String nodeNamespace = this.Namespace?.Value;
				if (nodeNamespace is null)
				{
					// Without a namespace value the expanded identifier carries the index only.
					return new Opc.Ua.ExpandedNodeId(this.content);
				}
				return new Opc.Ua.ExpandedNodeId(this.content, nodeNamespace);
			}
			return expandedContent;
		}

		#endregion
	}
}
