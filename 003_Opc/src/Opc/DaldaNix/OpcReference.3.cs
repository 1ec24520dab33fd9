using System;
using System.Collections.Generic;
using System.ComponentModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node reference description used for the 
    /// <see cref="OpcClient.AddReferences(OpcReference[])"/> client service.
    /// </summary>
    /// <remarks>
    /// Please refer to the Node Attributes Table specified in part 3 of the OPC Unified
    /// Architecture specification (IEC 62541) for further details on individual reference 
    /// attribute definitions and their respective valid contexts.
    /// </remarks>
    public partial class OpcReference : IOpcContainer<Opc.Ua.IReference>, IOpcContainer, IOpcNodeReferenceAware
    {
        #region IOpcNodeReferenceAware Members

        /// <summary>
        /// Returns an object that represents this instance by using its intrinsic node reference
        /// (<see cref="CreateNodeReference(OpcNodeId)"/> to create an object that represents this 
        /// instance using a specific contextual node id (or native id value).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<OpcNodeReference> CreateNodeReference()
        {
            // Without a contextual node id there is nothing to build a reference from, so this
            // overload always returns an empty enumeration.
            yield break;
        }

        /// <summary>
        /// Returns an object that represents this instance by using a specific contextual node id 
        /// (or native id value) to create a new instance without copying this instance's 
        /// intrinsic node reference.
        /// </summary>
        /// <param name="node">
        /// The <see cref="OpcNodeId"/> that represents the contextual node id (or native id value)
        /// to use for the node reference object.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable{OpcNodeReference}"/> emumeration that represents a collection
        /// containing a single object that represents this instance by using the specified 
        /// contextual node id.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// 	<paramref name="node"/> is <see langword="null"/>; therefore, the requested 
        ///		operation is not supported.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<OpcNodeReference> CreateNodeReference(OpcNodeId node)
        {
            // Because this method is an iterator, the null check runs only when the enumeration is
            // first advanced, not when the method is called.
            Opc.DaldaNix.Guards.ThrowIfNull(node, nameof(node));
            
            // Exactly one reference is produced per enumeration; enumerating the result again
            // creates a new instance.
            yield return new OpcNodeReference(node, this);
        }

        /// <summary>
        /// Returns an object that represents this instance by using a specific contextual node id 
        /// (or native id value) to create a new instance
        /// without copying this instance's intrinsic node reference.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> that represents the contextual node id (or native id value)
        /// to use for the node reference object.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable{OpcNodeReference}"/> emumeration that represents a collection
        /// containing a single object that represents this instance 
        /// by using the specified contextual node id.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// 	<paramref name="nodeId"/> is <see langword="null"/>; therefore, the requested 
        ///		operation is not supported.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<OpcNodeReference> CreateNodeReference(string nodeId)
        {
            // As with the id overload, a null string is reported only when enumeration starts,
            // since iterator bodies run lazily.
            Opc.DaldaNix.Guards.ThrowIfNull(nodeId, nameof(nodeId));

            // The string is passed as given to the reference constructor; this method itself does
            // not check its format.
            yield return new OpcNodeReference(nodeId, this);
        }

        #endregion
    }
}
