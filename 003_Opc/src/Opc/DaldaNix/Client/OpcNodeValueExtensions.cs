using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides extensions methods for node value using a client.
    /// </summary>
    public static class OpcNodeValueExtensions
    {
        /// <summary>
        /// Reads the node values from the specific node using the client; otherwise returns the default value.
        /// </summary>
        /// <typeparam name="T">The type of value of the node.</typeparam>
        /// <param name="node">The node.</param>
        /// <param name="client">The client to use for reading.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The node is null.
        /// - or -
        /// The client is null.
        /// </exception>
        /// <returns>The value of type <typeparamref name="T"/>.</returns>
        public static T Read<T>(this OpcNodeValue<T> node, OpcClient client)
        {
            // The node is validated before the client so that its argument error is reported
            // first.
            ArgumentGuard.ThrowIfNullDeep(node, nameof(node), false);
            ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

            var nodeValue = client.ReadNode(OpcReadNode.FromDescriptor(node));
            // The raw result is assigned to the node even when it is bad, so the caller can
            // inspect its status.
            node.Assign(nodeValue);

            // NOTE: The status is not good; returning default value.
            if (nodeValue.Status.IsBad)
            {
                return default(T);
            }

            return node.As<T>(default(T));
        }

        /// <summary>
        /// Reads the node values from the enumerable nodes using the client; otherwise returns the default value.
        /// </summary>
        /// <typeparam name="T">The type of value of the node.</typeparam>
        /// <param name="nodes">The node enumerable.</param>
        /// <param name="client">The client to use for reading.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The node enumerable is null.
        /// - or -
        /// The client is null.
        /// </exception>
        /// <returns>An array of the specific values pair.</returns>
        public static T[] Read<T>(this IEnumerable<OpcNodeValue<T>> nodes, OpcClient client)
        {
            ArgumentGuard.ThrowIfNullDeep(nodes, nameof(nodes), false);
            ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

            // Null nodes are dropped, so the result array lines up with the non-null nodes only,
            // not with the input order that includes nulls.
            var nodesArray = nodes
                .Where(n => n != null)
                .ToArray();

            var values = client.ReadNodes(OpcReadNode.FromDescriptors(nodesArray)).ToArray();
            var typeValues = new T[nodesArray.Length];

            // Results are matched to nodes by position, and this assumes the client returns one
            // result per requested node, in order.
            for (var i = 0; i < values.Length; i++)
            {
                var value = values[i];
                nodesArray[i].Assign(value);

                if (value.Status.IsBad == false)
                {
                    // Bad results keep default(T) in their slot.
                    typeValues[i] = value.As<T>(default(T));
                }
            }

            return typeValues;
        }

        /// <summary>
        /// Writes the node value to the specific node using the client.
        /// </summary>
        /// <typeparam name="T">The type of value of the node.</typeparam>
        /// <param name="node">The node.</param>
        /// <param name="client">The client to use for writing.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The node is null.
        /// - or -
        /// The client is null.
        /// </exception>
        /// <returns>The write status.</returns>
        public static OpcStatus Write<T>(this OpcNodeValue<T> node, OpcClient client)
        {
            ArgumentGuard.ThrowIfNullDeep(node, nameof(node), false);
            ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

            return client
                .WriteNode(OpcWriteNode.FromDescriptor(node));
        }

        /// <summary>
        /// Writes the value to the specific node using the client.
        /// </summary>
        /// <typeparam name="T">The type of value of the node.</typeparam>
        /// <param name="node">The node.</param>
        /// <param name="client">The client to use for writing.</param>
        /// <param name="value">The value to write.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The node is null.
        /// - or -
        /// The client is null.
        /// </exception>
        /// <returns>The write status.</returns>
        public static OpcStatus Write<T>(this OpcNodeValue<T> node, OpcClient client, T value)
        {
            ArgumentGuard.ThrowIfNullDeep(node, nameof(node), false);
            ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

            return client
                .WriteNode(OpcWriteNode.FromDescriptor(node, value));
        }

        /// <summary>
        /// Writes the node values to the enumerable nodes using the client.
        /// </summary>
        /// <typeparam name="T">The type of value of the node.</typeparam>
        /// <param name="nodes">The node enumerable.</param>
        /// <param name="client">The client to use for writing.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The node enumerable is null.
        /// - or -
        /// The client is null.
        /// </exception>
        /// <returns>The write status collection.</returns>
        public static OpcStatusCollection Write<T>(this IEnumerable<OpcNodeValue<T>> nodes, OpcClient client)
        {
            ArgumentGuard.ThrowIfNullDeep(nodes, nameof(nodes), false);
            ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

            // Nulls are removed lazily. Filtering happens when WriteNodes enumerates the sequence.
            nodes = nodes.Where(n => n != null);

            return client
                .WriteNodes(OpcWriteNode.FromDescriptors(nodes));
        }

        /// <summary>
        /// Writes the values to the enumerable nodes using the client.
        /// </summary>
        /// <typeparam name="T">The type of value of the node.</typeparam>
        /// <param name="nodes">The node enumerable.</param>
        /// <param name="client">The client to use for writing.</param>
        /// <param name="values">The values to write.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The node enumerable is null.
        /// - or -
        /// The client is null.
        /// - or -
        /// The values is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">The number of nodes and values needs to be same.</exception>
        /// <returns>The write status collection.</returns>
        public static OpcStatusCollection Write<T>(this IEnumerable<OpcNodeValue<T>> nodes, OpcClient client, IEnumerable<T> values)
        {
            ArgumentGuard.ThrowIfNullDeep(nodes, nameof(nodes), false);
            ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);
            ArgumentGuard.ThrowIfNullDeep(values, nameof(values), false);

            // Unlike the overloads above, nulls are kept here, so a null node throws a
            // NullReferenceException while values are assigned.
            var nodesArray = nodes.ToArray();
            var valuesArray = values.ToArray();

            // Validates that the number of nodes equals with the number of values.
            if (nodesArray.Length != valuesArray.Length)
            {
                throw new ArgumentException("The number of nodes and values needs to be same.");
            }

            for (var i = 0; i < valuesArray.Length; i++)
            {
                // This changes the caller's node objects, and the new values stay on them after
                // the write.
                nodesArray[i].Value = valuesArray[i];
            }

            return client.WriteNodes(OpcWriteNode.FromDescriptors(nodesArray));
        }

        /// <summary>
        /// Writes the values to the enumerable nodes using the client.
        /// </summary>
        /// <typeparam name="T">The type of value of the node.</typeparam>
        /// <param name="nodes">The node enumerable.</param>
        /// <param name="client">The client to use for writing.</param>
        /// <param name="values">The values to write.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The node enumerable is null.
        /// - or -
        /// The client is null.
        /// - or -
        /// The values is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">The number of nodes and values needs to be same.</exception>
        /// <returns>The write status collection.</returns>
        public static OpcStatusCollection Write<T>(this IEnumerable<OpcNodeValue<T>> nodes, OpcClient client, params T[] values)
            => nodes.Write(client, (IEnumerable<T>)values);
    }
}
