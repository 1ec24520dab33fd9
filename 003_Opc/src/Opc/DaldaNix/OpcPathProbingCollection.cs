using System;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of <see cref="OpcPathProbing"/> instances.
    /// </summary>
    public class OpcPathProbingCollection : System.Collections.ObjectModel.Collection<OpcPathProbing>
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="OpcPathProbingCollection"/> class.
        /// </summary>
        public OpcPathProbingCollection() { }

        #endregion

        #region Methods

        /// <summary>
        /// Evaluates the items within the collection by iterating the indexed order and stops
        /// evaluation when any item returns a valid native backend library that can be resolved
        /// or all items were evaluated.
        /// </summary>
        /// <returns>
        /// Returns the name of the native backend library that can be evaluated.<br/>
        /// If the host can not evaluate any backend library, it may return <c>null</c>.
        /// </returns>
        /// <seealso cref="OpcPathProbing.Evaluate"/>
        public String Evaluate()
        {
            String libraryName = null;

            // Enumerates a snapshot, so a probe that changes this collection during evaluation
            // does not break the loop.
            foreach (var probe in this.Items.ToArray())
            {
                if (probe != null)
                {
                    // Evaluate already reports its own failures. Anything that still escapes, such
                    // as a throw from a Failed handler, is swallowed so the next probe still runs.
                    try
                    {
                        libraryName = probe.Evaluate();
                    }
                    catch (Exception)
                    {
                    }

                    if (libraryName != null)
                    {
                        // The first non-empty trimmed name wins and later probes are not
                        // evaluated. An empty name is reset to null so it is never returned.
                        libraryName = libraryName.Trim();

                        if (libraryName.Length != 0)
                        {
                            break;
                        }

                        libraryName = null;
                    }
                }
            }

            return libraryName;
        }

        #endregion
    }
}
