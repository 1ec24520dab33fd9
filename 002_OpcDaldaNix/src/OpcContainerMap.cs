/*
 * Scans every loadable type of the user assemblies to record which container classes wrap which UA
 * type, and which UA type node id each container stands for. GetBestContainerType later walks a
 * type id up its supertype chain through the context's type table. It returns the first registered
 * container whose wrapped type accepts the requested UA type.
 */
namespace Opc.DaldaNix
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using Opc.Ua;
    using Opc.DaldaNix.Server;

    internal class OpcContainerMap
	{
		private readonly Dictionary<Type, Type> containerTypeUaType;
		/// <summary>
		/// Keyed by type node id, and list order is discovery order, which decides precedence in
		/// GetBestContainerType.
		/// </summary>
		private readonly NodeIdDictionary<List<Type>> uaTypeIdContainerTypes;

		private OpcContainerMap()
		{
			this.containerTypeUaType = new Dictionary<Type, Type>();
			this.uaTypeIdContainerTypes = new NodeIdDictionary<List<Type>>();
		}

		public static OpcContainerMap Create(OpcContext context)
		{
			var containerMap = new OpcContainerMap();
			var containerTypes =
				from assembly in AppDomain.CurrentDomain.GetUserAssemblies(true)
				from type in assembly.GetLoadableTypes()
				select type;

			using IEnumerator<Type> typeEnumerator = containerTypes.GetEnumerator();

			var nameType = typeof(OpcName);

			while (typeEnumerator.MoveNext())
			{
				Type containerType = typeEnumerator.Current, uaType;

				// Types whose dependent assemblies are missing or fail to load are skipped instead
				// of aborting the whole scan.
				try
				{
					if (containerType.IsAbstract ||
						containerType.IsGenericType ||
						containerType.IsNested)
					{
						continue;
					}

					uaType = containerType.GetGenericInterfaceArgument(typeof(IOpcContainer<>));

					if (uaType != null)
					{
						NodeId typeId = null;

						if (OpcData.IsDataType(containerType))
						{
							typeId = containerType
								.GetDataTypeId()?
								.Resolve(context)?
								.GetUaNodeId();
						}
						else if (OpcNode.IsNodeType(containerType))
						{
							typeId = containerType
								.GetNodeTypeId()?
								.Resolve(context)?
								.GetUaNodeId();
						}
						else if (containerType.IsSubclassOf(typeof(OpcInstanceNode)))
						{
							try
							{
								if (containerType.GetConstructor(new Type[] { nameType }) != null)
								{
									// A throwaway instance with a placeholder name exists only to
									// read its type definition id. Any constructor failure is
									// swallowed and leaves typeId null.
									typeId = ((OpcInstanceNode)Activator.CreateInstance(containerType, new OpcName("a")))
										.TypeDefinitionId?
										.Resolve(context)?
										.GetUaNodeId();

									// Without a constructor taking the wrapped UA type, the
									// container keeps its type id entry but gets no wrapped-type
									// entry, so GetBestContainerType never picks it.
									if (containerType.GetConstructor(new Type[] { uaType }) == null)
									{
										uaType = null;
									}
								}
							}
							catch (Exception)
							{
							}
						}

						if (uaType != null)
						{
							containerMap.containerTypeUaType[containerType] = uaType;
						}

						if (typeId != null)
						{
							if (!containerMap.uaTypeIdContainerTypes.TryGetValue(typeId, out List<Type> containerTypeList))
							{
								containerTypeList = new List<Type>();
								containerMap.uaTypeIdContainerTypes.Add(typeId, containerTypeList);
							}

							containerTypeList.Add(containerType);
						}
					}
				}
				catch (FileNotFoundException)
				{
				}
				catch (FileLoadException)
				{
				}
			}

			return containerMap;
		}

		public Type GetBestContainerType(ISystemContext context, NodeId typeId, Type uaType)
		{
			Type bestContainerType = null;

			while (!NodeId.IsNull(typeId))
			{
				if (this.uaTypeIdContainerTypes.TryGetValue(typeId, out List<Type> containerTypes))
				{
					foreach (var type in containerTypes)
					{
						this.containerTypeUaType.TryGetValue(type, out Type currentUaType);

						// The first container in list order whose wrapped type is assignable from
						// uaType wins, even if a later one matches more closely.
						if (currentUaType != null && currentUaType.IsAssignableFrom(uaType))
						{
							bestContainerType = type;
							break;
						}
					}

					if (bestContainerType != null)
					{
						break;
					}
				}

				// With no match, the loop moves on to the supertype. It ends when FindSuperType
				// yields a null id, and in that case the result is null.
				typeId = context.TypeTable.FindSuperType(typeId);
			}

			return bestContainerType;
		}
	}
}
