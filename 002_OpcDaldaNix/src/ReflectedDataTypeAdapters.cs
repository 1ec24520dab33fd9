/*
 * Adapts reflected CLR data types and their members to the OPC data-type info model, and adds a
 * small exception-capture mechanism. DataTypeInfoAdapter wraps a ReflectedDataType and resolves
 * its base and field types through the dictionary's type system, first by CLR type and then by XML
 * name, building a new adapter when neither lookup succeeds. DataFieldInfoAdapter wraps a
 * MemberMetadata, which reads a field's or property's attributes on first use and caches the
 * result. ExceptionMonitor holds a handler chain that RaiseFirstChance invokes. An
 * ExceptionCollector subscribes to that chain when it is created, records exceptions raised on its
 * own thread, and unsubscribes when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml;
using Opc.DaldaNix;
internal sealed class ExceptionMonitor : IDisposable
{
	/// <summary>
	/// Multicast delegate chain changed only through the compare-and-swap loops below; it is null
	/// while no handler is attached.
	/// </summary>
	private EventHandler<FirstChanceExceptionEventArgs> firstChance;
	private readonly Uri serverUri;
	/// <summary>
	/// Nonzero while the monitor is active; Dispose2 sets it to zero.
	/// </summary>
	private int state;
	internal ExceptionMonitor(Uri serverUri)
	{
		ArgumentGuard.a(serverUri, ResourceStringCache.Lookup(414809908), false);
		this.serverUri = serverUri;
		// The low bit is always set here, so the stored value is never zero and IsActive starts
		// true whatever FlagSource.Next() returns.
		this.SetState(FlagSource.Next() | 1);
	}
	public void AddFirstChanceHandler(EventHandler<FirstChanceExceptionEventArgs> handler)
	{
		EventHandler<FirstChanceExceptionEventArgs> current = this.firstChance;
		EventHandler<FirstChanceExceptionEventArgs> previous;
		EventHandler<FirstChanceExceptionEventArgs> combined;
		// Lock-free add: delegates are immutable, so Combine builds a new chain, and the exchange
		// succeeds only if no other thread replaced the field since it was read; otherwise the
		// loop retries against the newer chain.
		do
		{
			previous = current;
			combined = (EventHandler<FirstChanceExceptionEventArgs>)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange<EventHandler<FirstChanceExceptionEventArgs>>(ref this.firstChance, combined, previous);
		}
		while (current != previous);
	}
	public void RemoveFirstChanceHandler(EventHandler<FirstChanceExceptionEventArgs> handler)
	{
		EventHandler<FirstChanceExceptionEventArgs> current = this.firstChance;
		EventHandler<FirstChanceExceptionEventArgs> previous;
		EventHandler<FirstChanceExceptionEventArgs> remaining;
		do
		{
			previous = current;
			// Delegate.Remove drops the last matching entry and returns null once the chain is
			// empty.
			remaining = (EventHandler<FirstChanceExceptionEventArgs>)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange<EventHandler<FirstChanceExceptionEventArgs>>(ref this.firstChance, remaining, previous);
		}
		while (current != previous);
	}
	public Uri GetServerUri()
	{
		return this.serverUri;
	}
	public int GetState()
	{
		return this.state;
	}
	private void SetState(int value)
	{
		this.state = value;
	}
	public bool IsActive()
	{
		return this.GetState() != 0;
	}
	public void Dispose()
	{
		this.Dispose2(true);
		GC.SuppressFinalize(this);
	}
	internal ExceptionCollector CreateCollector()
	{
		return new ExceptionCollector(this);
	}
	internal void RaiseFirstChance(Exception exception)
	{
		// Reading the field once into a local means a concurrent removal that empties the chain
		// cannot cause a null invocation between the check and the call.
		EventHandler<FirstChanceExceptionEventArgs> handler = this.firstChance;
		handler?.Invoke(this, new FirstChanceExceptionEventArgs(exception));
	}
	protected void Dispose2(bool disposing)
	{
		// Only the first disposing call on an active monitor does teardown; later calls see state
		// 0 and return without doing anything.
		if (disposing && this.IsActive())
		{
			this.SetState(0);
			EndpointDiscoveryFactory.a(this);
		}
	}
}
internal partial class DataTypeInfoAdapter : OpcDataTypeInfo
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly ReflectedDataType dataType;
	private OpcDataTypeInfo baseType;
	/// <summary>
	/// The base constructor runs before the guard, so a null dataType reaches it as OpcNodeId.Null
	/// and OpcName.Null.
	/// </summary>
	public DataTypeInfoAdapter(ReflectedDataType dataType, TypeDictionaryContext dictionary) : base(dictionary, dataType?.TypeId ?? OpcNodeId.Null, dataType?.Name ?? OpcName.Null)
	{
		ArgumentGuard.a(dataType, ResourceStringCache.Lookup(414792679), false);
		this.dataType = dataType;
	}
	public override OpcDataTypeInfo BaseType
	{
		get
		{
			// The result is cached only when non-null, so a base type that cannot be resolved is
			// looked up again on each access.
			if (this.baseType == null)
			{
				IOpcDataTypeInfo baseInfo = this.dataType.BaseType;
				if (baseInfo != null)
				{
					// The type system's registered type is preferred; a new adapter is built only
					// when the base itself is a ReflectedDataType that the type system does not
					// know.
					this.baseType = this.ResolveTypeInfo(baseInfo);
					if (this.baseType == null)
					{
						ReflectedDataType reflectedBase = baseInfo as ReflectedDataType;
						if (reflectedBase != null)
						{
							this.baseType = this.CreateAdapter(reflectedBase);
						}
					}
				}
			}
			return this.baseType;
		}
	}
	public override string Documentation
	{
		get
		{
			return this.dataType.GetDescription();
		}
	}
	public int GetFieldCount()
	{
		return this.dataType.GetMemberCount();
	}
	public int GetBitLength()
	{
		return this.dataType.GetByteSize();
	}
	public override OpcEncoding[] Encodings
	{
		get
		{
			return this.dataType.Encodings;
		}
	}
	public override OpcEncodingMask EncodingMask
	{
		get
		{
			// A null mask on the wrapped type falls back to the inherited mask.
			return this.dataType.EncodingMask ?? base.EncodingMask;
		}
	}
	public override bool IsArray
	{
		get
		{
			return this.dataType.IsArray;
		}
	}
	public override bool IsEnum
	{
		get
		{
			return this.dataType.IsEnum;
		}
	}
	public override bool IsOpaque
	{
		get
		{
			return this.dataType.IsOpaque;
		}
	}
	public override bool IsPrimitive
	{
		get
		{
			return this.dataType.IsPrimitive;
		}
	}
	public override bool IsStruct
	{
		get
		{
			return this.dataType.IsStruct;
		}
	}
	public static XmlQualifiedName GetQualifiedName(Type type, OpcDataTypeDictionary dictionary)
	{
		return OpcDataTypeInfo.GetXmlName((type != null) ? UaTypeConverter.GetTypeDisplayName(type) : null, dictionary);
	}
	/// <summary>
	/// Every adapter made here is an UnknownDataTypeInfo, whose IsUnknown depends on whether the
	/// wrapped type has fields.
	/// </summary>
	internal static DataTypeInfoAdapter Create(ReflectedDataType dataType, TypeDictionaryContext dictionary)
	{
		return new DataTypeInfoAdapter.UnknownDataTypeInfo(dataType, dictionary);
	}
	protected virtual OpcDataFieldInfo CreateFieldInfo(DataFieldInfoAdapter field)
	{
		ReflectedDataType declaringType = field.GetDeclaringType();
		// A declaring type that cannot be resolved is reported as this adapter.
		OpcDataTypeInfo declaringInfo = this.ResolveTypeInfo(declaringType) ?? this;
		IOpcDataTypeInfo fieldType = field.FieldType;
		// When the field's type is this same reflected type, ResolveTypeInfo returns this adapter
		// instead of building another one.
		OpcDataTypeInfo fieldInfo = this.ResolveTypeInfo(fieldType);
		if (fieldInfo == null)
		{
			ReflectedDataType reflectedFieldType = fieldType as ReflectedDataType;
			if (reflectedFieldType != null)
			{
				fieldInfo = this.CreateAdapter(reflectedFieldType);
			}
		}
		return new ResolvedFieldInfo(field, this, declaringInfo, fieldInfo, field.Name);
	}
	protected override Type GetUnderlyingType()
	{
		return this.dataType.UnderlyingType;
	}
	private DataTypeInfoAdapter CreateAdapter(ReflectedDataType dataType)
	{
		TypeDictionaryContext dictionary = (TypeDictionaryContext)base.TypeDictionary;
		return DataTypeInfoAdapter.Create(dataType, dictionary);
	}
	private OpcDataTypeInfo ResolveType(Type type)
	{
		// Lookups use the element type, and the array shape is rebuilt afterwards. For example,
		// int[,] is looked up as int, and the result is wrapped with MakeArrayType(2).
		Type elementType = UaTypeConverter.UnwrapElementType(type);
		OpcDataTypeSystem typeSystem = base.TypeDictionary.TypeSystem;
		OpcDataTypeInfo resolved = typeSystem.GetType(elementType);
		if (resolved == null)
		{
			XmlQualifiedName qualifiedName = this.GetTypeXmlName(elementType);
			// Second attempt: the type system is searched by XML qualified name when the lookup by
			// CLR type returns nothing.
			resolved = typeSystem.GetType(qualifiedName);
		}
		if (type.IsArray && resolved != null)
		{
			int arrayRank = type.GetArrayRank();
			// Rank 1 uses the parameterless MakeArrayType; every other rank passes the rank
			// explicitly.
			if (arrayRank == 1)
			{
				resolved = resolved.MakeArrayType();
			}
			else
			{
				resolved = resolved.MakeArrayType(arrayRank);
			}
		}
		return resolved;
	}
	private OpcDataTypeInfo ResolveTypeInfo(IOpcDataTypeInfo info)
	{
		OpcDataTypeInfo result;
		// Reference comparison: asking about the wrapped type itself returns this adapter.
		if (this.dataType == info)
		{
			result = this;
		}
		else
		{
			result = this.ResolveType(info.UnderlyingType);
		}
		return result;
	}
	private XmlQualifiedName GetTypeXmlName(Type type)
	{
		UaTypeConverter.GetEncodings(type);
		OpcEncoding encoding = base.Encoding;
		// With an encoding set on this type, the name goes into the encoding's namespace;
		// otherwise the dictionary supplies the namespace.
		return (encoding == null) ? DataTypeInfoAdapter.GetQualifiedName(type, base.TypeDictionary) : OpcDataTypeInfo.GetXmlName((type != null) ? UaTypeConverter.GetTypeDisplayName(type) : null, encoding.Namespace);
	}
	private sealed class UnknownDataTypeInfo : DataTypeInfoAdapter
	{
		public UnknownDataTypeInfo(ReflectedDataType dataType, TypeDictionaryContext dictionary) : base(dataType, dictionary)
		{
		}
		public override bool IsUnknown
		{
			get
			{
				return this.dataType.HasNoFields();
			}
		}
	}
}
internal static class EnumExtensions
{
	public static string GetEnumName(this Enum value)
	{
		ArgumentGuard.a(value, ResourceStringCache.Lookup(414809231), false);
		// Enum.GetName returns null when the value matches no single named constant, such as a
		// combination of flags.
		return Enum.GetName(value.GetType(), value);
	}
}
/// <summary>
/// Captures first-chance exceptions raised through one ExceptionMonitor on the thread that created
/// the collector. Dispose it to detach from the monitor.
/// </summary>
internal sealed class ExceptionCollector : IDisposable
{
	private readonly List<Exception> exceptions;
	private readonly int threadId;
	private readonly ExceptionMonitor monitor;
	internal ExceptionCollector(ExceptionMonitor monitor)
	{
		this.exceptions = new List<Exception>();
		// The creating thread's id filters what is recorded, so the list is only ever added to
		// from that thread.
		this.threadId = Thread.CurrentThread.ManagedThreadId;
		this.monitor = monitor;
		this.monitor.AddFirstChanceHandler(new EventHandler<FirstChanceExceptionEventArgs>(this.OnFirstChanceException));
	}
	public void Dispose()
	{
		this.Dispose3(true);
		GC.SuppressFinalize(this);
	}
	public IEnumerable<Exception> GetExceptions()
	{
		// Returns a snapshot array, so the caller cannot change the collector's list.
		return this.exceptions.ToArray();
	}
	protected void Dispose3(bool disposing)
	{
		if (disposing)
		{
			// A new delegate with the same target and method compares equal to the one added in
			// the constructor, so Delegate.Remove finds and removes that entry.
			this.monitor.RemoveFirstChanceHandler(new EventHandler<FirstChanceExceptionEventArgs>(this.OnFirstChanceException));
		}
	}
	private void OnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
	{
		if (Thread.CurrentThread.ManagedThreadId == this.threadId)
		{
			this.exceptions.Add(e.Exception);
		}
	}
}
/// <summary>
/// Exposes one reflected field or property as an IOpcDataFieldInfo. Naming, length, offset and
/// switch data come from the wrapped MemberMetadata; value access goes through reflection on its
/// MemberInfo.
/// </summary>
internal sealed class DataFieldInfoAdapter : IOpcDataFieldInfo
{
	private readonly DataFieldInfoAdapter.MemberMetadata metadata;
	private readonly ReflectedDataType declaringType;
	private readonly IOpcDataTypeInfo fieldType;
	private readonly ReflectedDataType reflectedType;
	public DataFieldInfoAdapter(DataFieldInfoAdapter.MemberMetadata metadata, ReflectedDataType reflectedType, ReflectedDataType declaringType, IOpcDataTypeInfo fieldType)
	{
		ArgumentGuard.a(metadata, ResourceStringCache.Lookup(414782056), false);
		this.metadata = metadata;
		this.reflectedType = reflectedType;
		this.declaringType = declaringType;
		this.fieldType = fieldType;
	}
	public ReflectedDataType GetDeclaringType()
	{
		return this.declaringType;
	}
	IOpcDataTypeInfo IOpcDataFieldInfo.DeclaringType
	{
		get
		{
			return this.GetDeclaringType();
		}
	}
	public string GetDescription()
	{
		return this.metadata.GetDescription();
	}
	public IOpcDataTypeInfo FieldType
	{
		get
		{
			return this.fieldType;
		}
	}
	public bool IsFlagged()
	{
		return this.metadata.IsFlagged();
	}
	public bool IsSecondary()
	{
		return this.metadata.IsSecondary();
	}
	public bool IsOptional
	{
		get
		{
			// A member counts as optional exactly when it has a switch, and that includes
			// Nullable<T> members given an implicit switch by GetSwitch2.
			return this.metadata.HasSwitch();
		}
	}
	public OpcMemberLength Length
	{
		get
		{
			return this.metadata.GetLength2();
		}
	}
	public string Name
	{
		get
		{
			return this.metadata.GetName();
		}
	}
	public int GetOffset()
	{
		return this.metadata.GetOffset();
	}
	public ReflectedDataType GetReflectedType()
	{
		return this.reflectedType;
	}
	IOpcDataTypeInfo IOpcDataFieldInfo.ReflectedType
	{
		get
		{
			return this.GetReflectedType();
		}
	}
	public OpcMemberSwitch Switch
	{
		get
		{
			return this.metadata.GetSwitch2();
		}
	}
	public Type GetDataType()
	{
		return this.metadata.GetDataType();
	}
	public object GetValue(object instance)
	{
		MemberInfo member = this.metadata.GetMember();
		FieldInfo field = member as FieldInfo;
		object result;
		if (field != null)
		{
			result = field.GetValue(instance);
		}
		else
		{
			PropertyInfo property = member as PropertyInfo;
			if (property != null && property.CanRead)
			{
				result = property.GetValue(instance);
			}
			else
			{
				// Reached for a write-only property or for a member that is neither a field nor a
				// property.
				result = null;
			}
		}
		return result;
	}
	public void SetValue(object instance, object value)
	{
		MemberInfo member = this.metadata.GetMember();
		FieldInfo field = member as FieldInfo;
		// Readonly fields and properties without a setter are skipped without any error, leaving
		// the instance unchanged.
		if (field != null && !field.IsInitOnly)
		{
			field.SetValue(instance, value);
		}
		else
		{
			PropertyInfo property = member as PropertyInfo;
			if (property != null && property.CanWrite)
			{
				property.SetValue(instance, value);
			}
		}
	}
	public override string ToString()
	{
		Type type = this.FieldType.UnderlyingType;
		string result;
		if (type == null)
		{
			result = string.Format(ResourceStringCache.Lookup(415068578), this.FieldType, this.Name);
		}
		else
		{
			// A Nullable<T> field type is shown as T, using a different format string from plain
			// types.
			if (UaTypeConverter.IsNullableType(type))
			{
				type = Nullable.GetUnderlyingType(type);
				result = string.Format(ResourceStringCache.Lookup(414777563), type, this.Name);
			}
			else
			{
				result = string.Format(ResourceStringCache.Lookup(415068578), type, this.Name);
			}
		}
		return result;
	}
	public sealed class MemberMetadata
	{
		/// <summary>
		/// Position of the member, or -1 when built without one; -1 turns off switch lookup in
		/// GetSwitch2.
		/// </summary>
		private readonly int index;
		private string description;
		private int offset;
		private OpcMemberLength length;
		private OpcMemberSwitch memberSwitch;
		private string name;
		private Type dataType;
		private bool isFlagged;
		private bool isSecondary;
		private readonly MemberInfo member;
		public MemberMetadata(MemberInfo member)
		{
			ArgumentGuard.a(member, ResourceStringCache.Lookup(414783705), false);
			this.member = member;
			this.index = -1;
		}
		public MemberMetadata(MemberInfo member, int index) : this(member)
		{
			this.index = index;
		}
		public Type GetDeclaringType()
		{
			return this.GetMember().DeclaringType;
		}
		public string GetDescription()
		{
			if (this.description == null)
			{
				MemberInfo memberInfo = this.GetMember();
				OpcDataTypeMemberAttribute opcDataTypeMemberAttribute = AttributeExtensions.GetAttribute<OpcDataTypeMemberAttribute>(memberInfo);
				// OpcDataTypeMemberAttribute.Description wins, and DescriptionAttribute is the
				// fallback. A null result is not cached, so the attributes are read again on the
				// next call.
				this.description = ((opcDataTypeMemberAttribute != null) ? opcDataTypeMemberAttribute.Description : null);
				if (this.description == null)
				{
					DescriptionAttribute descriptionAttribute = AttributeExtensions.GetAttribute<DescriptionAttribute>(memberInfo);
					this.description = ((descriptionAttribute != null) ? descriptionAttribute.Description : null);
				}
			}
			return this.description;
		}
		public OpcMemberLength GetLength2()
		{
			if (this.length == null)
			{
				OpcDataTypeMemberLengthAttribute opcDataTypeMemberLengthAttribute = AttributeExtensions.GetAttribute<OpcDataTypeMemberLengthAttribute>(this.GetMember());
				this.length = ((opcDataTypeMemberLengthAttribute != null) ? opcDataTypeMemberLengthAttribute.GetLength() : null);
			}
			return this.length;
		}
		public bool IsFlagged()
		{
			return this.isFlagged;
		}
		public void SetFlagged(bool value)
		{
			this.isFlagged = value;
		}
		public bool IsSecondary()
		{
			return this.isSecondary;
		}
		public void SetSecondary(bool value)
		{
			this.isSecondary = value;
		}
		public bool HasSwitch()
		{
			return this.GetSwitch2() != null;
		}
		public MemberInfo GetMember()
		{
			return this.member;
		}
		public Type GetMemberType()
		{
			MemberInfo memberInfo = this.GetMember();
			FieldInfo field = memberInfo as FieldInfo;
			Type result;
			if (field != null)
			{
				result = field.FieldType;
			}
			else
			{
				PropertyInfo property = memberInfo as PropertyInfo;
				if (property != null)
				{
					result = property.PropertyType;
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
		public string GetName()
		{
			if (this.name == null)
			{
				MemberInfo memberInfo = this.GetMember();
				OpcDataTypeMemberAttribute opcDataTypeMemberAttribute = AttributeExtensions.GetAttribute<OpcDataTypeMemberAttribute>(memberInfo);
				this.name = ((opcDataTypeMemberAttribute != null) ? opcDataTypeMemberAttribute.Name : null);
				if (this.name == null)
				{
					// The CLR member name is the fallback, so after the first call the name is
					// never null.
					this.name = memberInfo.Name;
				}
			}
			return this.name;
		}
		public bool MatchesDefaultName()
		{
			return this.NameEquals(ResourceStringCache.Lookup(414777664));
		}
		public int GetOffset()
		{
			// Zero doubles as not-yet-read. A stored offset of zero is therefore looked up again
			// on each call, and a member without the attribute yields -1.
			if (this.offset == 0)
			{
				OpcDataTypeMemberOffsetAttribute opcDataTypeMemberOffsetAttribute = AttributeExtensions.GetAttribute<OpcDataTypeMemberOffsetAttribute>(this.GetMember());
				this.offset = ((opcDataTypeMemberOffsetAttribute != null) ? opcDataTypeMemberOffsetAttribute.Offset : -1);
			}
			return this.offset;
		}
		public OpcMemberSwitch GetSwitch2()
		{
			// Derived only once and only for indexed members. A member created without an index
			// gets a switch only through SetSwitch.
			if (this.memberSwitch == null && this.index != -1)
			{
				OpcDataTypeMemberSwitchAttribute opcDataTypeMemberSwitchAttribute = AttributeExtensions.GetAttribute<OpcDataTypeMemberSwitchAttribute>(this.GetMember());
				this.memberSwitch = ((opcDataTypeMemberSwitchAttribute != null) ? opcDataTypeMemberSwitchAttribute.GetSwitch(this.index) : null);
				if (this.memberSwitch == null)
				{
					Type type = this.GetMemberType();
					// A Nullable<T> member without a switch attribute gets a switch built from its
					// own index. For example, a Nullable<int> member at index 3 gets new
					// OpcMemberSwitch(3).
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
					{
						this.memberSwitch = new OpcMemberSwitch(this.index);
					}
				}
			}
			return this.memberSwitch;
		}
		public void SetSwitch(OpcMemberSwitch value)
		{
			this.memberSwitch = value;
		}
		public int GetBit()
		{
			OpcMemberSwitch opcMemberSwitch = this.GetSwitch2();
			// The switch's bit wins when a switch exists; otherwise the index is used. A
			// non-nullable member at index 3 with no switch yields 3, and an unindexed member
			// without a set switch yields -1.
			return ((opcMemberSwitch != null) ? new int?(opcMemberSwitch.Bit) : null) ?? this.index;
		}
		public Type GetDataType()
		{
			if (this.dataType == null)
			{
				OpcDataTypeMemberAttribute opcDataTypeMemberAttribute = AttributeExtensions.GetAttribute<OpcDataTypeMemberAttribute>(this.GetMember());
				// An explicit Type on OpcDataTypeMemberAttribute overrides the member's declared
				// type.
				this.dataType = ((opcDataTypeMemberAttribute != null) ? opcDataTypeMemberAttribute.Type : null);
				if (this.dataType == null)
				{
					this.dataType = this.GetMemberType();
				}
				Type type = null;
				// Unless the type carries OpcDataTypeAttribute, any type from which
				// UaTypeConverter.TryGetElementType extracts an element type T is stored as T[].
				if (AttributeExtensions.GetAttribute<OpcDataTypeAttribute>(this.dataType) == null && UaTypeConverter.TryGetElementType(this.dataType, out type))
				{
					this.dataType = type.MakeArrayType();
				}
			}
			return this.dataType;
		}
		public bool NameEquals(string value)
		{
			// Ordinal comparison, so case and culture differences count as a mismatch.
			return string.Equals(this.GetName(), value, StringComparison.Ordinal);
		}
	}
}
internal static class ExceptionExtensions
{
	public static bool FailFastIfOutOfMemory(this Exception exception)
	{
		// An OutOfMemoryException ends the process at once through Environment.FailFast.
		if (exception is OutOfMemoryException)
		{
			Environment.FailFast(exception.Message, exception);
		}
		// Every other exception gets true.
		return true;
	}
}
