using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.Ua
{	
    /// <summary>
    /// Stores an instance of the UadpGroupType ObjectType.
    /// </summary>
    [GeneratedState]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class UadpGroupState : PubSubGroupState
    {
        #region Constructors
        /// <summary>
        /// Initializes the type with its default attribute values.
        /// </summary>
        public UadpGroupState(NodeState parent) : base(parent)
        {
        }
        
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris)
        {
            return Opc.Ua.NodeId.Create(14967u, Opc.Ua.PubSub.Uadp.Namespaces.PubSubUadp, namespaceUris);
        }
        
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
            
            if (SamplingOffset != null)
            {
                SamplingOffset.Initialize(context, SamplingOffset_InitializationString);
            }
            
            if (MessageRepeatCount != null)
            {
                MessageRepeatCount.Initialize(context, MessageRepeatCount_InitializationString);
            }
            
            if (MessageRepeatDelay != null)
            {
                MessageRepeatDelay.Initialize(context, MessageRepeatDelay_InitializationString);
            }
            
            if (UadpStreamAddress != null)
            {
                UadpStreamAddress.Initialize(context, UadpStreamAddress_InitializationString);
            }
            
            if (AddDataSetWriter != null)
            {
                AddDataSetWriter.Initialize(context, AddDataSetWriter_InitializationString);
            }
            
            if (AddDataSetReader != null)
            {
                AddDataSetReader.Initialize(context, AddDataSetReader_InitializationString);
            }
        }
        #endregion

        #region Initialization String
        private const string SamplingOffset_InitializationString = "//////////8VYIkKAgAAAAAADgAAAFNhbXBsaW5nT2Zmc2V0AQAGPAAuAEQGPAAAAQAiAf////8BAf////8AAAAA";

        private const string MessageRepeatCount_InitializationString = "//////////8VYIkKAgAAAAAAEgAAAE1lc3NhZ2VSZXBlYXRDb3VudAEAMDsALgBEMDsAAAAD/////wEB/////wAAAAA=";

        private const string MessageRepeatDelay_InitializationString = "//////////8VYIkKAgAAAAAAEgAAAE1lc3NhZ2VSZXBlYXREZWxheQEAMTsALgBEMTsAAAEAIgH/////AQH/////AAAAAA==";

        private const string UadpStreamAddress_InitializationString = "//////////8VYIkKAgAAAAAAEQAAAFVhZHBTdHJlYW1BZGRyZXNzAQAIPAAuAEQIPAAAAAz/////AQH/////AAAAAA==";

        private const string AddDataSetWriter_InitializationString = "//////////8EYYIKBAAAAAAAEAAAAEFkZERhdGFTZXRXcml0ZXIBAAk8AC8BAAk8CTwAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQAKPAAuAEQKPAAAlgQAAAABACoBASAAAAARAAAARGF0YVNldFdyaXRlck5hbWUADP////8AAAAAAAEAKgEBIQAAABIAAABQdWJsaXNoZWREYXRhU2V0SWQAEf////8AAAAAAAEAKgEBIwAAABIAAABEYXRhU2V0Q29udGVudE1hc2sBAKw8/////wAAAAAAAQAqAQEcAAAADQAAAEtleUZyYW1lQ291bnQAB/////8AAAAAAAEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQALPAAuAEQLPAAAlgIAAAABACoBASIAAAATAAAARGF0YVNldFdyaXRlck5vZGVJZAAR/////wAAAAAAAQAqAQEjAAAAFAAAAFJldmlzZWRLZXlGcmFtZUNvdW50AAf/////AAAAAAABACgBAQAAAAEB/////wAAAAA=";

        private const string AddDataSetReader_InitializationString = "//////////8EYYIKBAAAAAAAEAAAAEFkZERhdGFTZXRSZWFkZXIBAAw8AC8BAAw8DDwAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQANPAAuAEQNPAAAlgUAAAABACoBASAAAAARAAAARGF0YVNldFJlYWRlck5hbWUADP////8AAAAAAAEAKgEBGgAAAAsAAABQdWJsaXNoZXJJZAAY/////wAAAAAAAQAqAQEeAAAADwAAAERhdGFTZXRXcml0ZXJJZAAF/////wAAAAAAAQAqAQEgAAAADwAAAERhdGFTZXRNZXRhRGF0YQEAuzj/////AAAAAAABACoBASYAAAAVAAAATWVzc2FnZVJlY2VpdmVUaW1lb3V0AQAiAf////8AAAAAAAEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQAOPAAuAEQOPAAAlgIAAAABACoBASIAAAATAAAARGF0YVNldFJlYWRlck5vZGVJZAAR/////wAAAAAAAQAqAQEtAAAAHAAAAFJldmlzZWRNZXNzYWdlUmVjZWl2ZVRpbWVvdXQBACIB/////wAAAAAAAQAoAQEAAAABAf////8AAAAA";

        private const string InitializationString = "//////////8EYIAAAQAAAAAAFQAAAFVhZHBHcm91cFR5cGVJbnN0YW5jZQEAdzoBAHc6/////xAAAAAVYIkKAgAAAAAAEgAAAFB1Ymxpc2hpbmdJbnRlcnZhbAEAIDsALgBEIDsAAAEAIgH/////AQH/////AAAAABVgiQoCAAAAAAANAAAAS2VlcEFsaXZlVGltZQEAITsALgBEITsAAAEAIgH/////AQH/////AAAAABVgiQoCAAAAAAAQAAAARW5jb2RpbmdNaW1lVHlwZQEA5zsALgBE5zsAAAAM/////wEB/////wAAAAAVYIkKAgAAAAAACAAAAFByaW9yaXR5AQAHPAAuAEQHPAAAAAP/////AQH/////AAAAABVgiQoCAAAAAAAJAAAATG9jYWxlSWRzAQBDPgAuAERDPgAAAQAnAQEAAAABAf////8AAAAAFWCJCgIAAAAAAAwAAABTZWN1cml0eU1vZGUBAEQ+AC4AREQ+AAABAC4B/////wEB/////wAAAAAVYIkKAgAAAAAADwAAAFNlY3VyaXR5R3JvdXBJZAEART4ALgBERT4AAAAM/////wEB/////wAAAAAEYIAKAQAAAAAABgAAAFN0YXR1cwEA6DsALwEAMznoOwAA/////wEAAAAVYIkKAgAAAAAABQAAAFN0YXRlAQDpOwAuAETpOwAAAQA3Of////8BAf////8AAAAAFWCJCgIAAAAAABUAAABNYXhOZXR3b3JrTWVzc2FnZVNpemUBAAU8AC4ARAU8AAAABf////8BAf////8AAAAAFWCJCgIAAAAAAA4AAABTYW1wbGluZ09mZnNldAEABjwALgBEBjwAAAEAIgH/////AQH/////AAAAABVgiQoCAAAAAAAQAAAAUHVibGlzaGluZ09mZnNldAEALzsALgBELzsAAAEAIgH/////AQH/////AAAAABVgiQoCAAAAAAASAAAATWVzc2FnZVJlcGVhdENvdW50AQAwOwAuAEQwOwAAAAP/////AQH/////AAAAABVgiQoCAAAAAAASAAAATWVzc2FnZVJlcGVhdERlbGF5AQAxOwAuAEQxOwAAAQAiAf////8BAf////8AAAAAFWCJCgIAAAAAABEAAABVYWRwU3RyZWFtQWRkcmVzcwEACDwALgBECDwAAAAM/////wEB/////wAAAAAEYYIKBAAAAAAAEAAAAEFkZERhdGFTZXRXcml0ZXIBAAk8AC8BAAk8CTwAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQAKPAAuAEQKPAAAlgQAAAABACoBASAAAAARAAAARGF0YVNldFdyaXRlck5hbWUADP////8AAAAAAAEAKgEBIQAAABIAAABQdWJsaXNoZWREYXRhU2V0SWQAEf////8AAAAAAAEAKgEBIwAAABIAAABEYXRhU2V0Q29udGVudE1hc2sBAKw8/////wAAAAAAAQAqAQEcAAAADQAAAEtleUZyYW1lQ291bnQAB/////8AAAAAAAEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQALPAAuAEQLPAAAlgIAAAABACoBASIAAAATAAAARGF0YVNldFdyaXRlck5vZGVJZAAR/////wAAAAAAAQAqAQEjAAAAFAAAAFJldmlzZWRLZXlGcmFtZUNvdW50AAf/////AAAAAAABACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAAAEAAAAEFkZERhdGFTZXRSZWFkZXIBAAw8AC8BAAw8DDwAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQANPAAuAEQNPAAAlgUAAAABACoBASAAAAARAAAARGF0YVNldFJlYWRlck5hbWUADP////8AAAAAAAEAKgEBGgAAAAsAAABQdWJsaXNoZXJJZAAY/////wAAAAAAAQAqAQEeAAAADwAAAERhdGFTZXRXcml0ZXJJZAAF/////wAAAAAAAQAqAQEgAAAADwAAAERhdGFTZXRNZXRhRGF0YQEAuzj/////AAAAAAABACoBASYAAAAVAAAATWVzc2FnZVJlY2VpdmVUaW1lb3V0AQAiAf////8AAAAAAAEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQAOPAAuAEQOPAAAlgIAAAABACoBASIAAAATAAAARGF0YVNldFJlYWRlck5vZGVJZAAR/////wAAAAAAAQAqAQEtAAAAHAAAAFJldmlzZWRNZXNzYWdlUmVjZWl2ZVRpbWVvdXQBACIB/////wAAAAAAAQAoAQEAAAABAf////8AAAAA";
        #endregion
        
        #region Public Properties
        /// <summary>
        /// A description for the MaxNetworkMessageSize Property.
        /// </summary>
        public PropertyState<ushort> MaxNetworkMessageSize
        {
            get
            {
                return m_maxNetworkMessageSize;
            }
            
            set
            {
                if (!Object.ReferenceEquals(m_maxNetworkMessageSize, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_maxNetworkMessageSize = value;
            }
        }

        /// <summary>
        /// A description for the SamplingOffset Property.
        /// </summary>
        public PropertyState<double> SamplingOffset
        {
            get
            {
                return m_samplingOffset;
            }
            
            set
            {
                if (!Object.ReferenceEquals(m_samplingOffset, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_samplingOffset = value;
            }
        }

        /// <summary>
        /// A description for the PublishingOffset Property.
        /// </summary>
        public PropertyState<double> PublishingOffset
        {
            get
            {
                return m_publishingOffset;
            }
            
            set
            {
                if (!Object.ReferenceEquals(m_publishingOffset, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_publishingOffset = value;
            }
        }

        /// <summary>
        /// A description for the MessageRepeatCount Property.
        /// </summary>
        public PropertyState<byte> MessageRepeatCount
        {
            get
            {
                return m_messageRepeatCount;
            }
            
            set
            {
                if (!Object.ReferenceEquals(m_messageRepeatCount, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_messageRepeatCount = value;
            }
        }

        /// <summary>
        /// A description for the MessageRepeatDelay Property.
        /// </summary>
        public PropertyState<double> MessageRepeatDelay
        {
            get
            {
                return m_messageRepeatDelay;
            }
            
            set
            {
                if (!Object.ReferenceEquals(m_messageRepeatDelay, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_messageRepeatDelay = value;
            }
        }

        /// <summary>
        /// A description for the UadpStreamAddress Property.
        /// </summary>
        public PropertyState<string> UadpStreamAddress
        {
            get
            {
                return m_uadpStreamAddress;
            }
            
            set
            {
                if (!Object.ReferenceEquals(m_uadpStreamAddress, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_uadpStreamAddress = value;
            }
        }

        /// <summary>
        /// A description for the AddDataSetWriter Method.
        /// </summary>
        public UadpGroupTypeAddWriterMethodState AddDataSetWriter
        {
            get
            {
                return m_addDataSetWriterMethod;
            }
            
            set
            {
                if (!Object.ReferenceEquals(m_addDataSetWriterMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_addDataSetWriterMethod = value;
            }
        }

        /// <summary>
        /// A description for the AddDataSetReader Method.
        /// </summary>
        public UadpGroupTypeAddReaderMethodState AddDataSetReader
        {
            get
            {
                return m_addDataSetReaderMethod;
            }
            
            set
            {
                if (!Object.ReferenceEquals(m_addDataSetReaderMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
                
                m_addDataSetReaderMethod = value;
            }
        }
        #endregion
        
        #region Overridden Methods
        /// <summary>
        /// Populates a list with the children that belong to the node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="children">The children.</param>
        public override void GetChildren(
            ISystemContext context,
            IList<BaseInstanceState> children)
        {
            if (m_maxNetworkMessageSize != null)
            {
                children.Add(m_maxNetworkMessageSize);
            }
            
            if (m_samplingOffset != null)
            {
                children.Add(m_samplingOffset);
            }
            
            if (m_publishingOffset != null)
            {
                children.Add(m_publishingOffset);
            }
            
            if (m_messageRepeatCount != null)
            {
                children.Add(m_messageRepeatCount);
            }
            
            if (m_messageRepeatDelay != null)
            {
                children.Add(m_messageRepeatDelay);
            }
            
            if (m_uadpStreamAddress != null)
            {
                children.Add(m_uadpStreamAddress);
            }
            
            if (m_addDataSetWriterMethod != null)
            {
                children.Add(m_addDataSetWriterMethod);
            }
            
            if (m_addDataSetReaderMethod != null)
            {
                children.Add(m_addDataSetReaderMethod);
            }

            base.GetChildren(context, children);
        }
        
        internal override IEnumerable<NodeState> GetStaticChildren()
        {
            if (m_maxNetworkMessageSize != null)
            {
                yield return m_maxNetworkMessageSize;
            }
            
            if (m_samplingOffset != null)
            {
                yield return m_samplingOffset;
            }
            
            if (m_publishingOffset != null)
            {
                yield return m_publishingOffset;
            }
            
            if (m_messageRepeatCount != null)
            {
                yield return m_messageRepeatCount;
            }
            
            if (m_messageRepeatDelay != null)
            {
                yield return m_messageRepeatDelay;
            }
            
            if (m_uadpStreamAddress != null)
            {
                yield return m_uadpStreamAddress;
            }
            
            if (m_addDataSetWriterMethod != null)
            {
                yield return m_addDataSetWriterMethod;
            }
            
            if (m_addDataSetReaderMethod != null)
            {
                yield return m_addDataSetReaderMethod;
            }

            foreach (var child in base.GetStaticChildren())
            {
                yield return child;
            }	
        }

        protected override BaseInstanceState FindChild(
            ISystemContext context,
            QualifiedName browseName,
            bool createOrReplace,
            BaseInstanceState replacement)
        {
            if (QualifiedName.IsNull(browseName))
            {
                return null;
            }

            BaseInstanceState instance = null;

            switch (browseName.Name)
            {
                case Opc.Ua.PubSub.Uadp.BrowseNames.MaxNetworkMessageSize:
                {
                    if (createOrReplace)
                    {
                        if (MaxNetworkMessageSize == null)
                        {
                            if (replacement == null)
                            {
                                MaxNetworkMessageSize = new PropertyState<ushort>(this);
                            }
                            else
                            {
                                MaxNetworkMessageSize = (PropertyState<ushort>)replacement;
                            }
                        }
                    }

                    instance = MaxNetworkMessageSize;
                    break;
                }

                case Opc.Ua.PubSub.Uadp.BrowseNames.SamplingOffset:
                {
                    if (createOrReplace)
                    {
                        if (SamplingOffset == null)
                        {
                            if (replacement == null)
                            {
                                SamplingOffset = new PropertyState<double>(this);
                            }
                            else
                            {
                                SamplingOffset = (PropertyState<double>)replacement;
                            }
                        }
                    }

                    instance = SamplingOffset;
                    break;
                }

                case Opc.Ua.PubSub.Uadp.BrowseNames.PublishingOffset:
                {
                    if (createOrReplace)
                    {
                        if (PublishingOffset == null)
                        {
                            if (replacement == null)
                            {
                                PublishingOffset = new PropertyState<double>(this);
                            }
                            else
                            {
                                PublishingOffset = (PropertyState<double>)replacement;
                            }
                        }
                    }

                    instance = PublishingOffset;
                    break;
                }

                case Opc.Ua.PubSub.Uadp.BrowseNames.MessageRepeatCount:
                {
                    if (createOrReplace)
                    {
                        if (MessageRepeatCount == null)
                        {
                            if (replacement == null)
                            {
                                MessageRepeatCount = new PropertyState<byte>(this);
                            }
                            else
                            {
                                MessageRepeatCount = (PropertyState<byte>)replacement;
                            }
                        }
                    }

                    instance = MessageRepeatCount;
                    break;
                }

                case Opc.Ua.PubSub.Uadp.BrowseNames.MessageRepeatDelay:
                {
                    if (createOrReplace)
                    {
                        if (MessageRepeatDelay == null)
                        {
                            if (replacement == null)
                            {
                                MessageRepeatDelay = new PropertyState<double>(this);
                            }
                            else
                            {
                                MessageRepeatDelay = (PropertyState<double>)replacement;
                            }
                        }
                    }

                    instance = MessageRepeatDelay;
                    break;
                }

                case Opc.Ua.PubSub.Uadp.BrowseNames.UadpStreamAddress:
                {
                    if (createOrReplace)
                    {
                        if (UadpStreamAddress == null)
                        {
                            if (replacement == null)
                            {
                                UadpStreamAddress = new PropertyState<string>(this);
                            }
                            else
                            {
                                UadpStreamAddress = (PropertyState<string>)replacement;
                            }
                        }
                    }

                    instance = UadpStreamAddress;
                    break;
                }

                case Opc.Ua.PubSub.Uadp.BrowseNames.AddDataSetWriter:
                {
                    if (createOrReplace)
                    {
                        if (AddDataSetWriter == null)
                        {
                            if (replacement == null)
                            {
                                AddDataSetWriter = new UadpGroupTypeAddWriterMethodState(this);
                            }
                            else
                            {
                                AddDataSetWriter = (UadpGroupTypeAddWriterMethodState)replacement;
                            }
                        }
                    }

                    instance = AddDataSetWriter;
                    break;
                }

                case Opc.Ua.PubSub.Uadp.BrowseNames.AddDataSetReader:
                {
                    if (createOrReplace)
                    {
                        if (AddDataSetReader == null)
                        {
                            if (replacement == null)
                            {
                                AddDataSetReader = new UadpGroupTypeAddReaderMethodState(this);
                            }
                            else
                            {
                                AddDataSetReader = (UadpGroupTypeAddReaderMethodState)replacement;
                            }
                        }
                    }

                    instance = AddDataSetReader;
                    break;
                }
            }

            if (instance != null)
            {
                return instance;
            }

            return base.FindChild(context, browseName, createOrReplace, replacement);
        }
        #endregion
        
        #region Private Fields
        private PropertyState<ushort> m_maxNetworkMessageSize;
        private PropertyState<double> m_samplingOffset;
        private PropertyState<double> m_publishingOffset;
        private PropertyState<byte> m_messageRepeatCount;
        private PropertyState<double> m_messageRepeatDelay;
        private PropertyState<string> m_uadpStreamAddress;
        private UadpGroupTypeAddWriterMethodState m_addDataSetWriterMethod;
        private UadpGroupTypeAddReaderMethodState m_addDataSetReaderMethod;
        #endregion
    }
	#region UadpGroupTypeAddWriterMethodState Class
    /// <summary>
    /// Stores an instance of the UadpGroupTypeAddWriterMethodType Method.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [GeneratedState]
    public class UadpGroupTypeAddWriterMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public UadpGroupTypeAddWriterMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Constructs an instance of a node.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new node.</returns>
        public static NodeState Construct(NodeState parent)
        {
            return new UadpGroupTypeAddWriterMethodState(parent);
        }

        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }

        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "//////////8EYYIKBAAAAAAAIAAAAFVhZHBHcm91cFR5cGVBZGRXcml0ZXJNZXRob2RUeXBlAQCdOgAvAQCdOp06AAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEAnjoALgBEnjoAAJYEAAAAAQAqAQEgAAAAEQAAAERhdGFTZXRXcml0ZXJOYW1lAAz/////AAAAAAABACoBASEAAAASAAAAUHVibGlzaGVkRGF0YVNldElkABH/////AAAAAAABACoBASMAAAASAAAARGF0YVNldENvbnRlbnRNYXNrAQCsPP////8AAAAAAAEAKgEBHAAAAA0AAABLZXlGcmFtZUNvdW50AAf/////AAAAAAABACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3VtZW50cwEAnzoALgBEnzoAAJYCAAAAAQAqAQEiAAAAEwAAAERhdGFTZXRXcml0ZXJOb2RlSWQAEf////8AAAAAAAEAKgEBIwAAABQAAABSZXZpc2VkS2V5RnJhbWVDb3VudAAH/////wAAAAAAAQAoAQEAAAABAf////8AAAAA";
        #endregion
        
        #region Event Callbacks
        /// <summary>
        /// The delegate used to handle Call events.
        /// </summary>
        public UadpGroupTypeAddWriterMethodStateMethodCallHandler OnCall;

        protected override ServiceResult Call(
            ISystemContext context,
            NodeId objectId,
            IList<object> inputArguments,
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            System.String dataSetWriterName = (System.String)inputArguments[0];
            Opc.Ua.NodeId publishedDataSetId = (Opc.Ua.NodeId)inputArguments[1];
            Opc.Ua.DataSetContentMask dataSetContentMask = (Opc.Ua.DataSetContentMask)inputArguments[2];
            System.UInt32 keyFrameCount = (System.UInt32)inputArguments[3];

            Opc.Ua.NodeId dataSetWriterNodeId = (Opc.Ua.NodeId)outputArguments[0];
            System.UInt32 revisedKeyFrameCount = (System.UInt32)outputArguments[1];

            ServiceResult result = null;

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    dataSetWriterName,
                    publishedDataSetId,
                    dataSetContentMask,
                    keyFrameCount,
                    ref dataSetWriterNodeId,
                    ref revisedKeyFrameCount);
            }

            outputArguments[0] = dataSetWriterNodeId;
            outputArguments[1] = revisedKeyFrameCount;

            return result;
        }
        #endregion
    }
    #endregion

    #region UadpGroupTypeAddReaderMethodState Class
    /// <summary>
    /// Stores an instance of the UadpGroupTypeAddReaderMethodType Method.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [GeneratedState]
    public class UadpGroupTypeAddReaderMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public UadpGroupTypeAddReaderMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Constructs an instance of a node.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new node.</returns>
        public static NodeState Construct(NodeState parent)
        {
            return new UadpGroupTypeAddReaderMethodState(parent);
        }

        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }

        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "//////////8EYYIKBAAAAAAAIAAAAFVhZHBHcm91cFR5cGVBZGRSZWFkZXJNZXRob2RUeXBlAQCgOgAvAQCgOqA6AAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEAoToALgBEoToAAJYFAAAAAQAqAQEgAAAAEQAAAERhdGFTZXRSZWFkZXJOYW1lAAz/////AAAAAAABACoBARoAAAALAAAAUHVibGlzaGVySWQAGP////8AAAAAAAEAKgEBHgAAAA8AAABEYXRhU2V0V3JpdGVySWQABf////8AAAAAAAEAKgEBIAAAAA8AAABEYXRhU2V0TWV0YURhdGEBALs4/////wAAAAAAAQAqAQEmAAAAFQAAAE1lc3NhZ2VSZWNlaXZlVGltZW91dAEAIgH/////AAAAAAABACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3VtZW50cwEAojoALgBEojoAAJYCAAAAAQAqAQEiAAAAEwAAAERhdGFTZXRSZWFkZXJOb2RlSWQAEf////8AAAAAAAEAKgEBLQAAABwAAABSZXZpc2VkTWVzc2FnZVJlY2VpdmVUaW1lb3V0AQAiAf////8AAAAAAAEAKAEBAAAAAQH/////AAAAAA==";
        #endregion

        #region Event Callbacks
        /// <summary>
        /// The delegate used to handle Call events.
        /// </summary>
        public UadpGroupTypeAddReaderMethodStateMethodCallHandler OnCall;

        protected override ServiceResult Call(
            ISystemContext context,
            NodeId objectId,
            IList<object> inputArguments,
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            System.String dataSetReaderName = (System.String)inputArguments[0];
            System.Object publisherId = (System.Object)inputArguments[1];
            System.UInt16 dataSetWriterId = (System.UInt16)inputArguments[2];
            Opc.Ua.ExtensionObject encodedMetaData = (Opc.Ua.ExtensionObject)inputArguments[3];
            Opc.Ua.DataSetMetaDataType dataSetMetaData = (Opc.Ua.DataSetMetaDataType)ExtensionObject.ToEncodeable(encodedMetaData);
            System.Double messageReceiveTimeout = (System.Double)inputArguments[4];

            Opc.Ua.NodeId dataSetReaderNodeId = (Opc.Ua.NodeId)outputArguments[0];
            System.Double revisedMessageReceiveTimeout = (System.Double)outputArguments[1];

            ServiceResult result = null;

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    dataSetReaderName,
                    publisherId,
                    dataSetWriterId,
                    dataSetMetaData,
                    messageReceiveTimeout,
                    ref dataSetReaderNodeId,
                    ref revisedMessageReceiveTimeout);
            }

            outputArguments[0] = dataSetReaderNodeId;
            outputArguments[1] = revisedMessageReceiveTimeout;

            return result;
        }
        #endregion
    }
    #endregion
}
