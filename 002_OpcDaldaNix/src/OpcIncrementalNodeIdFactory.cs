/*
 * Hands out numeric node identifiers from one counter per namespace index, shared by every factory
 * instance and guarded by one lock, so numbers in a namespace rise 1, 2, 3 process-wide.
 */
using Opc.Ua;
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a method for creating node identifiers based on an incremented value 
    /// for a unique indentifier.
    /// </summary>
    public class OpcIncrementalNodeIdFactory : OpcNodeIdFactory
    {
        #region Static Fields

        /// <summary>
        /// Maps a namespace index to the next number to hand out.
        /// </summary>
        private static readonly Dictionary<int, uint> incrementalValues;

        private static readonly object synchronizationLock;

        #endregion

        #region Static Constructor

        static OpcIncrementalNodeIdFactory()
        {
            incrementalValues = new Dictionary<int, uint>();

            synchronizationLock = new object();
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public OpcIncrementalNodeIdFactory()
        { }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public override OpcNodeId Create(OpcContext context)
        {
            return Create(context, OpcNamespace.Default);
        }

        /// <inheritdoc />
        public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace)
        {
            // Lookup and update must happen together, or two threads could get the same number.
            lock (synchronizationLock)
            {
                var index = nodeNamespace.Index;
                if (incrementalValues.TryGetValue(index, out var value))
                {
                    // Returns the stored number and stores its successor; past uint.MaxValue it
                    // wraps to 0.
                    incrementalValues[index] = unchecked(value + 1U);
                }
                else
                {
                    // First call for an index: value starts at 0, ++ makes it 1 to return, and 2
                    // is stored.
                    incrementalValues.Add(index, unchecked(++value + 1U));
                }

                return new OpcNodeId(value, nodeNamespace);
            }
        }

        #endregion
    }
}
