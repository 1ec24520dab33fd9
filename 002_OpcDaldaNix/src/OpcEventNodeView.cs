using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A snapshot of an object node representing a generic event.
    /// </summary>
    public class OpcEventNodeView : IOpcReadOnlyNodeDataStore, IOpcNamespaceResolver
    {
        /// <summary>
        /// Context used only to resolve namespaces for values read from this event.
        /// </summary>
        readonly OpcContext m_context;
        readonly OpcEventDataSetItem m_data;
        readonly OpcEventFilter m_filter;

        internal OpcEventNodeView(OpcContext context, OpcEventDataSetItem data, OpcEventFilter filter)
        {
            ArgumentGuard.Argument(context, nameof(context), false);
            ArgumentGuard.Argument(data, nameof(data), false);
            ArgumentGuard.Argument(filter, nameof(filter), false);

            m_context = context;
            m_data = data;
            m_filter = filter;
        }

        /// <summary>
        /// Gets the underlying event node data this view is based upon.
        /// </summary>
        public OpcEventDataSetItem Data
            => m_data;

        /// <summary>
        /// Gets the identifier of the event type definition used for this event.
        /// </summary>
        public OpcNodeId EventTypeId
            => Filter.ExtractEventTypeId(Data.Fields);

        /// <summary>
        /// Gets the filter that has been defined for monitoring and receiving events.
        /// </summary>
        public OpcEventFilter Filter
            => m_filter;

        /// <summary>
        /// Gets the value matching the path or name specified in <paramref name="name"/>.
        /// </summary>
        /// <typeparam name="T">The data type of the value to retrieve.</typeparam>
        /// <param name="name">The name to get the value for.</param>
        /// <returns>The value matching the specified name or <see langword="default"/> if no value found.</returns>
        public T Get<T>([System.Runtime.CompilerServices.CallerMemberName] string name = "")
            => Get<T>(OpcAttribute.Value, name);

        /// <summary>
        /// Gets the value matching the path or name specified in <paramref name="name"/>.
        /// </summary>
        /// <typeparam name="T">The data type of the value to retrieve.</typeparam>
        /// <param name="name">The name to get the value for.</param>
        /// <returns>The value matching the specified attribute and name or <see langword="default"/> if no value found.</returns>
        public T Get<T>(OpcName name)
            => Get<T>(OpcAttribute.Value, name);

        /// <summary>
        /// Gets the value matching the path or name specified in <paramref name="name"/>.
        /// </summary>
        /// <typeparam name="T">The data type of the value to retrieve.</typeparam>
        /// <param name="attribute">The attribute to get the value for.</param>
        /// <param name="name">The name to get the value for.</param>
        /// <returns>The value matching the specified attribute and name or <see langword="default"/> if no value found.</returns>
        public T Get<T>(OpcAttribute attribute, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
            => Get<T>(attribute, OpcName.Parse(name));

        /// <summary>
        /// Gets the value matching the path or name specified in <paramref name="name"/>.
        /// </summary>
        /// <typeparam name="T">The data type of the value to retrieve.</typeparam>
        /// <param name="attribute">The attribute to get the value for.</param>
        /// <param name="name">The name to get the value for.</param>
        /// <returns>The value matching the specified attribute and name or <see langword="default"/> if no value found.</returns>
        public T Get<T>(OpcAttribute attribute, OpcName name)
            => Get<T>(attribute, new[] { name });

        /// <summary>
        /// Gets the value matching the path or name specified in <paramref name="pathElements"/>.
        /// </summary>
        /// <typeparam name="T">The data type of the value to retrieve.</typeparam>
        /// <param name="attribute">The attribute to get the value for.</param>
        /// <param name="pathElements">The path elements build the name to get the value for.</param>
        /// <returns>The value matching the specified attribute and name or <see langword="default"/> if no value found.</returns>
        public T Get<T>(OpcAttribute attribute, params OpcName[] pathElements)
            => Get<T>(attribute, new OpcNamePath(pathElements));

        /// <summary>
        /// Gets the value matching the path or name specified in <paramref name="path"/>.
        /// </summary>
        /// <typeparam name="T">The data type of the value to retrieve.</typeparam>
        /// <param name="attribute">The attribute to get the value for.</param>
        /// <param name="path">The name path to get the value for.</param>
        /// <returns>The value matching the specified attribute and name or <see langword="default"/> if no value found.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is <see langword="null" />.</exception>
        public T Get<T>(OpcAttribute attribute, OpcNamePath path)
        {
            // Select clauses and field values are matched by position, so the i-th clause
            // describes the i-th field.
            ArgumentGuard.Argument(path, nameof(path), false);

            var selectClause = Filter.SelectClause;
            var results = Data.Fields;

            for (int i = 0; i < selectClause.Count; i++)
            {
                var select = selectClause[i];

                // The first clause with the same path and attribute whose value converts to T
                // wins; a value of another type is skipped and the search goes on.
                if (select.NodePath == path && select.Attribute == attribute)
                {
                    // Throws if the server returned fewer fields than the clauses ask for and a
                    // matching clause lies beyond them.
                    var variant = ValueConversions.AsObject<object>(results[i].Value);

                    if (variant is T value)
                    {
                        return value;
                    }
                }
            }

            // No match, or no value of type T, gives default(T), so absent and zero-valued fields
            // look alike for value types.
            return default(T);
        }

        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace nspace)
            => ((IOpcNamespaceResolver)m_context).Resolve(nspace);

        string IOpcNamespaceResolver.ResolveValue(int index)
            => ((IOpcNamespaceResolver)m_context).ResolveValue(index);

        int IOpcNamespaceResolver.ResolveIndex(string value)
            => ((IOpcNamespaceResolver)m_context).ResolveIndex(value);
    }
}
