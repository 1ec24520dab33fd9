using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Provides the creation of <see cref="OpcNodeId" /> objects.
	/// </summary>
	public abstract class OpcNodeIdFactory
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeIdFactory" /> class.
		/// </summary>
		protected OpcNodeIdFactory()
		{
		}

		#endregion

		#region Methods

		/// <overloads>
		/// Creates an external address and identifier for a OPC UA address space
		/// node.
		/// </overloads>
		/// <summary>
		/// Creates an address and identifier for a OPC UA address space node.
		/// </summary>
		/// <remarks>
		/// This method is intended for temporary creation of an address and
		/// identifier and could be invoked multiple times from various
		/// places. For the process of importing or exporting address space nodes,
		/// the appropriate methods with exactly the same name but with an
		/// additional <see cref="IOpcNode" /> parameter are called.
		/// </remarks>
		/// <param name="context">
		/// Provides access to a server instance.
		/// </param>
		/// <returns>
		/// The <see cref="OpcNodeId" /> to be created.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The parameter <paramref name="context" /> is an invalid context type.
		/// </exception>
		public abstract OpcNodeId Create(OpcContext context);

		/// <summary>
		/// Creates an address and identifier for a OPC UA address space node under
		/// the specified namespace.
		/// </summary>
		/// <param name="context">
		/// Provides access to a server instance.
		/// </param>
		/// <param name="nodeNamespace">
		/// Specifies the namespace where the node to create should be placed.
		/// </param>
		/// <returns>
		/// The <see cref="OpcNodeId" /> to be created.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c> or the parameter
		/// <paramref name="nodeNamespace" /> is <c>null</c>.
		/// </exception>
		public virtual OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace)
		{
			// By default the namespace is ignored and the call goes on to the one-argument
			// overload, which every factory must implement.
			return this.Create(context);
		}

		/// <summary>
		/// Creates an address and identifier for the specified OPC UA address space
		/// node within a namespace.
		/// </summary>
		/// <param name="context">
		/// Provides access to a server instance.
		/// </param>
		/// <param name="nodeNamespace">
		/// Specifies the namespace where the node to create should be placed.
		/// </param>
		/// <param name="node">
		/// Specifies the source node that should be created.
		/// </param>
		/// <returns>
		/// The <see cref="OpcNodeId" /> to be created.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="context" /> is <c>null</c> or the parameter
		/// <paramref name="nodeNamespace" /> is <c>null</c> or the parameter
		/// <paramref name="node" /> is <c>null</c>.
		/// </exception>
		public virtual OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace, IOpcNodeInfo node)
		{
			// By default the node info is ignored as well, so a factory that overrides only
			// Create(context) serves all three overloads.
			return this.Create(context, nodeNamespace);
		}

		#endregion
	}
}
