// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;

namespace Opc.Ua
{
    #region ReadRequest Class
    public partial class ReadRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        public double MaxAge { get; set; }
        public TimestampsToReturn TimestampsToReturn { get; set; }
        private ReadValueIdCollection m_nodesToRead = new ReadValueIdCollection();
        public ReadValueIdCollection NodesToRead { get => m_nodesToRead; set => m_nodesToRead = value ?? new ReadValueIdCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(629u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(631u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(630u);
        /// <summary>
        /// This Encode, like every Encode in this stub, writes its fields directly, with no
        /// PushNamespace call before them and no PopNamespace call after. The stack's own generated
        /// classes wrap their fields in encoder.PushNamespace(Namespaces.OpcUaXsd) and
        /// encoder.PopNamespace(). The binary encoding carries no field names or namespaces, so
        /// binary output is unaffected. XML output from this stub can put the field elements in a
        /// different namespace from the library's.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteDouble("MaxAge", MaxAge);
            encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
            encoder.WriteEncodeableArray("NodesToRead", NodesToRead.ToArray(), typeof(ReadValueId));
        }
        /// <summary>
        /// Like every Decode in this stub, this one reads fields without a surrounding
        /// decoder.PushNamespace(Namespaces.OpcUaXsd) and PopNamespace pair, which the library's
        /// generated classes use. Binary input reads the same either way. XML input that qualifies
        /// its field elements with the types namespace may not match what this stub's decoder looks
        /// for.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            MaxAge = decoder.ReadDouble("MaxAge");
            TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
            NodesToRead = ServicesCodec.ToList<ReadValueIdCollection, ReadValueId>(decoder.ReadEncodeableArray("NodesToRead", typeof(ReadValueId)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ReadRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(MaxAge, v.MaxAge)
                && ServicesCodec.Eq(TimestampsToReturn, v.TimestampsToReturn)
                && ServicesCodec.Eq(NodesToRead, v.NodesToRead);
        }
        public virtual object Clone()
        {
            var c = (ReadRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.NodesToRead = (ReadValueIdCollection)ServicesCodec.Copy(NodesToRead);
            return c;
        }
    }
    #endregion

    #region ReadResponse Class
    public partial class ReadResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private DataValueCollection m_results = new DataValueCollection();
        public DataValueCollection Results { get => m_results; set => m_results = value ?? new DataValueCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(632u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(634u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(633u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteDataValueArray("Results", Results);
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = decoder.ReadDataValueArray("Results");
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ReadResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (ReadResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (DataValueCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region HistoryReadRequest Class
    public partial class HistoryReadRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        public ExtensionObject HistoryReadDetails { get; set; }
        public TimestampsToReturn TimestampsToReturn { get; set; }
        public bool ReleaseContinuationPoints { get; set; }
        private HistoryReadValueIdCollection m_nodesToRead = new HistoryReadValueIdCollection();
        public HistoryReadValueIdCollection NodesToRead { get => m_nodesToRead; set => m_nodesToRead = value ?? new HistoryReadValueIdCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(662u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(664u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(663u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteExtensionObject("HistoryReadDetails", HistoryReadDetails);
            encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
            encoder.WriteBoolean("ReleaseContinuationPoints", ReleaseContinuationPoints);
            encoder.WriteEncodeableArray("NodesToRead", NodesToRead.ToArray(), typeof(HistoryReadValueId));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            HistoryReadDetails = decoder.ReadExtensionObject("HistoryReadDetails");
            TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
            ReleaseContinuationPoints = decoder.ReadBoolean("ReleaseContinuationPoints");
            NodesToRead = ServicesCodec.ToList<HistoryReadValueIdCollection, HistoryReadValueId>(decoder.ReadEncodeableArray("NodesToRead", typeof(HistoryReadValueId)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryReadRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(HistoryReadDetails, v.HistoryReadDetails)
                && ServicesCodec.Eq(TimestampsToReturn, v.TimestampsToReturn)
                && ServicesCodec.Eq(ReleaseContinuationPoints, v.ReleaseContinuationPoints)
                && ServicesCodec.Eq(NodesToRead, v.NodesToRead);
        }
        public virtual object Clone()
        {
            var c = (HistoryReadRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.HistoryReadDetails = (ExtensionObject)ServicesCodec.Copy(HistoryReadDetails);
            c.NodesToRead = (HistoryReadValueIdCollection)ServicesCodec.Copy(NodesToRead);
            return c;
        }
    }
    #endregion

    #region HistoryReadResponse Class
    public partial class HistoryReadResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private HistoryReadResultCollection m_results = new HistoryReadResultCollection();
        public HistoryReadResultCollection Results { get => m_results; set => m_results = value ?? new HistoryReadResultCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(665u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(667u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(666u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(HistoryReadResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = ServicesCodec.ToList<HistoryReadResultCollection, HistoryReadResult>(decoder.ReadEncodeableArray("Results", typeof(HistoryReadResult)));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryReadResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (HistoryReadResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (HistoryReadResultCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region WriteRequest Class
    public partial class WriteRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private WriteValueCollection m_nodesToWrite = new WriteValueCollection();
        public WriteValueCollection NodesToWrite { get => m_nodesToWrite; set => m_nodesToWrite = value ?? new WriteValueCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(671u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(673u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(672u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteEncodeableArray("NodesToWrite", NodesToWrite.ToArray(), typeof(WriteValue));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            NodesToWrite = ServicesCodec.ToList<WriteValueCollection, WriteValue>(decoder.ReadEncodeableArray("NodesToWrite", typeof(WriteValue)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as WriteRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(NodesToWrite, v.NodesToWrite);
        }
        public virtual object Clone()
        {
            var c = (WriteRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.NodesToWrite = (WriteValueCollection)ServicesCodec.Copy(NodesToWrite);
            return c;
        }
    }
    #endregion

    #region WriteResponse Class
    public partial class WriteResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private StatusCodeCollection m_results = new StatusCodeCollection();
        public StatusCodeCollection Results { get => m_results; set => m_results = value ?? new StatusCodeCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(674u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(676u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(675u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteStatusCodeArray("Results", Results);
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = decoder.ReadStatusCodeArray("Results");
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as WriteResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (WriteResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (StatusCodeCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region HistoryUpdateRequest Class
    public partial class HistoryUpdateRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private ExtensionObjectCollection m_historyUpdateDetails = new ExtensionObjectCollection();
        public ExtensionObjectCollection HistoryUpdateDetails { get => m_historyUpdateDetails; set => m_historyUpdateDetails = value ?? new ExtensionObjectCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(698u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(700u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(699u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteExtensionObjectArray("HistoryUpdateDetails", HistoryUpdateDetails);
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            HistoryUpdateDetails = decoder.ReadExtensionObjectArray("HistoryUpdateDetails");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryUpdateRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(HistoryUpdateDetails, v.HistoryUpdateDetails);
        }
        public virtual object Clone()
        {
            var c = (HistoryUpdateRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.HistoryUpdateDetails = (ExtensionObjectCollection)ServicesCodec.Copy(HistoryUpdateDetails);
            return c;
        }
    }
    #endregion

    #region HistoryUpdateResponse Class
    public partial class HistoryUpdateResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private HistoryUpdateResultCollection m_results = new HistoryUpdateResultCollection();
        public HistoryUpdateResultCollection Results { get => m_results; set => m_results = value ?? new HistoryUpdateResultCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(701u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(703u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(702u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(HistoryUpdateResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = ServicesCodec.ToList<HistoryUpdateResultCollection, HistoryUpdateResult>(decoder.ReadEncodeableArray("Results", typeof(HistoryUpdateResult)));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryUpdateResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (HistoryUpdateResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (HistoryUpdateResultCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region CallRequest Class
    public partial class CallRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private CallMethodRequestCollection m_methodsToCall = new CallMethodRequestCollection();
        public CallMethodRequestCollection MethodsToCall { get => m_methodsToCall; set => m_methodsToCall = value ?? new CallMethodRequestCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(710u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(712u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(711u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteEncodeableArray("MethodsToCall", MethodsToCall.ToArray(), typeof(CallMethodRequest));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            MethodsToCall = ServicesCodec.ToList<CallMethodRequestCollection, CallMethodRequest>(decoder.ReadEncodeableArray("MethodsToCall", typeof(CallMethodRequest)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as CallRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(MethodsToCall, v.MethodsToCall);
        }
        public virtual object Clone()
        {
            var c = (CallRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.MethodsToCall = (CallMethodRequestCollection)ServicesCodec.Copy(MethodsToCall);
            return c;
        }
    }
    #endregion

    #region CallResponse Class
    public partial class CallResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private CallMethodResultCollection m_results = new CallMethodResultCollection();
        public CallMethodResultCollection Results { get => m_results; set => m_results = value ?? new CallMethodResultCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(713u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(715u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(714u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(CallMethodResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = ServicesCodec.ToList<CallMethodResultCollection, CallMethodResult>(decoder.ReadEncodeableArray("Results", typeof(CallMethodResult)));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as CallResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (CallResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (CallMethodResultCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region BrowseRequest Class
    public partial class BrowseRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        public ViewDescription View { get; set; } = new ViewDescription();
        public uint RequestedMaxReferencesPerNode { get; set; }
        private BrowseDescriptionCollection m_nodesToBrowse = new BrowseDescriptionCollection();
        public BrowseDescriptionCollection NodesToBrowse { get => m_nodesToBrowse; set => m_nodesToBrowse = value ?? new BrowseDescriptionCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(525u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(527u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(526u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteEncodeable("View", View, typeof(ViewDescription));
            encoder.WriteUInt32("RequestedMaxReferencesPerNode", RequestedMaxReferencesPerNode);
            encoder.WriteEncodeableArray("NodesToBrowse", NodesToBrowse.ToArray(), typeof(BrowseDescription));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            View = (ViewDescription)decoder.ReadEncodeable("View", typeof(ViewDescription));
            RequestedMaxReferencesPerNode = decoder.ReadUInt32("RequestedMaxReferencesPerNode");
            NodesToBrowse = ServicesCodec.ToList<BrowseDescriptionCollection, BrowseDescription>(decoder.ReadEncodeableArray("NodesToBrowse", typeof(BrowseDescription)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowseRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(View, v.View)
                && ServicesCodec.Eq(RequestedMaxReferencesPerNode, v.RequestedMaxReferencesPerNode)
                && ServicesCodec.Eq(NodesToBrowse, v.NodesToBrowse);
        }
        public virtual object Clone()
        {
            var c = (BrowseRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.View = (ViewDescription)ServicesCodec.Copy(View);
            c.NodesToBrowse = (BrowseDescriptionCollection)ServicesCodec.Copy(NodesToBrowse);
            return c;
        }
    }
    #endregion

    #region BrowseResponse Class
    public partial class BrowseResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private BrowseResultCollection m_results = new BrowseResultCollection();
        public BrowseResultCollection Results { get => m_results; set => m_results = value ?? new BrowseResultCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(528u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(530u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(529u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(BrowseResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = ServicesCodec.ToList<BrowseResultCollection, BrowseResult>(decoder.ReadEncodeableArray("Results", typeof(BrowseResult)));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowseResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (BrowseResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (BrowseResultCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region BrowseNextRequest Class
    public partial class BrowseNextRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        public bool ReleaseContinuationPoints { get; set; }
        private ByteStringCollection m_continuationPoints = new ByteStringCollection();
        public ByteStringCollection ContinuationPoints { get => m_continuationPoints; set => m_continuationPoints = value ?? new ByteStringCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(531u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(533u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(532u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteBoolean("ReleaseContinuationPoints", ReleaseContinuationPoints);
            encoder.WriteByteStringArray("ContinuationPoints", ContinuationPoints);
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            ReleaseContinuationPoints = decoder.ReadBoolean("ReleaseContinuationPoints");
            ContinuationPoints = decoder.ReadByteStringArray("ContinuationPoints");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowseNextRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(ReleaseContinuationPoints, v.ReleaseContinuationPoints)
                && ServicesCodec.Eq(ContinuationPoints, v.ContinuationPoints);
        }
        public virtual object Clone()
        {
            var c = (BrowseNextRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.ContinuationPoints = (ByteStringCollection)ServicesCodec.Copy(ContinuationPoints);
            return c;
        }
    }
    #endregion

    #region BrowseNextResponse Class
    public partial class BrowseNextResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private BrowseResultCollection m_results = new BrowseResultCollection();
        public BrowseResultCollection Results { get => m_results; set => m_results = value ?? new BrowseResultCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(534u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(536u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(535u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(BrowseResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = ServicesCodec.ToList<BrowseResultCollection, BrowseResult>(decoder.ReadEncodeableArray("Results", typeof(BrowseResult)));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowseNextResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (BrowseNextResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (BrowseResultCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region TranslateBrowsePathsToNodeIdsRequest Class
    public partial class TranslateBrowsePathsToNodeIdsRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private BrowsePathCollection m_browsePaths = new BrowsePathCollection();
        public BrowsePathCollection BrowsePaths { get => m_browsePaths; set => m_browsePaths = value ?? new BrowsePathCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(552u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(554u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(553u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteEncodeableArray("BrowsePaths", BrowsePaths.ToArray(), typeof(BrowsePath));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            BrowsePaths = ServicesCodec.ToList<BrowsePathCollection, BrowsePath>(decoder.ReadEncodeableArray("BrowsePaths", typeof(BrowsePath)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as TranslateBrowsePathsToNodeIdsRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(BrowsePaths, v.BrowsePaths);
        }
        public virtual object Clone()
        {
            var c = (TranslateBrowsePathsToNodeIdsRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.BrowsePaths = (BrowsePathCollection)ServicesCodec.Copy(BrowsePaths);
            return c;
        }
    }
    #endregion

    #region TranslateBrowsePathsToNodeIdsResponse Class
    public partial class TranslateBrowsePathsToNodeIdsResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private BrowsePathResultCollection m_results = new BrowsePathResultCollection();
        public BrowsePathResultCollection Results { get => m_results; set => m_results = value ?? new BrowsePathResultCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(555u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(557u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(556u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(BrowsePathResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = ServicesCodec.ToList<BrowsePathResultCollection, BrowsePathResult>(decoder.ReadEncodeableArray("Results", typeof(BrowsePathResult)));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as TranslateBrowsePathsToNodeIdsResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (TranslateBrowsePathsToNodeIdsResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (BrowsePathResultCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region RegisterNodesRequest Class
    public partial class RegisterNodesRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private NodeIdCollection m_nodesToRegister = new NodeIdCollection();
        public NodeIdCollection NodesToRegister { get => m_nodesToRegister; set => m_nodesToRegister = value ?? new NodeIdCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(558u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(560u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(559u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteNodeIdArray("NodesToRegister", NodesToRegister);
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            NodesToRegister = decoder.ReadNodeIdArray("NodesToRegister");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as RegisterNodesRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(NodesToRegister, v.NodesToRegister);
        }
        public virtual object Clone()
        {
            var c = (RegisterNodesRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.NodesToRegister = (NodeIdCollection)ServicesCodec.Copy(NodesToRegister);
            return c;
        }
    }
    #endregion

    #region RegisterNodesResponse Class
    public partial class RegisterNodesResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private NodeIdCollection m_registeredNodeIds = new NodeIdCollection();
        public NodeIdCollection RegisteredNodeIds { get => m_registeredNodeIds; set => m_registeredNodeIds = value ?? new NodeIdCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(561u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(563u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(562u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteNodeIdArray("RegisteredNodeIds", RegisteredNodeIds);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            RegisteredNodeIds = decoder.ReadNodeIdArray("RegisteredNodeIds");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as RegisterNodesResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(RegisteredNodeIds, v.RegisteredNodeIds);
        }
        public virtual object Clone()
        {
            var c = (RegisterNodesResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.RegisteredNodeIds = (NodeIdCollection)ServicesCodec.Copy(RegisteredNodeIds);
            return c;
        }
    }
    #endregion

    #region UnregisterNodesRequest Class
    public partial class UnregisterNodesRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private NodeIdCollection m_nodesToUnregister = new NodeIdCollection();
        public NodeIdCollection NodesToUnregister { get => m_nodesToUnregister; set => m_nodesToUnregister = value ?? new NodeIdCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(564u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(566u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(565u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteNodeIdArray("NodesToUnregister", NodesToUnregister);
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            NodesToUnregister = decoder.ReadNodeIdArray("NodesToUnregister");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as UnregisterNodesRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(NodesToUnregister, v.NodesToUnregister);
        }
        public virtual object Clone()
        {
            var c = (UnregisterNodesRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.NodesToUnregister = (NodeIdCollection)ServicesCodec.Copy(NodesToUnregister);
            return c;
        }
    }
    #endregion

    #region UnregisterNodesResponse Class
    public partial class UnregisterNodesResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(567u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(569u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(568u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as UnregisterNodesResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader);
        }
        public virtual object Clone()
        {
            var c = (UnregisterNodesResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            return c;
        }
    }
    #endregion

    #region AddNodesRequest Class
    public partial class AddNodesRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private AddNodesItemCollection m_nodesToAdd = new AddNodesItemCollection();
        public AddNodesItemCollection NodesToAdd { get => m_nodesToAdd; set => m_nodesToAdd = value ?? new AddNodesItemCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(486u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(488u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(487u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteEncodeableArray("NodesToAdd", NodesToAdd.ToArray(), typeof(AddNodesItem));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            NodesToAdd = ServicesCodec.ToList<AddNodesItemCollection, AddNodesItem>(decoder.ReadEncodeableArray("NodesToAdd", typeof(AddNodesItem)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AddNodesRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(NodesToAdd, v.NodesToAdd);
        }
        public virtual object Clone()
        {
            var c = (AddNodesRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.NodesToAdd = (AddNodesItemCollection)ServicesCodec.Copy(NodesToAdd);
            return c;
        }
    }
    #endregion

    #region AddNodesResponse Class
    public partial class AddNodesResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private AddNodesResultCollection m_results = new AddNodesResultCollection();
        public AddNodesResultCollection Results { get => m_results; set => m_results = value ?? new AddNodesResultCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(489u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(491u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(490u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(AddNodesResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = ServicesCodec.ToList<AddNodesResultCollection, AddNodesResult>(decoder.ReadEncodeableArray("Results", typeof(AddNodesResult)));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AddNodesResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (AddNodesResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (AddNodesResultCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region AddReferencesRequest Class
    public partial class AddReferencesRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private AddReferencesItemCollection m_referencesToAdd = new AddReferencesItemCollection();
        public AddReferencesItemCollection ReferencesToAdd { get => m_referencesToAdd; set => m_referencesToAdd = value ?? new AddReferencesItemCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(492u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(494u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(493u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteEncodeableArray("ReferencesToAdd", ReferencesToAdd.ToArray(), typeof(AddReferencesItem));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            ReferencesToAdd = ServicesCodec.ToList<AddReferencesItemCollection, AddReferencesItem>(decoder.ReadEncodeableArray("ReferencesToAdd", typeof(AddReferencesItem)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AddReferencesRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(ReferencesToAdd, v.ReferencesToAdd);
        }
        public virtual object Clone()
        {
            var c = (AddReferencesRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.ReferencesToAdd = (AddReferencesItemCollection)ServicesCodec.Copy(ReferencesToAdd);
            return c;
        }
    }
    #endregion

    #region AddReferencesResponse Class
    public partial class AddReferencesResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private StatusCodeCollection m_results = new StatusCodeCollection();
        public StatusCodeCollection Results { get => m_results; set => m_results = value ?? new StatusCodeCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(495u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(497u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(496u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteStatusCodeArray("Results", Results);
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = decoder.ReadStatusCodeArray("Results");
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AddReferencesResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (AddReferencesResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (StatusCodeCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region DeleteNodesRequest Class
    public partial class DeleteNodesRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private DeleteNodesItemCollection m_nodesToDelete = new DeleteNodesItemCollection();
        public DeleteNodesItemCollection NodesToDelete { get => m_nodesToDelete; set => m_nodesToDelete = value ?? new DeleteNodesItemCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(498u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(500u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(499u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteEncodeableArray("NodesToDelete", NodesToDelete.ToArray(), typeof(DeleteNodesItem));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            NodesToDelete = ServicesCodec.ToList<DeleteNodesItemCollection, DeleteNodesItem>(decoder.ReadEncodeableArray("NodesToDelete", typeof(DeleteNodesItem)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteNodesRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(NodesToDelete, v.NodesToDelete);
        }
        public virtual object Clone()
        {
            var c = (DeleteNodesRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.NodesToDelete = (DeleteNodesItemCollection)ServicesCodec.Copy(NodesToDelete);
            return c;
        }
    }
    #endregion

    #region DeleteNodesResponse Class
    public partial class DeleteNodesResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private StatusCodeCollection m_results = new StatusCodeCollection();
        public StatusCodeCollection Results { get => m_results; set => m_results = value ?? new StatusCodeCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(501u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(503u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(502u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteStatusCodeArray("Results", Results);
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = decoder.ReadStatusCodeArray("Results");
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteNodesResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (DeleteNodesResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (StatusCodeCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region DeleteReferencesRequest Class
    public partial class DeleteReferencesRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        private DeleteReferencesItemCollection m_referencesToDelete = new DeleteReferencesItemCollection();
        public DeleteReferencesItemCollection ReferencesToDelete { get => m_referencesToDelete; set => m_referencesToDelete = value ?? new DeleteReferencesItemCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(504u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(506u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(505u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteEncodeableArray("ReferencesToDelete", ReferencesToDelete.ToArray(), typeof(DeleteReferencesItem));
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            ReferencesToDelete = ServicesCodec.ToList<DeleteReferencesItemCollection, DeleteReferencesItem>(decoder.ReadEncodeableArray("ReferencesToDelete", typeof(DeleteReferencesItem)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteReferencesRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(ReferencesToDelete, v.ReferencesToDelete);
        }
        public virtual object Clone()
        {
            var c = (DeleteReferencesRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.ReferencesToDelete = (DeleteReferencesItemCollection)ServicesCodec.Copy(ReferencesToDelete);
            return c;
        }
    }
    #endregion

    #region DeleteReferencesResponse Class
    public partial class DeleteReferencesResponse : IEncodeable, ICloneable
    {
        public ResponseHeader ResponseHeader { get; set; } = new ResponseHeader();
        private StatusCodeCollection m_results = new StatusCodeCollection();
        public StatusCodeCollection Results { get => m_results; set => m_results = value ?? new StatusCodeCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(507u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(509u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(508u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.WriteStatusCodeArray("Results", Results);
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            Results = decoder.ReadStatusCodeArray("Results");
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteReferencesResponse;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ResponseHeader, v.ResponseHeader)
                && ServicesCodec.Eq(Results, v.Results)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (DeleteReferencesResponse)MemberwiseClone();
            c.ResponseHeader = (ResponseHeader)ServicesCodec.Copy(ResponseHeader);
            c.Results = (StatusCodeCollection)ServicesCodec.Copy(Results);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region OpenSecureChannelRequest Class
    public partial class OpenSecureChannelRequest : IEncodeable, ICloneable
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        public uint ClientProtocolVersion { get; set; }
        /// <summary>
        /// RequestType is a plain int here, while the library declares this property as the
        /// SecurityTokenRequestType enumeration. Callers set and compare raw numbers rather than
        /// enum members.
        /// </summary>
        public int RequestType { get; set; }
        public MessageSecurityMode SecurityMode { get; set; }
        public byte[] ClientNonce { get; set; }
        public uint RequestedLifetime { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(444u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(446u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(445u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteUInt32("ClientProtocolVersion", ClientProtocolVersion);
            // RequestType goes through WriteInt32 here, and Decode reads it back with ReadInt32,
            // where the library uses WriteEnumerated and ReadEnumerated. Binary output is the same
            // because an enumeration is encoded as an Int32. Text encodings such as XML or JSON
            // may write an enumeration differently from a bare integer.
            encoder.WriteInt32("RequestType", RequestType);
            encoder.WriteEnumerated("SecurityMode", SecurityMode);
            encoder.WriteByteString("ClientNonce", ClientNonce);
            encoder.WriteUInt32("RequestedLifetime", RequestedLifetime);
        }
        public virtual void Decode(IDecoder decoder)
        {
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            ClientProtocolVersion = decoder.ReadUInt32("ClientProtocolVersion");
            RequestType = decoder.ReadInt32("RequestType");
            SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
            ClientNonce = decoder.ReadByteString("ClientNonce");
            RequestedLifetime = decoder.ReadUInt32("RequestedLifetime");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as OpenSecureChannelRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RequestHeader, v.RequestHeader)
                && ServicesCodec.Eq(ClientProtocolVersion, v.ClientProtocolVersion)
                && ServicesCodec.Eq(RequestType, v.RequestType)
                && ServicesCodec.Eq(SecurityMode, v.SecurityMode)
                && ServicesCodec.Eq(ClientNonce, v.ClientNonce)
                && ServicesCodec.Eq(RequestedLifetime, v.RequestedLifetime);
        }
        public virtual object Clone()
        {
            var c = (OpenSecureChannelRequest)MemberwiseClone();
            c.RequestHeader = (RequestHeader)ServicesCodec.Copy(RequestHeader);
            c.ClientNonce = (byte[])ServicesCodec.Copy(ClientNonce);
            return c;
        }
    }
    #endregion
}
