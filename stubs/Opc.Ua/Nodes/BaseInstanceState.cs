// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// instances (objects, variables, properties, methods) and the variable value path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    #region BaseInstanceState
    /// <summary>A node that is an instance of a type: it has a parent, a type definition and a modelling rule.</summary>
    public abstract partial class BaseInstanceState : NodeState
    {
        protected BaseInstanceState(NodeClass nodeClass, NodeState parent) : base(nodeClass)
        {
            Parent = parent;
        }

        public NodeState Parent { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public NodeId TypeDefinitionId { get; set; }
        public NodeId ModellingRuleId { get; set; }

        /// <summary>The type definition the instance gets when none is set.</summary>
        protected virtual NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris)
        {
            return null;
        }

        /// <summary>The reference from the parent when none is set.</summary>
        internal virtual NodeId DefaultReferenceTypeId()
        {
            return ReferenceTypeIds.HasComponent;
        }

        protected override void Initialize(ISystemContext context)
        {
            ApplyDefaults(context);
            base.Initialize(context);
        }

        internal override void ApplyDefaults(ISystemContext context)
        {
            if (NodeId.IsNull(TypeDefinitionId))
            {
                TypeDefinitionId = GetDefaultTypeDefinitionId(context?.NamespaceUris);
            }

            if (NodeId.IsNull(ReferenceTypeId) && Parent != null)
            {
                ReferenceTypeId = DefaultReferenceTypeId();
            }
        }

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            if (source is BaseInstanceState instance)
            {
                ReferenceTypeId = ReferenceTypeId ?? instance.ReferenceTypeId;
                TypeDefinitionId = TypeDefinitionId ?? instance.TypeDefinitionId;
                ModellingRuleId = ModellingRuleId ?? instance.ModellingRuleId;
            }

            base.Initialize(context, source);
        }

        public override void GetReferences(ISystemContext context, IList<IReference> references)
        {
            if (!NodeId.IsNull(TypeDefinitionId))
            {
                references.Add(new NodeStateReference(ReferenceTypeIds.HasTypeDefinition, false, TypeDefinitionId));
            }

            if (!NodeId.IsNull(ModellingRuleId))
            {
                references.Add(new NodeStateReference(ReferenceTypeIds.HasModellingRule, false, ModellingRuleId));
            }

            if (Parent != null && !NodeId.IsNull(ReferenceTypeId))
            {
                references.Add(new NodeStateReference(ReferenceTypeId, true, Parent));
            }

            base.GetReferences(context, references);
        }

        /// <summary>The browse names from the top parent down to this node.</summary>
        public IList<QualifiedName> GetBrowsePath()
        {
            var path = new List<QualifiedName>();

            for (NodeState node = this; node is BaseInstanceState instance && instance.Parent != null; node = instance.Parent)
            {
                path.Insert(0, node.BrowseName);
            }

            return path;
        }
    }
    #endregion

    #region BaseObjectState
    /// <summary>An object.</summary>
    public partial class BaseObjectState : BaseInstanceState
    {
        public BaseObjectState(NodeState parent) : base(NodeClass.Object, parent)
        {
        }

        public static NodeState Construct(NodeState parent) => new BaseObjectState(parent);

        /// <summary>Whether events can be subscribed or read from history on the object.</summary>
        public byte EventNotifier
        {
            get => m_eventNotifier;
            set { m_eventNotifier = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.BaseObjectType;

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            if (source is BaseObjectState obj) m_eventNotifier = obj.m_eventNotifier;
            base.Initialize(context, source);
        }

        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            if (attributeId == Attributes.EventNotifier)
            {
                value = m_eventNotifier;
                return ServiceResult.Good;
            }

            return base.ReadNonValueAttribute(context, attributeId, ref value);
        }

        protected override ServiceResult WriteNonValueAttribute(ISystemContext context, uint attributeId, object value)
        {
            if (attributeId == Attributes.EventNotifier)
            {
                var denied = CheckWriteMask(attributeId);
                if (denied != null) return denied;
                EventNotifier = Convert.ToByte(value);
                return ServiceResult.Good;
            }

            return base.WriteNonValueAttribute(context, attributeId, value);
        }

        private byte m_eventNotifier;
    }

    /// <summary>A folder.</summary>
    public partial class FolderState : BaseObjectState
    {
        public FolderState(NodeState parent) : base(parent)
        {
        }

        public new static NodeState Construct(NodeState parent) => new FolderState(parent);

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.FolderType;
    }
    #endregion

    #region BaseVariableState
    /// <summary>A variable: a value with its data type, rank, access levels, status and timestamp.</summary>
    public abstract partial class BaseVariableState : BaseInstanceState
    {
        protected BaseVariableState(NodeState parent) : base(NodeClass.Variable, parent)
        {
            m_dataType = DataTypeIds.BaseDataType;
            m_valueRank = ValueRanks.Any;
            m_accessLevel = AccessLevels.CurrentRead;
            m_userAccessLevel = AccessLevels.CurrentRead;
            m_minimumSamplingInterval = -1;
            m_timestamp = DateTime.MinValue;
            m_statusCode = StatusCodes.Good;
        }

        #region Attributes
        /// <summary>The value. Setting it tells the handle (when it provides values) and marks the value changed.</summary>
        public object Value
        {
            get => m_value;
            set
            {
                if (value is Variant variant) value = variant.Value;
                m_value = value;
                (Handle as INodeValueProvider)?.ChangeValue(value);
                ChangeMasks |= NodeStateChangeMasks.Value;
            }
        }

        public Variant WrappedValue
        {
            get => new Variant(m_value);
            set => Value = value.Value;
        }

        public NodeId DataType
        {
            get => m_dataType;
            set { m_dataType = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public int ValueRank
        {
            get => m_valueRank;
            set { m_valueRank = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public ReadOnlyList<uint> ArrayDimensions
        {
            get => m_arrayDimensions;
            set { m_arrayDimensions = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public byte AccessLevel
        {
            get => m_accessLevel;
            set { m_accessLevel = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public byte UserAccessLevel
        {
            get => m_userAccessLevel;
            set { m_userAccessLevel = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public double MinimumSamplingInterval
        {
            get => m_minimumSamplingInterval;
            set { m_minimumSamplingInterval = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public bool Historizing
        {
            get => m_historizing;
            set { m_historizing = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        /// <summary>When the value was last changed at its source.</summary>
        public DateTime Timestamp
        {
            get => m_timestamp;
            set { m_timestamp = value; ChangeMasks |= NodeStateChangeMasks.Value; }
        }

        public StatusCode StatusCode
        {
            get => m_statusCode;
            set { m_statusCode = value; ChangeMasks |= NodeStateChangeMasks.Value; }
        }

        /// <summary>Whether a write of a value of another type is turned away.</summary>
        public bool TypeCheckingRequired { get; set; }

        public NodeValueEventHandler OnReadValue;
        public NodeValueEventHandler OnWriteValue;
        public NodeValueSimpleEventHandler OnSimpleReadValue;
        public NodeValueSimpleEventHandler OnSimpleWriteValue;
        #endregion

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.BaseVariableType;

        /// <summary>Gives the variable the data type and rank of T, and the default value of a value type.</summary>
        protected void SetTypeOf<T>()
        {
            m_dataType = VariableTypes.GetDataTypeId(typeof(T));
            m_valueRank = VariableTypes.GetValueRank(typeof(T));

            if (typeof(T).IsValueType)
            {
                m_value = default(T);
            }
        }

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            if (source is BaseVariableState variable)
            {
                m_value = CopyValue(variable.m_value);
                m_dataType = variable.m_dataType;
                m_valueRank = variable.m_valueRank;
                m_arrayDimensions = variable.m_arrayDimensions;
                m_accessLevel = variable.m_accessLevel;
                m_userAccessLevel = variable.m_userAccessLevel;
                m_minimumSamplingInterval = variable.m_minimumSamplingInterval;
                m_historizing = variable.m_historizing;
                m_timestamp = variable.m_timestamp;
                m_statusCode = variable.m_statusCode;
            }

            base.Initialize(context, source);
        }

        /// <summary>The (user) access level as read: the Handle may answer for the node.</summary>
        private byte GetAccessLevel(ISystemContext context, bool user)
        {
            object value = null;
            var result = ReadNonValueAttribute(context, user ? Attributes.UserAccessLevel : Attributes.AccessLevel, ref value);
            return !ServiceResult.IsBad(result) && value is byte level ? level : user ? m_userAccessLevel : m_accessLevel;
        }

        /// <summary>The data type as read: the Handle may answer for the node.</summary>
        private NodeId GetDataType(ISystemContext context)
        {
            object value = null;
            var result = ReadNonValueAttribute(context, Attributes.DataType, ref value);
            return !ServiceResult.IsBad(result) && value is NodeId dataType ? dataType : m_dataType;
        }

        /// <summary>The value rank as read: the Handle may answer for the node.</summary>
        private int GetValueRank(ISystemContext context)
        {
            object value = null;
            var result = ReadNonValueAttribute(context, Attributes.ValueRank, ref value);
            return !ServiceResult.IsBad(result) && value is int valueRank ? valueRank : m_valueRank;
        }

        /// <summary>A copy of a value that callers could change in place (arrays).</summary>
        internal static object CopyValue(object value)
        {
            // Only arrays are copied, and only one level deep by Array.Clone, so array elements
            // that are objects stay shared between copies; the stack's copy policy clones values
            // through Utils.Clone, which also clones such elements.
            return value is Array array ? array.Clone() : value;
        }

        #region Value read and write
        protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
        {
            if ((GetAccessLevel(context, false) & AccessLevels.CurrentRead) == 0)
            {
                return new ServiceResult(StatusCodes.BadNotReadable);
            }

            if ((GetAccessLevel(context, true) & AccessLevels.CurrentRead) == 0)
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied);
            }

            object current = CopyValue(m_value);
            var statusCode = m_statusCode;
            var timestamp = m_timestamp;
            ServiceResult result = null;

            if (Handle is INodeValueProvider provider)
            {
                result = provider.Read(context, this, indexRange, dataEncoding, ref current, ref statusCode, ref timestamp);
            }
            else if (OnReadValue != null)
            {
                result = OnReadValue(context, this, indexRange, dataEncoding, ref current, ref statusCode, ref timestamp);
            }
            else if (OnSimpleReadValue != null)
            {
                result = OnSimpleReadValue(context, this, ref current);
            }

            if (ServiceResult.IsBad(result))
            {
                return result;
            }

            // Only the index range is applied here, and dataEncoding goes no further than the
            // handlers above; the stack's read also applies the requested data encoding to the
            // value.
            var ranged = indexRange.ApplyRange(ref current);

            if (StatusCode.IsBad(ranged))
            {
                return new ServiceResult(ranged);
            }

            value = current;
            sourceTimestamp = timestamp;

            if (result != null && !ServiceResult.IsGood(result))
            {
                return result;
            }

            return StatusCode.IsGood(statusCode) ? ServiceResult.Good : new ServiceResult(statusCode);
        }

        protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
        {
            if ((GetAccessLevel(context, false) & AccessLevels.CurrentWrite) == 0)
            {
                return new ServiceResult(StatusCodes.BadNotWritable);
            }

            if ((GetAccessLevel(context, true) & AccessLevels.CurrentWrite) == 0)
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied);
            }

            if (value is Variant variant)
            {
                value = variant.Value;
            }

            if (indexRange.Begin >= 0)
            {
                object target = CopyValue(m_value);
                var updated = indexRange.UpdateRange(ref target, value);

                if (StatusCode.IsBad(updated))
                {
                    return new ServiceResult(updated);
                }

                value = target;
            }

            if (value != null && TypeInfo.IsInstanceOfDataType(value, GetDataType(context), GetValueRank(context), context.NamespaceUris, context.TypeTable) == null)
            {
                return new ServiceResult(StatusCodes.BadTypeMismatch);
            }

            ServiceResult result = null;

            if (Handle is INodeValueProvider provider)
            {
                result = provider.Write(context, this, indexRange, null, ref value, ref statusCode, ref sourceTimestamp);
            }
            else if (OnWriteValue != null)
            {
                result = OnWriteValue(context, this, indexRange, null, ref value, ref statusCode, ref sourceTimestamp);
            }
            else if (OnSimpleWriteValue != null)
            {
                result = OnSimpleWriteValue(context, this, ref value);
            }

            if (ServiceResult.IsBad(result))
            {
                return result;
            }

            // Set through the property, so the Handle hears of the new value.
            Value = value;
            m_statusCode = statusCode;
            m_timestamp = sourceTimestamp == DateTime.MinValue ? DateTime.UtcNow : sourceTimestamp;
            return ServiceResult.Good;
        }

        #endregion

        #region Other attributes
        /// <summary>
        /// Handle provider interfaces stand in here for the stack's per-attribute delegates
        /// (OnReadDataType, OnReadValueRank, OnReadAccessLevel and the like);
        /// MinimumSamplingInterval gets no hook at all in this stub, while the stack has
        /// OnReadMinimumSamplingInterval.
        /// </summary>
        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            ServiceResult result = null;

            switch (attributeId)
            {
                case Attributes.DataType:
                {
                    var dataType = m_dataType;
                    if (Handle is INodeDataTypeProvider provider) result = provider.Read(context, this, ref dataType);
                    value = dataType;
                    break;
                }

                case Attributes.ValueRank:
                {
                    var valueRank = m_valueRank;
                    if (Handle is INodeValueRankProvider provider) result = provider.Read(context, this, ref valueRank);
                    value = valueRank;
                    break;
                }

                case Attributes.ArrayDimensions:
                {
                    IList<uint> dimensions = m_arrayDimensions;
                    if (Handle is INodeArrayDimensionsProvider provider) result = provider.Read(context, this, ref dimensions);
                    value = dimensions?.ToArray();
                    break;
                }

                case Attributes.AccessLevel:
                {
                    var accessLevel = m_accessLevel;
                    if (Handle is INodeAccessLevelProvider provider) result = provider.Read(context, this, ref accessLevel);
                    value = accessLevel;
                    break;
                }

                case Attributes.UserAccessLevel:
                {
                    var accessLevel = m_userAccessLevel;
                    if (Handle is INodeUserAccessLevelProvider provider) result = provider.Read(context, this, ref accessLevel);
                    value = accessLevel;
                    break;
                }

                case Attributes.MinimumSamplingInterval:
                    value = m_minimumSamplingInterval;
                    break;

                case Attributes.Historizing:
                {
                    var historizing = m_historizing;
                    if (Handle is INodeHistorizingProvider provider) result = provider.Read(context, this, ref historizing);
                    value = historizing;
                    break;
                }

                default:
                    return base.ReadNonValueAttribute(context, attributeId, ref value);
            }

            return result ?? ServiceResult.Good;
        }

        protected override ServiceResult WriteNonValueAttribute(ISystemContext context, uint attributeId, object value)
        {
            if (attributeId < Attributes.DataType || attributeId > Attributes.Historizing)
            {
                return base.WriteNonValueAttribute(context, attributeId, value);
            }

            var denied = CheckWriteMask(attributeId);

            if (denied != null)
            {
                return denied;
            }

            ServiceResult result = null;

            switch (attributeId)
            {
                case Attributes.DataType:
                {
                    var dataType = (NodeId)value;
                    if (Handle is INodeDataTypeProvider provider) result = provider.Write(context, this, ref dataType);
                    if (!ServiceResult.IsBad(result)) DataType = dataType;
                    break;
                }

                case Attributes.ValueRank:
                {
                    var valueRank = Convert.ToInt32(value);
                    if (Handle is INodeValueRankProvider provider) result = provider.Write(context, this, ref valueRank);
                    if (!ServiceResult.IsBad(result)) ValueRank = valueRank;
                    break;
                }

                case Attributes.ArrayDimensions:
                {
                    IList<uint> dimensions = (value as uint[])?.ToList() ?? value as IList<uint>;
                    if (Handle is INodeArrayDimensionsProvider provider) result = provider.Write(context, this, ref dimensions);
                    if (!ServiceResult.IsBad(result)) ArrayDimensions = dimensions == null ? null : new ReadOnlyList<uint>(dimensions);
                    break;
                }

                case Attributes.AccessLevel:
                {
                    var accessLevel = Convert.ToByte(value);
                    if (Handle is INodeAccessLevelProvider provider) result = provider.Write(context, this, ref accessLevel);
                    if (!ServiceResult.IsBad(result)) AccessLevel = accessLevel;
                    break;
                }

                case Attributes.UserAccessLevel:
                {
                    var accessLevel = Convert.ToByte(value);
                    if (Handle is INodeUserAccessLevelProvider provider) result = provider.Write(context, this, ref accessLevel);
                    if (!ServiceResult.IsBad(result)) UserAccessLevel = accessLevel;
                    break;
                }

                case Attributes.MinimumSamplingInterval:
                    MinimumSamplingInterval = Convert.ToDouble(value);
                    break;

                case Attributes.Historizing:
                {
                    var historizing = Convert.ToBoolean(value);
                    if (Handle is INodeHistorizingProvider provider) result = provider.Write(context, this, ref historizing);
                    if (!ServiceResult.IsBad(result)) Historizing = historizing;
                    break;
                }
            }

            return result ?? ServiceResult.Good;
        }
        #endregion

        #region Private Fields
        private object m_value;
        private NodeId m_dataType;
        private int m_valueRank;
        private ReadOnlyList<uint> m_arrayDimensions;
        private byte m_accessLevel;
        private byte m_userAccessLevel;
        private double m_minimumSamplingInterval;
        private bool m_historizing;
        private DateTime m_timestamp;
        private StatusCode m_statusCode;
        #endregion
    }

    /// <summary>Gives typed variables the data type and rank of their .NET value type.</summary>
    internal static partial class VariableTypes
    {
        /// <summary>The built-in data type id (i=1..25, or a well known one) of a .NET type.</summary>
        public static NodeId GetDataTypeId(Type type)
        {
            if (type.IsArray && type != typeof(byte[])) type = type.GetElementType();
            if (type.IsEnum) return DataTypeIds.Enumeration;

            uint id;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: id = 1; break;
                case TypeCode.SByte: id = 2; break;
                case TypeCode.Byte: id = 3; break;
                case TypeCode.Int16: id = 4; break;
                case TypeCode.UInt16: id = 5; break;
                case TypeCode.Int32: id = 6; break;
                case TypeCode.UInt32: id = 7; break;
                case TypeCode.Int64: id = 8; break;
                case TypeCode.UInt64: id = 9; break;
                case TypeCode.Single: id = 10; break;
                case TypeCode.Double: id = 11; break;
                case TypeCode.String: id = 12; break;
                case TypeCode.DateTime: id = 13; break;
                default:
                    id = type == typeof(Guid) || type == typeof(Uuid) ? 14u
                        : type == typeof(byte[]) ? 15u
                        : type == typeof(System.Xml.XmlElement) ? 16u
                        : type == typeof(NodeId) ? 17u
                        : type == typeof(ExpandedNodeId) ? 18u
                        : type == typeof(StatusCode) ? 19u
                        : type == typeof(QualifiedName) ? 20u
                        : type == typeof(LocalizedText) ? 21u
                        : type == typeof(ExtensionObject) ? 22u
                        : type == typeof(DataValue) ? 23u
                        : type == typeof(DiagnosticInfo) ? 25u
                        : typeof(IEncodeable).IsAssignableFrom(type) ? 22u
                        : 24u;
                    break;
            }

            return new NodeId(id);
        }

        public static int GetValueRank(Type type)
        {
            return type.IsArray && type != typeof(byte[]) ? ValueRanks.OneDimension : ValueRanks.Scalar;
        }

        /// <summary>The value as T: itself, unwrapped from a variant, or converted.</summary>
        public static T As<T>(object value)
        {
            if (value is Variant variant) value = variant.Value;
            if (value == null) return default(T);
            if (value is T typed) return typed;
            if (typeof(T) == typeof(LocalizedText) && value is string text) return (T)(object)new LocalizedText(text);

            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

            if (target.IsEnum && value is IConvertible)
            {
                return (T)Enum.ToObject(target, Convert.ToInt64(value));
            }

            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                return (T)Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (value is Array array && typeof(T).IsArray)
            {
                var element = typeof(T).GetElementType();
                var result = Array.CreateInstance(element, array.Length);

                for (int i = 0; i < array.Length; i++)
                {
                    var item = array.GetValue(i);
                    if (item is Variant v) item = v.Value;
                    result.SetValue(item is IConvertible && typeof(IConvertible).IsAssignableFrom(element) && !element.IsInstanceOfType(item)
                        ? Convert.ChangeType(item, element, System.Globalization.CultureInfo.InvariantCulture)
                        : item, i);
                }

                return (T)(object)result;
            }

            return (T)value;
        }
    }

    /// <summary>A data variable.</summary>
    public partial class BaseDataVariableState : BaseVariableState
    {
        public BaseDataVariableState(NodeState parent) : base(parent)
        {
        }

        public static NodeState Construct(NodeState parent) => new BaseDataVariableState(parent);

        /// <summary>The names of the values of an enumerated variable.</summary>
        public PropertyState<LocalizedText[]> EnumStrings { get => m_enumStrings; set => SetChild(ref m_enumStrings, value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.BaseDataVariableType;

        private PropertyState<LocalizedText[]> m_enumStrings;
    }

    /// <summary>A data variable holding values of T.</summary>
    public partial class BaseDataVariableState<T> : BaseDataVariableState
    {
        public BaseDataVariableState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new static NodeState Construct(NodeState parent) => new BaseDataVariableState<T>(parent);

        public new T Value
        {
            // Goes through VariableTypes.As, so a stored value of another type is converted to T
            // where it can be (an int in a double variable comes back as a double); the stack's
            // typed getter throws BadTypeMismatch for a value that is not a T.
            get => VariableTypes.As<T>(base.Value);
            set => base.Value = value;
        }
    }

    /// <summary>A property.</summary>
    public partial class PropertyState : BaseVariableState
    {
        public PropertyState(NodeState parent) : base(parent)
        {
        }

        public static NodeState Construct(NodeState parent) => new PropertyState(parent);

        internal override NodeId DefaultReferenceTypeId() => ReferenceTypeIds.HasProperty;

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.PropertyType;
    }

    /// <summary>A property holding values of T.</summary>
    public partial class PropertyState<T> : PropertyState
    {
        public PropertyState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new static NodeState Construct(NodeState parent) => new PropertyState<T>(parent);

        public new T Value
        {
            // Converts through VariableTypes.As like the typed data variable, where the stack's
            // typed property getter throws BadTypeMismatch for a value that is not a T.
            get => VariableTypes.As<T>(base.Value);
            set => base.Value = value;
        }
    }
    #endregion
}
