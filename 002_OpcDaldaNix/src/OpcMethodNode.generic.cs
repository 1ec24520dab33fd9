using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents the base class for OPC UA methods.
    /// </summary>
    /// <typeparam name="T">    
    ///   The type of the <see cref="Delegate"/> of method instances.
    /// </typeparam>
    public class OpcMethodNode<T> : OpcMethodNode where T : Delegate
    {
        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMethodNode{T}"/> class.
        /// </summary>
        /// <param name="name">
        ///   The qualified name of the method.
        /// </param>
        /// <param name="callback">
        ///   The callback that implements the method.
        /// </param>
        public OpcMethodNode(OpcName name, T callback)
            : base(name, callback)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMethodNode{T}"/> class.
        /// </summary>
        /// <param name="name">
        ///   The qualified name of the method.
        /// </param>
        /// <param name="id">
        ///   The node ID of the method.
        /// </param>
        /// <param name="callback">
        ///   The callback that implements the method.
        /// </param>
        public OpcMethodNode(OpcName name, OpcNodeId id, T callback)
            : base(name, id, callback)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMethodNode{T}"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/>.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the method.
        /// </param>
        /// <param name="callback">
        ///   The callback that implements the method.
        /// </param>
        public OpcMethodNode(IOpcNode parent, OpcName name, T callback)
            : base(parent, name, callback)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMethodNode{T}"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/>.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the method.
        /// </param>
        /// <param name="id">
        ///   The node ID of the method.
        /// </param>
        /// <param name="callback">
        ///   The callback that implements the method.
        /// </param>
        public OpcMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, T callback)
            : base(parent, name, id, callback)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        ///   The callback that implements the method of the current instance.
        /// </summary>
        /// <value>
        ///   A delegate that references the callback implementation.
        /// </value>
        public new T Callback
        {
            // The cast assumes the stored callback is a T. A delegate of another type stored
            // through the base class makes this getter throw InvalidCastException. A null callback
            // is returned as null.
            get => (T)base.Callback;
            // The constraint on T limits this setter to delegates of the declared type. Null is
            // passed on to ChangeCallback as is.
            set => this.ChangeCallback(value);
        }

        #endregion
    }
}
