/*
 * Publishes one file as an OPC UA FileType object, with the file reached through an IOpcFileInfo
 * and the object through a FileState. Each FileType child gets a wrapper node, built eagerly in
 * PreserveAndCreate or lazily by the child getters, which binds Open, Close, Read, Write,
 * GetPosition and SetPosition to handler methods and gives Size, MimeType, CanWrite, CanUserWrite
 * and OpenCount read callbacks. A client first calls Open to get a handle scoped to its session,
 * then uses that handle for the stream calls, and finally closes it. Open handles live in
 * _sessionStreams, keyed by session id. A handle's Closed event removes it from that table.
 * _syncObject serializes table and stream access.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Opc.Ua.Server;
using ObjectTypeIds = Opc.Ua.ObjectTypeIds;

#endregion

namespace Opc.DaldaNix
{
    public partial class OpcFileNode
        : OpcObjectNode, IStateHolder<FileState>, IOpcContainer<FileState>
    {
        #region Fields

        /// <summary>
        /// Registers a creation delegate for FileState and one for PlaceholderFileState. Both
        /// produce a PlaceholderFileState with no parent, so a request for either state type yields
        /// the same placeholder class.
        /// </summary>
        static OpcFileNode()
        {
            RegisterFactory<FileState>(context => new PlaceholderFileState(null));
            RegisterFactory<PlaceholderFileState>(context => new PlaceholderFileState(null));
        }

        /// <summary>
        /// Last known UserWritable value. Before the node is applied it is the value itself;
        /// afterwards it is a cache that the CanUserWrite getter syncs from the state.
        /// InitializeDefaults sets it to true, and PreserveAndCreate copies it into the created
        /// property.
        /// </summary>
        private bool _initCanUserWrite;
        private OpcPropertyNode<bool> _propCanUserWrite;
        /// <summary>
        /// Last known Writable value, kept the same way as _initCanUserWrite and also defaulted to
        /// true by InitializeDefaults.
        /// </summary>
        private bool _initCanWrite;
        private OpcPropertyNode<bool> _propCanWrite;
        private OpcFileCloseMethodNode _nodeClose;
        /// <summary>
        /// The file behind every open, size, MIME type and read-only check. The public constructor
        /// taking an IOpcFileInfo sets it and rejects null.
        /// </summary>
        private readonly IOpcFileInfo _fileInfo;
        private OpcFileGetPositionMethodNode _nodeGetPosition;
        /// <summary>
        /// Cache for the state's MimeType value, updated only by the MimeType getter once the node
        /// is applied.
        /// </summary>
        private string _initMimeType;
        private OpcPropertyNode<string> _propMimeType;
        /// <summary>
        /// Cache for the state's OpenCount value, updated only by the OpenCount getter once
        /// applied. The live count comes from ReadOpenCount.
        /// </summary>
        private ushort _initOpenCount;
        private OpcPropertyNode<ushort> _propOpenCount;
        private OpcFileOpenMethodNode _nodeOpen;
        private OpcFileReadMethodNode _nodeRead;
        /// <summary>
        /// Open handles of each client session, keyed by session id. An entry is removed when its
        /// last handle closes, or when the open that created it fails. Handle numbers are unique
        /// only inside one entry.
        /// </summary>
        private Dictionary<OpcNodeId, FileHandleCollection> _sessionStreams;
        private OpcFileSetPositionMethodNode _nodeSetPosition;
        /// <summary>
        /// Cache for the state's Size value, updated only by the Size getter once applied.
        /// </summary>
        private ulong _initSize;
        private OpcPropertyNode<ulong> _propSize;
        /// <summary>
        /// Guards _sessionStreams, every stream call on a handle, and the refresh-then-read pairs
        /// on _fileInfo. Lock is reentrant, which the close path relies on.
        /// </summary>
        private readonly object _syncObject = new object();
        private OpcFileWriteMethodNode _nodeWrite;

        #endregion

        #region Constructors

        /// <summary>
        /// Overloads without a parent or id pass null for them, and the path overloads wrap the
        /// path in a new FileInfo before chaining.
        /// </summary>
        public OpcFileNode(
            OpcName name,
            IOpcFileInfo fileInfo)
            : this(name, null, fileInfo)
        {
        }

        public OpcFileNode(
            OpcName name,
            FileInfo fileInfo)
            : this(name, null, fileInfo)
        {
        }

        public OpcFileNode(
            OpcName name,
            String filePath)
            : this(name, null, new FileInfo(filePath))
        {
        }

        public OpcFileNode(
            OpcName name,
            OpcNodeId id,
            IOpcFileInfo fileInfo)
            : this(null, name, id, fileInfo)
        {
        }

        public OpcFileNode(
            OpcName name,
            OpcNodeId id,
            FileInfo fileInfo)
            : this(null, name, id, fileInfo)
        {
        }

        public OpcFileNode(
            OpcName name,
            OpcNodeId id,
            String filePath)
            : this(null, name, id, new FileInfo(filePath))
        {
        }

        public OpcFileNode(
            IOpcNode parent,
            OpcName name,
            IOpcFileInfo fileInfo)
            : this(parent, name, null, fileInfo)
        {
        }

        public OpcFileNode(
            IOpcNode parent,
            OpcName name,
            FileInfo fileInfo)
            : this(parent, name, null, fileInfo)
        {
        }

        public OpcFileNode(
            IOpcNode parent,
            OpcName name,
            String filePath)
            : this(parent, name, null, new FileInfo(filePath))
        {
        }

        /// <summary>
        /// Creates a new PlaceholderFileState under the parent's state, passes it down the chain,
        /// and then stores the file. The guard rejects a null fileInfo after the base constructor
        /// has already run.
        /// </summary>
        public OpcFileNode(
            IOpcNode parent,
            OpcName name,
            OpcNodeId id,
            IOpcFileInfo fileInfo)
            : this(new PlaceholderFileState(parent), parent, name, id)
        {
            ArgumentGuard.NotNull(fileInfo, nameof(fileInfo), false);

            _fileInfo = fileInfo;
        }

        public OpcFileNode(
            IOpcNode parent,
            OpcName name,
            OpcNodeId id,
            String filePath)
            : this(parent, name, id, new FileInfo(filePath))
        {
        }

        /// <summary>
        /// Wraps an existing FileState and derives the name from its BrowseName. A null state
        /// passes a null name on instead of throwing here.
        /// </summary>
        internal OpcFileNode(
            FileState node)
            : this(node, node != null ? BrowseNameConverter.ToOpcName(node.BrowseName) : null)
        {
        }

        /// <summary>
        /// Derives the id from the state's NodeId, or null for a null state.
        /// </summary>
        internal OpcFileNode(
            FileState node, 
            OpcName name)
            : this(node, name, node != null ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }

        /// <summary>
        /// Takes the parent from the state itself through GetParentNode.
        /// </summary>
        internal OpcFileNode(
            FileState node, 
            OpcName name, 
            OpcNodeId id)
            : this(
                node, 
                NodeStateExtensions.GetParentNode(node), 
                name, 
                id)
        {
        }

        /// <summary>
        /// Same as the form above, but with the parent supplied by the caller instead of read from
        /// the state.
        /// </summary>
        internal OpcFileNode(
            FileState node, 
            IOpcNode parent, 
            OpcName name)
            : this(node, parent, name, node != null ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }

        /// <summary>
        /// Hands state, parent, name and id to the base and creates the empty handle table. The
        /// constructors that wrap an existing FileState reach here without assigning _fileInfo.
        /// </summary>
        internal OpcFileNode(
            FileState node,
            IOpcNode parent, 
            OpcName name, 
            OpcNodeId id)
            : base(node, parent, name, id)
        {
            _sessionStreams = new Dictionary<OpcNodeId, FileHandleCollection>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Before apply this is a plain field. Once applied, the getter copies the state's
        /// UserWritable value into the field whenever one is present, and the setter writes both.
        /// If the state lacks the property, the last known value is still returned.
        /// </summary>
        public bool CanUserWrite
        {
            get
            {
                if (!IsApplied())
                    return _initCanUserWrite;

                var node = GetState<FileState>();
                var value = node?.UserWritable?.Value;

                if (value.HasValue && _initCanUserWrite != value.Value)
                    _initCanUserWrite = value.Value;

                return _initCanUserWrite;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<FileState>()?.UserWritable;
                    if (property != null) property.Value = value;
                }

                _initCanUserWrite = value;
            }
        }

        /// <summary>
        /// Rebuilds the wrapper whenever the state's UserWritable child is not the object the
        /// cached wrapper holds, for example after the state was replaced, and returns null when
        /// there is no such child. The other child getters below follow the same pattern for their
        /// own child.
        /// </summary>
        public OpcPropertyNode<bool> CanUserWriteNode
        {
            get
            {
                var content = GetState<FileState>();
                var property = content?.UserWritable;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_propCanUserWrite), property))
                {
                    if (property != null)
                    {
                        // Unlike PreserveAndCreate, a wrapper built here gets only the read
                        // callback and no initial Value.
                        _propCanUserWrite = new OpcPropertyNode<bool>(property)
                        {
                            ReadPropertyGenericValueCallback = ReadCanUserWrite,
                        };
                    }
                    else
                    {
                        _propCanUserWrite = null;
                    }
                }

                return _propCanUserWrite;
            }
        }

        /// <summary>
        /// Same caching scheme as CanUserWrite, backed by the state's Writable property. Write-mode
        /// opens and each Write consult it together with CanUserWrite.
        /// </summary>
        public bool CanWrite
        {
            get
            {
                if (!IsApplied())
                    return _initCanWrite;

                var node = GetState<FileState>();
                var value = node?.Writable?.Value;

                if (value.HasValue && _initCanWrite != value.Value)
                    _initCanWrite = value.Value;

                return _initCanWrite;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<FileState>()?.Writable;
                    if (property != null) property.Value = value;
                }

                _initCanWrite = value;
            }
        }

        public OpcPropertyNode<bool> CanWriteNode
        {
            get
            {
                var content = GetState<FileState>();
                var property = content?.Writable;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_propCanWrite), property))
                {
                    if (property != null)
                    {
                        _propCanWrite = new OpcPropertyNode<bool>(property)
                        {
                            ReadPropertyGenericValueCallback = ReadCanWrite,
                        };
                    }
                    else
                    {
                        _propCanWrite = null;
                    }
                }

                return _propCanWrite;
            }
        }

        /// <summary>
        /// Binds the state's Close method to FileCloseHandler.
        /// </summary>
        public OpcFileCloseMethodNode CloseNode
        {
            get
            {
                var content = GetState<FileState>();
                var method = content?.Close;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_nodeClose), method))
                {
                    if (method != null)
                    {
                        _nodeClose = new OpcFileCloseMethodNode(
                            method,
                            FileCloseHandler);
                    }
                    else
                    {
                        _nodeClose = null;
                    }
                }

                return _nodeClose;
            }
        }

        /// <summary>
        /// Exposes the current FileState for IOpcContainer without caching it.
        /// </summary>
        FileState IOpcContainer<FileState>.Content
        {
            get { return GetState<FileState>(); }
        }

        public IOpcFileInfo File
        {
            get { return _fileInfo; }
        }

        /// <summary>
        /// Only an OpcFileInfo carries an underlying FileInfo; any other IOpcFileInfo
        /// implementation gives null.
        /// </summary>
        public FileInfo FileInfo
        {
            get { return (_fileInfo as OpcFileInfo)?.UnderlyingFileInfo; }
        }

        /// <summary>
        /// Binds the state's GetPosition method to FileGetPositionHandler.
        /// </summary>
        public OpcFileGetPositionMethodNode GetPositionNode
        {
            get
            {
                var content = GetState<FileState>();
                var method = content?.GetPosition;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_nodeGetPosition), method))
                {
                    if (method != null)
                    {
                        _nodeGetPosition = new OpcFileGetPositionMethodNode(
                            method,
                            FileGetPositionHandler);
                    }
                    else
                    {
                        _nodeGetPosition = null;
                    }
                }

                return _nodeGetPosition;
            }
        }

        /// <summary>
        /// Read-only cache. Once applied, a null state value also overwrites the field, because the
        /// comparison is on the string itself rather than on a nullable value as in the numeric
        /// properties.
        /// </summary>
        public String MimeType
        {
            get
            {
                if (IsApplied())
                {
                    var node = GetState<FileState>();
                    var value = node?.MimeType?.Value;

                    if (_initMimeType != value)
                        _initMimeType = value;
                }

                return _initMimeType;
            }
        }

        /// <summary>
        /// Wrapper for the MimeType property, with reads answered by ReadMimeType.
        /// </summary>
        public OpcPropertyNode<String> MimeTypeNode
        {
            get
            {
                var content = GetState<FileState>();
                var property = content?.MimeType;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_propMimeType), property))
                {
                    if (property != null)
                    {
                        _propMimeType = new OpcPropertyNode<string>(property)
                        {
                            ReadPropertyGenericValueCallback = ReadMimeType,
                        };
                    }
                    else
                    {
                        _propMimeType = null;
                    }
                }

                return _propMimeType;
            }
        }

        /// <summary>
        /// Reflects the state's OpenCount value, and only once applied; nothing here writes that
        /// value.
        /// </summary>
        [CLSCompliant(false)]
        public UInt16 OpenCount
        {
            get
            {
                if (IsApplied())
                {
                    var node = GetState<FileState>();
                    var value = node?.OpenCount?.Value;

                    if (value.HasValue && _initOpenCount != value.Value)
                        _initOpenCount = value.Value;
                }

                return _initOpenCount;
            }
        }

        /// <summary>
        /// Wrapper for OpenCount whose reads are computed from the handle table by ReadOpenCount.
        /// </summary>
        [CLSCompliant(false)]
        public OpcPropertyNode<UInt16> OpenCountNode
        {
            get
            {
                var content = GetState<FileState>();
                var property = content?.OpenCount;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_propOpenCount), property))
                {
                    if (property != null)
                    {
                        _propOpenCount = new OpcPropertyNode<ushort>(property)
                        {
                            ReadPropertyGenericValueCallback = ReadOpenCount,
                        };
                    }
                    else
                    {
                        _propOpenCount = null;
                    }
                }

                return _propOpenCount;
            }
        }

        /// <summary>
        /// Binds the state's Open method to FileOpenHandler.
        /// </summary>
        public OpcFileOpenMethodNode OpenNode
        {
            get
            {
                var content = GetState<FileState>();
                var method = content?.Open;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_nodeOpen), method))
                {
                    if (method != null)
                    {
                        _nodeOpen = new OpcFileOpenMethodNode(
                            method,
                            FileOpenHandler);
                    }
                    else
                    {
                        _nodeOpen = null;
                    }
                }

                return _nodeOpen;
            }
        }

        /// <summary>
        /// Binds the state's Read method to FileReadHandler.
        /// </summary>
        public OpcFileReadMethodNode ReadNode
        {
            get
            {
                var content = GetState<FileState>();
                var method = content?.Read;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_nodeRead), method))
                {
                    if (method != null)
                    {
                        _nodeRead = new OpcFileReadMethodNode(
                            method,
                            FileReadHandler);
                    }
                    else
                    {
                        _nodeRead = null;
                    }
                }

                return _nodeRead;
            }
        }

        /// <summary>
        /// Binds the state's SetPosition method to FileSetPositionHandler.
        /// </summary>
        public OpcFileSetPositionMethodNode SetPositionNode
        {
            get
            {
                var content = GetState<FileState>();
                var method = content?.SetPosition;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_nodeSetPosition), method))
                {
                    if (method != null)
                    {
                        _nodeSetPosition = new OpcFileSetPositionMethodNode(
                            method,
                            FileSetPositionHandler);
                    }
                    else
                    {
                        _nodeSetPosition = null;
                    }
                }

                return _nodeSetPosition;
            }
        }

        /// <summary>
        /// Reflects the state's Size value once applied. The current file length comes from
        /// ReadSize.
        /// </summary>
        [CLSCompliant(false)]
        public UInt64 Size
        {
            get
            {
                if (IsApplied())
                {
                    var node = GetState<FileState>();
                    var value = node?.Size?.Value;

                    if (value.HasValue && _initSize != value.Value)
                        _initSize = value.Value;
                }

                return _initSize;
            }
        }

        /// <summary>
        /// Wrapper for Size whose reads query the file through ReadSize.
        /// </summary>
        [CLSCompliant(false)]
        public OpcPropertyNode<UInt64> SizeNode
        {
            get
            {
                var content = GetState<FileState>();
                var property = content?.Size;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_propSize), property))
                {
                    if (property != null)
                    {
                        _propSize = new OpcPropertyNode<ulong>(property)
                        {
                            ReadPropertyGenericValueCallback = ReadSize,
                        };
                    }
                    else
                    {
                        _propSize = null;
                    }
                }

                return _propSize;
            }
        }

        /// <summary>
        /// Binds the state's Write method to FileWriteHandler.
        /// </summary>
        public OpcFileWriteMethodNode WriteNode
        {
            get
            {
                var content = GetState<FileState>();
                var method = content?.Write;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(_nodeWrite), method))
                {
                    if (method != null)
                    {
                        _nodeWrite = new OpcFileWriteMethodNode(
                            method,
                            FileWriteHandler);
                    }
                    else
                    {
                        _nodeWrite = null;
                    }
                }

                return _nodeWrite;
            }
        }

        /// <summary>
        /// Gives new nodes the standard FileType type definition.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
        {
            get { return ObjectTypeIds.FileType; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Both write flags start true, so the file accepts write opens until CanWrite or
        /// CanUserWrite is set false.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            _initCanUserWrite = true;
            _initCanWrite = true;
        }

        /// <summary>
        /// Reports true with the current UTC time on every read. The incoming value and
        /// _initCanUserWrite are not consulted. Derived types can override this.
        /// </summary>
        protected virtual OpcPropertyValue<Boolean> ReadCanUserWrite(
            OpcReadPropertyValueContext<OpcPropertyNode<bool>> context,
            OpcPropertyValue<Boolean> value)
        {
            return new OpcPropertyValue<Boolean>(true, DateTime.UtcNow);
        }

        /// <summary>
        /// Refreshes the file's cached attributes and reports writable when the file isn't
        /// read-only; a file with the read-only attribute reads false. The lock keeps the refresh
        /// and the read paired against concurrent handlers.
        /// </summary>
        protected virtual OpcPropertyValue<Boolean> ReadCanWrite(
            OpcReadPropertyValueContext<OpcPropertyNode<bool>> context,
            OpcPropertyValue<Boolean> value)
        {
            lock (_syncObject)
            {
                _fileInfo.Refresh();

                return new OpcPropertyValue<Boolean>(!_fileInfo.IsReadOnly, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Maps the FileType child browse names to the wrapper getters, so a lookup also builds or
        /// refreshes that wrapper. Names are compared exactly, and anything else goes to the base
        /// lookup.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == "CanUserWrite") return CanUserWriteNode;
            if (name == "CanWrite") return CanWriteNode;
            if (name == "Close") return CloseNode;
            if (name == "GetPosition") return GetPositionNode;
            if (name == "MimeType") return MimeTypeNode;
            if (name == "OpenCount") return OpenCountNode;
            if (name == "Open") return OpenNode;
            if (name == "Read") return ReadNode;
            if (name == "SetPosition") return SetPositionNode;
            if (name == "Size") return SizeNode;
            if (name == "Write") return WriteNode;

            return base.FindChildNode(context, name);
        }

        /// <summary>
        /// After base creation, wraps every FileType child that exists, giving each wrapper the
        /// child's browse name and a null id and attaching the handlers and read callbacks. The
        /// state is dereferenced without a null check, so this relies on base having produced a
        /// FileState.
        /// </summary>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            var content = GetState<FileState>();

            var nodeClose = content.Close;
            if (nodeClose != null)
            {
                _nodeClose = new OpcFileCloseMethodNode(
                    nodeClose,
                    nodeClose.BrowseName,
                    OpcNodeId.Null,
                    FileCloseHandler);
            }

            var nodeOpen = content.Open;
            if (nodeOpen != null)
            {
                _nodeOpen = new OpcFileOpenMethodNode(
                    nodeOpen,
                    nodeOpen.BrowseName,
                    OpcNodeId.Null,
                    FileOpenHandler);
            }

            var nodeGetPosition = content.GetPosition;
            if (nodeGetPosition != null)
            {
                _nodeGetPosition = new OpcFileGetPositionMethodNode(
                    nodeGetPosition,
                    nodeGetPosition.BrowseName,
                    OpcNodeId.Null,
                    FileGetPositionHandler);
            }

            var nodeSetPosition = content.SetPosition;
            if (nodeSetPosition != null)
            {
                _nodeSetPosition = new OpcFileSetPositionMethodNode(
                    nodeSetPosition,
                    nodeSetPosition.BrowseName,
                    OpcNodeId.Null,
                    FileSetPositionHandler);
            }

            var nodeRead = content.Read;
            if (nodeRead != null)
            {
                _nodeRead = new OpcFileReadMethodNode(
                    nodeRead,
                    nodeRead.BrowseName,
                    OpcNodeId.Null,
                    FileReadHandler);
            }

            var nodeWrite = content.Write;
            if (nodeWrite != null)
            {
                _nodeWrite = new OpcFileWriteMethodNode(
                    nodeWrite,
                    nodeWrite.BrowseName,
                    OpcNodeId.Null,
                    FileWriteHandler);
            }

            var propSize = content.Size;
            if (propSize != null)
            {
                _propSize = new OpcPropertyNode<ulong>(
                    propSize,
                    propSize.BrowseName,
                    OpcNodeId.Null)
                {
                    ReadPropertyGenericValueCallback = ReadSize,
                };
            }

            var propCanWrite = content.Writable;
            if (propCanWrite != null)
            {
                // Seeds the write flags from the _init fields, so a CanWrite or CanUserWrite value
                // set before apply carries into the created property.
                _propCanWrite = new OpcPropertyNode<bool>(
                    propCanWrite,
                    propCanWrite.BrowseName,
                    OpcNodeId.Null)
                {
                    Value = _initCanWrite,
                    ReadPropertyGenericValueCallback = ReadCanWrite,
                };
            }

            var propCanUserWrite = content.UserWritable;
            if (propCanUserWrite != null)
            {
                _propCanUserWrite = new OpcPropertyNode<bool>(
                    propCanUserWrite,
                    propCanUserWrite.BrowseName,
                    OpcNodeId.Null)
                {
                    Value = _initCanUserWrite,
                    ReadPropertyGenericValueCallback = ReadCanUserWrite,
                };
            }

            var propMimeType = content.MimeType;
            if (propMimeType != null)
            {
                _propMimeType = new OpcPropertyNode<string>(
                    propMimeType,
                    propMimeType.BrowseName,
                    OpcNodeId.Null)
                {
                    ReadPropertyGenericValueCallback = ReadMimeType,
                };
            }

            var propOpenCount = content.OpenCount;
            if (propOpenCount != null)
            {
                _propOpenCount = new OpcPropertyNode<ushort>(
                    propOpenCount,
                    propOpenCount.BrowseName,
                    OpcNodeId.Null)
                {
                    ReadPropertyGenericValueCallback = ReadOpenCount,
                };
            }
        }

        #region FileType

        /// <summary>
        /// Closes a handle owned by the calling session. A session with no entry, or a number not
        /// in its collection, gives BadInvalidArgument, so a handle number from another session
        /// isn't found.
        /// </summary>
        private void FileCloseHandler(OpcMethodContext context, [OpcArgument("FileHandle", Description = "The file handle associated with the file to close.")] UInt32 fileHandle)
        {
            lock (_syncObject)
            {
                var sessionId = context.SessionId;

                if (_sessionStreams.ContainsKey(sessionId))
                {
                    var sessionStreams = _sessionStreams[sessionId];

                    if (sessionStreams.Contains(fileHandle))
                    {
                        // Close raises Closed, and UpdateOpenCountOnSessionDisconnect takes
                        // _syncObject again on this same thread. Because the lock is reentrant
                        // this doesn't block, and the handle leaves the table before this handler
                        // returns.
                        sessionStreams[fileHandle].Close();
                    }
                    else
                    {
                        // fileHandle not exist
                        context.Result = OpcStatusCode.BadInvalidArgument;
                    }
                }
                else
                {
                    // sessionId not found
                    context.Result = OpcStatusCode.BadInvalidArgument;
                }
            }
        }

        /// <summary>
        /// Handler for a handle's Closed event. It unsubscribes itself, then searches every session
        /// collection for the handle, removes it, and drops that session's entry once it is empty.
        /// </summary>
        private void UpdateOpenCountOnSessionDisconnect(Object sender, EventArgs e)
        {
            var session = (FileHandle)sender;

            session.Closed -= UpdateOpenCountOnSessionDisconnect;

            lock (_syncObject)
            {
                foreach (var sessionStreams in _sessionStreams)
                {
                    var streams = sessionStreams.Value;
                    if (streams.Remove(session))
                    {
                        if (streams.Count == 0) _sessionStreams.Remove(sessionStreams.Key);
                        // Stops at once, since the dictionary may just have been modified and a
                        // further step of the foreach would then throw.
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the stream position of a handle owned by the caller. An unknown handle leaves
        /// FindFileHandle's BadInvalidArgument and returns 0, and a stream exception gives
        /// BadUnexpectedError, also with 0.
        /// </summary>
        [return: OpcArgument("Position", Description = "The position within the file.")]
        private UInt64 FileGetPositionHandler(OpcMethodContext context, [OpcArgument("FileHandle", Description = "The file handle associated with the file its position is to be queried.")] UInt32 fileHandle)
        {
            FileHandle stream = null;
            UInt64 position = 0;

            if (FileGetPositionIsValidArguments(context, fileHandle,
                out stream))
            {
                lock (_syncObject)
                {
                    try
                    {
                        position = (UInt64)stream.GetPosition();
                    }
                    catch (Exception ex)
                    {
                        context.Result = OpcStatusCode.BadUnexpectedError;
                    }
                }
            }

            return position;
        }

        /// <summary>
        /// Opens the file for the calling session and returns a new nonzero handle, or 0 with the
        /// reason in context.Result. A session that already has an entry may add only read handles,
        /// and only while none of its handles has write mode. For example, read then read succeeds,
        /// read then write gives BadNotWritable, and write then read gives BadNotReadable.
        /// </summary>
        [return: OpcArgument("FileHandle", Description = "The file handle associated with the file.")]
        private UInt32 FileOpenHandler(OpcMethodContext context, [OpcArgument("Mode", Description = "A OpcFileMode value that determines whether the contents of existing files are retained or overwritten and how a file is accessed.")] Byte mode)
        {
            FileHandleCollection sessionStream;
            UInt32 fileHandle = 0;

            // The byte is cast straight to the flag enum. FileOpenIsValidArguments then rejects
            // write modes when either write flag is off and rejects a missing file.
            var fileMode = (OpcFileMode)mode;
            if (FileOpenIsValidArguments(context, fileMode))
            {
                lock (_syncObject)
                {
                    var sessionId = context.SessionId;
                    sessionStream = null;

                    if (_sessionStreams.ContainsKey(sessionId))
                    {
                        if ((fileMode & OpcFileMode.Write) == OpcFileMode.Write)
                        {
                            context.Result = OpcStatusCode.BadNotWritable;
                        }
                        else
                        {
                            sessionStream = _sessionStreams[sessionId];

                            if (sessionStream.Any(x => (x.GetMode() & OpcFileMode.Write) == OpcFileMode.Write))
                            {
                                context.Result = OpcStatusCode.BadNotReadable;
                            }
                        }
                    }
                    else
                    {
                        // The first open in a session creates its collection. If FileOpen then
                        // fails, the empty collection is removed again.
                        sessionStream = new FileHandleCollection();
                        _sessionStreams.Add(sessionId, sessionStream);
                    }

                    // Status is still good here either for a newly created collection or for a
                    // read-only open beside existing read handles.
                    if (context.Result.IsGood)
                    {
                        Stream stream = FileOpen(context, fileMode);
                        if (stream != null)
                        {
                            do
                            {
                                // Draws candidates until one is unused in this session. Adding one
                                // keeps a zero draw off handle 0, which FileHandle rejects and
                                // which Release gives a closed handle.
                                fileHandle = (UInt32)(FlagSource.Next() + 1);
                            }
                            while (sessionStream.Contains(fileHandle));

                            var session = new FileHandle(fileHandle, fileMode, stream);
                            // Subscribed before the handle is stored, so any later Close or
                            // Dispose removes it from the table.
                            session.Closed += UpdateOpenCountOnSessionDisconnect;
                            sessionStream.Add(session);

                            SessionResources.Register(sessionId, session);
                        }
                        else if (sessionStream.Count == 0)
                        {
                            // Reached when FileOpen failed and the collection holds nothing, which
                            // means it was created above for this call. Removing it keeps failed
                            // opens from leaving empty session entries.
                            _sessionStreams.Remove(sessionId);
                        }
                    }
                }
            }

            return fileHandle;
        }

        /// <summary>
        /// Reads up to length bytes from the handle's current position, stopping early at end of
        /// stream. It copies through a buffer capped at 81920 bytes. For length 200000, with full
        /// reads, the loop reads 81920, 81920 and 36160 bytes. Length 0 allocates an empty buffer,
        /// skips the loop and returns no bytes.
        /// </summary>
        [return: OpcArgument("Data", Description = "An array containing the bytes read.")]
        private ByteString FileReadHandler(OpcMethodContext context, [OpcArgument("FileHandle", Description = "The file handle associated with the file to read.")] UInt32 fileHandle, [OpcArgument("Length", Description = "The number of bytes to read.")] Int32 length)
        {
            Byte[] data = Array.Empty<Byte>();

            FileHandle stream;
            if (FileReadIsValidArguments(context, fileHandle, length, out stream))
            {
                lock (_syncObject)
                {
                    try
                    {
                        // Capping the buffer keeps a large requested length from allocating that
                        // much at once before knowing how many bytes the file has.
                        var buffer = new Byte[Math.Min(length, 81920)];

                        using (var output = new MemoryStream())
                        {
                            var remaining = length;

                            while (remaining > 0)
                            {
                                var actualLength = stream.Read(buffer, 0, Math.Min(remaining, buffer.Length));
                                // A zero read means end of stream. Breaking avoids looping forever
                                // on a file shorter than requested, so the returned data may be
                                // shorter than length.
                                if (actualLength <= 0)
                                    break;

                                output.Write(buffer, 0, actualLength);
                                remaining -= actualLength;
                            }

                            data = output.ToArray();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Data is assigned only after the loop, so an exception returns the
                        // initial empty array even if some bytes were read, while the stream
                        // position has still moved.
                        context.Result = OpcStatusCode.BadUnexpectedError;
                    }
                }
            }

            return (ByteString)data;
        }

        /// <summary>
        /// Refreshes the file info first so a deleted or created file is seen. An existing file
        /// reports the MIME type from GetMimeType, and a missing one reports an empty string with
        /// BadNotFound.
        /// </summary>
        private OpcPropertyValue<String> ReadMimeType(OpcReadPropertyValueContext<OpcPropertyNode<string>> context, OpcPropertyValue<String> value)
        {
            lock (_syncObject)
            {
                _fileInfo.Refresh();

                if (_fileInfo.Exists)
                {
                    return new OpcPropertyValue<String>(_fileInfo.GetMimeType(), DateTime.UtcNow);
                }

                return new OpcPropertyValue<String>(String.Empty, DateTime.UtcNow, OpcStatusCode.BadNotFound);
            }
        }

        /// <summary>
        /// Counts open handles across all sessions; two handles in one session and one in another
        /// give 3. The sum is cast to UInt16.
        /// </summary>
        private OpcPropertyValue<UInt16> ReadOpenCount(OpcReadPropertyValueContext<OpcPropertyNode<ushort>> context, OpcPropertyValue<UInt16> value)
        {
            lock (_syncObject)
            {
                var openCount = (UInt16)_sessionStreams.Sum(x => x.Value.Count);

                return new OpcPropertyValue<UInt16>(openCount, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Refreshes and reports the current length in bytes. A missing file gives 0 with
        /// BadNotFound, while an empty existing file gives 0 with good status.
        /// </summary>
        private OpcPropertyValue<UInt64> ReadSize(OpcReadPropertyValueContext<OpcPropertyNode<ulong>> context, OpcPropertyValue<UInt64> value)
        {
            lock (_syncObject)
            {
                _fileInfo.Refresh();

                if (_fileInfo.Exists)
                {
                    return new OpcPropertyValue<UInt64>((UInt64)_fileInfo.Length, DateTime.UtcNow);
                }

                return new OpcPropertyValue<UInt64>(0, DateTime.UtcNow, OpcStatusCode.BadNotFound);
            }
        }

        /// <summary>
        /// Moves the handle's stream position. The UInt64 argument is cast to Int64, and any
        /// exception the stream raises becomes BadUnexpectedError.
        /// </summary>
        private void FileSetPositionHandler(OpcMethodContext context, [OpcArgument("FileHandle", Description = "The file handle associated with the file its position is to be updated.")] UInt32 fileHandle, [OpcArgument("Position", Description = "The new position within the file.")] UInt64 position)
        {
            FileHandle stream;
            if (FileSetPositionIsValidArguments(context, fileHandle, position, out stream))
            {
                lock (_syncObject)
                {
                    try
                    {
                        stream.SetPosition((Int64)position);
                    }
                    catch (Exception ex)
                    {
                        context.Result = OpcStatusCode.BadUnexpectedError;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the whole buffer at the handle's current position, advancing it.
        /// FileWriteIsValidArguments has already required a write-mode handle and both write flags.
        /// </summary>
        private void FileWriteHandler(OpcMethodContext context, [OpcArgument("FileHandle", Description = "The file handle associated with the file the data is to be written into.")] UInt32 fileHandle, [OpcArgument("Data", Description = "The buffer containing the bytes to write.")] ByteString buffer)
        {
            FileHandle stream;
            if (FileWriteIsValidArguments(context, fileHandle, buffer, out stream))
            {
                lock (_syncObject)
                {
                    try
                    {
                        stream.Write((byte[])buffer, 0, buffer.Length);
                    }
                    catch (Exception ex)
                    {
                        context.Result = OpcStatusCode.BadUnexpectedError;
                    }
                }
            }
        }

        #endregion

        #region OpenHandler

        /// <summary>
        /// Opens the file and maps failures to status codes, returning null on any failure.
        /// ArgumentException gives BadInvalidArgument and other exceptions give BadUnexpectedError.
        /// An IOException is refined to BadNotReadable when the mode has Read, otherwise to
        /// BadInvalidState when it has Write. Read is tested first, so a failed read-write open
        /// reports BadNotReadable.
        /// </summary>
        private Stream FileOpen(OpcMethodContext context, OpcFileMode fileMode)
        {
            Stream stream = null;

            try
            {
                stream = _fileInfo.Open(fileMode);
            }
            catch (ArgumentException ex)
            {
                context.Result = OpcStatusCode.BadInvalidArgument;
            }
            catch (Exception ex)
            {
                context.Result = OpcStatusCode.BadUnexpectedError;

                if (ex is IOException)
                {
                    if ((fileMode & OpcFileMode.Read) == OpcFileMode.Read)
                    {
                        context.Result = OpcStatusCode.BadNotReadable;
                    }
                    else if ((fileMode & OpcFileMode.Write) == OpcFileMode.Write)
                    {
                        context.Result = OpcStatusCode.BadInvalidState;
                    }
                }
            }

            return stream;
        }

        #endregion

        #region _Nodes

        /// <summary>
        /// Keys each handle by its number, so Contains and the indexer find a handle by the number
        /// a client sends.
        /// </summary>
        internal sealed class FileHandleCollection : KeyedCollection<UInt32, FileHandle>
        {
            public FileHandleCollection() { }

            protected override UInt32 GetKeyForItem(FileHandle item)
            {
                ArgumentGuard.NotNull(item, nameof(item), false);
                return item.GetHandle();
            }
        }

        #endregion

        #region _Support

        /// <summary>
        /// Finds the handle number in the calling session's collection and sets BadInvalidArgument
        /// for an unknown session or number. It returns context.Result.IsGood, so a bad status
        /// already on the context also makes it fail. The lock is released before callers use the
        /// handle, and they lock again around the stream call.
        /// </summary>
        private bool FindFileHandle(OpcMethodContext context, UInt32 fileHandle, out FileHandle stream)
        {
            stream = null;

            lock (_syncObject)
            {
                var sessionId = context.SessionId;
                if (_sessionStreams.ContainsKey(sessionId))
                {
                    var streams = _sessionStreams[sessionId];
                    stream = streams.Where(x => x.GetHandle() == fileHandle).FirstOrDefault();
                    if (stream == null)
                    {
                        context.Result = OpcStatusCode.BadInvalidArgument;
                    }
                }
                else
                {
                    context.Result = OpcStatusCode.BadInvalidArgument;
                }
            }

            return context.Result.IsGood;
        }

        /// <summary>
        /// Only ownership by the calling session is checked.
        /// </summary>
        private bool FileGetPositionIsValidArguments(OpcMethodContext context, UInt32 fileHandle, out FileHandle stream)
        {
            return FindFileHandle(context, fileHandle, out stream);
        }

        /// <summary>
        /// A write mode needs both CanWrite and CanUserWrite, and a refusal returns before the
        /// existence test, so a write open of a missing file with writes disabled reports
        /// BadNotWritable. Otherwise the file info is refreshed and a missing file gives
        /// BadNotFound.
        /// </summary>
        private bool FileOpenIsValidArguments(OpcMethodContext context, OpcFileMode fileMode)
        {
            if ((fileMode & OpcFileMode.Write) == OpcFileMode.Write)
            {
                if (!CanWrite || !CanUserWrite)
                {
                    context.Result = OpcStatusCode.BadNotWritable;
                    return context.Result.IsGood;
                }
            }

            _fileInfo.Refresh();
            if (!_fileInfo.Exists)
            {
                context.Result = OpcStatusCode.BadNotFound;
            }

            return context.Result.IsGood;
        }

        /// <summary>
        /// After the lookup, a negative length gives BadInvalidArgument and a handle opened without
        /// Read gives BadInvalidState.
        /// </summary>
        private bool FileReadIsValidArguments(OpcMethodContext context, UInt32 fileHandle, Int32 length, out FileHandle stream)
        {
            if (FindFileHandle(context, fileHandle, out stream))
            {
                if (length < 0)
                {
                    context.Result = OpcStatusCode.BadInvalidArgument;
                }
                else if ((stream.GetMode() & OpcFileMode.Read) != OpcFileMode.Read)
                {
                    context.Result = OpcStatusCode.BadInvalidState;
                }
            }

            return context.Result.IsGood;
        }

        /// <summary>
        /// Only ownership is checked; any position value passes and is left to the stream.
        /// </summary>
        private bool FileSetPositionIsValidArguments(OpcMethodContext context, UInt32 fileHandle, UInt64 position, out FileHandle stream)
        {
            return FindFileHandle(context, fileHandle, out stream);
        }

        /// <summary>
        /// The mode check comes first, so a read handle gets BadInvalidState even when writing is
        /// disabled too. The write flags are checked again on every write, so clearing CanWrite
        /// after an open blocks that handle's later writes.
        /// </summary>
        private bool FileWriteIsValidArguments(OpcMethodContext context, UInt32 fileHandle, ByteString buffer, out FileHandle stream)
        {
            if (FindFileHandle(context, fileHandle, out stream))
            {
                if ((stream.GetMode() & OpcFileMode.Write) != OpcFileMode.Write)
                {
                    context.Result = OpcStatusCode.BadInvalidState;
                }
                else if (!CanWrite || !CanUserWrite)
                {
                    context.Result = OpcStatusCode.BadNotWritable;
                }
            }

            return context.Result.IsGood;
        }

        #region FileHandle

        /// <summary>
        /// One open stream with its handle number and mode. Closing is one-shot: the first Close or
        /// Dispose closes the stream, sets the number to 0, marks the handle closed and raises
        /// Closed, and later calls do nothing.
        /// </summary>
        internal sealed class FileHandle
            : ClosableResource, IDisposable
        {
            private readonly Stream _stream;

            private Boolean _isOpen;
            private readonly OpcFileMode _fileMode;
            private UInt32 _fileHandle;

            public FileHandle(UInt32 fileHandle, OpcFileMode fileMode, Stream stream)
            {
                // Number 0 marks a closed handle, so only 1 through UInt32.MaxValue are accepted
                // for an open one.
                ArgumentGuard.InRange<UInt32>(fileHandle, nameof(fileHandle), 1u, UInt32.MaxValue);
                ArgumentGuard.NotNull(stream, nameof(stream), false);

                SetHandle(fileHandle);

                _fileMode = fileMode;
                _stream = stream;

                SetOpen(true);
            }

            public event EventHandler Closed;

            /// <summary>
            /// The ClosableResource listener methods map onto the Closed event, so listeners
            /// attached through that interface hear the same single close.
            /// </summary>
            void ClosableResource.AddDataChangeListener(EventHandler handler) => Closed += handler;

            void ClosableResource.RemoveDataChangeListener(EventHandler handler) => Closed -= handler;

            /// <summary>
            /// Position reads and writes, Read and Write pass straight to the stream. The handlers
            /// call them under _syncObject.
            /// </summary>
            public long GetPosition()
            {
                return _stream.Position;
            }

            public void SetPosition(long position)
            {
                _stream.Position = position;
            }

            public bool IsOpen() =>
                _isOpen;

            private void SetOpen(bool isOpen)
            {
                _isOpen = isOpen;
            }

            public OpcFileMode GetMode() =>
                _fileMode;

            public UInt32 GetHandle() =>
                _fileHandle;

            private void SetHandle(UInt32 fileHandle)
            {
                _fileHandle = fileHandle;
            }

            public void Close()
            {
                Dispose();
            }

            public void Dispose()
            {
                Release(true);
                GC.SuppressFinalize(this);
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                return _stream.Read(buffer, offset, count);
            }

            public void Write(byte[] buffer, int offset, int count)
            {
                _stream.Write(buffer, offset, count);
            }

            /// <summary>
            /// Acts only when disposing and still open, which makes repeated Close or Dispose calls
            /// harmless. The stream is closed and the handle state cleared before Closed fires, so
            /// listeners see a closed handle.
            /// </summary>
            protected void Release(Boolean disposing)
            {
                if (disposing && IsOpen())
                {
                    _stream.Close();
                    SetHandle(0);
                    SetOpen(false);
                    OnClosed(EventArgs.Empty);
                }
            }

            /// <summary>
            /// Raises Closed with this handle as sender, which the table handler casts back to
            /// FileHandle.
            /// </summary>
            protected void OnClosed(EventArgs e)
            {
                Closed?.Invoke(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Concrete FileState created under the parent's NodeState, or under none for a null
        /// parent. It is used for new file nodes and by the registered factories.
        /// </summary>
        internal sealed class PlaceholderFileState : FileState
        {
            public PlaceholderFileState(IOpcNode parent) : base(NodeStateExtensions.ToNodeState(parent))
            {
            }
        }
        #endregion

        #endregion
    }
}
