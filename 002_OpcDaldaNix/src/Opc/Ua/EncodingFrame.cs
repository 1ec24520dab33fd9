/*
 * Records one step of encoding: which method ran, at what stream position, for which field and its
 * declared type, plus an optional snapshot of what was being composed there. The frame's
 * identifying values are fixed at construction, and only Composition can be set afterwards. Snap
 * holds read-only details such as type ids, runtime type, data, instance, an exception or a
 * message.
 */
using System;

namespace Opc.Ua
{
    internal class EncodingFrame
    {
        internal EncodingFrame(string methodName, long position, string fieldName, Type fieldType)
        {
            MethodName = methodName;
            Position = position;
            FieldName = fieldName;
            FieldType = fieldType;
        }
        public class Snap
        {
            public Snap(NodeId typeId = null, ExpandedNodeId typeIdAbsolute = null, Type type = null, object data = null, object instance = null, Exception exception = null, string message = null)
            {
                TypeId = typeId;
                TypeIdAbsolute = typeIdAbsolute;
                Type = type;
                Data = data;
                Instance = instance;
                Exception = exception;
                Message = message;
            }
            public NodeId TypeId { get; }
            public ExpandedNodeId TypeIdAbsolute { get; }
            public object Data { get; }
            public object Instance { get; }
            /// <summary>
            /// IsEmpty does not check Type, so a Snap that holds only a Type still counts as empty.
            /// </summary>
            public bool IsEmpty => TypeId is null && TypeIdAbsolute is null && Data == null && Instance == null && Exception == null && Message == null;
            public Exception Exception { get; }
            public string Message { get; }
            public Type Type { get; }
        }
        public Snap Composition { get; set; }
        public string FieldName { get; }
        public Type FieldType { get; }
        public string MethodName { get; }
        public long Position { get; }
    }
}
