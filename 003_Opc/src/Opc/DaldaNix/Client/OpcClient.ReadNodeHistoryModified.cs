using System;
using System.Collections.Generic;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    public partial class OpcClient
    {
        #region Int32: ReadNodeHistoryModified

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the node with the specified identifier.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="numberOfValues">
        /// The number of values to read for each node.
        /// Must be greater than 0.
        /// If startTime is set and endTime is null, specifies the maximum number of values to return in the set of historical data values over the range.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, OpcNodeId nodeId)
        {
            // Wraps the single identifier in a one-element array and returns the navigator for
            // that batch.
            return ReadNodesHistoryModified(numberOfValues, new[] { nodeId });
        }

        #endregion

        #region Nullable<DateTime>, Int32: ReadNodeHistoryModified

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the node with the specified identifier modified since
        ///   the specified start time.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="startTime">
        /// The beginning of the period to be read.
        /// If <see langword="null"/> the read is made back from the end time.
        /// </param>
        /// 
        /// <param name="numberOfValues">
        /// The number of values to read for each node.
        /// Must be greater than 0.
        /// If startTime is set and endTime is null, specifies the maximum number of values to return in the set of historical data values over the range.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, OpcNodeId nodeId)
        {
            // The single node is passed as a one-element array to the batch read with a start
            // time.
            return ReadNodesHistoryModified(startTime, numberOfValues, new[] { nodeId });
        }

        #endregion

        #region Nullable<DateTime>, Nullable<DateTime>, Int32: ReadNodeHistoryModified

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the node with the specified identifier modified since
        ///   the specified start time.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="startTime">
        /// The beginning of the period to be read.
        /// If <see langword="null"/> the read is made back from the end time.
        /// </param>
        /// 
        /// <param name="endTime">
        /// The end of the period to be read.
        /// If <see langword="null"/> the read is made up to the start time.
        /// </param>
        /// 
        /// <param name="numberOfValues">
        /// The number of values to read for each node.
        /// Must be greater than 0.
        /// If startTime is set and endTime is null, specifies the maximum number of values to return in the set of historical data values over the range.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, OpcNodeId nodeId)
        {
            // Delegates with both bounds and the value limit so single-node and multi-node reads
            // behave the same.
            return ReadNodesHistoryModified(startTime, endTime, numberOfValues, new[] { nodeId });
        }

        /// <summary>
        ///   <para>
        ///   Reads the values of the history of the node with the specified identifier modified since
        ///   the specified start time.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="startTime">
        /// The beginning of the period to be read.
        /// If <see langword="null"/> the read is made back from the end time.
        /// </param>
        /// 
        /// <param name="endTime">
        /// The end of the period to be read.
        /// If <see langword="null"/> the read is made up to the start time.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, OpcNodeId nodeId)
        {
            // Reads without a value limit and picks this node's entry; a missing key throws
            // KeyNotFoundException.
            return ReadNodesHistoryModified(startTime, endTime, new[] { nodeId })[nodeId];
        }
        #endregion

        #region string: ReadNodeHistoryModified

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the node with the specified identifier.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="numberOfValues">
        /// The number of values to read for each node.
        /// Must be greater than 0.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ArgumentException">
        /// The specified <paramref name="nodeId"/> is <see cref="string.Empty"/> or consists only of white-space characters.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, string nodeId)
        {
            // The string identifier becomes a command with no namespace index.
            return ReadNodeHistoryModified(numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        #endregion

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the node with the specified identifier modified since
        ///   the specified start time.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="startTime">
        /// The beginning of the period to be read.
        /// If <see langword="null"/> the read is made back from the end time.
        /// </param>
        /// 
        /// <param name="numberOfValues">
        /// The number of values to read for each node.
        /// Must be greater than 0.
        /// If startTime is set and endTime is null, specifies the maximum number of values to return in the set of historical data values over the range.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ArgumentException">
        /// The specified <paramref name="nodeId"/> is <see cref="string.Empty"/> or consists only of white-space characters.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, string nodeId)
        {
            // Wraps the string identifier in a command and forwards start time and limit.
            return ReadNodeHistoryModified(startTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        #region string, Nullable<DateTime>: ReadNodeHistoryModified

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the node with the specified identifier modified since
        ///   the specified start time.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="startTime">
        /// The beginning of the period to be read.
        /// If <see langword="null"/> the read is made back from the end time.
        /// </param>
        /// 
        /// <param name="endTime">
        /// The end of the period to be read.
        /// If <see langword="null"/> the read is made up to the start time.
        /// </param>
        /// 
        /// <param name="numberOfValues">
        /// The number of values to read for each node.
        /// Must be greater than 0.
        /// If startTime is set and endTime is null, specifies the maximum number of values to return in the set of historical data values over the range.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ArgumentException">
        /// The specified <paramref name="nodeId"/> is <see cref="string.Empty"/> or consists only of white-space characters.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, string nodeId)
        {
            // Converts to a command so string identifiers share the command-based path.
            return ReadNodeHistoryModified(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }
        #endregion

        #region string, DateTime: ReadNodeHistoryModified

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the node with the specified identifier modified since
        ///   the specified start time.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="startTime">
        /// The beginning of the period to be read.
        /// If <see langword="null"/> the read is made back from the end time.
        /// </param>
        /// 
        /// <param name="endTime">
        /// The end of the period to be read.
        /// If <see langword="null"/> the read is made up to the start time.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ArgumentException">
        /// The specified <paramref name="nodeId"/> is <see cref="string.Empty"/> or consists only of white-space characters.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, string nodeId)
        {
            // Forwards without a value limit; the result is the sequence of values for this node.
            return ReadNodeHistoryModified(startTime, endTime, new OpcReadNodeHistory(nodeId));
        } 
        #endregion
    }
}
