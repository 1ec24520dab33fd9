/*
 * Extends a reflected data type dictionary so its types come from the base retrieval plus every
 * data type found in a given assembly. Both constructors reject a null assembly before storing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Opc.DaldaNix
{
	internal class OpcAssemblyDataTypeDictionary : OpcReflectedDataTypeDictionary
	{
		public OpcAssemblyDataTypeDictionary(Assembly assembly, OpcReflectedDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
			: base(typeSystem, nodeId, name)
		{
			Guard.NotNull(assembly, nameof(assembly));

			this.Assembly = assembly;
		}

		public OpcAssemblyDataTypeDictionary(Assembly assembly, OpcReflectedDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace)
			: base(typeSystem, nodeId, name, @namespace)
		{
			Guard.NotNull(assembly, nameof(assembly));

			this.Assembly = assembly;
		}

		public Assembly Assembly { get; }

		protected override IEnumerable<Type> RetrieveTypes()
		{
			// Base results come first, then the assembly's data types, and duplicates between the
			// two are not removed here.
			var currentTypes = base.RetrieveTypes();
			var assemblyTypes = this.Assembly.TraverseTypes(OpcData.IsDataType);

			return currentTypes.Concat(assemblyTypes);
		}
	}
}
