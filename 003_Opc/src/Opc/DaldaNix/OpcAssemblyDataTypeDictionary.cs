/*
 * Exposes the data types defined in one assembly as a reflected data-type dictionary. Both
 * constructors give the base an empty type array and keep the assembly. The types come from the
 * RetrieveTypes override, which adds the assembly's data types to whatever the base returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a data-type dictionary with a set of types that are defined within an assembly.
    /// </summary>
    internal class OpcAssemblyDataTypeDictionary : OpcReflectedDataTypeDictionary
    {


        /// <summary>
        /// The constructor rejects a null assembly only after the base constructor has already run.
        /// </summary>
        public OpcAssemblyDataTypeDictionary(
            Assembly assembly,
            OpcReflectedDataTypeSystem typeSystem,
            OpcNodeId nodeId,
            OpcName name)
            : base(typeSystem, nodeId, name, new Type[0])
        {
            OpcValidate.Begin()
                .Argument(nameof(assembly), assembly).NotNull()
                .End();

            this.Assembly = assembly;
        }
        public OpcAssemblyDataTypeDictionary(
            Assembly assembly,
            OpcReflectedDataTypeSystem typeSystem,
            OpcNodeId nodeId,
            OpcName name,
            OpcNamespace @namespace)
            : base(typeSystem, nodeId, name, @namespace, new Type[0])
        {
            OpcValidate.Begin()
                .Argument(nameof(assembly), assembly).NotNull()
                .End();

            this.Assembly = assembly;
        }

        /// <summary>
        /// Gets the assembly whose types are defined in the data-type dictionary.
        /// </summary>
        public Assembly Assembly
        {
            get;
        }

        protected override IEnumerable<Type> RetrieveTypes()
        {
            var baseTypes = base.RetrieveTypes();
            // Keeps only the assembly types that OpcData.IsDataType accepts.
            var assemblyTypes = this.Assembly.TraverseTypes(OpcData.IsDataType);

            // Concat is lazy, so the assembly is traversed only when the result is enumerated. A
            // type returned by both sources appears twice.
            return baseTypes.Concat(assemblyTypes);
        }
    }
}
