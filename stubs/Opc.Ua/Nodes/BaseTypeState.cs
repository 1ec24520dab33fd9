// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// type nodes, methods and data type definitions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    #region Types
    /// <summary>A type node: it has a super type and may be abstract.</summary>
    public abstract partial class BaseTypeState : NodeState
    {
        protected BaseTypeState(NodeClass nodeClass) : base(nodeClass)
        {
        }

        public NodeId SuperTypeId
        {
            get => m_superTypeId;
            set { m_superTypeId = value; ChangeMasks |= NodeStateChangeMasks.References; }
        }

        public bool IsAbstract
        {
            get => m_isAbstract;
            set { m_isAbstract = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            if (source is BaseTypeState type)
            {
                m_superTypeId = type.m_superTypeId;
                m_isAbstract = type.m_isAbstract;
            }

            base.Initialize(context, source);
        }

        public override void GetReferences(ISystemContext context, IList<IReference> references)
        {
            if (!NodeId.IsNull(m_superTypeId))
            {
                references.Add(new NodeStateReference(ReferenceTypeIds.HasSubtype, true, m_superTypeId));
            }

            base.GetReferences(context, references);
        }

        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            if (attributeId == Attributes.IsAbstract)
            {
                value = m_isAbstract;
                return ServiceResult.Good;
            }

            return base.ReadNonValueAttribute(context, attributeId, ref value);
        }

        protected override ServiceResult WriteNonValueAttribute(ISystemContext context, uint attributeId, object value)
        {
            if (attributeId == Attributes.IsAbstract)
            {
                var denied = CheckWriteMask(attributeId);
                if (denied != null) return denied;
                // A non-bool value is converted with Convert.ToBoolean here, so a number or a
                // string such as "true" is accepted. The OPC UA stack instead returns
                // BadTypeMismatch for any IsAbstract value that is not a bool.
                IsAbstract = Convert.ToBoolean(value);
                return ServiceResult.Good;
            }

            return base.WriteNonValueAttribute(context, attributeId, value);
        }

        private NodeId m_superTypeId;
        private bool m_isAbstract;
    }

    /// <summary>An object type.</summary>
    public partial class BaseObjectTypeState : BaseTypeState
    {
        public BaseObjectTypeState() : base(NodeClass.ObjectType)
        {
        }
    }

    /// <summary>A variable type with its default value, data type and rank.</summary>
    public partial class BaseVariableTypeState : BaseTypeState
    {
        public BaseVariableTypeState() : base(NodeClass.VariableType)
        {
            m_dataType = DataTypeIds.BaseDataType;
            m_valueRank = ValueRanks.Any;
        }

        public object Value
        {
            get => m_value;
            set { m_value = value is Variant variant ? variant.Value : value; ChangeMasks |= NodeStateChangeMasks.Value; }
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

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            if (source is BaseVariableTypeState type)
            {
                m_value = BaseVariableState.CopyValue(type.m_value);
                m_dataType = type.m_dataType;
                m_valueRank = type.m_valueRank;
                m_arrayDimensions = type.m_arrayDimensions;
            }

            base.Initialize(context, source);
        }

        protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
        {
            object current = BaseVariableState.CopyValue(m_value);
            var ranged = indexRange.ApplyRange(ref current);
            if (StatusCode.IsBad(ranged)) return new ServiceResult(ranged);
            value = current;
            return ServiceResult.Good;
        }

        protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
        {
            if (((uint)WriteMask & 0x200000u) == 0) return new ServiceResult(StatusCodes.BadNotWritable);
            object target = m_value;
            var updated = indexRange.UpdateRange(ref target, value is Variant variant ? variant.Value : value);
            if (StatusCode.IsBad(updated)) return new ServiceResult(updated);
            Value = target;
            return ServiceResult.Good;
        }

        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            switch (attributeId)
            {
                case Attributes.DataType: value = m_dataType; return ServiceResult.Good;
                case Attributes.ValueRank: value = m_valueRank; return ServiceResult.Good;
                case Attributes.ArrayDimensions: value = m_arrayDimensions?.ToArray(); return ServiceResult.Good;
            }

            return base.ReadNonValueAttribute(context, attributeId, ref value);
        }

        private object m_value;
        private NodeId m_dataType;
        private int m_valueRank;
        private ReadOnlyList<uint> m_arrayDimensions;
    }

    /// <summary>A variable type holding values of T.</summary>
    public partial class BaseDataVariableTypeState<T> : BaseVariableTypeState
    {
        public BaseDataVariableTypeState()
        {
            DataType = VariableTypes.GetDataTypeId(typeof(T));
            ValueRank = VariableTypes.GetValueRank(typeof(T));
        }

        public new T Value
        {
            get => VariableTypes.As<T>(base.Value);
            set => base.Value = value;
        }
    }

    /// <summary>A reference type.</summary>
    public partial class ReferenceTypeState : BaseTypeState
    {
        public ReferenceTypeState() : base(NodeClass.ReferenceType)
        {
        }

        /// <summary>
        /// These auto-properties do not set ChangeMasks, and the class has no
        /// WriteNonValueAttribute override, so writes to InverseName or Symmetric fall through to
        /// the base class. In the OPC UA stack, setting these properties marks the node's non-value
        /// attributes as changed.
        /// </summary>
        public LocalizedText InverseName { get; set; }
        public bool Symmetric { get; set; }

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            if (source is ReferenceTypeState type)
            {
                InverseName = type.InverseName;
                Symmetric = type.Symmetric;
            }

            base.Initialize(context, source);
        }

        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            switch (attributeId)
            {
                case Attributes.InverseName: value = InverseName; return ServiceResult.Good;
                case Attributes.Symmetric: value = Symmetric; return ServiceResult.Good;
            }

            return base.ReadNonValueAttribute(context, attributeId, ref value);
        }
    }

    /// <summary>A data type, with the definition of its fields.</summary>
    public partial class DataTypeState : BaseTypeState
    {
        public DataTypeState() : base(NodeClass.DataType)
        {
        }

        /// <summary>The fields (structures) or values (enumerations) of the type.</summary>
        public UADataTypeDefinition Definition { get; set; }

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            if (source is DataTypeState type)
            {
                Definition = type.Definition;
            }

            base.Initialize(context, source);
        }
    }
    #endregion

    #region Data type definitions
    /// <summary>The definition of a data type: its name, base type and fields.</summary>
    public partial class UADataTypeDefinition
    {
        public QualifiedName Name { get; set; }
        public QualifiedName BaseType { get; set; }
        public LocalizedText Description { get; set; }
        public string SymbolicName { get; set; }
        public DataTypeDefinitionFieldCollection Fields { get; set; } = new DataTypeDefinitionFieldCollection();
    }

    /// <summary>A field of a structure or a value of an enumeration.</summary>
    public partial class DataTypeDefinitionField
    {
        public string Name { get; set; }
        public string SymbolicName { get; set; }
        public LocalizedText Description { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; } = ValueRanks.Scalar;
        public int Value { get; set; }
        public UADataTypeDefinition Definition { get; set; }
    }

    /// <summary>The fields of a definition.</summary>
    public partial class DataTypeDefinitionFieldCollection : List<DataTypeDefinitionField>
    {
        public DataTypeDefinitionFieldCollection()
        {
        }

        public DataTypeDefinitionFieldCollection(IEnumerable<DataTypeDefinitionField> fields) : base(fields)
        {
        }
    }
    #endregion

    #region MethodState
    /// <summary>Called when a method is called, with its input and output values.</summary>
    public delegate ServiceResult GenericMethodCalledEventHandler(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments);

    /// <summary>Called when a method is called on an object, with its input and output values.</summary>
    public delegate ServiceResult GenericMethodCalledEventHandler2(ISystemContext context, MethodState method, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments);

    /// <summary>A method: its arguments and what is called when a client calls it.</summary>
    public partial class MethodState : BaseInstanceState
    {
        public MethodState(NodeState parent) : base(NodeClass.Method, parent)
        {
            m_executable = true;
            m_userExecutable = true;
        }

        public static NodeState Construct(NodeState parent) => new MethodState(parent);

        public NodeId MethodDeclarationId { get; set; }

        public bool Executable
        {
            get => m_executable;
            set { m_executable = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public bool UserExecutable
        {
            get => m_userExecutable;
            set { m_userExecutable = value; ChangeMasks |= NodeStateChangeMasks.NonValue; }
        }

        public PropertyState<Argument[]> InputArguments
        {
            get => GetChild<PropertyState<Argument[]>>();
            set => SetChild(value);
        }

        public PropertyState<Argument[]> OutputArguments
        {
            get => GetChild<PropertyState<Argument[]>>();
            set => SetChild(value);
        }

        public GenericMethodCalledEventHandler OnCallMethod;
        public GenericMethodCalledEventHandler2 OnCallMethod2;

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            if (source is MethodState method)
            {
                m_executable = method.m_executable;
                m_userExecutable = method.m_userExecutable;
                MethodDeclarationId = method.MethodDeclarationId;
            }

            base.Initialize(context, source);
        }

        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            ServiceResult result = null;

            switch (attributeId)
            {
                case Attributes.Executable:
                {
                    var executable = m_executable;
                    ReadExecutable(context, false, ref executable, ref result);
                    value = executable;
                    return result ?? ServiceResult.Good;
                }

                case Attributes.UserExecutable:
                {
                    var executable = m_userExecutable;
                    ReadExecutable(context, true, ref executable, ref result);
                    value = executable;
                    return result ?? ServiceResult.Good;
                }
            }

            return base.ReadNonValueAttribute(context, attributeId, ref value);
        }

        /// <summary>Lets the node's Handle give the (user) executable attribute.</summary>
        partial void ReadExecutable(ISystemContext context, bool user, ref bool executable, ref ServiceResult result);

        /// <summary>
        /// Calls the method for a client: checks it may run, checks the inputs against the declared
        /// arguments and fills the outputs.
        /// </summary>
        public virtual ServiceResult Call(ISystemContext context, NodeId objectId, IList<Variant> inputArguments, IList<ServiceResult> argumentErrors, IList<Variant> outputArguments)
        {
            object executable = null, userExecutable = null;
            ReadNonValueAttribute(context, Attributes.Executable, ref executable);
            ReadNonValueAttribute(context, Attributes.UserExecutable, ref userExecutable);

            if (!(executable is bool canRun) || !canRun)
            {
                return new ServiceResult(StatusCodes.BadNotExecutable);
            }

            if (!(userExecutable is bool userCanRun) || !userCanRun || Handle is INodeInvocationProvider provider && !provider.CanInvoke(context, this, objectId))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied);
            }

            var inputDeclarations = InputArguments?.Value ?? new Argument[0];
            var outputDeclarations = OutputArguments?.Value ?? new Argument[0];
            inputArguments = inputArguments ?? new List<Variant>();

            if (inputArguments.Count < inputDeclarations.Length)
            {
                return new ServiceResult(StatusCodes.BadArgumentsMissing);
            }

            if (inputArguments.Count > inputDeclarations.Length)
            {
                return new ServiceResult(StatusCodes.BadTooManyArguments);
            }

            var inputs = inputArguments.Select(v => v.Value).ToList();
            var outputs = new List<object>(outputDeclarations.Select(a => (object)null));

            argumentErrors?.Clear();

            // Every input gets a Good argument error and reaches the handler unchecked. Only the
            // argument count is compared with the declarations. The OPC UA stack also checks each
            // input against its declared argument and returns BadInvalidArgument, with the failing
            // entries set, when any input does not match.
            for (int i = 0; i < inputs.Count; i++)
            {
                argumentErrors?.Add(ServiceResult.Good);
            }

            var result = Call(context, objectId, inputs, outputs);

            outputArguments?.Clear();

            if (ServiceResult.IsBad(result))
            {
                return result;
            }

            foreach (var output in outputs)
            {
                outputArguments?.Add(new Variant(output));
            }

            return result ?? ServiceResult.Good;
        }

        /// <summary>Runs the method: through the node's Handle when it invokes methods, else through the handlers.</summary>
        protected virtual ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (Handle is INodeInvocationProvider provider)
            {
                return provider.Invoke(context, this, objectId, inputArguments, outputArguments);
            }

            if (OnCallMethod2 != null)
            {
                return OnCallMethod2(context, this, objectId, inputArguments, outputArguments);
            }

            if (OnCallMethod != null)
            {
                return OnCallMethod(context, this, inputArguments, outputArguments);
            }

            // With no invocation provider and no handler, the call succeeds with every output left
            // null. In this situation the OPC UA stack returns BadNotImplemented.
            return ServiceResult.Good;
        }

        private bool m_executable;
        private bool m_userExecutable;
    }
    #endregion
}
