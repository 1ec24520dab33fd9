using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Opc.DaldaNix {

	/// <summary>
	/// Provides information about a .NET type which is a node of the server.
	/// </summary>
	///
	internal class OpcReflectedNodeType : IOpcNodeTypeInfo {

		#region Private Static Fields

		private static readonly Dictionary<Type, OpcReflectedNodeType> Cache =
			new Dictionary<Type, OpcReflectedNodeType>();
		private static readonly Object CacheSyncRoot = new Object();

		#endregion

		#region Private Fields

		private readonly Metadata metadata;
		private readonly Type type;
		private OpcReflectedNodeTypeMember[] members;

		#endregion

		#region Private Constructors

		private OpcReflectedNodeType(Type type, IOpcNodeTypeInfo baseType)
			: this(type, baseType, type.GetNodeTypeId(), null) { }

		private OpcReflectedNodeType(Type type, IOpcNodeTypeInfo baseType, OpcNodeId typeId, OpcName name) {
			if (type == null)
				throw new ArgumentNullException(nameof(type));

			this.type = type;

			// A type without a node type identifier is marked unknown and is never reflected, so
			// metadata stays null.
			if (typeId == null) {
				this.IsUnknown = true;
			}
			else {
				// Query all member from the current type.
				var members = ReflectMembers(type).ToArray();
				// Process the available members.
				this.metadata = QueryMetadata(type, members);
			}

			this.BaseType = baseType;

			if (OpcName.IsNullOrEmpty(name)) {
				name = null;
			}

			var typeName = type.GetName();

			// A trailing "Base" becomes "Type", so "PumpBase" yields "PumpType"; the 4 removed
			// characters are "Base". This applies only when no name is passed in.
			if (typeName.EndsWith("Base", StringComparison.OrdinalIgnoreCase)) {
				typeName = typeName.Substring(0, typeName.Length - 4) + "Type";
			}

			// If no name was provided, generate one from the type name.
			var typeNodeName = name;
			if (typeNodeName == null) {
				typeNodeName = (typeId?.Namespace ?? OpcNamespace.Default).GetName(typeName);
			}
			this.Name = typeNodeName;
			// Without an identifier, the string id falls back to the passed name, then to the
			// rewritten type name. An empty name was already reset to null above.
			this.TypeId = typeId ?? new OpcNodeId(name?.Value ?? typeName ?? String.Empty);
		}

		#endregion

		#region Public Properties

		public IOpcNodeTypeInfo BaseType { get; }

		/// <summary>Gets the node type description.</summary>
		public String Description {
			get {
				// The OpcNodeTypeAttribute description takes precedence over DescriptionAttribute.
				// The result is null when neither is present.
				var typeAttribute =
					this.type.GetCustomAttribute<OpcNodeTypeAttribute>()?.Description ??
					this.type.GetCustomAttribute<DescriptionAttribute>()?.Description;

				return typeAttribute;
			}
		}

		/// <summary>Gets a value indicating whether the node type is abstract.</summary>
		public virtual Boolean IsAbstract {
			get { return this.type.IsAbstract; }
		}

		/// <summary>Gets a value indicating whether the node type is an object type.</summary>
		public virtual Boolean IsObject {
			// IsSubclassOf is false for OpcObjectNode itself.
			get { return this.type.IsSubclassOf(typeof(OpcObjectNode)); }
		}

		/// <summary>Gets a value indicating whether the node type is a variable type.</summary>
		public virtual Boolean IsVariable {
			get { return this.type.IsSubclassOf(typeof(OpcVariableNode)); }
		}

		/// <summary>
		/// Gets a value indicating whether the type is a standard system-defined
		/// data type.
		/// </summary>
		public Boolean IsSystemType => this.type.Assembly == this.GetType().Assembly;

		/// <summary>
		/// Gets a value indicating whether the type has no known node type identifier.
		/// </summary>
		public Boolean IsUnknown { get; }

		/// <summary>Gets the node type name.</summary>
		public OpcName Name { get; }

		/// <summary>
		/// Gets the full semantic identifier to the type of the node.
		/// </summary>
		public OpcNodeId TypeId { get; }

		/// <summary>Gets the CLR type to represent the node instances in the server.</summary>
		public Type UnderlyingType => this.type;

		#endregion

		/// <summary>
		/// Instance nodes map to the argument of their IOpcNodeContainer&lt;&gt; interface. Other
		/// members map by kind to the variable, property or method state type. Types unknown to the
		/// node type system fall back to reflection.
		/// </summary>
		internal static IOpcNodeTypeInfo GetTypeInfo(MemberInfo member, Type type) {
			if (type?.IsSubclassOf(typeof(OpcInstanceNode)) == true) {
				type = type.GetGenericInterfaceArgument(typeof(IOpcNodeContainer<>));
			}
			else if (member is FieldInfo) {
				type = typeof(Opc.Ua.BaseVariableState);
			}
			else if (member is PropertyInfo) {
				type = typeof(Opc.Ua.PropertyState);
			}
			else if (member is MethodInfo) {
				type = typeof(Opc.Ua.MethodState);
			}
			IOpcNodeTypeInfo typeInfo = OpcNodeTypeSystem.Default.GetType(type);
			if (typeInfo == null) {
				typeInfo = Of(type);
			}
			return typeInfo;
		}

		#region Private Static Methods

		private static Metadata QueryMetadata(Type type, OpcReflectedNodeTypeMember.Slim[] members) {
			var metadata = new Metadata(members);
			return metadata;
		}

		#endregion

		#region Public Methods

		IOpcNodeMemberInfo IOpcNodeTypeInfo.GetMember(String name)
			=> this.GetMember(name);

		IOpcNodeMemberInfo[] IOpcNodeTypeInfo.GetMembers()
			=> this.GetMembers();

		/// <summary>Returns the type member info with the specified member name.</summary>
		public OpcReflectedNodeTypeMember GetMember(String name)
			=> this.GetMembers().Where(member => String.Equals(member.Name, name, StringComparison.Ordinal)).FirstOrDefault();

		/// <summary>Returns all type member info instances defined on the type.</summary>
		public OpcReflectedNodeTypeMember[] GetMembers() {
			// This guard keeps unknown types away from the null metadata.
			if (this.IsUnknown) {
				return Array.Empty<OpcReflectedNodeTypeMember>();
			}
			// Members are built on the first call and then kept.
			if (this.members == null) {
				var membersWithTypeInfo = this.metadata.Members
					.Select(member => new { Member = member, Type = OpcReflectedNodeType.Of(member.DeclaringType) })
					.Select(info => new {
						Info = info,
						TypeInfo = GetTypeInfo(info.Member.Member, info.Member.Type)
					});
				this.members = membersWithTypeInfo.Select(entry 
					=> new OpcReflectedNodeTypeMember(entry.Info.Member, this, entry.Info.Type, entry.TypeInfo)).ToArray();
			}
			// A copy is returned so callers cannot alter the kept array.
			return this.members.ToArray();
		}


		public IEnumerable<OpcReference> References() {
			// Reflected types always report no references.
			yield break;
		}

		/// <summary>Returns the display name of the underlying CLR type.</summary>
		public override String ToString() {
			var name = this.Name;
			// When the name is empty, the CLR type name is shown instead.
			if (OpcName.IsNullOrEmpty(name)) {
				return this.type.ToString();
			}
			return name.Value;
		}

		#endregion

		#region Private Static Methods

		private static MemberInfo[] GetMembers(Type type) {
			// This is the chain from the topmost base below Object (ValueType for structs) down to
			// the type; C : B : A gives [A, B, C].
			var inheritance = new List<Type>() { type };
			var objectType = typeof(Object);
			if (type.IsValueType) objectType = typeof(ValueType);

			var baseType = type.BaseType;
			while (baseType != null && baseType != objectType) {
				inheritance.Insert(0, baseType);
				baseType = baseType.BaseType;
			}

			var origins =
				type.GetCustomAttribute<OpcNodeTypeMembersAttribute>()?.Origins ??
				OpcMemberOrigins.Default;
			// Static members are excluded, and only members declared on the type itself are
			// returned.
			var options = BindingFlags.DeclaredOnly | BindingFlags.Instance;

			// Add the candidates to the default binding flags used for a lookup.
			if ((origins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field) {
				options |= BindingFlags.GetField;
				options |= BindingFlags.SetField;
			}
			if ((origins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property) {
				options |= BindingFlags.GetProperty;
				options |= BindingFlags.SetProperty;
			}
			if ((origins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public) {
				options |= BindingFlags.Public;
			}
			// Any non-public origin needs NonPublic here; the finer split by visibility happens in
			// IsMemberOfOrigin.
			if (
				(origins & OpcMemberOrigins.NonPublic) == OpcMemberOrigins.NonPublic ||
				(origins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal ||
				(origins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected ||
				(origins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private) {
				options |= BindingFlags.NonPublic;
			}
			// Reflection returns nothing unless Public or NonPublic is set. Explicit origins, and
			// origins naming only fields and/or properties, therefore take both visibilities.
			if ((origins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit ||
				origins == OpcMemberOrigins.Field ||
				origins == OpcMemberOrigins.Property ||
				origins == (OpcMemberOrigins.Field | OpcMemberOrigins.Property)) {
				options |= BindingFlags.Public | BindingFlags.NonPublic;
			}

			var members = type.GetMembers(options)
				// Exclude special methods created by the compiler for fields/properties e.g.
				// property implementations as well as event add/remove methods.
				 .Where(member =>
					 member is FieldInfo ||
					 member is PropertyInfo ||
					 (member is MethodInfo method && !method.IsSpecialName))
				.Select(member => new {
					Member = member,
					Attribute = member.GetCustomAttribute<OpcNodeTypeIgnoreMemberAttribute>()
				})
				// Exclude members the user has explicitly marked as ignored.
				.Where(member => member.Attribute == null && IsMemberOfOrigin(member.Member, origins))
				// Exclude members whose type is a node.
				.Select(member => new {
					member.Member,
					MemberType = (member.Member as FieldInfo)?.FieldType ?? (member.Member as PropertyInfo)?.PropertyType
				})
				.Where(member => member.MemberType == null || !member.MemberType.IsSubclassOf(typeof(OpcNode)))
				// Get the declaring type of the member.
				.Select(member => new { member.Member, MemberTypeName = member.Member.DeclaringType })
				.Where(member => member.MemberTypeName !=null )
				.Select(member => new { member.Member, Index = inheritance.IndexOf(member.MemberTypeName) })
				.OrderBy(member => member.Index)
				.Select(member => member.Member);

			return members.ToArray();
		}

		private static Boolean IsMemberOfOrigin(MemberInfo member, OpcMemberOrigins origins) {
			var field = member as FieldInfo;
			var property = member as PropertyInfo;
			var method = member as MethodInfo;

			// Check if there is an attribute.
			var isNodeTypeMember = member.GetCustomAttribute<OpcNodeTypeMemberAttribute>() != null;

			var isPublic = default(Boolean);
			var isInternal = default(Boolean);
			var isProtected = default(Boolean);
			var isPrivate = default(Boolean);

			if (field != null) {
				// Readonly and const fields are dropped and can never match.
				if (field.IsInitOnly || field.IsLiteral) {
					field = null;
				}
				else {
					isPublic = field.IsPublic;
					isInternal = field.IsAssembly;
					isProtected = field.IsFamily;
					isPrivate = field.IsPrivate;
				}
			}
			else if (property != null) {
				var get = property.GetMethod;
				var set = property.SetMethod;
				// Properties need both a getter and a setter, neither of them abstract.
				if (get == null || get.IsAbstract || set == null || set.IsAbstract) {
					property = null;
				}
				else {
					// A visibility only counts when both accessors share it. A public getter with
					// a private setter matches neither Public nor Private.
					isPublic = get.IsPublic && set.IsPublic;
					isInternal = get.IsAssembly && set.IsAssembly;
					isProtected = get.IsFamily && set.IsFamily;
					isPrivate = get.IsPrivate && set.IsPrivate;
				}
			}
			else if (method != null) {
				isPublic = method.IsPublic;
				isInternal = method.IsAssembly;
				isProtected = method.IsFamily;
				isPrivate = method.IsPrivate;
			}

			var match = false;
			if (field != null || property != null || method != null) {
				var originField = (origins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field;
				var originProperty = (origins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property;
				var originMethod = (origins & OpcMemberOrigins.Method) == OpcMemberOrigins.Method;
				var originExplicit = (origins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit;

				if (!match) match = originField && field !=  null;
				if (!match) match = originProperty && property != null;
				if (!match) match = originMethod && method != null;

				// When no member kind is selected, any field, property or method qualifies.
				if (!originField && !originProperty && !originMethod) {
					match = field != null || property != null || method != null;
				}

				// An Explicit origin also requires the OpcNodeTypeMemberAttribute.
				match = match && (!originExplicit || isNodeTypeMember);
			}

			// Any origins value below Public skips the visibility check.
			var matchAccess = 
				origins < OpcMemberOrigins.Public ||
				((origins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public && isPublic) ||
				((origins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal && isInternal) ||
				((origins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected && isProtected) ||
				((origins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private && isPrivate);

			return match && matchAccess;
		}

		private static IEnumerable<OpcReflectedNodeTypeMember.Slim> ReflectMembers(Type type) {
			foreach (var member in GetMembers(type)) {
				yield return new OpcReflectedNodeTypeMember.Slim(member);
			}
		}

		#endregion

		#region Public Static Methods

		public static OpcReflectedNodeType Define<T>()
			=> OpcReflectedNodeType.Define(typeof(T));

		public static OpcReflectedNodeType Define<T>(OpcNodeId typeId, OpcName name)
			=> OpcReflectedNodeType.Define(typeof(T), typeId, name);

		public static OpcReflectedNodeType Define(Type type) {
			var typeId = type.GetNodeTypeId();
			// The name passed on here is built from the raw type name, so the "Base" to "Type"
			// rewrite in the constructor is skipped.
			var name = (typeId?.Namespace ?? OpcNamespace.Default).GetName(type.GetName());
			return Define(type, typeId, name);
		}

		public static OpcReflectedNodeType Define(Type type, OpcNodeId typeId, OpcName name) {
			if (type == null)
				throw new ArgumentNullException(nameof(type));

			lock (CacheSyncRoot) {
				OpcReflectedNodeType info;
				if (!Cache.TryGetValue(type, out info)) {
					// Only subclasses of OpcInstanceNode are cached; for any other type, null is
					// returned.
					if (type.IsSubclassOf(typeof(OpcInstanceNode))) {
						var baseType = type.BaseType;
						if (baseType == null) {
							info = new OpcReflectedNodeType(type, null, typeId, name);
						}
						else {
							IOpcNodeTypeInfo baseTypeInfo = null;
							// The base is resolved first through its node type id, then through
							// its UA state type, and only then by defining it.
							if (baseType.IsSubclassOf(typeof(OpcInstanceNode))) {
								var baseTypeId = baseType.GetNodeTypeId();
								if (baseTypeId != null) {
									baseTypeInfo = OpcNodeTypeSystem.Default.GetType(baseTypeId);
								}
								else {
									var baseUaType = baseType.GetGenericInterfaceArgument(typeof(IOpcNodeContainer<>));
									if (baseUaType != null && baseUaType.IsSubclassOf(typeof(Opc.Ua.BaseInstanceState))) {
										baseTypeInfo = OpcNodeTypeSystem.Default.GetType(baseUaType);
									}
								}
							}
							if (baseTypeInfo == null) {
								// The recursive call re-enters the lock on the same thread, which
								// Monitor permits.
								baseTypeInfo = Define(baseType);
							}
							info = new OpcReflectedNodeType(type, baseTypeInfo, typeId, name);
						}
						Cache.Add(type, info);
					}
				}

				return info;
			}
		}

		public static OpcNodeId GetTypeId<T>()
			=> OpcReflectedNodeType.GetTypeId(typeof(T));

		/// <summary>
		/// Gets the type id associated with the specified type.
		/// </summary>
		public static OpcNodeId GetTypeId(Type type) {
			if (type == null)
				throw new ArgumentNullException(nameof(type));

			lock (CacheSyncRoot) {
				OpcReflectedNodeType info;
				if (Cache.TryGetValue(type, out info)) {
					// Only types registered through Define are found; Of results are never cached.
					return info.TypeId;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the information about the CLR type representing the node type.
		/// </summary>
		public static OpcReflectedNodeType Of<T>()
			=> OpcReflectedNodeType.Of(typeof(T));

		/// <summary>
		/// Gets the information about the CLR type representing the node type.
		/// </summary>
		public static OpcReflectedNodeType Of(Type type) {
			if (type == null)
				throw new ArgumentNullException(nameof(type));

			lock (CacheSyncRoot) {
				OpcReflectedNodeType info;
				if (!Cache.TryGetValue(type, out info)) {
					var baseType = type.BaseType;
					if (baseType == null) {
						info = new OpcReflectedNodeType(type, null);
					}
					else {
						// Of never adds to the cache. Each call for an undefined type reflects the
						// whole base chain anew, ending where BaseType is null.
						info = new OpcReflectedNodeType(type, Of(baseType));
					}
				}

				return info;
			}
		}

		/// <summary>
		/// Gets the information about the CLR type representing the node type with
		/// the specified node identifier.
		/// </summary>
		public static OpcReflectedNodeType Of(OpcNodeId typeId) {
			if (typeId == null)
				throw new ArgumentNullException(nameof(typeId));

			lock (CacheSyncRoot) {
				// This is a linear scan that returns the first match in dictionary order, or null
				// when there is none.
				foreach (var info in Cache.Values) {
					if (info.TypeId == typeId) {
						return info;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Removes the information about the CLR type representing the node
		/// associated with the specified CLR type.
		/// </summary>
		public static void Undefine<T>()
			=> OpcReflectedNodeType.Undefine(typeof(T));

		/// <summary>
		/// Removes the information about the CLR type representing the node
		/// associated with the specified CLR type.
		/// </summary>
		public static void Undefine(Type type) {
			if (type == null)
				throw new ArgumentNullException(nameof(type));

			// The entry removed is keyed by the elementary type, not by the type as passed.
			type = type.GetElementaryType();

			lock (CacheSyncRoot) {
				Cache.Remove(type);
			}
		}

		#endregion

		#region Internal Classes

		internal class Metadata {
			public Metadata(OpcReflectedNodeTypeMember.Slim[] members) {
				this.Members = members;
			}
			public OpcReflectedNodeTypeMember.Slim[] Members { get; }
		}

		#endregion
	}
}
