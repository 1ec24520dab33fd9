using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of <see cref="OpcPathProbing"/> 
    /// objects instances.
    /// </summary>
    public class OpcPathProbingCollection : Collection<OpcPathProbing>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPathProbingCollection"/> class.
        /// </summary>
        public OpcPathProbingCollection()
        { }

        /// <summary>
        /// Evaluate the existing path that this object should provide.
        /// </summary>
        /// 
        /// <returns>
        /// An object that specified the existing path; 
        /// or <c>null</c> if non could be found.
        /// </returns>
        public string Evaluate()
        {
            // Holds the last result; it is reset to null after an empty result so the next probe
            // starts clean.
            string value = null;

            // Local copy
            var item = Items.ToArray();
            // Iterates a snapshot so the collection may change while probes run.
            foreach (var probing in item)
            {
                if (probing == null)
                {
                    continue;
                }

                try
                {
                    // If this throws, value keeps its previous null and the next probe is tried.
                    value = probing.Evaluate();
                }
                catch (Exception)
                {
                }

                // Unify value string
                if (value != null)
                {
                    value = value.Trim();
                    if (value.Length != 0)
                    {
                        // The first probe with a non-blank path wins; later probes are not run.
                        break;
                    }

                    value = null;
                }
            }

            return value;
        }
    }
}
