using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides extension methods for the <see cref="OpcNodeValue{T}" />
    ///     class of the OPC UA .NET Framework.
    /// </summary>
    public static class OpcNodeValueExtensions
    {
        #region Methods

        /// <summary>
        ///     Reads the value of the <see cref="OpcNodeValue{T}" /> node
        ///     from the specified client.
        /// </summary>
        /// <typeparam name="T">
        ///     The primitive type of the value to read.
        /// </typeparam>
        /// <param name="node">
        ///     The <see cref="OpcNodeValue{T}" /> whose value is to be
        ///     read.
        /// </param>
        /// <param name="client">
        ///     The client to read the value of the node from.
        /// </param>
        /// <returns>
        ///     The value of the node read from the target client.
        /// </returns>
        public static T Read<T>(
            this OpcNodeValue<T> node,
            OpcClient client)
        {
            ArgumentGuard.ArgumentNotNull(node, nameof(node));
            ArgumentGuard.ArgumentNotNull(client, nameof(client));

            // A single read, with the result copied onto the descriptor before its status is
            // checked, so the node keeps the bad status as well.
            OpcValue value = client.ReadNode(
                OpcReadNode.FromDescriptor(node));

            node.Update(value);

            // return unknown if reading failed
            if (value.Status.IsBad)
            {
                // On failure the caller gets default(T), while node.Value and its status still
                // show what the server sent.
                return default;
            }

            return node.As<T>();
        }

        /// <summary>
        ///     Reads the value of the specified <see cref="OpcNodeValue{T}"/> node collection
        ///     from the specified client.
        /// </summary>
        /// <typeparam name="T">
        ///     The primitive type of the value to read.
        /// </typeparam>
        /// <param name="nodes">
        ///     The collection of <see cref="OpcNodeValue{T}"/> nodes whose value is to be
        ///     read.
        /// </param>
        /// <param name="client">
        ///     The client to read the value of the node collection from.
        /// </param>
        /// <returns>
        ///     The value of the node collection read from the target client or unknown
        ///     if reading failed.
        /// </returns>
        public static T[] Read<T>(
            this IEnumerable<OpcNodeValue<T>> nodes,
            OpcClient client)
        {
            ArgumentGuard.ArgumentNotNull(nodes, nameof(nodes));
            ArgumentGuard.ArgumentNotNull(client, nameof(client));
     
            // Null descriptors are dropped before reading, so result positions line up with the
            // non-null nodes and not with the input order when nulls are present.
            var enumerated = nodes.Where(n => n != null)
                .ToArray();

            OpcValue[] values = client.ReadNodes(
                OpcReadNode.FromDescriptorArray(enumerated)).ToArray();

            var result = new T[enumerated.Length];

            // The loop runs over the returned values; if the server returns fewer than were asked
            // for, the remaining entries stay default.
            for (var i = 0; i < values.Length; i++)
            {
                OpcValue value = values[i];

                enumerated[i].Update(value);

                // return unknown in case reading failed
                if (value.Status.IsBad)
                    continue;

                // The value is converted from the read result itself and not from the node, though
                // both hold the same data after Update.
                result[i] = value.As<T>();
            }

            return result;
        }

        /// <summary>
        ///     Writes the value of the specified <see cref="OpcNodeValue{T}" />
        ///     into the sepcified client.
        /// </summary>
        /// <typeparam name="T">
        ///     The primitive type of the node value to write.
        /// </typeparam>
        /// <param name="node">
        ///     The <see cref="OpcNodeValue{T}" /> whose value is to be written.
        /// </param>
        /// <param name="client">
        ///     The client to write the value of the node to.
        /// </param>
        /// <returns>
        ///     A <see cref="OpcStatus" /> value that contains the result of the operation.
        /// </returns>
        /// <availability>
        ///     Client
        /// </availability>
        public static OpcStatus Write<T>(
            this OpcNodeValue<T> node,
            OpcClient client)
        {
            ArgumentGuard.ArgumentNotNull(node, nameof(node));
            ArgumentGuard.ArgumentNotNull(client, nameof(client));

            return client.WriteNode(
                OpcWriteNode.CreateFromDescriptor(node));
        }

        /// <summary>
        ///     Writes the specified value using the specified <see cref="OpcNodeValue{T}" />
        ///     and client.
        /// </summary>
        /// <typeparam name="T">
        ///     The primitive type of the node value to write.
        /// </typeparam>
        /// <param name="node">
        ///     The <see cref="OpcNodeValue{T}" /> whose value is to be written.
        /// </param>
        /// <param name="client">
        ///     The client to write the value of the node to.
        /// </param>
        /// <param name="value">
        ///     The value to write into the node using the specified client.
        /// </param>
        /// <returns>
        ///     A <see cref="OpcStatus" /> value that contains the result of the operation.
        /// </returns>
        /// <availability>
        ///     Client
        /// </availability>
        public static OpcStatus Write<T>(
            this OpcNodeValue<T> node,
            OpcClient client,
            T value)
        {
            ArgumentGuard.ArgumentNotNull(node, nameof(node));
            ArgumentGuard.ArgumentNotNull(client, nameof(client));

            return client.WriteNode(
                OpcWriteNode.CreateFromDescriptorAndValue(node, value));
        }


        /// <summary>
        ///     Writes the values of the specified <see cref="OpcNodeValue{T}"/> collection
        ///     using the specified client.
        /// </summary>
        /// <typeparam name="T">
        ///     The primitive type of the node value to write.
        /// </typeparam>
        /// <param name="nodes">
        ///     The collection of <see cref="OpcNodeValue{T}" /> whose value is to be written.
        /// </param>
        /// <param name="client">
        ///     The client to write the value of the node to.
        /// </param>
        /// <returns>
        ///     A <see cref="OpcStatus" /> value that contains the result of the operation.
        /// </returns>
        /// <availability>
        ///     Client
        /// </availability>
        public static OpcStatusCollection Write<T>(
            this IEnumerable<OpcNodeValue<T>> nodes,
            OpcClient client)
        {
            ArgumentGuard.ArgumentNotNull(nodes, nameof(nodes));
            ArgumentGuard.ArgumentNotNull(client, nameof(client));

            // Null descriptors are skipped silently, so the returned statuses match only the
            // non-null nodes.
            nodes = nodes.Where(node => node != null);

            return client.WriteNodes(
                OpcWriteNode.CreateFromDescriptors(nodes));
        }

        /// <summary>
        ///     Writes the specified collection of values using the specified <see cref="OpcNodeValue{T}"/> collection
        ///     and client.
        /// </summary>
        /// <typeparam name="T">
        ///     The primitive type of the node value to write.
        /// </typeparam>
        /// <param name="nodes">
        ///     The collection of <see cref="OpcNodeValue{T}" /> whose value is to be written.
        /// </param>
        /// <param name="client">
        ///     The client to write the value of the node to.
        /// </param>
        /// <param name="values">
        ///     The collection of values to write into the nodes using the specified client.
        /// </param>
        /// <returns>
        ///     A <see cref="OpcStatus" /> value that contains the result of the operation.
        /// </returns>
        /// <availability>
        ///     Client
        /// </availability>
        public static OpcStatusCollection Write<T>(
            this IEnumerable<OpcNodeValue<T>> nodes,
            OpcClient client,
            IEnumerable<T> values)
        {
            ArgumentGuard.ArgumentNotNull(nodes, nameof(nodes));
            ArgumentGuard.ArgumentNotNull(client, nameof(client));
            ArgumentGuard.ArgumentNotNull(values, nameof(values));

            // Unlike the overloads without values, nulls are kept here, so a null node with a
            // value to write throws when its Value is assigned.
            var enumerated = nodes.ToArray();
            var sources = values.ToArray();

            // Each value is paired with the node at the same index, so the counts must match
            // exactly; an empty pair of inputs passes and still sends an empty write.
            if (enumerated.Length != sources.Length)
                throw new ArgumentException(Resources.WriteNodeValueDifferentInvalidException);

            for (var i = 0; i < sources.Length; i++)
            {
                // Assigning the values changes the callers' descriptors permanently, even if the
                // write fails.
                enumerated[i].Value = sources[i];
            }

            return client.WriteNodes(
                OpcWriteNode.CreateFromDescriptorArray(enumerated));
        }

        /// <summary>
        ///     Writes the specified collection of values using the specified <see cref="OpcNodeValue{T}"/> collection
        ///     and client.
        /// </summary>
        /// <typeparam name="T">
        ///     The primitive type of the node value to write.
        /// </typeparam>
        /// <param name="nodes">
        ///     The collection of <see cref="OpcNodeValue{T}" /> whose value is to be written.
        /// </param>
        /// <param name="client">
        ///     The client to write the value of the node to.
        /// </param>
        /// <param name="values">
        ///     The collection of values to write into the nodes using the specified client.
        /// </param>
        /// <returns>
        ///     A <see cref="OpcStatus" /> value that contains the result of the operation.
        /// </returns>
        /// <availability>
        ///     Client
        /// </availability>
        public static OpcStatusCollection Write<T>(
            this IEnumerable<OpcNodeValue<T>> nodes,
            OpcClient client,
            params T[] values)
        {
            // The cast makes sure the IEnumerable overload is chosen and this method does not call
            // itself.
            return nodes.Write(client, (IEnumerable<T>)values);
        }

        #endregion
    }
}
