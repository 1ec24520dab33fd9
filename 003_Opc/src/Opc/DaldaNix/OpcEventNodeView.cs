using System.Runtime.CompilerServices;

namespace Opc.DaldaNix
{
    /// <summary>Represents an instance node of an OPC event.</summary>
    public class OpcEventNodeView : IOpcReadOnlyNodeDataStore, IOpcNamespaceResolver
    {
        private readonly OpcContext context;
        private readonly OpcEventDataSetItem data;
        private readonly OpcEventFilter filter;

        internal OpcEventNodeView(OpcContext context, OpcEventDataSetItem data, OpcEventFilter filter)
        {
            Guard.ThrowIfNullDeep(context, "context", false);
            Guard.ThrowIfNullDeep(data, "data", false);
            Guard.ThrowIfNullDeep(filter, "filter", false);
            this.context = context;
            this.data = data;
            this.filter = filter;
        }

        /// <summary>Gets the values of an event node.</summary>
        /// <value>The values of an event node.</value>
        public OpcEventDataSetItem Data => data;

        /// <summary>Gets the type ID of an event node.</summary>
        /// <value>The type ID of an event node.</value>
        public OpcNodeId EventTypeId => Filter.GetEventTypeId(Data.Fields);

        /// <summary>Gets the monitoring filter of an event node.</summary>
        /// <value>The monitoring filter of an event node.</value>
        public OpcEventFilter Filter => filter;

        /// <summary>
        /// Gets a data value which describes the "Value" attribute of an node.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="name">The name of the element which value to get. This does not have to be supplied, the current member name will be used instead.</param>
        /// <returns>
        /// The value of type <typeparamref name="T"/>  of the attribute of specified name for this node.
        /// </returns>
        public T Get<T>([CallerMemberName] string name = "")
        {
            return Get<T>(OpcAttribute.Value, name);
        }

        /// <summary>
        /// Gets a data value which describes the "Value" attribute of a node.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="name">The name of the element which value to get.</param>
        public T Get<T>(OpcName name)
        {
            return Get<T>(OpcAttribute.Value, name);
        }

        /// <summary>
        /// Gets a data value which describes the attribute of an event node that has the specified attribute identifier.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="attribute">The type of the attribute.</param>
        /// <param name="name">The name of the element which value to get. This does not have to be supplied, the current member name will be used instead.</param>
        /// <returns>
        /// The value of type <typeparamref name="T"/>  of the attribute of specified type for this node.
        /// </returns>
        public T Get<T>(OpcAttribute attribute, [CallerMemberName] string name = "")
        {
            // The member name is parsed strictly here, so an invalid name throws, unlike the
            // TryParse in OpcEvent.GetValue.
            return Get<T>(attribute, OpcName.Parse(name));
        }

        /// <summary>
        /// Gets a data value which describes the attribute of an event node that has the specified attribute identifier.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="attribute">The type of the attribute.</param>
        /// <param name="name">The name of the element which value to get.</param>
        public T Get<T>(OpcAttribute attribute, OpcName name)
        {
            return Get<T>(attribute, new[] { name });
        }

        /// <summary>
        /// Gets a data value which describes the attribute of an event node that has the specified attribute identifier.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="attribute">The type of the attribute.</param>
        /// <param name="pathElements">The path to the element which value to get.</param>
        public T Get<T>(OpcAttribute attribute, params OpcName[] pathElements)
        {
            return Get<T>(attribute, new OpcNamePath(pathElements));
        }

        /// <summary>
        /// Gets a data value which describes the attribute of an event node that has the specified attribute identifier.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="attribute">The type of the attribute.</param>
        /// <param name="path">The path to the element which value to get.</param>
        /// <exception cref="ArgumentNullException"><paramref name="path"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        public T Get<T>(OpcAttribute attribute, OpcNamePath path)
        {
            Guard.ThrowIfNullDeep(path, "path", false);

            var selectClause = Filter.SelectClause;
            var fields = Data.Fields;
            // A match needs both path and attribute; the field at the same index is taken, relying
            // on fields and select clauses having equal order and count.
            for (int i = 0; i < selectClause.Count; i++)
            {
                var operand = selectClause[i];
                if (operand.NodePath == path && operand.Attribute == attribute)
                {
                    var value = ValueConverter.Convert<object>(fields[i].Value);
                    // A matching field whose converted value is not a T is skipped and the search
                    // goes on; no match at all gives default(T), such as 0 or null.
                    if (value is T t)
                    {
                        return t;
                    }
                }
            }

            return default(T);
        }

        #region Nested IOpcNamespaceResolver implementation

        /// <summary>
        /// Namespace resolution is delegated to the context, which must implement
        /// IOpcNamespaceResolver or the cast throws.
        /// </summary>
        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace namespaceUri)
            => ObjectExtensions.Identity((IOpcNamespaceResolver)context).Resolve(namespaceUri);

        string IOpcNamespaceResolver.ResolveValue(int namespaceIndex)
            => ObjectExtensions.Identity((IOpcNamespaceResolver)context).ResolveValue(namespaceIndex);

        int IOpcNamespaceResolver.ResolveIndex(string namespaceUri)
            => ObjectExtensions.Identity((IOpcNamespaceResolver)context).ResolveIndex(namespaceUri);

        #endregion
    }
}
