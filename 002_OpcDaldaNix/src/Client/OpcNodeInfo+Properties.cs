using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The browse path, browse name and type definition of a node, and the look-ups of its
    /// property nodes and their attribute values.
    /// </summary>
    public partial class OpcNodeInfo
    {
        #region Internal Properties

        /// <summary>
        /// Gets the path of names by which the node was reached, or null when the node was
        /// browsed directly.
        /// </summary>
        internal string BrowsePath => this.Reference.BrowsePath;

        /// <summary>
        /// Gets the text of the node's browse name.
        /// </summary>
        internal string BrowseName => this.Name?.Value;

        /// <summary>
        /// Gets the identifier of the node's type definition.
        /// </summary>
        internal OpcNodeId TypeDefinitionId => this.Reference.TypeDefinitionId;

        /// <summary>
        /// Gets the cached attributes of the node, made empty on first use.
        /// </summary>
        internal List<OpcAttributeInfo> InternalAttributes => this.EnsureAttributes();

        /// <summary>
        /// Gets the cached children of the node, made empty on first use.
        /// </summary>
        internal List<OpcNodeInfo> InternalChildren => this.EnsureChildren();

        /// <summary>
        /// Gets the cached parents of the node, made empty on first use.
        /// </summary>
        internal List<OpcNodeInfo> InternalParents => this.EnsureParents();

        /// <summary>
        /// Gets the node from which this node was browsed, or null.
        /// </summary>
        internal OpcNodeInfo InternalSource => this.GetParentNode();

        /// <summary>
        /// Gets or sets whether the children of the node have been fully browsed.
        /// </summary>
        internal bool InternalChildrenBrowsed
        {
            get => this.AreChildrenLoaded();
            set => this.SetChildrenLoaded(value);
        }

        /// <summary>
        /// Gets or sets whether the parents of the node have been fully browsed.
        /// </summary>
        internal bool InternalParentsBrowsed
        {
            get => this.AreParentsLoaded();
            set => this.SetParentsLoaded(value);
        }

        /// <summary>
        /// Gets or sets the cached parent of the node.
        /// </summary>
        internal IOpcNodeInfo InternalParent
        {
            get => this.GetCachedParent();
            set => this.SetCachedParent(value);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the node itself as the child that a reference leads to.
        /// </summary>
        /// <returns>This node.</returns>
        internal OpcNodeInfo Child()
        {
            return this;
        }

        /// <summary>
        /// Finds the property node (a child of a HasProperty reference) with the browse name
        /// specified.
        /// </summary>
        /// <param name="browseName">The browse name of the property.</param>
        /// <returns>The property node, or null when the node has no such property.</returns>
        internal OpcNodeInfo FindPropertyNode(string browseName)
        {
            return this.Children(OpcReferenceType.HasProperty)
                .FirstOrDefault(child => child.BrowseName == browseName);
        }

        /// <summary>
        /// Reads the value of the attribute specified as a value of the type specified; a value the
        /// SDK wraps (such as an <see cref="OpcArgument"/>) is given as the stack's value it holds.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="attribute">The attribute to read.</param>
        /// <returns>The value, or the default of <typeparamref name="T"/> when the attribute has
        /// no value of that type.</returns>
        internal T GetPropertyValue<T>(OpcAttribute attribute)
        {
            var value = this.AttributeValue(attribute);

            if (value is T result)
            {
                return result;
            }

            var stackValue = value.AsTypeValueChecked(typeof(T), out bool resolveFailed);

            return resolveFailed || stackValue == null ? default(T) : (T)stackValue;
        }

        #endregion
    }
}
