using System;
using System.Diagnostics.CodeAnalysis;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a base class implementation for a data type node.
    /// </summary>
    public abstract class OpcDataTypeNode : OpcTypeNode, IStateBacked<DataTypeState>, IOpcContainer<DataTypeState>, IOpcContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeNode"/>
        /// class using the specified data type state reference.
        /// </summary>
        /// <param name="content">A <see cref="DataTypeState"/> reference.</param>
        internal OpcDataTypeNode(DataTypeState content) :
            this(content, content?.NodeId.ToOpcNodeId())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeNode"/>
        /// class using the specified node id and data type state reference.
        /// </summary>
        /// <param name="content">A <see cref="DataTypeState"/> reference.</param>
        /// <param name="id">The node id for the node.</param>
        /// <exception cref="ArgumentNullException">
        ///     	The <paramref name="id"/> is <see langword="null"/>.
        /// </exception>
        internal OpcDataTypeNode(DataTypeState content, OpcNodeId id) :
            this(content, id, content?.BrowseName.ToOpcName())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeNode"/>
        /// class using the specified node id, browse name, display name and
        /// data type state reference.
        /// </summary>
        /// <param name="content">A <see cref="DataTypeState"/> reference.</param>
        /// <param name="id">The node id for the node.</param>
        /// <param name="name">The non-localized browse name for the node.</param>
        /// <exception cref="ArgumentNullException">
        ///     	<para>
        /// 	    The <paramref name="id"/> is <see langword="null"/>.
        /// 	    </para>
        ///     	
        ///     	<para>- or -</para>
        ///     	
        ///     	<para>
        /// 	    The <paramref name="name"/> is <see langword="null"/>.
        /// 	    </para>
        /// </exception>
        internal OpcDataTypeNode(DataTypeState content, OpcNodeId id, OpcName name) :
            base(content, id, name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeNode"/>
        /// class using the specified id and name.
        /// </summary>
        /// <param name="id">The data type node id.</param>
        /// <param name="name">The data type browse name.</param>
        /// <exception cref="ArgumentNullException">
        ///     	<para>
        /// 	    The <paramref name="id"/> is <see langword="null"/>.
        /// 	    </para>
        ///     	
        ///     	<para>- or -</para>
        ///     	
        ///     	<para>
        /// 	    The <paramref name="name"/> is <see langword="null"/>.
        /// 	    </para>
        /// </exception>
        protected OpcDataTypeNode(OpcNodeId id, OpcName name) :
            this(new DataTypeState(), id, name)
        {
        }

        /// <summary>
        /// Exposes the backing stack state under its concrete type; it is implemented explicitly,
        /// so it is reached only through the interface.
        /// </summary>
        DataTypeState IOpcContainer<DataTypeState>.Content
        {
            get
            {
                // The state is read from the base node each time; no copy is kept here.
                return this.GetState<DataTypeState>();
            }
        }

        /// <summary>
        /// Gets the data type info containing information about the data type information.
        /// </summary>
        /// <value>A <see cref="OpcDataTypeInfo"/> instance containing
        /// the information about data type described by this node.</value>
        public virtual OpcDataTypeInfo TypeInfo
        {
            get
            {
                // The type info is looked up by node ID on every read, not cached on the node.
                return OpcData.GetTypeInfo(this.Id);
            }
        }

        /// <summary>Returns an <see cref="OpcDataTypeNode"/> that represents the data type
        /// specified by the method type parameter <typeparamref name="T"/>.</summary>
        /// <returns>An <see cref="OpcDataTypeNode"/> that represents the data type specified
        /// by the <typeparamref name="T"/> type parameter.</returns>
        public static OpcDataTypeNode Create<T>()
        {
            // These overloads narrow down to Create(Type, OpcNodeId, OpcName); a null id or name
            // is passed through unchanged.
            return Create(typeof(T));
        }

        /// <summary>Returns an <see cref="OpcDataTypeNode"/> that represents
        /// the specified <see cref="Type"/> of a data type.</summary>
        /// <param name="dataType">
        ///     A <see cref="Type"/> containing type to get a data type node for.
        /// </param>
        /// <returns>
        ///     An <see cref="OpcDataTypeNode"/> that represents the data
        ///     type specified by the <paramref name="dataType"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///     	The <paramref name="dataType"/> is <see langword="null"/>.
        /// </exception>
        public static OpcDataTypeNode Create(Type dataType)
        {
            if (dataType == null)
                throw new ArgumentNullException(nameof(dataType));

            // Passes a null ID, so the generic node type receives null for both id and name.
            return Create(dataType, null);
        }

        /// <summary>Returns an <see cref="OpcDataTypeNode"/> that represents the data type
        /// specified by the method type parameter <typeparamref name="T"/>.</summary>
        /// <param name="id">The data type node id.</param>
        /// <returns>An <see cref="OpcDataTypeNode"/> that represents the data type specified
        /// by the <typeparamref name="T"/> type parameter.</returns>
        public static OpcDataTypeNode Create<T>(OpcNodeId id)
        {
            return Create(typeof(T), id);
        }

        /// <summary>Returns an <see cref="OpcDataTypeNode"/> that represents
        /// the specified <see cref="Type"/> of a data type.</summary>
        /// <param name="dataType">
        ///     A <see cref="Type"/> containing type to get a data type node for.
        /// </param>
        /// <param name="id">
        ///     The node id of the data type.
        /// </param>
        /// <returns>
        ///     An <see cref="OpcDataTypeNode"/> that represents the data
        ///     type specified by the <paramref name="dataType"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// 	The <paramref name="dataType"/> is <see langword="null"/>.
        /// </exception>
        public static OpcDataTypeNode Create(Type dataType, OpcNodeId id)
        {
            if (dataType == null)
                throw new ArgumentNullException(nameof(dataType));

            return Create(dataType, id, null);
        }

        /// <summary>Returns an <see cref="OpcDataTypeNode"/> that represents the data type
        /// of the method type parameter <typeparamref name="T"/>.</summary>
        /// <param name="id">The data type node id.</param>
        /// <param name="name">The data type browse name.</param>
        /// <returns>An <see cref="OpcDataTypeNode"/> that represents the data type
        /// of the <typeparamref name="T"/> type parameter.</returns>
        public static OpcDataTypeNode Create<T>(OpcNodeId id, OpcName name)
        {
            return Create(typeof(T), id, name);
        }

        /// <summary>Returns an <see cref="OpcDataTypeNode"/> that represents the
        /// specified <see cref="Type"/> of a data type.</summary>
        /// <param name="dataType">The OPC-custom object data type.</param>
        /// <param name="id">The data type node identifier.</param>
        /// <param name="name">The data type node browse name.</param>
        /// <returns>An <see cref="OpcDataTypeNode"/> that represents the data type
        /// of the <paramref name="dataType"/> type.</returns>
        /// <exception cref="ArgumentNullException">
        /// 	The <paramref name="dataType"/> is <see langword="null"/>.
        /// </exception>
        [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Activator.CreateInstance(System.Type,System.Object[])")]
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public static OpcDataTypeNode Create(Type dataType, OpcNodeId id, OpcName name)
        {
            if (dataType == null)
                throw new ArgumentNullException(nameof(dataType));

            // Builds OpcDataTypeNode<T> for the given type by reflection, passing id and name as
            // constructor arguments. A failure inside that constructor surfaces as a
            // TargetInvocationException, and types that cannot be generic arguments throw from
            // MakeGenericType.
            return (OpcDataTypeNode)Activator.CreateInstance(typeof(OpcDataTypeNode<>).MakeGenericType(dataType), id, name);
        }
    }
}
