// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;

namespace Opc.Ua
{
    #region RequestHeader Class
    public partial class RequestHeader : IEncodeable, ICloneable
    {
        public virtual NodeId AuthenticationToken { get; set; }
        public virtual DateTime Timestamp { get; set; }
        public virtual uint RequestHandle { get; set; }
        public virtual uint ReturnDiagnostics { get; set; }
        public virtual string AuditEntryId { get; set; }
        public virtual uint TimeoutHint { get; set; }
        public virtual ExtensionObject AdditionalHeader { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(389u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(391u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(390u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("AuthenticationToken", AuthenticationToken);
            encoder.WriteDateTime("Timestamp", Timestamp);
            encoder.WriteUInt32("RequestHandle", RequestHandle);
            encoder.WriteUInt32("ReturnDiagnostics", ReturnDiagnostics);
            encoder.WriteString("AuditEntryId", AuditEntryId);
            encoder.WriteUInt32("TimeoutHint", TimeoutHint);
            encoder.WriteExtensionObject("AdditionalHeader", AdditionalHeader);
        }
        public virtual void Decode(IDecoder decoder)
        {
            AuthenticationToken = decoder.ReadNodeId("AuthenticationToken");
            Timestamp = decoder.ReadDateTime("Timestamp");
            RequestHandle = decoder.ReadUInt32("RequestHandle");
            ReturnDiagnostics = decoder.ReadUInt32("ReturnDiagnostics");
            AuditEntryId = decoder.ReadString("AuditEntryId");
            TimeoutHint = decoder.ReadUInt32("TimeoutHint");
            AdditionalHeader = decoder.ReadExtensionObject("AdditionalHeader");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as RequestHeader;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(AuthenticationToken, v.AuthenticationToken)
                && ServicesCodec.Eq(Timestamp, v.Timestamp)
                && ServicesCodec.Eq(RequestHandle, v.RequestHandle)
                && ServicesCodec.Eq(ReturnDiagnostics, v.ReturnDiagnostics)
                && ServicesCodec.Eq(AuditEntryId, v.AuditEntryId)
                && ServicesCodec.Eq(TimeoutHint, v.TimeoutHint)
                && ServicesCodec.Eq(AdditionalHeader, v.AdditionalHeader);
        }
        public virtual object Clone()
        {
            var c = (RequestHeader)MemberwiseClone();
            c.AdditionalHeader = (ExtensionObject)ServicesCodec.Copy(AdditionalHeader);
            return c;
        }
    }
    #endregion

    #region ResponseHeader Class
    public partial class ResponseHeader : IEncodeable, ICloneable
    {
        public virtual DateTime Timestamp { get; set; }
        public virtual uint RequestHandle { get; set; }
        public virtual StatusCode ServiceResult { get; set; }
        public virtual DiagnosticInfo ServiceDiagnostics { get; set; }
        private StringCollection m_stringTable = new StringCollection();
        public virtual StringCollection StringTable { get => m_stringTable; set => m_stringTable = value ?? new StringCollection(); }
        public virtual ExtensionObject AdditionalHeader { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(392u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(394u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(393u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteDateTime("Timestamp", Timestamp);
            encoder.WriteUInt32("RequestHandle", RequestHandle);
            encoder.WriteStatusCode("ServiceResult", ServiceResult);
            encoder.WriteDiagnosticInfo("ServiceDiagnostics", ServiceDiagnostics);
            encoder.WriteStringArray("StringTable", StringTable);
            encoder.WriteExtensionObject("AdditionalHeader", AdditionalHeader);
        }
        public virtual void Decode(IDecoder decoder)
        {
            Timestamp = decoder.ReadDateTime("Timestamp");
            RequestHandle = decoder.ReadUInt32("RequestHandle");
            ServiceResult = decoder.ReadStatusCode("ServiceResult");
            ServiceDiagnostics = decoder.ReadDiagnosticInfo("ServiceDiagnostics");
            StringTable = decoder.ReadStringArray("StringTable");
            AdditionalHeader = decoder.ReadExtensionObject("AdditionalHeader");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ResponseHeader;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Timestamp, v.Timestamp)
                && ServicesCodec.Eq(RequestHandle, v.RequestHandle)
                && ServicesCodec.Eq(ServiceResult, v.ServiceResult)
                && ServicesCodec.Eq(ServiceDiagnostics, v.ServiceDiagnostics)
                && ServicesCodec.Eq(StringTable, v.StringTable)
                && ServicesCodec.Eq(AdditionalHeader, v.AdditionalHeader);
        }
        public virtual object Clone()
        {
            var c = (ResponseHeader)MemberwiseClone();
            c.ServiceDiagnostics = (DiagnosticInfo)ServicesCodec.Copy(ServiceDiagnostics);
            c.StringTable = (StringCollection)ServicesCodec.Copy(StringTable);
            c.AdditionalHeader = (ExtensionObject)ServicesCodec.Copy(AdditionalHeader);
            return c;
        }
    }
    #endregion

    #region ApplicationDescription Class
    public partial class ApplicationDescription : IEncodeable, ICloneable
    {
        public string ApplicationUri { get; set; }
        public string ProductUri { get; set; }
        public LocalizedText ApplicationName { get; set; }
        public ApplicationType ApplicationType { get; set; }
        public string GatewayServerUri { get; set; }
        public string DiscoveryProfileUri { get; set; }
        private StringCollection m_discoveryUrls = new StringCollection();
        public StringCollection DiscoveryUrls { get => m_discoveryUrls; set => m_discoveryUrls = value ?? new StringCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(308u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(310u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(309u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteString("ApplicationUri", ApplicationUri);
            encoder.WriteString("ProductUri", ProductUri);
            encoder.WriteLocalizedText("ApplicationName", ApplicationName);
            encoder.WriteEnumerated("ApplicationType", ApplicationType);
            encoder.WriteString("GatewayServerUri", GatewayServerUri);
            encoder.WriteString("DiscoveryProfileUri", DiscoveryProfileUri);
            encoder.WriteStringArray("DiscoveryUrls", DiscoveryUrls);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ApplicationUri = decoder.ReadString("ApplicationUri");
            ProductUri = decoder.ReadString("ProductUri");
            ApplicationName = decoder.ReadLocalizedText("ApplicationName");
            ApplicationType = (ApplicationType)decoder.ReadEnumerated("ApplicationType", typeof(ApplicationType));
            GatewayServerUri = decoder.ReadString("GatewayServerUri");
            DiscoveryProfileUri = decoder.ReadString("DiscoveryProfileUri");
            DiscoveryUrls = decoder.ReadStringArray("DiscoveryUrls");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ApplicationDescription;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ApplicationUri, v.ApplicationUri)
                && ServicesCodec.Eq(ProductUri, v.ProductUri)
                && ServicesCodec.Eq(ApplicationName, v.ApplicationName)
                && ServicesCodec.Eq(ApplicationType, v.ApplicationType)
                && ServicesCodec.Eq(GatewayServerUri, v.GatewayServerUri)
                && ServicesCodec.Eq(DiscoveryProfileUri, v.DiscoveryProfileUri)
                && ServicesCodec.Eq(DiscoveryUrls, v.DiscoveryUrls);
        }
        public virtual object Clone()
        {
            var c = (ApplicationDescription)MemberwiseClone();
            c.DiscoveryUrls = (StringCollection)ServicesCodec.Copy(DiscoveryUrls);
            return c;
        }
    }
    #endregion

    #region UserIdentityToken Class
    public partial class UserIdentityToken : IEncodeable, ICloneable
    {
        public string PolicyId { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(316u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(318u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(317u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteString("PolicyId", PolicyId);
        }
        public virtual void Decode(IDecoder decoder)
        {
            PolicyId = decoder.ReadString("PolicyId");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as UserIdentityToken;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(PolicyId, v.PolicyId);
        }
        public virtual object Clone()
        {
            var c = (UserIdentityToken)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region AnonymousIdentityToken Class
    public partial class AnonymousIdentityToken : UserIdentityToken
    {
        public override ExpandedNodeId TypeId => new ExpandedNodeId(319u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(321u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(320u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AnonymousIdentityToken;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v);
        }
        public override object Clone()
        {
            var c = (AnonymousIdentityToken)base.Clone();
            return c;
        }
    }
    #endregion

    #region UserNameIdentityToken Class
    public partial class UserNameIdentityToken : UserIdentityToken
    {
        public string UserName { get; set; }
        public byte[] Password { get; set; }
        public string EncryptionAlgorithm { get; set; }
        public string DecryptedPassword { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(322u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(324u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(323u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteString("UserName", UserName);
            encoder.WriteByteString("Password", Password);
            encoder.WriteString("EncryptionAlgorithm", EncryptionAlgorithm);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            UserName = decoder.ReadString("UserName");
            Password = decoder.ReadByteString("Password");
            EncryptionAlgorithm = decoder.ReadString("EncryptionAlgorithm");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as UserNameIdentityToken;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(UserName, v.UserName)
                && ServicesCodec.Eq(Password, v.Password)
                && ServicesCodec.Eq(EncryptionAlgorithm, v.EncryptionAlgorithm);
        }
        public override object Clone()
        {
            var c = (UserNameIdentityToken)base.Clone();
            c.Password = (byte[])ServicesCodec.Copy(Password);
            return c;
        }
    }
    #endregion

    #region X509IdentityToken Class
    public partial class X509IdentityToken : UserIdentityToken
    {
        public byte[] CertificateData { get; set; }
        /// <summary>
        /// The Certificate property here is a plain auto-property that is not linked to
        /// CertificateData, so it stays null after Decode. In the OPC UA stack, the getter builds a
        /// certificate from CertificateData when none has been set.
        /// </summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(325u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(327u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(326u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteByteString("CertificateData", CertificateData);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            CertificateData = decoder.ReadByteString("CertificateData");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as X509IdentityToken;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(CertificateData, v.CertificateData);
        }
        public override object Clone()
        {
            var c = (X509IdentityToken)base.Clone();
            c.CertificateData = (byte[])ServicesCodec.Copy(CertificateData);
            return c;
        }
    }
    #endregion

    #region IssuedIdentityToken Class
    public partial class IssuedIdentityToken : UserIdentityToken
    {
        public byte[] TokenData { get; set; }
        public string EncryptionAlgorithm { get; set; }
        public byte[] DecryptedTokenData { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(938u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(940u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(939u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteByteString("TokenData", TokenData);
            encoder.WriteString("EncryptionAlgorithm", EncryptionAlgorithm);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            TokenData = decoder.ReadByteString("TokenData");
            EncryptionAlgorithm = decoder.ReadString("EncryptionAlgorithm");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as IssuedIdentityToken;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(TokenData, v.TokenData)
                && ServicesCodec.Eq(EncryptionAlgorithm, v.EncryptionAlgorithm);
        }
        public override object Clone()
        {
            var c = (IssuedIdentityToken)base.Clone();
            c.TokenData = (byte[])ServicesCodec.Copy(TokenData);
            return c;
        }
    }
    #endregion

    #region ViewDescription Class
    public partial class ViewDescription : IEncodeable, ICloneable
    {
        public NodeId ViewId { get; set; }
        public DateTime Timestamp { get; set; }
        public uint ViewVersion { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(511u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(513u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(512u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("ViewId", ViewId);
            encoder.WriteDateTime("Timestamp", Timestamp);
            encoder.WriteUInt32("ViewVersion", ViewVersion);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ViewId = decoder.ReadNodeId("ViewId");
            Timestamp = decoder.ReadDateTime("Timestamp");
            ViewVersion = decoder.ReadUInt32("ViewVersion");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ViewDescription;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ViewId, v.ViewId)
                && ServicesCodec.Eq(Timestamp, v.Timestamp)
                && ServicesCodec.Eq(ViewVersion, v.ViewVersion);
        }
        public virtual object Clone()
        {
            var c = (ViewDescription)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region BrowseDescription Class
    public partial class BrowseDescription : IEncodeable, ICloneable
    {
        public NodeId NodeId { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IncludeSubtypes { get; set; }
        public uint NodeClassMask { get; set; }
        public uint ResultMask { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(514u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(516u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(515u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteEnumerated("BrowseDirection", BrowseDirection);
            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteBoolean("IncludeSubtypes", IncludeSubtypes);
            encoder.WriteUInt32("NodeClassMask", NodeClassMask);
            encoder.WriteUInt32("ResultMask", ResultMask);
        }
        public virtual void Decode(IDecoder decoder)
        {
            NodeId = decoder.ReadNodeId("NodeId");
            BrowseDirection = (BrowseDirection)decoder.ReadEnumerated("BrowseDirection", typeof(BrowseDirection));
            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            IncludeSubtypes = decoder.ReadBoolean("IncludeSubtypes");
            NodeClassMask = decoder.ReadUInt32("NodeClassMask");
            ResultMask = decoder.ReadUInt32("ResultMask");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowseDescription;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(NodeId, v.NodeId)
                && ServicesCodec.Eq(BrowseDirection, v.BrowseDirection)
                && ServicesCodec.Eq(ReferenceTypeId, v.ReferenceTypeId)
                && ServicesCodec.Eq(IncludeSubtypes, v.IncludeSubtypes)
                && ServicesCodec.Eq(NodeClassMask, v.NodeClassMask)
                && ServicesCodec.Eq(ResultMask, v.ResultMask);
        }
        public virtual object Clone()
        {
            var c = (BrowseDescription)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region ReferenceDescription Class
    public partial class ReferenceDescription : IEncodeable, ICloneable
    {
        public NodeId ReferenceTypeId { get; set; }
        public bool IsForward { get; set; }
        public ExpandedNodeId NodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public NodeClass NodeClass { get; set; }
        public ExpandedNodeId TypeDefinition { get; set; }
        public bool Unfiltered { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(518u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(520u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(519u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteBoolean("IsForward", IsForward);
            encoder.WriteExpandedNodeId("NodeId", NodeId);
            encoder.WriteQualifiedName("BrowseName", BrowseName);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteEnumerated("NodeClass", NodeClass);
            encoder.WriteExpandedNodeId("TypeDefinition", TypeDefinition);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            IsForward = decoder.ReadBoolean("IsForward");
            NodeId = decoder.ReadExpandedNodeId("NodeId");
            BrowseName = decoder.ReadQualifiedName("BrowseName");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
            TypeDefinition = decoder.ReadExpandedNodeId("TypeDefinition");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ReferenceDescription;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ReferenceTypeId, v.ReferenceTypeId)
                && ServicesCodec.Eq(IsForward, v.IsForward)
                && ServicesCodec.Eq(NodeId, v.NodeId)
                && ServicesCodec.Eq(BrowseName, v.BrowseName)
                && ServicesCodec.Eq(DisplayName, v.DisplayName)
                && ServicesCodec.Eq(NodeClass, v.NodeClass)
                && ServicesCodec.Eq(TypeDefinition, v.TypeDefinition);
        }
        public virtual object Clone()
        {
            var c = (ReferenceDescription)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region BrowseResult Class
    public partial class BrowseResult : IEncodeable, ICloneable
    {
        public StatusCode StatusCode { get; set; }
        public byte[] ContinuationPoint { get; set; }
        private ReferenceDescriptionCollection m_references = new ReferenceDescriptionCollection();
        public ReferenceDescriptionCollection References { get => m_references; set => m_references = value ?? new ReferenceDescriptionCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(522u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(524u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(523u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
            encoder.WriteEncodeableArray("References", References.ToArray(), typeof(ReferenceDescription));
        }
        public virtual void Decode(IDecoder decoder)
        {
            StatusCode = decoder.ReadStatusCode("StatusCode");
            ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
            References = ServicesCodec.ToList<ReferenceDescriptionCollection, ReferenceDescription>(decoder.ReadEncodeableArray("References", typeof(ReferenceDescription)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowseResult;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StatusCode, v.StatusCode)
                && ServicesCodec.Eq(ContinuationPoint, v.ContinuationPoint)
                && ServicesCodec.Eq(References, v.References);
        }
        public virtual object Clone()
        {
            var c = (BrowseResult)MemberwiseClone();
            c.ContinuationPoint = (byte[])ServicesCodec.Copy(ContinuationPoint);
            c.References = (ReferenceDescriptionCollection)ServicesCodec.Copy(References);
            return c;
        }
    }
    #endregion

    #region RelativePathElement Class
    public partial class RelativePathElement : IEncodeable, ICloneable
    {
        public NodeId ReferenceTypeId { get; set; }
        public bool IsInverse { get; set; }
        public bool IncludeSubtypes { get; set; }
        public QualifiedName TargetName { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(537u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(539u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(538u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteBoolean("IsInverse", IsInverse);
            encoder.WriteBoolean("IncludeSubtypes", IncludeSubtypes);
            encoder.WriteQualifiedName("TargetName", TargetName);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            IsInverse = decoder.ReadBoolean("IsInverse");
            IncludeSubtypes = decoder.ReadBoolean("IncludeSubtypes");
            TargetName = decoder.ReadQualifiedName("TargetName");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as RelativePathElement;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ReferenceTypeId, v.ReferenceTypeId)
                && ServicesCodec.Eq(IsInverse, v.IsInverse)
                && ServicesCodec.Eq(IncludeSubtypes, v.IncludeSubtypes)
                && ServicesCodec.Eq(TargetName, v.TargetName);
        }
        public virtual object Clone()
        {
            var c = (RelativePathElement)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region RelativePath Class
    public partial class RelativePath : IEncodeable, ICloneable
    {
        private RelativePathElementCollection m_elements = new RelativePathElementCollection();
        public RelativePathElementCollection Elements { get => m_elements; set => m_elements = value ?? new RelativePathElementCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(540u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(542u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(541u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeableArray("Elements", Elements.ToArray(), typeof(RelativePathElement));
        }
        public virtual void Decode(IDecoder decoder)
        {
            Elements = ServicesCodec.ToList<RelativePathElementCollection, RelativePathElement>(decoder.ReadEncodeableArray("Elements", typeof(RelativePathElement)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as RelativePath;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Elements, v.Elements);
        }
        public virtual object Clone()
        {
            var c = (RelativePath)MemberwiseClone();
            c.Elements = (RelativePathElementCollection)ServicesCodec.Copy(Elements);
            return c;
        }
    }
    #endregion

    #region BrowsePath Class
    public partial class BrowsePath : IEncodeable, ICloneable
    {
        public NodeId StartingNode { get; set; }
        public RelativePath RelativePath { get; set; } = new RelativePath();
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(543u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(545u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(544u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("StartingNode", StartingNode);
            encoder.WriteEncodeable("RelativePath", RelativePath, typeof(RelativePath));
        }
        public virtual void Decode(IDecoder decoder)
        {
            StartingNode = decoder.ReadNodeId("StartingNode");
            RelativePath = (RelativePath)decoder.ReadEncodeable("RelativePath", typeof(RelativePath));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowsePath;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StartingNode, v.StartingNode)
                && ServicesCodec.Eq(RelativePath, v.RelativePath);
        }
        public virtual object Clone()
        {
            var c = (BrowsePath)MemberwiseClone();
            c.RelativePath = (RelativePath)ServicesCodec.Copy(RelativePath);
            return c;
        }
    }
    #endregion

    #region BrowsePathTarget Class
    public partial class BrowsePathTarget : IEncodeable, ICloneable
    {
        public ExpandedNodeId TargetId { get; set; }
        public uint RemainingPathIndex { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(546u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(548u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(547u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteExpandedNodeId("TargetId", TargetId);
            encoder.WriteUInt32("RemainingPathIndex", RemainingPathIndex);
        }
        public virtual void Decode(IDecoder decoder)
        {
            TargetId = decoder.ReadExpandedNodeId("TargetId");
            RemainingPathIndex = decoder.ReadUInt32("RemainingPathIndex");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowsePathTarget;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(TargetId, v.TargetId)
                && ServicesCodec.Eq(RemainingPathIndex, v.RemainingPathIndex);
        }
        public virtual object Clone()
        {
            var c = (BrowsePathTarget)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region BrowsePathResult Class
    public partial class BrowsePathResult : IEncodeable, ICloneable
    {
        public StatusCode StatusCode { get; set; }
        private BrowsePathTargetCollection m_targets = new BrowsePathTargetCollection();
        public BrowsePathTargetCollection Targets { get => m_targets; set => m_targets = value ?? new BrowsePathTargetCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(549u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(551u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(550u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteEncodeableArray("Targets", Targets.ToArray(), typeof(BrowsePathTarget));
        }
        public virtual void Decode(IDecoder decoder)
        {
            StatusCode = decoder.ReadStatusCode("StatusCode");
            Targets = ServicesCodec.ToList<BrowsePathTargetCollection, BrowsePathTarget>(decoder.ReadEncodeableArray("Targets", typeof(BrowsePathTarget)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BrowsePathResult;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StatusCode, v.StatusCode)
                && ServicesCodec.Eq(Targets, v.Targets);
        }
        public virtual object Clone()
        {
            var c = (BrowsePathResult)MemberwiseClone();
            c.Targets = (BrowsePathTargetCollection)ServicesCodec.Copy(Targets);
            return c;
        }
    }
    #endregion

    #region AddNodesItem Class
    public partial class AddNodesItem : IEncodeable, ICloneable
    {
        public ExpandedNodeId ParentNodeId { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public ExpandedNodeId RequestedNewNodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
        public NodeClass NodeClass { get; set; }
        public ExtensionObject NodeAttributes { get; set; }
        public ExpandedNodeId TypeDefinition { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(376u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(378u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(377u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteExpandedNodeId("ParentNodeId", ParentNodeId);
            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteExpandedNodeId("RequestedNewNodeId", RequestedNewNodeId);
            encoder.WriteQualifiedName("BrowseName", BrowseName);
            encoder.WriteEnumerated("NodeClass", NodeClass);
            encoder.WriteExtensionObject("NodeAttributes", NodeAttributes);
            encoder.WriteExpandedNodeId("TypeDefinition", TypeDefinition);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ParentNodeId = decoder.ReadExpandedNodeId("ParentNodeId");
            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            RequestedNewNodeId = decoder.ReadExpandedNodeId("RequestedNewNodeId");
            BrowseName = decoder.ReadQualifiedName("BrowseName");
            NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
            NodeAttributes = decoder.ReadExtensionObject("NodeAttributes");
            TypeDefinition = decoder.ReadExpandedNodeId("TypeDefinition");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AddNodesItem;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ParentNodeId, v.ParentNodeId)
                && ServicesCodec.Eq(ReferenceTypeId, v.ReferenceTypeId)
                && ServicesCodec.Eq(RequestedNewNodeId, v.RequestedNewNodeId)
                && ServicesCodec.Eq(BrowseName, v.BrowseName)
                && ServicesCodec.Eq(NodeClass, v.NodeClass)
                && ServicesCodec.Eq(NodeAttributes, v.NodeAttributes)
                && ServicesCodec.Eq(TypeDefinition, v.TypeDefinition);
        }
        public virtual object Clone()
        {
            var c = (AddNodesItem)MemberwiseClone();
            c.NodeAttributes = (ExtensionObject)ServicesCodec.Copy(NodeAttributes);
            return c;
        }
    }
    #endregion

    #region AddNodesResult Class
    public partial class AddNodesResult : IEncodeable, ICloneable
    {
        public StatusCode StatusCode { get; set; }
        public NodeId AddedNodeId { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(483u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(485u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(484u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteNodeId("AddedNodeId", AddedNodeId);
        }
        public virtual void Decode(IDecoder decoder)
        {
            StatusCode = decoder.ReadStatusCode("StatusCode");
            AddedNodeId = decoder.ReadNodeId("AddedNodeId");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AddNodesResult;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StatusCode, v.StatusCode)
                && ServicesCodec.Eq(AddedNodeId, v.AddedNodeId);
        }
        public virtual object Clone()
        {
            var c = (AddNodesResult)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region AddReferencesItem Class
    public partial class AddReferencesItem : IEncodeable, ICloneable
    {
        public NodeId SourceNodeId { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IsForward { get; set; }
        public string TargetServerUri { get; set; }
        public ExpandedNodeId TargetNodeId { get; set; }
        public NodeClass TargetNodeClass { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(379u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(381u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(380u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("SourceNodeId", SourceNodeId);
            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteBoolean("IsForward", IsForward);
            encoder.WriteString("TargetServerUri", TargetServerUri);
            encoder.WriteExpandedNodeId("TargetNodeId", TargetNodeId);
            encoder.WriteEnumerated("TargetNodeClass", TargetNodeClass);
        }
        public virtual void Decode(IDecoder decoder)
        {
            SourceNodeId = decoder.ReadNodeId("SourceNodeId");
            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            IsForward = decoder.ReadBoolean("IsForward");
            TargetServerUri = decoder.ReadString("TargetServerUri");
            TargetNodeId = decoder.ReadExpandedNodeId("TargetNodeId");
            TargetNodeClass = (NodeClass)decoder.ReadEnumerated("TargetNodeClass", typeof(NodeClass));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AddReferencesItem;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(SourceNodeId, v.SourceNodeId)
                && ServicesCodec.Eq(ReferenceTypeId, v.ReferenceTypeId)
                && ServicesCodec.Eq(IsForward, v.IsForward)
                && ServicesCodec.Eq(TargetServerUri, v.TargetServerUri)
                && ServicesCodec.Eq(TargetNodeId, v.TargetNodeId)
                && ServicesCodec.Eq(TargetNodeClass, v.TargetNodeClass);
        }
        public virtual object Clone()
        {
            var c = (AddReferencesItem)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region DeleteNodesItem Class
    public partial class DeleteNodesItem : IEncodeable, ICloneable
    {
        public NodeId NodeId { get; set; }
        public bool DeleteTargetReferences { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(382u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(384u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(383u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteBoolean("DeleteTargetReferences", DeleteTargetReferences);
        }
        public virtual void Decode(IDecoder decoder)
        {
            NodeId = decoder.ReadNodeId("NodeId");
            DeleteTargetReferences = decoder.ReadBoolean("DeleteTargetReferences");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteNodesItem;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(NodeId, v.NodeId)
                && ServicesCodec.Eq(DeleteTargetReferences, v.DeleteTargetReferences);
        }
        public virtual object Clone()
        {
            var c = (DeleteNodesItem)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region DeleteReferencesItem Class
    public partial class DeleteReferencesItem : IEncodeable, ICloneable
    {
        public NodeId SourceNodeId { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IsForward { get; set; }
        public ExpandedNodeId TargetNodeId { get; set; }
        public bool DeleteBidirectional { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(385u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(387u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(386u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("SourceNodeId", SourceNodeId);
            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteBoolean("IsForward", IsForward);
            encoder.WriteExpandedNodeId("TargetNodeId", TargetNodeId);
            encoder.WriteBoolean("DeleteBidirectional", DeleteBidirectional);
        }
        public virtual void Decode(IDecoder decoder)
        {
            SourceNodeId = decoder.ReadNodeId("SourceNodeId");
            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            IsForward = decoder.ReadBoolean("IsForward");
            TargetNodeId = decoder.ReadExpandedNodeId("TargetNodeId");
            DeleteBidirectional = decoder.ReadBoolean("DeleteBidirectional");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteReferencesItem;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(SourceNodeId, v.SourceNodeId)
                && ServicesCodec.Eq(ReferenceTypeId, v.ReferenceTypeId)
                && ServicesCodec.Eq(IsForward, v.IsForward)
                && ServicesCodec.Eq(TargetNodeId, v.TargetNodeId)
                && ServicesCodec.Eq(DeleteBidirectional, v.DeleteBidirectional);
        }
        public virtual object Clone()
        {
            var c = (DeleteReferencesItem)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region NodeAttributes Class
    public partial class NodeAttributes : IEncodeable, ICloneable
    {
        public uint SpecifiedAttributes { get; set; }
        public LocalizedText DisplayName { get; set; }
        public LocalizedText Description { get; set; }
        public uint WriteMask { get; set; }
        public uint UserWriteMask { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(349u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(351u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(350u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("SpecifiedAttributes", SpecifiedAttributes);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteUInt32("WriteMask", WriteMask);
            encoder.WriteUInt32("UserWriteMask", UserWriteMask);
        }
        public virtual void Decode(IDecoder decoder)
        {
            SpecifiedAttributes = decoder.ReadUInt32("SpecifiedAttributes");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            Description = decoder.ReadLocalizedText("Description");
            WriteMask = decoder.ReadUInt32("WriteMask");
            UserWriteMask = decoder.ReadUInt32("UserWriteMask");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as NodeAttributes;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(SpecifiedAttributes, v.SpecifiedAttributes)
                && ServicesCodec.Eq(DisplayName, v.DisplayName)
                && ServicesCodec.Eq(Description, v.Description)
                && ServicesCodec.Eq(WriteMask, v.WriteMask)
                && ServicesCodec.Eq(UserWriteMask, v.UserWriteMask);
        }
        public virtual object Clone()
        {
            var c = (NodeAttributes)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region VariableAttributes Class
    public partial class VariableAttributes : NodeAttributes
    {
        public Variant Value { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; }
        private UInt32Collection m_arrayDimensions = new UInt32Collection();
        public UInt32Collection ArrayDimensions { get => m_arrayDimensions; set => m_arrayDimensions = value ?? new UInt32Collection(); }
        public byte AccessLevel { get; set; }
        public byte UserAccessLevel { get; set; }
        public double MinimumSamplingInterval { get; set; }
        public bool Historizing { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(355u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(357u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(356u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteVariant("Value", Value);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteByte("AccessLevel", AccessLevel);
            encoder.WriteByte("UserAccessLevel", UserAccessLevel);
            encoder.WriteDouble("MinimumSamplingInterval", MinimumSamplingInterval);
            encoder.WriteBoolean("Historizing", Historizing);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Value = decoder.ReadVariant("Value");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            AccessLevel = decoder.ReadByte("AccessLevel");
            UserAccessLevel = decoder.ReadByte("UserAccessLevel");
            MinimumSamplingInterval = decoder.ReadDouble("MinimumSamplingInterval");
            Historizing = decoder.ReadBoolean("Historizing");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as VariableAttributes;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Value, v.Value)
                && ServicesCodec.Eq(DataType, v.DataType)
                && ServicesCodec.Eq(ValueRank, v.ValueRank)
                && ServicesCodec.Eq(ArrayDimensions, v.ArrayDimensions)
                && ServicesCodec.Eq(AccessLevel, v.AccessLevel)
                && ServicesCodec.Eq(UserAccessLevel, v.UserAccessLevel)
                && ServicesCodec.Eq(MinimumSamplingInterval, v.MinimumSamplingInterval)
                && ServicesCodec.Eq(Historizing, v.Historizing);
        }
        public override object Clone()
        {
            var c = (VariableAttributes)base.Clone();
            c.ArrayDimensions = (UInt32Collection)ServicesCodec.Copy(ArrayDimensions);
            return c;
        }
    }
    #endregion

    #region ObjectTypeAttributes Class
    public partial class ObjectTypeAttributes : NodeAttributes
    {
        public bool IsAbstract { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(361u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(363u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(362u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteBoolean("IsAbstract", IsAbstract);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            IsAbstract = decoder.ReadBoolean("IsAbstract");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ObjectTypeAttributes;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(IsAbstract, v.IsAbstract);
        }
        public override object Clone()
        {
            var c = (ObjectTypeAttributes)base.Clone();
            return c;
        }
    }
    #endregion

    #region VariableTypeAttributes Class
    public partial class VariableTypeAttributes : NodeAttributes
    {
        public Variant Value { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; }
        private UInt32Collection m_arrayDimensions = new UInt32Collection();
        public UInt32Collection ArrayDimensions { get => m_arrayDimensions; set => m_arrayDimensions = value ?? new UInt32Collection(); }
        public bool IsAbstract { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(364u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(366u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(365u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteVariant("Value", Value);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteBoolean("IsAbstract", IsAbstract);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Value = decoder.ReadVariant("Value");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            IsAbstract = decoder.ReadBoolean("IsAbstract");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as VariableTypeAttributes;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Value, v.Value)
                && ServicesCodec.Eq(DataType, v.DataType)
                && ServicesCodec.Eq(ValueRank, v.ValueRank)
                && ServicesCodec.Eq(ArrayDimensions, v.ArrayDimensions)
                && ServicesCodec.Eq(IsAbstract, v.IsAbstract);
        }
        public override object Clone()
        {
            var c = (VariableTypeAttributes)base.Clone();
            c.ArrayDimensions = (UInt32Collection)ServicesCodec.Copy(ArrayDimensions);
            return c;
        }
    }
    #endregion

    #region ReadValueId Class
    public partial class ReadValueId : IEncodeable, ICloneable
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; } = Attributes.Value;
        public string IndexRange { get; set; }
        public QualifiedName DataEncoding { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(626u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(628u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(627u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteUInt32("AttributeId", AttributeId);
            encoder.WriteString("IndexRange", IndexRange);
            encoder.WriteQualifiedName("DataEncoding", DataEncoding);
        }
        public virtual void Decode(IDecoder decoder)
        {
            NodeId = decoder.ReadNodeId("NodeId");
            AttributeId = decoder.ReadUInt32("AttributeId");
            IndexRange = decoder.ReadString("IndexRange");
            DataEncoding = decoder.ReadQualifiedName("DataEncoding");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ReadValueId;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(NodeId, v.NodeId)
                && ServicesCodec.Eq(AttributeId, v.AttributeId)
                && ServicesCodec.Eq(IndexRange, v.IndexRange)
                && ServicesCodec.Eq(DataEncoding, v.DataEncoding);
        }
        public virtual object Clone()
        {
            var c = (ReadValueId)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region WriteValue Class
    public partial class WriteValue : IEncodeable, ICloneable
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; } = Attributes.Value;
        public string IndexRange { get; set; }
        public DataValue Value { get; set; } = new DataValue();
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(668u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(670u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(669u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteUInt32("AttributeId", AttributeId);
            encoder.WriteString("IndexRange", IndexRange);
            encoder.WriteDataValue("Value", Value);
        }
        public virtual void Decode(IDecoder decoder)
        {
            NodeId = decoder.ReadNodeId("NodeId");
            AttributeId = decoder.ReadUInt32("AttributeId");
            IndexRange = decoder.ReadString("IndexRange");
            Value = decoder.ReadDataValue("Value");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as WriteValue;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(NodeId, v.NodeId)
                && ServicesCodec.Eq(AttributeId, v.AttributeId)
                && ServicesCodec.Eq(IndexRange, v.IndexRange)
                && ServicesCodec.Eq(Value, v.Value);
        }
        public virtual object Clone()
        {
            var c = (WriteValue)MemberwiseClone();
            c.Value = (DataValue)ServicesCodec.Copy(Value);
            return c;
        }
    }
    #endregion

    #region HistoryReadValueId Class
    public partial class HistoryReadValueId : IEncodeable, ICloneable
    {
        public NodeId NodeId { get; set; }
        public string IndexRange { get; set; }
        public QualifiedName DataEncoding { get; set; }
        public byte[] ContinuationPoint { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(635u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(637u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(636u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteString("IndexRange", IndexRange);
            encoder.WriteQualifiedName("DataEncoding", DataEncoding);
            encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
        }
        public virtual void Decode(IDecoder decoder)
        {
            NodeId = decoder.ReadNodeId("NodeId");
            IndexRange = decoder.ReadString("IndexRange");
            DataEncoding = decoder.ReadQualifiedName("DataEncoding");
            ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryReadValueId;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(NodeId, v.NodeId)
                && ServicesCodec.Eq(IndexRange, v.IndexRange)
                && ServicesCodec.Eq(DataEncoding, v.DataEncoding)
                && ServicesCodec.Eq(ContinuationPoint, v.ContinuationPoint);
        }
        public virtual object Clone()
        {
            var c = (HistoryReadValueId)MemberwiseClone();
            c.ContinuationPoint = (byte[])ServicesCodec.Copy(ContinuationPoint);
            return c;
        }
    }
    #endregion

    #region HistoryReadResult Class
    public partial class HistoryReadResult : IEncodeable, ICloneable
    {
        public StatusCode StatusCode { get; set; }
        public byte[] ContinuationPoint { get; set; }
        public ExtensionObject HistoryData { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(638u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(640u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(639u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
            encoder.WriteExtensionObject("HistoryData", HistoryData);
        }
        public virtual void Decode(IDecoder decoder)
        {
            StatusCode = decoder.ReadStatusCode("StatusCode");
            ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
            HistoryData = decoder.ReadExtensionObject("HistoryData");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryReadResult;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StatusCode, v.StatusCode)
                && ServicesCodec.Eq(ContinuationPoint, v.ContinuationPoint)
                && ServicesCodec.Eq(HistoryData, v.HistoryData);
        }
        public virtual object Clone()
        {
            var c = (HistoryReadResult)MemberwiseClone();
            c.ContinuationPoint = (byte[])ServicesCodec.Copy(ContinuationPoint);
            c.HistoryData = (ExtensionObject)ServicesCodec.Copy(HistoryData);
            return c;
        }
    }
    #endregion

    #region HistoryReadDetails Class
    public partial class HistoryReadDetails : IEncodeable, ICloneable
    {
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(641u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(643u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(642u);
        public virtual void Encode(IEncoder encoder)
        {
        }
        public virtual void Decode(IDecoder decoder)
        {
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryReadDetails;
            return ReferenceEquals(this, v) || v != null;
        }
        public virtual object Clone()
        {
            var c = (HistoryReadDetails)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region ReadEventDetails Class
    public partial class ReadEventDetails : HistoryReadDetails
    {
        public uint NumValuesPerNode { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public EventFilter Filter { get; set; } = new EventFilter();
        public override ExpandedNodeId TypeId => new ExpandedNodeId(644u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(646u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(645u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteUInt32("NumValuesPerNode", NumValuesPerNode);
            encoder.WriteDateTime("StartTime", StartTime);
            encoder.WriteDateTime("EndTime", EndTime);
            encoder.WriteEncodeable("Filter", Filter, typeof(EventFilter));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            NumValuesPerNode = decoder.ReadUInt32("NumValuesPerNode");
            StartTime = decoder.ReadDateTime("StartTime");
            EndTime = decoder.ReadDateTime("EndTime");
            Filter = (EventFilter)decoder.ReadEncodeable("Filter", typeof(EventFilter));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ReadEventDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(NumValuesPerNode, v.NumValuesPerNode)
                && ServicesCodec.Eq(StartTime, v.StartTime)
                && ServicesCodec.Eq(EndTime, v.EndTime)
                && ServicesCodec.Eq(Filter, v.Filter);
        }
        public override object Clone()
        {
            var c = (ReadEventDetails)base.Clone();
            c.Filter = (EventFilter)ServicesCodec.Copy(Filter);
            return c;
        }
    }
    #endregion

    #region ReadRawModifiedDetails Class
    public partial class ReadRawModifiedDetails : HistoryReadDetails
    {
        public bool IsReadModified { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public uint NumValuesPerNode { get; set; }
        public bool ReturnBounds { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(647u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(649u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(648u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteBoolean("IsReadModified", IsReadModified);
            encoder.WriteDateTime("StartTime", StartTime);
            encoder.WriteDateTime("EndTime", EndTime);
            encoder.WriteUInt32("NumValuesPerNode", NumValuesPerNode);
            encoder.WriteBoolean("ReturnBounds", ReturnBounds);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            IsReadModified = decoder.ReadBoolean("IsReadModified");
            StartTime = decoder.ReadDateTime("StartTime");
            EndTime = decoder.ReadDateTime("EndTime");
            NumValuesPerNode = decoder.ReadUInt32("NumValuesPerNode");
            ReturnBounds = decoder.ReadBoolean("ReturnBounds");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ReadRawModifiedDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(IsReadModified, v.IsReadModified)
                && ServicesCodec.Eq(StartTime, v.StartTime)
                && ServicesCodec.Eq(EndTime, v.EndTime)
                && ServicesCodec.Eq(NumValuesPerNode, v.NumValuesPerNode)
                && ServicesCodec.Eq(ReturnBounds, v.ReturnBounds);
        }
        public override object Clone()
        {
            var c = (ReadRawModifiedDetails)base.Clone();
            return c;
        }
    }
    #endregion

    #region ReadProcessedDetails Class
    public partial class ReadProcessedDetails : HistoryReadDetails
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public double ProcessingInterval { get; set; }
        private NodeIdCollection m_aggregateType = new NodeIdCollection();
        public NodeIdCollection AggregateType { get => m_aggregateType; set => m_aggregateType = value ?? new NodeIdCollection(); }
        public AggregateConfiguration AggregateConfiguration { get; set; } = new AggregateConfiguration();
        public override ExpandedNodeId TypeId => new ExpandedNodeId(650u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(652u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(651u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteDateTime("StartTime", StartTime);
            encoder.WriteDateTime("EndTime", EndTime);
            encoder.WriteDouble("ProcessingInterval", ProcessingInterval);
            encoder.WriteNodeIdArray("AggregateType", AggregateType);
            encoder.WriteEncodeable("AggregateConfiguration", AggregateConfiguration, typeof(AggregateConfiguration));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            StartTime = decoder.ReadDateTime("StartTime");
            EndTime = decoder.ReadDateTime("EndTime");
            ProcessingInterval = decoder.ReadDouble("ProcessingInterval");
            AggregateType = decoder.ReadNodeIdArray("AggregateType");
            AggregateConfiguration = (AggregateConfiguration)decoder.ReadEncodeable("AggregateConfiguration", typeof(AggregateConfiguration));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ReadProcessedDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(StartTime, v.StartTime)
                && ServicesCodec.Eq(EndTime, v.EndTime)
                && ServicesCodec.Eq(ProcessingInterval, v.ProcessingInterval)
                && ServicesCodec.Eq(AggregateType, v.AggregateType)
                && ServicesCodec.Eq(AggregateConfiguration, v.AggregateConfiguration);
        }
        public override object Clone()
        {
            var c = (ReadProcessedDetails)base.Clone();
            c.AggregateType = (NodeIdCollection)ServicesCodec.Copy(AggregateType);
            c.AggregateConfiguration = (AggregateConfiguration)ServicesCodec.Copy(AggregateConfiguration);
            return c;
        }
    }
    #endregion

    #region ReadAtTimeDetails Class
    public partial class ReadAtTimeDetails : HistoryReadDetails
    {
        private DateTimeCollection m_reqTimes = new DateTimeCollection();
        public DateTimeCollection ReqTimes { get => m_reqTimes; set => m_reqTimes = value ?? new DateTimeCollection(); }
        public bool UseSimpleBounds { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(653u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(655u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(654u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteDateTimeArray("ReqTimes", ReqTimes);
            encoder.WriteBoolean("UseSimpleBounds", UseSimpleBounds);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            ReqTimes = decoder.ReadDateTimeArray("ReqTimes");
            UseSimpleBounds = decoder.ReadBoolean("UseSimpleBounds");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ReadAtTimeDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(ReqTimes, v.ReqTimes)
                && ServicesCodec.Eq(UseSimpleBounds, v.UseSimpleBounds);
        }
        public override object Clone()
        {
            var c = (ReadAtTimeDetails)base.Clone();
            c.ReqTimes = (DateTimeCollection)ServicesCodec.Copy(ReqTimes);
            return c;
        }
    }
    #endregion

    #region HistoryData Class
    public partial class HistoryData : IEncodeable, ICloneable
    {
        private DataValueCollection m_dataValues = new DataValueCollection();
        public DataValueCollection DataValues { get => m_dataValues; set => m_dataValues = value ?? new DataValueCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(656u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(658u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(657u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteDataValueArray("DataValues", DataValues);
        }
        public virtual void Decode(IDecoder decoder)
        {
            DataValues = decoder.ReadDataValueArray("DataValues");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryData;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(DataValues, v.DataValues);
        }
        public virtual object Clone()
        {
            var c = (HistoryData)MemberwiseClone();
            c.DataValues = (DataValueCollection)ServicesCodec.Copy(DataValues);
            return c;
        }
    }
    #endregion

    #region ModificationInfo Class
    public partial class ModificationInfo : IEncodeable, ICloneable
    {
        public DateTime ModificationTime { get; set; }
        public HistoryUpdateType UpdateType { get; set; }
        public string UserName { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(11216u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(11226u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(11218u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteDateTime("ModificationTime", ModificationTime);
            encoder.WriteEnumerated("UpdateType", UpdateType);
            encoder.WriteString("UserName", UserName);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ModificationTime = decoder.ReadDateTime("ModificationTime");
            UpdateType = (HistoryUpdateType)decoder.ReadEnumerated("UpdateType", typeof(HistoryUpdateType));
            UserName = decoder.ReadString("UserName");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ModificationInfo;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ModificationTime, v.ModificationTime)
                && ServicesCodec.Eq(UpdateType, v.UpdateType)
                && ServicesCodec.Eq(UserName, v.UserName);
        }
        public virtual object Clone()
        {
            var c = (ModificationInfo)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region HistoryModifiedData Class
    public partial class HistoryModifiedData : HistoryData
    {
        private ModificationInfoCollection m_modificationInfos = new ModificationInfoCollection();
        public ModificationInfoCollection ModificationInfos { get => m_modificationInfos; set => m_modificationInfos = value ?? new ModificationInfoCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(11217u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(11227u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(11219u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEncodeableArray("ModificationInfos", ModificationInfos.ToArray(), typeof(ModificationInfo));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            ModificationInfos = ServicesCodec.ToList<ModificationInfoCollection, ModificationInfo>(decoder.ReadEncodeableArray("ModificationInfos", typeof(ModificationInfo)));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryModifiedData;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(ModificationInfos, v.ModificationInfos);
        }
        public override object Clone()
        {
            var c = (HistoryModifiedData)base.Clone();
            c.ModificationInfos = (ModificationInfoCollection)ServicesCodec.Copy(ModificationInfos);
            return c;
        }
    }
    #endregion

    #region HistoryEvent Class
    public partial class HistoryEvent : IEncodeable, ICloneable
    {
        private HistoryEventFieldListCollection m_events = new HistoryEventFieldListCollection();
        public HistoryEventFieldListCollection Events { get => m_events; set => m_events = value ?? new HistoryEventFieldListCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(659u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(661u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(660u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeableArray("Events", Events.ToArray(), typeof(HistoryEventFieldList));
        }
        public virtual void Decode(IDecoder decoder)
        {
            Events = ServicesCodec.ToList<HistoryEventFieldListCollection, HistoryEventFieldList>(decoder.ReadEncodeableArray("Events", typeof(HistoryEventFieldList)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryEvent;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Events, v.Events);
        }
        public virtual object Clone()
        {
            var c = (HistoryEvent)MemberwiseClone();
            c.Events = (HistoryEventFieldListCollection)ServicesCodec.Copy(Events);
            return c;
        }
    }
    #endregion

    #region HistoryEventFieldList Class
    public partial class HistoryEventFieldList : IEncodeable, ICloneable
    {
        private VariantCollection m_eventFields = new VariantCollection();
        public VariantCollection EventFields { get => m_eventFields; set => m_eventFields = value ?? new VariantCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(920u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(922u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(921u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteVariantArray("EventFields", EventFields);
        }
        public virtual void Decode(IDecoder decoder)
        {
            EventFields = decoder.ReadVariantArray("EventFields");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryEventFieldList;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(EventFields, v.EventFields);
        }
        public virtual object Clone()
        {
            var c = (HistoryEventFieldList)MemberwiseClone();
            c.EventFields = (VariantCollection)ServicesCodec.Copy(EventFields);
            return c;
        }
    }
    #endregion

    #region HistoryUpdateDetails Class
    public partial class HistoryUpdateDetails : IEncodeable, ICloneable
    {
        public NodeId NodeId { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(677u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(679u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(678u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("NodeId", NodeId);
        }
        public virtual void Decode(IDecoder decoder)
        {
            NodeId = decoder.ReadNodeId("NodeId");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryUpdateDetails;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(NodeId, v.NodeId);
        }
        public virtual object Clone()
        {
            var c = (HistoryUpdateDetails)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region UpdateDataDetails Class
    public partial class UpdateDataDetails : HistoryUpdateDetails
    {
        public PerformUpdateType PerformInsertReplace { get; set; }
        private DataValueCollection m_updateValues = new DataValueCollection();
        public DataValueCollection UpdateValues { get => m_updateValues; set => m_updateValues = value ?? new DataValueCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(680u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(682u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(681u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEnumerated("PerformInsertReplace", PerformInsertReplace);
            encoder.WriteDataValueArray("UpdateValues", UpdateValues);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            PerformInsertReplace = (PerformUpdateType)decoder.ReadEnumerated("PerformInsertReplace", typeof(PerformUpdateType));
            UpdateValues = decoder.ReadDataValueArray("UpdateValues");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as UpdateDataDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(PerformInsertReplace, v.PerformInsertReplace)
                && ServicesCodec.Eq(UpdateValues, v.UpdateValues);
        }
        public override object Clone()
        {
            var c = (UpdateDataDetails)base.Clone();
            c.UpdateValues = (DataValueCollection)ServicesCodec.Copy(UpdateValues);
            return c;
        }
    }
    #endregion

    #region UpdateStructureDataDetails Class
    public partial class UpdateStructureDataDetails : HistoryUpdateDetails
    {
        public PerformUpdateType PerformInsertReplace { get; set; }
        private DataValueCollection m_updateValues = new DataValueCollection();
        public DataValueCollection UpdateValues { get => m_updateValues; set => m_updateValues = value ?? new DataValueCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(11295u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(11300u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(11296u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEnumerated("PerformInsertReplace", PerformInsertReplace);
            encoder.WriteDataValueArray("UpdateValues", UpdateValues);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            PerformInsertReplace = (PerformUpdateType)decoder.ReadEnumerated("PerformInsertReplace", typeof(PerformUpdateType));
            UpdateValues = decoder.ReadDataValueArray("UpdateValues");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as UpdateStructureDataDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(PerformInsertReplace, v.PerformInsertReplace)
                && ServicesCodec.Eq(UpdateValues, v.UpdateValues);
        }
        public override object Clone()
        {
            var c = (UpdateStructureDataDetails)base.Clone();
            c.UpdateValues = (DataValueCollection)ServicesCodec.Copy(UpdateValues);
            return c;
        }
    }
    #endregion

    #region UpdateEventDetails Class
    public partial class UpdateEventDetails : HistoryUpdateDetails
    {
        public PerformUpdateType PerformInsertReplace { get; set; }
        public EventFilter Filter { get; set; } = new EventFilter();
        private HistoryEventFieldListCollection m_eventData = new HistoryEventFieldListCollection();
        public HistoryEventFieldListCollection EventData { get => m_eventData; set => m_eventData = value ?? new HistoryEventFieldListCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(683u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(685u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(684u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEnumerated("PerformInsertReplace", PerformInsertReplace);
            encoder.WriteEncodeable("Filter", Filter, typeof(EventFilter));
            encoder.WriteEncodeableArray("EventData", EventData.ToArray(), typeof(HistoryEventFieldList));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            PerformInsertReplace = (PerformUpdateType)decoder.ReadEnumerated("PerformInsertReplace", typeof(PerformUpdateType));
            Filter = (EventFilter)decoder.ReadEncodeable("Filter", typeof(EventFilter));
            EventData = ServicesCodec.ToList<HistoryEventFieldListCollection, HistoryEventFieldList>(decoder.ReadEncodeableArray("EventData", typeof(HistoryEventFieldList)));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as UpdateEventDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(PerformInsertReplace, v.PerformInsertReplace)
                && ServicesCodec.Eq(Filter, v.Filter)
                && ServicesCodec.Eq(EventData, v.EventData);
        }
        public override object Clone()
        {
            var c = (UpdateEventDetails)base.Clone();
            c.Filter = (EventFilter)ServicesCodec.Copy(Filter);
            c.EventData = (HistoryEventFieldListCollection)ServicesCodec.Copy(EventData);
            return c;
        }
    }
    #endregion

    #region DeleteRawModifiedDetails Class
    public partial class DeleteRawModifiedDetails : HistoryUpdateDetails
    {
        public bool IsDeleteModified { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(686u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(688u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(687u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteBoolean("IsDeleteModified", IsDeleteModified);
            encoder.WriteDateTime("StartTime", StartTime);
            encoder.WriteDateTime("EndTime", EndTime);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            IsDeleteModified = decoder.ReadBoolean("IsDeleteModified");
            StartTime = decoder.ReadDateTime("StartTime");
            EndTime = decoder.ReadDateTime("EndTime");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteRawModifiedDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(IsDeleteModified, v.IsDeleteModified)
                && ServicesCodec.Eq(StartTime, v.StartTime)
                && ServicesCodec.Eq(EndTime, v.EndTime);
        }
        public override object Clone()
        {
            var c = (DeleteRawModifiedDetails)base.Clone();
            return c;
        }
    }
    #endregion

    #region DeleteAtTimeDetails Class
    public partial class DeleteAtTimeDetails : HistoryUpdateDetails
    {
        private DateTimeCollection m_reqTimes = new DateTimeCollection();
        public DateTimeCollection ReqTimes { get => m_reqTimes; set => m_reqTimes = value ?? new DateTimeCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(689u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(691u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(690u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteDateTimeArray("ReqTimes", ReqTimes);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            ReqTimes = decoder.ReadDateTimeArray("ReqTimes");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteAtTimeDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(ReqTimes, v.ReqTimes);
        }
        public override object Clone()
        {
            var c = (DeleteAtTimeDetails)base.Clone();
            c.ReqTimes = (DateTimeCollection)ServicesCodec.Copy(ReqTimes);
            return c;
        }
    }
    #endregion

    #region DeleteEventDetails Class
    public partial class DeleteEventDetails : HistoryUpdateDetails
    {
        private ByteStringCollection m_eventIds = new ByteStringCollection();
        public ByteStringCollection EventIds { get => m_eventIds; set => m_eventIds = value ?? new ByteStringCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(692u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(694u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(693u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteByteStringArray("EventIds", EventIds);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            EventIds = decoder.ReadByteStringArray("EventIds");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DeleteEventDetails;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(EventIds, v.EventIds);
        }
        public override object Clone()
        {
            var c = (DeleteEventDetails)base.Clone();
            c.EventIds = (ByteStringCollection)ServicesCodec.Copy(EventIds);
            return c;
        }
    }
    #endregion

    #region HistoryUpdateResult Class
    public partial class HistoryUpdateResult : IEncodeable, ICloneable
    {
        public StatusCode StatusCode { get; set; }
        private StatusCodeCollection m_operationResults = new StatusCodeCollection();
        public StatusCodeCollection OperationResults { get => m_operationResults; set => m_operationResults = value ?? new StatusCodeCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(695u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(697u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(696u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteStatusCodeArray("OperationResults", OperationResults);
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public virtual void Decode(IDecoder decoder)
        {
            StatusCode = decoder.ReadStatusCode("StatusCode");
            OperationResults = decoder.ReadStatusCodeArray("OperationResults");
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as HistoryUpdateResult;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StatusCode, v.StatusCode)
                && ServicesCodec.Eq(OperationResults, v.OperationResults)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public virtual object Clone()
        {
            var c = (HistoryUpdateResult)MemberwiseClone();
            c.OperationResults = (StatusCodeCollection)ServicesCodec.Copy(OperationResults);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region CallMethodRequest Class
    public partial class CallMethodRequest : IEncodeable, ICloneable
    {
        public NodeId ObjectId { get; set; }
        public NodeId MethodId { get; set; }
        private VariantCollection m_inputArguments = new VariantCollection();
        public VariantCollection InputArguments { get => m_inputArguments; set => m_inputArguments = value ?? new VariantCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(704u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(706u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(705u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("ObjectId", ObjectId);
            encoder.WriteNodeId("MethodId", MethodId);
            encoder.WriteVariantArray("InputArguments", InputArguments);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ObjectId = decoder.ReadNodeId("ObjectId");
            MethodId = decoder.ReadNodeId("MethodId");
            InputArguments = decoder.ReadVariantArray("InputArguments");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as CallMethodRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ObjectId, v.ObjectId)
                && ServicesCodec.Eq(MethodId, v.MethodId)
                && ServicesCodec.Eq(InputArguments, v.InputArguments);
        }
        public virtual object Clone()
        {
            var c = (CallMethodRequest)MemberwiseClone();
            c.InputArguments = (VariantCollection)ServicesCodec.Copy(InputArguments);
            return c;
        }
    }
    #endregion

    #region CallMethodResult Class
    public partial class CallMethodResult : IEncodeable, ICloneable
    {
        public StatusCode StatusCode { get; set; }
        private StatusCodeCollection m_inputArgumentResults = new StatusCodeCollection();
        public StatusCodeCollection InputArgumentResults { get => m_inputArgumentResults; set => m_inputArgumentResults = value ?? new StatusCodeCollection(); }
        private DiagnosticInfoCollection m_inputArgumentDiagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection InputArgumentDiagnosticInfos { get => m_inputArgumentDiagnosticInfos; set => m_inputArgumentDiagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        private VariantCollection m_outputArguments = new VariantCollection();
        public VariantCollection OutputArguments { get => m_outputArguments; set => m_outputArguments = value ?? new VariantCollection(); }
        public ServiceResult CallResult { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(707u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(709u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(708u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteStatusCodeArray("InputArgumentResults", InputArgumentResults);
            encoder.WriteDiagnosticInfoArray("InputArgumentDiagnosticInfos", InputArgumentDiagnosticInfos);
            encoder.WriteVariantArray("OutputArguments", OutputArguments);
        }
        public virtual void Decode(IDecoder decoder)
        {
            StatusCode = decoder.ReadStatusCode("StatusCode");
            InputArgumentResults = decoder.ReadStatusCodeArray("InputArgumentResults");
            InputArgumentDiagnosticInfos = decoder.ReadDiagnosticInfoArray("InputArgumentDiagnosticInfos");
            OutputArguments = decoder.ReadVariantArray("OutputArguments");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as CallMethodResult;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StatusCode, v.StatusCode)
                && ServicesCodec.Eq(InputArgumentResults, v.InputArgumentResults)
                && ServicesCodec.Eq(InputArgumentDiagnosticInfos, v.InputArgumentDiagnosticInfos)
                && ServicesCodec.Eq(OutputArguments, v.OutputArguments);
        }
        public virtual object Clone()
        {
            var c = (CallMethodResult)MemberwiseClone();
            c.InputArgumentResults = (StatusCodeCollection)ServicesCodec.Copy(InputArgumentResults);
            c.InputArgumentDiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(InputArgumentDiagnosticInfos);
            c.OutputArguments = (VariantCollection)ServicesCodec.Copy(OutputArguments);
            return c;
        }
    }
    #endregion

    #region MonitoringFilter Class
    public partial class MonitoringFilter : IEncodeable, ICloneable
    {
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(719u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(721u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(720u);
        public virtual void Encode(IEncoder encoder)
        {
        }
        public virtual void Decode(IDecoder decoder)
        {
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as MonitoringFilter;
            return ReferenceEquals(this, v) || v != null;
        }
        public virtual object Clone()
        {
            var c = (MonitoringFilter)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region DataChangeFilter Class
    public partial class DataChangeFilter : MonitoringFilter
    {
        public DataChangeTrigger Trigger { get; set; }
        public uint DeadbandType { get; set; }
        public double DeadbandValue { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(722u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(724u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(723u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEnumerated("Trigger", Trigger);
            encoder.WriteUInt32("DeadbandType", DeadbandType);
            encoder.WriteDouble("DeadbandValue", DeadbandValue);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Trigger = (DataChangeTrigger)decoder.ReadEnumerated("Trigger", typeof(DataChangeTrigger));
            DeadbandType = decoder.ReadUInt32("DeadbandType");
            DeadbandValue = decoder.ReadDouble("DeadbandValue");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DataChangeFilter;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Trigger, v.Trigger)
                && ServicesCodec.Eq(DeadbandType, v.DeadbandType)
                && ServicesCodec.Eq(DeadbandValue, v.DeadbandValue);
        }
        public override object Clone()
        {
            var c = (DataChangeFilter)base.Clone();
            return c;
        }
    }
    #endregion

    #region EventFilter Class
    public partial class EventFilter : MonitoringFilter
    {
        private SimpleAttributeOperandCollection m_selectClauses = new SimpleAttributeOperandCollection();
        public SimpleAttributeOperandCollection SelectClauses { get => m_selectClauses; set => m_selectClauses = value ?? new SimpleAttributeOperandCollection(); }
        public ContentFilter WhereClause { get; set; } = new ContentFilter();
        public override ExpandedNodeId TypeId => new ExpandedNodeId(725u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(727u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(726u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEncodeableArray("SelectClauses", SelectClauses.ToArray(), typeof(SimpleAttributeOperand));
            encoder.WriteEncodeable("WhereClause", WhereClause, typeof(ContentFilter));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            SelectClauses = ServicesCodec.ToList<SimpleAttributeOperandCollection, SimpleAttributeOperand>(decoder.ReadEncodeableArray("SelectClauses", typeof(SimpleAttributeOperand)));
            WhereClause = (ContentFilter)decoder.ReadEncodeable("WhereClause", typeof(ContentFilter));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as EventFilter;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(SelectClauses, v.SelectClauses)
                && ServicesCodec.Eq(WhereClause, v.WhereClause);
        }
        public override object Clone()
        {
            var c = (EventFilter)base.Clone();
            c.SelectClauses = (SimpleAttributeOperandCollection)ServicesCodec.Copy(SelectClauses);
            c.WhereClause = (ContentFilter)ServicesCodec.Copy(WhereClause);
            return c;
        }
    }
    #endregion

    #region AggregateFilter Class
    public partial class AggregateFilter : MonitoringFilter
    {
        public DateTime StartTime { get; set; }
        public NodeId AggregateType { get; set; }
        public double ProcessingInterval { get; set; }
        public AggregateConfiguration AggregateConfiguration { get; set; } = new AggregateConfiguration();
        public override ExpandedNodeId TypeId => new ExpandedNodeId(728u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(730u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(729u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteDateTime("StartTime", StartTime);
            encoder.WriteNodeId("AggregateType", AggregateType);
            encoder.WriteDouble("ProcessingInterval", ProcessingInterval);
            encoder.WriteEncodeable("AggregateConfiguration", AggregateConfiguration, typeof(AggregateConfiguration));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            StartTime = decoder.ReadDateTime("StartTime");
            AggregateType = decoder.ReadNodeId("AggregateType");
            ProcessingInterval = decoder.ReadDouble("ProcessingInterval");
            AggregateConfiguration = (AggregateConfiguration)decoder.ReadEncodeable("AggregateConfiguration", typeof(AggregateConfiguration));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AggregateFilter;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(StartTime, v.StartTime)
                && ServicesCodec.Eq(AggregateType, v.AggregateType)
                && ServicesCodec.Eq(ProcessingInterval, v.ProcessingInterval)
                && ServicesCodec.Eq(AggregateConfiguration, v.AggregateConfiguration);
        }
        public override object Clone()
        {
            var c = (AggregateFilter)base.Clone();
            c.AggregateConfiguration = (AggregateConfiguration)ServicesCodec.Copy(AggregateConfiguration);
            return c;
        }
    }
    #endregion

    #region AggregateConfiguration Class
    public partial class AggregateConfiguration : IEncodeable, ICloneable
    {
        public bool UseServerCapabilitiesDefaults { get; set; }
        public bool TreatUncertainAsBad { get; set; }
        public byte PercentDataBad { get; set; }
        public byte PercentDataGood { get; set; }
        public bool UseSlopedExtrapolation { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(948u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(950u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(949u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteBoolean("UseServerCapabilitiesDefaults", UseServerCapabilitiesDefaults);
            encoder.WriteBoolean("TreatUncertainAsBad", TreatUncertainAsBad);
            encoder.WriteByte("PercentDataBad", PercentDataBad);
            encoder.WriteByte("PercentDataGood", PercentDataGood);
            encoder.WriteBoolean("UseSlopedExtrapolation", UseSlopedExtrapolation);
        }
        public virtual void Decode(IDecoder decoder)
        {
            UseServerCapabilitiesDefaults = decoder.ReadBoolean("UseServerCapabilitiesDefaults");
            TreatUncertainAsBad = decoder.ReadBoolean("TreatUncertainAsBad");
            PercentDataBad = decoder.ReadByte("PercentDataBad");
            PercentDataGood = decoder.ReadByte("PercentDataGood");
            UseSlopedExtrapolation = decoder.ReadBoolean("UseSlopedExtrapolation");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AggregateConfiguration;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(UseServerCapabilitiesDefaults, v.UseServerCapabilitiesDefaults)
                && ServicesCodec.Eq(TreatUncertainAsBad, v.TreatUncertainAsBad)
                && ServicesCodec.Eq(PercentDataBad, v.PercentDataBad)
                && ServicesCodec.Eq(PercentDataGood, v.PercentDataGood)
                && ServicesCodec.Eq(UseSlopedExtrapolation, v.UseSlopedExtrapolation);
        }
        public virtual object Clone()
        {
            var c = (AggregateConfiguration)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region ContentFilterElement Class
    public partial class ContentFilterElement : IEncodeable, ICloneable
    {
        public FilterOperator FilterOperator { get; set; }
        private ExtensionObjectCollection m_filterOperands = new ExtensionObjectCollection();
        public ExtensionObjectCollection FilterOperands { get => m_filterOperands; set => m_filterOperands = value ?? new ExtensionObjectCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(583u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(585u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(584u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEnumerated("FilterOperator", FilterOperator);
            encoder.WriteExtensionObjectArray("FilterOperands", FilterOperands);
        }
        public virtual void Decode(IDecoder decoder)
        {
            FilterOperator = (FilterOperator)decoder.ReadEnumerated("FilterOperator", typeof(FilterOperator));
            FilterOperands = decoder.ReadExtensionObjectArray("FilterOperands");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ContentFilterElement;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(FilterOperator, v.FilterOperator)
                && ServicesCodec.Eq(FilterOperands, v.FilterOperands);
        }
        public virtual object Clone()
        {
            var c = (ContentFilterElement)MemberwiseClone();
            c.FilterOperands = (ExtensionObjectCollection)ServicesCodec.Copy(FilterOperands);
            return c;
        }
    }
    #endregion

    #region ContentFilter Class
    public partial class ContentFilter : IEncodeable, ICloneable
    {
        private ContentFilterElementCollection m_elements = new ContentFilterElementCollection();
        public ContentFilterElementCollection Elements { get => m_elements; set => m_elements = value ?? new ContentFilterElementCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(586u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(588u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(587u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeableArray("Elements", Elements.ToArray(), typeof(ContentFilterElement));
        }
        public virtual void Decode(IDecoder decoder)
        {
            Elements = ServicesCodec.ToList<ContentFilterElementCollection, ContentFilterElement>(decoder.ReadEncodeableArray("Elements", typeof(ContentFilterElement)));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ContentFilter;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Elements, v.Elements);
        }
        public virtual object Clone()
        {
            var c = (ContentFilter)MemberwiseClone();
            c.Elements = (ContentFilterElementCollection)ServicesCodec.Copy(Elements);
            return c;
        }
    }
    #endregion

    #region FilterOperand Class
    public partial class FilterOperand : IEncodeable, ICloneable
    {
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(589u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(591u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(590u);
        public virtual void Encode(IEncoder encoder)
        {
        }
        public virtual void Decode(IDecoder decoder)
        {
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as FilterOperand;
            return ReferenceEquals(this, v) || v != null;
        }
        public virtual object Clone()
        {
            var c = (FilterOperand)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region ElementOperand Class
    public partial class ElementOperand : FilterOperand
    {
        public uint Index { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(592u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(594u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(593u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteUInt32("Index", Index);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Index = decoder.ReadUInt32("Index");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ElementOperand;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Index, v.Index);
        }
        public override object Clone()
        {
            var c = (ElementOperand)base.Clone();
            return c;
        }
    }
    #endregion

    #region LiteralOperand Class
    public partial class LiteralOperand : FilterOperand
    {
        public Variant Value { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(595u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(597u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(596u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteVariant("Value", Value);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Value = decoder.ReadVariant("Value");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as LiteralOperand;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Value, v.Value);
        }
        public override object Clone()
        {
            var c = (LiteralOperand)base.Clone();
            return c;
        }
    }
    #endregion

    #region AttributeOperand Class
    public partial class AttributeOperand : FilterOperand
    {
        public NodeId NodeId { get; set; }
        public string Alias { get; set; }
        public RelativePath BrowsePath { get; set; } = new RelativePath();
        public uint AttributeId { get; set; }
        public string IndexRange { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(598u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(600u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(599u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteString("Alias", Alias);
            encoder.WriteEncodeable("BrowsePath", BrowsePath, typeof(RelativePath));
            encoder.WriteUInt32("AttributeId", AttributeId);
            encoder.WriteString("IndexRange", IndexRange);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            NodeId = decoder.ReadNodeId("NodeId");
            Alias = decoder.ReadString("Alias");
            BrowsePath = (RelativePath)decoder.ReadEncodeable("BrowsePath", typeof(RelativePath));
            AttributeId = decoder.ReadUInt32("AttributeId");
            IndexRange = decoder.ReadString("IndexRange");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as AttributeOperand;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(NodeId, v.NodeId)
                && ServicesCodec.Eq(Alias, v.Alias)
                && ServicesCodec.Eq(BrowsePath, v.BrowsePath)
                && ServicesCodec.Eq(AttributeId, v.AttributeId)
                && ServicesCodec.Eq(IndexRange, v.IndexRange);
        }
        public override object Clone()
        {
            var c = (AttributeOperand)base.Clone();
            c.BrowsePath = (RelativePath)ServicesCodec.Copy(BrowsePath);
            return c;
        }
    }
    #endregion

    #region SimpleAttributeOperand Class
    public partial class SimpleAttributeOperand : FilterOperand
    {
        public NodeId TypeDefinitionId { get; set; }
        private QualifiedNameCollection m_browsePath = new QualifiedNameCollection();
        public QualifiedNameCollection BrowsePath { get => m_browsePath; set => m_browsePath = value ?? new QualifiedNameCollection(); }
        public uint AttributeId { get; set; }
        public string IndexRange { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(601u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(603u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(602u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteNodeId("TypeDefinitionId", TypeDefinitionId);
            encoder.WriteQualifiedNameArray("BrowsePath", BrowsePath);
            encoder.WriteUInt32("AttributeId", AttributeId);
            encoder.WriteString("IndexRange", IndexRange);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            TypeDefinitionId = decoder.ReadNodeId("TypeDefinitionId");
            BrowsePath = decoder.ReadQualifiedNameArray("BrowsePath");
            AttributeId = decoder.ReadUInt32("AttributeId");
            IndexRange = decoder.ReadString("IndexRange");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as SimpleAttributeOperand;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(TypeDefinitionId, v.TypeDefinitionId)
                && ServicesCodec.Eq(BrowsePath, v.BrowsePath)
                && ServicesCodec.Eq(AttributeId, v.AttributeId)
                && ServicesCodec.Eq(IndexRange, v.IndexRange);
        }
        public override object Clone()
        {
            var c = (SimpleAttributeOperand)base.Clone();
            c.BrowsePath = (QualifiedNameCollection)ServicesCodec.Copy(BrowsePath);
            return c;
        }
    }
    #endregion

    #region NotificationMessage Class
    public partial class NotificationMessage : IEncodeable, ICloneable
    {
        public uint SequenceNumber { get; set; }
        public DateTime PublishTime { get; set; }
        private ExtensionObjectCollection m_notificationData = new ExtensionObjectCollection();
        public ExtensionObjectCollection NotificationData { get => m_notificationData; set => m_notificationData = value ?? new ExtensionObjectCollection(); }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(803u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(805u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(804u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("SequenceNumber", SequenceNumber);
            encoder.WriteDateTime("PublishTime", PublishTime);
            encoder.WriteExtensionObjectArray("NotificationData", NotificationData);
        }
        public virtual void Decode(IDecoder decoder)
        {
            SequenceNumber = decoder.ReadUInt32("SequenceNumber");
            PublishTime = decoder.ReadDateTime("PublishTime");
            NotificationData = decoder.ReadExtensionObjectArray("NotificationData");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as NotificationMessage;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(SequenceNumber, v.SequenceNumber)
                && ServicesCodec.Eq(PublishTime, v.PublishTime)
                && ServicesCodec.Eq(NotificationData, v.NotificationData);
        }
        public virtual object Clone()
        {
            var c = (NotificationMessage)MemberwiseClone();
            c.NotificationData = (ExtensionObjectCollection)ServicesCodec.Copy(NotificationData);
            return c;
        }
    }
    #endregion

    #region NotificationData Class
    public partial class NotificationData : IEncodeable, ICloneable
    {
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(945u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(947u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(946u);
        public virtual void Encode(IEncoder encoder)
        {
        }
        public virtual void Decode(IDecoder decoder)
        {
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as NotificationData;
            return ReferenceEquals(this, v) || v != null;
        }
        public virtual object Clone()
        {
            var c = (NotificationData)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region DataChangeNotification Class
    public partial class DataChangeNotification : NotificationData
    {
        private MonitoredItemNotificationCollection m_monitoredItems = new MonitoredItemNotificationCollection();
        public MonitoredItemNotificationCollection MonitoredItems { get => m_monitoredItems; set => m_monitoredItems = value ?? new MonitoredItemNotificationCollection(); }
        private DiagnosticInfoCollection m_diagnosticInfos = new DiagnosticInfoCollection();
        public DiagnosticInfoCollection DiagnosticInfos { get => m_diagnosticInfos; set => m_diagnosticInfos = value ?? new DiagnosticInfoCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(809u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(811u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(810u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEncodeableArray("MonitoredItems", MonitoredItems.ToArray(), typeof(MonitoredItemNotification));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            MonitoredItems = ServicesCodec.ToList<MonitoredItemNotificationCollection, MonitoredItemNotification>(decoder.ReadEncodeableArray("MonitoredItems", typeof(MonitoredItemNotification)));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DataChangeNotification;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(MonitoredItems, v.MonitoredItems)
                && ServicesCodec.Eq(DiagnosticInfos, v.DiagnosticInfos);
        }
        public override object Clone()
        {
            var c = (DataChangeNotification)base.Clone();
            c.MonitoredItems = (MonitoredItemNotificationCollection)ServicesCodec.Copy(MonitoredItems);
            c.DiagnosticInfos = (DiagnosticInfoCollection)ServicesCodec.Copy(DiagnosticInfos);
            return c;
        }
    }
    #endregion

    #region MonitoredItemNotification Class
    public partial class MonitoredItemNotification : IEncodeable, ICloneable
    {
        public uint ClientHandle { get; set; }
        public DataValue Value { get; set; } = new DataValue();
        public NotificationMessage Message { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(806u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(808u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(807u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("ClientHandle", ClientHandle);
            encoder.WriteDataValue("Value", Value);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ClientHandle = decoder.ReadUInt32("ClientHandle");
            Value = decoder.ReadDataValue("Value");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as MonitoredItemNotification;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ClientHandle, v.ClientHandle)
                && ServicesCodec.Eq(Value, v.Value);
        }
        public virtual object Clone()
        {
            var c = (MonitoredItemNotification)MemberwiseClone();
            c.Value = (DataValue)ServicesCodec.Copy(Value);
            return c;
        }
    }
    #endregion

    #region EventNotificationList Class
    public partial class EventNotificationList : NotificationData
    {
        private EventFieldListCollection m_events = new EventFieldListCollection();
        public EventFieldListCollection Events { get => m_events; set => m_events = value ?? new EventFieldListCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(914u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(916u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(915u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEncodeableArray("Events", Events.ToArray(), typeof(EventFieldList));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Events = ServicesCodec.ToList<EventFieldListCollection, EventFieldList>(decoder.ReadEncodeableArray("Events", typeof(EventFieldList)));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as EventNotificationList;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Events, v.Events);
        }
        public override object Clone()
        {
            var c = (EventNotificationList)base.Clone();
            c.Events = (EventFieldListCollection)ServicesCodec.Copy(Events);
            return c;
        }
    }
    #endregion

    #region EventFieldList Class
    public partial class EventFieldList : IEncodeable, ICloneable
    {
        public uint ClientHandle { get; set; }
        private VariantCollection m_eventFields = new VariantCollection();
        public VariantCollection EventFields { get => m_eventFields; set => m_eventFields = value ?? new VariantCollection(); }
        public NotificationMessage Message { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(917u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(919u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(918u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("ClientHandle", ClientHandle);
            encoder.WriteVariantArray("EventFields", EventFields);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ClientHandle = decoder.ReadUInt32("ClientHandle");
            EventFields = decoder.ReadVariantArray("EventFields");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as EventFieldList;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ClientHandle, v.ClientHandle)
                && ServicesCodec.Eq(EventFields, v.EventFields);
        }
        public virtual object Clone()
        {
            var c = (EventFieldList)MemberwiseClone();
            c.EventFields = (VariantCollection)ServicesCodec.Copy(EventFields);
            return c;
        }
    }
    #endregion

    #region Argument Class
    public partial class Argument : IEncodeable, ICloneable
    {
        public string Name { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; }
        private UInt32Collection m_arrayDimensions = new UInt32Collection();
        public UInt32Collection ArrayDimensions { get => m_arrayDimensions; set => m_arrayDimensions = value ?? new UInt32Collection(); }
        public LocalizedText Description { get; set; }
        public object Value { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(296u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(298u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(297u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteString("Name", Name);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteLocalizedText("Description", Description);
        }
        public virtual void Decode(IDecoder decoder)
        {
            Name = decoder.ReadString("Name");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            Description = decoder.ReadLocalizedText("Description");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as Argument;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Name, v.Name)
                && ServicesCodec.Eq(DataType, v.DataType)
                && ServicesCodec.Eq(ValueRank, v.ValueRank)
                && ServicesCodec.Eq(ArrayDimensions, v.ArrayDimensions)
                && ServicesCodec.Eq(Description, v.Description);
        }
        public virtual object Clone()
        {
            var c = (Argument)MemberwiseClone();
            c.ArrayDimensions = (UInt32Collection)ServicesCodec.Copy(ArrayDimensions);
            return c;
        }
    }
    #endregion

    #region EUInformation Class
    public partial class EUInformation : IEncodeable, ICloneable
    {
        public string NamespaceUri { get; set; }
        public int UnitId { get; set; }
        public LocalizedText DisplayName { get; set; }
        public LocalizedText Description { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(887u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(889u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(888u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteString("NamespaceUri", NamespaceUri);
            encoder.WriteInt32("UnitId", UnitId);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteLocalizedText("Description", Description);
        }
        public virtual void Decode(IDecoder decoder)
        {
            NamespaceUri = decoder.ReadString("NamespaceUri");
            UnitId = decoder.ReadInt32("UnitId");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            Description = decoder.ReadLocalizedText("Description");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as EUInformation;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(NamespaceUri, v.NamespaceUri)
                && ServicesCodec.Eq(UnitId, v.UnitId)
                && ServicesCodec.Eq(DisplayName, v.DisplayName)
                && ServicesCodec.Eq(Description, v.Description);
        }
        public virtual object Clone()
        {
            var c = (EUInformation)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region Range Class
    public partial class Range : IEncodeable, ICloneable
    {
        public double Low { get; set; }
        public double High { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(884u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(886u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(885u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteDouble("Low", Low);
            encoder.WriteDouble("High", High);
        }
        public virtual void Decode(IDecoder decoder)
        {
            Low = decoder.ReadDouble("Low");
            High = decoder.ReadDouble("High");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as Range;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Low, v.Low)
                && ServicesCodec.Eq(High, v.High);
        }
        public virtual object Clone()
        {
            var c = (Range)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region EnumValueType Class
    public partial class EnumValueType : IEncodeable, ICloneable
    {
        public long Value { get; set; }
        public LocalizedText DisplayName { get; set; }
        public LocalizedText Description { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(7594u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(8251u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(7616u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteInt64("Value", Value);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteLocalizedText("Description", Description);
        }
        public virtual void Decode(IDecoder decoder)
        {
            Value = decoder.ReadInt64("Value");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            Description = decoder.ReadLocalizedText("Description");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as EnumValueType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Value, v.Value)
                && ServicesCodec.Eq(DisplayName, v.DisplayName)
                && ServicesCodec.Eq(Description, v.Description);
        }
        public virtual object Clone()
        {
            var c = (EnumValueType)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region EnumField Class
    public partial class EnumField : EnumValueType
    {
        public string Name { get; set; }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(102u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(14845u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(14799u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteString("Name", Name);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Name = decoder.ReadString("Name");
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as EnumField;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Name, v.Name);
        }
        public override object Clone()
        {
            var c = (EnumField)base.Clone();
            return c;
        }
    }
    #endregion

    #region DataTypeDefinition Class
    public partial class DataTypeDefinition : IEncodeable, ICloneable
    {
        public QualifiedName Name { get; set; }
        public string SymbolicName { get; set; }
        public QualifiedName BaseType { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(97u);
        public virtual ExpandedNodeId BinaryEncodingId => ExpandedNodeId.Null;
        public virtual ExpandedNodeId XmlEncodingId => ExpandedNodeId.Null;
        public virtual void Encode(IEncoder encoder)
        {
        }
        public virtual void Decode(IDecoder decoder)
        {
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DataTypeDefinition;
            return ReferenceEquals(this, v) || v != null;
        }
        public virtual object Clone()
        {
            var c = (DataTypeDefinition)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region EnumDefinition Class
    public partial class EnumDefinition : DataTypeDefinition
    {
        private EnumFieldCollection m_fields = new EnumFieldCollection();
        public EnumFieldCollection Fields { get => m_fields; set => m_fields = value ?? new EnumFieldCollection(); }
        /// <summary>
        /// This stub returns ExpandedNodeId.Null for TypeId, BinaryEncodingId and XmlEncodingId.
        /// The OPC UA stack instead returns the node ids defined for the EnumDefinition data type
        /// and its encodings.
        /// </summary>
        public override ExpandedNodeId TypeId => ExpandedNodeId.Null;
        public override ExpandedNodeId BinaryEncodingId => ExpandedNodeId.Null;
        public override ExpandedNodeId XmlEncodingId => ExpandedNodeId.Null;
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(EnumField));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Fields = ServicesCodec.ToList<EnumFieldCollection, EnumField>(decoder.ReadEncodeableArray("Fields", typeof(EnumField)));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as EnumDefinition;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Fields, v.Fields);
        }
        public override object Clone()
        {
            var c = (EnumDefinition)base.Clone();
            c.Fields = (EnumFieldCollection)ServicesCodec.Copy(Fields);
            return c;
        }
    }
    #endregion

    #region TimeZoneDataType Class
    public partial class TimeZoneDataType : IEncodeable, ICloneable
    {
        public short Offset { get; set; }
        public bool DaylightSavingInOffset { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(8912u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(8917u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(8913u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteInt16("Offset", Offset);
            encoder.WriteBoolean("DaylightSavingInOffset", DaylightSavingInOffset);
        }
        public virtual void Decode(IDecoder decoder)
        {
            Offset = decoder.ReadInt16("Offset");
            DaylightSavingInOffset = decoder.ReadBoolean("DaylightSavingInOffset");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as TimeZoneDataType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Offset, v.Offset)
                && ServicesCodec.Eq(DaylightSavingInOffset, v.DaylightSavingInOffset);
        }
        public virtual object Clone()
        {
            var c = (TimeZoneDataType)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region RolePermissionType Class
    public partial class RolePermissionType : IEncodeable, ICloneable
    {
        public NodeId RoleId { get; set; }
        public uint Permissions { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(96u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(128u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(16126u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("RoleId", RoleId);
            encoder.WriteUInt32("Permissions", Permissions);
        }
        public virtual void Decode(IDecoder decoder)
        {
            RoleId = decoder.ReadNodeId("RoleId");
            Permissions = decoder.ReadUInt32("Permissions");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as RolePermissionType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(RoleId, v.RoleId)
                && ServicesCodec.Eq(Permissions, v.Permissions);
        }
        public virtual object Clone()
        {
            var c = (RolePermissionType)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region ModelChangeStructureDataType Class
    public partial class ModelChangeStructureDataType : IEncodeable, ICloneable
    {
        public NodeId Affected { get; set; }
        public NodeId AffectedType { get; set; }
        public byte Verb { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(877u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(879u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(878u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("Affected", Affected);
            encoder.WriteNodeId("AffectedType", AffectedType);
            encoder.WriteByte("Verb", Verb);
        }
        public virtual void Decode(IDecoder decoder)
        {
            Affected = decoder.ReadNodeId("Affected");
            AffectedType = decoder.ReadNodeId("AffectedType");
            Verb = decoder.ReadByte("Verb");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ModelChangeStructureDataType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Affected, v.Affected)
                && ServicesCodec.Eq(AffectedType, v.AffectedType)
                && ServicesCodec.Eq(Verb, v.Verb);
        }
        public virtual object Clone()
        {
            var c = (ModelChangeStructureDataType)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region ServiceCounterDataType Class
    public partial class ServiceCounterDataType : IEncodeable, ICloneable
    {
        public uint TotalCount { get; set; }
        public uint ErrorCount { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(871u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(873u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(872u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("TotalCount", TotalCount);
            encoder.WriteUInt32("ErrorCount", ErrorCount);
        }
        public virtual void Decode(IDecoder decoder)
        {
            TotalCount = decoder.ReadUInt32("TotalCount");
            ErrorCount = decoder.ReadUInt32("ErrorCount");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ServiceCounterDataType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(TotalCount, v.TotalCount)
                && ServicesCodec.Eq(ErrorCount, v.ErrorCount);
        }
        public virtual object Clone()
        {
            var c = (ServiceCounterDataType)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region ServerDiagnosticsSummaryDataType Class
    public partial class ServerDiagnosticsSummaryDataType : IEncodeable, ICloneable
    {
        public uint ServerViewCount { get; set; }
        public uint CurrentSessionCount { get; set; }
        public uint CumulatedSessionCount { get; set; }
        public uint SecurityRejectedSessionCount { get; set; }
        public uint RejectedSessionCount { get; set; }
        public uint SessionTimeoutCount { get; set; }
        public uint SessionAbortCount { get; set; }
        public uint CurrentSubscriptionCount { get; set; }
        public uint CumulatedSubscriptionCount { get; set; }
        public uint PublishingIntervalCount { get; set; }
        public uint SecurityRejectedRequestsCount { get; set; }
        public uint RejectedRequestsCount { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(859u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(861u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(860u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("ServerViewCount", ServerViewCount);
            encoder.WriteUInt32("CurrentSessionCount", CurrentSessionCount);
            encoder.WriteUInt32("CumulatedSessionCount", CumulatedSessionCount);
            encoder.WriteUInt32("SecurityRejectedSessionCount", SecurityRejectedSessionCount);
            encoder.WriteUInt32("RejectedSessionCount", RejectedSessionCount);
            encoder.WriteUInt32("SessionTimeoutCount", SessionTimeoutCount);
            encoder.WriteUInt32("SessionAbortCount", SessionAbortCount);
            encoder.WriteUInt32("CurrentSubscriptionCount", CurrentSubscriptionCount);
            encoder.WriteUInt32("CumulatedSubscriptionCount", CumulatedSubscriptionCount);
            encoder.WriteUInt32("PublishingIntervalCount", PublishingIntervalCount);
            encoder.WriteUInt32("SecurityRejectedRequestsCount", SecurityRejectedRequestsCount);
            encoder.WriteUInt32("RejectedRequestsCount", RejectedRequestsCount);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ServerViewCount = decoder.ReadUInt32("ServerViewCount");
            CurrentSessionCount = decoder.ReadUInt32("CurrentSessionCount");
            CumulatedSessionCount = decoder.ReadUInt32("CumulatedSessionCount");
            SecurityRejectedSessionCount = decoder.ReadUInt32("SecurityRejectedSessionCount");
            RejectedSessionCount = decoder.ReadUInt32("RejectedSessionCount");
            SessionTimeoutCount = decoder.ReadUInt32("SessionTimeoutCount");
            SessionAbortCount = decoder.ReadUInt32("SessionAbortCount");
            CurrentSubscriptionCount = decoder.ReadUInt32("CurrentSubscriptionCount");
            CumulatedSubscriptionCount = decoder.ReadUInt32("CumulatedSubscriptionCount");
            PublishingIntervalCount = decoder.ReadUInt32("PublishingIntervalCount");
            SecurityRejectedRequestsCount = decoder.ReadUInt32("SecurityRejectedRequestsCount");
            RejectedRequestsCount = decoder.ReadUInt32("RejectedRequestsCount");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as ServerDiagnosticsSummaryDataType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ServerViewCount, v.ServerViewCount)
                && ServicesCodec.Eq(CurrentSessionCount, v.CurrentSessionCount)
                && ServicesCodec.Eq(CumulatedSessionCount, v.CumulatedSessionCount)
                && ServicesCodec.Eq(SecurityRejectedSessionCount, v.SecurityRejectedSessionCount)
                && ServicesCodec.Eq(RejectedSessionCount, v.RejectedSessionCount)
                && ServicesCodec.Eq(SessionTimeoutCount, v.SessionTimeoutCount)
                && ServicesCodec.Eq(SessionAbortCount, v.SessionAbortCount)
                && ServicesCodec.Eq(CurrentSubscriptionCount, v.CurrentSubscriptionCount)
                && ServicesCodec.Eq(CumulatedSubscriptionCount, v.CumulatedSubscriptionCount)
                && ServicesCodec.Eq(PublishingIntervalCount, v.PublishingIntervalCount)
                && ServicesCodec.Eq(SecurityRejectedRequestsCount, v.SecurityRejectedRequestsCount)
                && ServicesCodec.Eq(RejectedRequestsCount, v.RejectedRequestsCount);
        }
        public virtual object Clone()
        {
            var c = (ServerDiagnosticsSummaryDataType)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region SessionDiagnosticsDataType Class
    public partial class SessionDiagnosticsDataType : IEncodeable, ICloneable
    {
        public NodeId SessionId { get; set; }
        public string SessionName { get; set; }
        public ApplicationDescription ClientDescription { get; set; } = new ApplicationDescription();
        public string ServerUri { get; set; }
        public string EndpointUrl { get; set; }
        private StringCollection m_localeIds = new StringCollection();
        public StringCollection LocaleIds { get => m_localeIds; set => m_localeIds = value ?? new StringCollection(); }
        public double ActualSessionTimeout { get; set; }
        public uint MaxResponseMessageSize { get; set; }
        public DateTime ClientConnectionTime { get; set; }
        public DateTime ClientLastContactTime { get; set; }
        public uint CurrentSubscriptionsCount { get; set; }
        public uint CurrentMonitoredItemsCount { get; set; }
        public uint CurrentPublishRequestsInQueue { get; set; }
        public ServiceCounterDataType TotalRequestCount { get; set; } = new ServiceCounterDataType();
        public uint UnauthorizedRequestCount { get; set; }
        public ServiceCounterDataType ReadCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType HistoryReadCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType WriteCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType HistoryUpdateCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType CallCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType CreateMonitoredItemsCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType ModifyMonitoredItemsCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType SetMonitoringModeCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType SetTriggeringCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType DeleteMonitoredItemsCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType CreateSubscriptionCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType ModifySubscriptionCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType SetPublishingModeCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType PublishCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType RepublishCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType TransferSubscriptionsCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType DeleteSubscriptionsCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType AddNodesCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType AddReferencesCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType DeleteNodesCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType DeleteReferencesCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType BrowseCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType BrowseNextCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType TranslateBrowsePathsToNodeIdsCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType QueryFirstCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType QueryNextCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType RegisterNodesCount { get; set; } = new ServiceCounterDataType();
        public ServiceCounterDataType UnregisterNodesCount { get; set; } = new ServiceCounterDataType();
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(865u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(867u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(866u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("SessionId", SessionId);
            encoder.WriteString("SessionName", SessionName);
            encoder.WriteEncodeable("ClientDescription", ClientDescription, typeof(ApplicationDescription));
            encoder.WriteString("ServerUri", ServerUri);
            encoder.WriteString("EndpointUrl", EndpointUrl);
            encoder.WriteStringArray("LocaleIds", LocaleIds);
            encoder.WriteDouble("ActualSessionTimeout", ActualSessionTimeout);
            encoder.WriteUInt32("MaxResponseMessageSize", MaxResponseMessageSize);
            encoder.WriteDateTime("ClientConnectionTime", ClientConnectionTime);
            encoder.WriteDateTime("ClientLastContactTime", ClientLastContactTime);
            encoder.WriteUInt32("CurrentSubscriptionsCount", CurrentSubscriptionsCount);
            encoder.WriteUInt32("CurrentMonitoredItemsCount", CurrentMonitoredItemsCount);
            encoder.WriteUInt32("CurrentPublishRequestsInQueue", CurrentPublishRequestsInQueue);
            encoder.WriteEncodeable("TotalRequestCount", TotalRequestCount, typeof(ServiceCounterDataType));
            encoder.WriteUInt32("UnauthorizedRequestCount", UnauthorizedRequestCount);
            encoder.WriteEncodeable("ReadCount", ReadCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("HistoryReadCount", HistoryReadCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("WriteCount", WriteCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("HistoryUpdateCount", HistoryUpdateCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("CallCount", CallCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("CreateMonitoredItemsCount", CreateMonitoredItemsCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("ModifyMonitoredItemsCount", ModifyMonitoredItemsCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("SetMonitoringModeCount", SetMonitoringModeCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("SetTriggeringCount", SetTriggeringCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("DeleteMonitoredItemsCount", DeleteMonitoredItemsCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("CreateSubscriptionCount", CreateSubscriptionCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("ModifySubscriptionCount", ModifySubscriptionCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("SetPublishingModeCount", SetPublishingModeCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("PublishCount", PublishCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("RepublishCount", RepublishCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("TransferSubscriptionsCount", TransferSubscriptionsCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("DeleteSubscriptionsCount", DeleteSubscriptionsCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("AddNodesCount", AddNodesCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("AddReferencesCount", AddReferencesCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("DeleteNodesCount", DeleteNodesCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("DeleteReferencesCount", DeleteReferencesCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("BrowseCount", BrowseCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("BrowseNextCount", BrowseNextCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("TranslateBrowsePathsToNodeIdsCount", TranslateBrowsePathsToNodeIdsCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("QueryFirstCount", QueryFirstCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("QueryNextCount", QueryNextCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("RegisterNodesCount", RegisterNodesCount, typeof(ServiceCounterDataType));
            encoder.WriteEncodeable("UnregisterNodesCount", UnregisterNodesCount, typeof(ServiceCounterDataType));
        }
        public virtual void Decode(IDecoder decoder)
        {
            SessionId = decoder.ReadNodeId("SessionId");
            SessionName = decoder.ReadString("SessionName");
            ClientDescription = (ApplicationDescription)decoder.ReadEncodeable("ClientDescription", typeof(ApplicationDescription));
            ServerUri = decoder.ReadString("ServerUri");
            EndpointUrl = decoder.ReadString("EndpointUrl");
            LocaleIds = decoder.ReadStringArray("LocaleIds");
            ActualSessionTimeout = decoder.ReadDouble("ActualSessionTimeout");
            MaxResponseMessageSize = decoder.ReadUInt32("MaxResponseMessageSize");
            ClientConnectionTime = decoder.ReadDateTime("ClientConnectionTime");
            ClientLastContactTime = decoder.ReadDateTime("ClientLastContactTime");
            CurrentSubscriptionsCount = decoder.ReadUInt32("CurrentSubscriptionsCount");
            CurrentMonitoredItemsCount = decoder.ReadUInt32("CurrentMonitoredItemsCount");
            CurrentPublishRequestsInQueue = decoder.ReadUInt32("CurrentPublishRequestsInQueue");
            TotalRequestCount = (ServiceCounterDataType)decoder.ReadEncodeable("TotalRequestCount", typeof(ServiceCounterDataType));
            UnauthorizedRequestCount = decoder.ReadUInt32("UnauthorizedRequestCount");
            ReadCount = (ServiceCounterDataType)decoder.ReadEncodeable("ReadCount", typeof(ServiceCounterDataType));
            HistoryReadCount = (ServiceCounterDataType)decoder.ReadEncodeable("HistoryReadCount", typeof(ServiceCounterDataType));
            WriteCount = (ServiceCounterDataType)decoder.ReadEncodeable("WriteCount", typeof(ServiceCounterDataType));
            HistoryUpdateCount = (ServiceCounterDataType)decoder.ReadEncodeable("HistoryUpdateCount", typeof(ServiceCounterDataType));
            CallCount = (ServiceCounterDataType)decoder.ReadEncodeable("CallCount", typeof(ServiceCounterDataType));
            CreateMonitoredItemsCount = (ServiceCounterDataType)decoder.ReadEncodeable("CreateMonitoredItemsCount", typeof(ServiceCounterDataType));
            ModifyMonitoredItemsCount = (ServiceCounterDataType)decoder.ReadEncodeable("ModifyMonitoredItemsCount", typeof(ServiceCounterDataType));
            SetMonitoringModeCount = (ServiceCounterDataType)decoder.ReadEncodeable("SetMonitoringModeCount", typeof(ServiceCounterDataType));
            SetTriggeringCount = (ServiceCounterDataType)decoder.ReadEncodeable("SetTriggeringCount", typeof(ServiceCounterDataType));
            DeleteMonitoredItemsCount = (ServiceCounterDataType)decoder.ReadEncodeable("DeleteMonitoredItemsCount", typeof(ServiceCounterDataType));
            CreateSubscriptionCount = (ServiceCounterDataType)decoder.ReadEncodeable("CreateSubscriptionCount", typeof(ServiceCounterDataType));
            ModifySubscriptionCount = (ServiceCounterDataType)decoder.ReadEncodeable("ModifySubscriptionCount", typeof(ServiceCounterDataType));
            SetPublishingModeCount = (ServiceCounterDataType)decoder.ReadEncodeable("SetPublishingModeCount", typeof(ServiceCounterDataType));
            PublishCount = (ServiceCounterDataType)decoder.ReadEncodeable("PublishCount", typeof(ServiceCounterDataType));
            RepublishCount = (ServiceCounterDataType)decoder.ReadEncodeable("RepublishCount", typeof(ServiceCounterDataType));
            TransferSubscriptionsCount = (ServiceCounterDataType)decoder.ReadEncodeable("TransferSubscriptionsCount", typeof(ServiceCounterDataType));
            DeleteSubscriptionsCount = (ServiceCounterDataType)decoder.ReadEncodeable("DeleteSubscriptionsCount", typeof(ServiceCounterDataType));
            AddNodesCount = (ServiceCounterDataType)decoder.ReadEncodeable("AddNodesCount", typeof(ServiceCounterDataType));
            AddReferencesCount = (ServiceCounterDataType)decoder.ReadEncodeable("AddReferencesCount", typeof(ServiceCounterDataType));
            DeleteNodesCount = (ServiceCounterDataType)decoder.ReadEncodeable("DeleteNodesCount", typeof(ServiceCounterDataType));
            DeleteReferencesCount = (ServiceCounterDataType)decoder.ReadEncodeable("DeleteReferencesCount", typeof(ServiceCounterDataType));
            BrowseCount = (ServiceCounterDataType)decoder.ReadEncodeable("BrowseCount", typeof(ServiceCounterDataType));
            BrowseNextCount = (ServiceCounterDataType)decoder.ReadEncodeable("BrowseNextCount", typeof(ServiceCounterDataType));
            TranslateBrowsePathsToNodeIdsCount = (ServiceCounterDataType)decoder.ReadEncodeable("TranslateBrowsePathsToNodeIdsCount", typeof(ServiceCounterDataType));
            QueryFirstCount = (ServiceCounterDataType)decoder.ReadEncodeable("QueryFirstCount", typeof(ServiceCounterDataType));
            QueryNextCount = (ServiceCounterDataType)decoder.ReadEncodeable("QueryNextCount", typeof(ServiceCounterDataType));
            RegisterNodesCount = (ServiceCounterDataType)decoder.ReadEncodeable("RegisterNodesCount", typeof(ServiceCounterDataType));
            UnregisterNodesCount = (ServiceCounterDataType)decoder.ReadEncodeable("UnregisterNodesCount", typeof(ServiceCounterDataType));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as SessionDiagnosticsDataType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(SessionId, v.SessionId)
                && ServicesCodec.Eq(SessionName, v.SessionName)
                && ServicesCodec.Eq(ClientDescription, v.ClientDescription)
                && ServicesCodec.Eq(ServerUri, v.ServerUri)
                && ServicesCodec.Eq(EndpointUrl, v.EndpointUrl)
                && ServicesCodec.Eq(LocaleIds, v.LocaleIds)
                && ServicesCodec.Eq(ActualSessionTimeout, v.ActualSessionTimeout)
                && ServicesCodec.Eq(MaxResponseMessageSize, v.MaxResponseMessageSize)
                && ServicesCodec.Eq(ClientConnectionTime, v.ClientConnectionTime)
                && ServicesCodec.Eq(ClientLastContactTime, v.ClientLastContactTime)
                && ServicesCodec.Eq(CurrentSubscriptionsCount, v.CurrentSubscriptionsCount)
                && ServicesCodec.Eq(CurrentMonitoredItemsCount, v.CurrentMonitoredItemsCount)
                && ServicesCodec.Eq(CurrentPublishRequestsInQueue, v.CurrentPublishRequestsInQueue)
                && ServicesCodec.Eq(TotalRequestCount, v.TotalRequestCount)
                && ServicesCodec.Eq(UnauthorizedRequestCount, v.UnauthorizedRequestCount)
                && ServicesCodec.Eq(ReadCount, v.ReadCount)
                && ServicesCodec.Eq(HistoryReadCount, v.HistoryReadCount)
                && ServicesCodec.Eq(WriteCount, v.WriteCount)
                && ServicesCodec.Eq(HistoryUpdateCount, v.HistoryUpdateCount)
                && ServicesCodec.Eq(CallCount, v.CallCount)
                && ServicesCodec.Eq(CreateMonitoredItemsCount, v.CreateMonitoredItemsCount)
                && ServicesCodec.Eq(ModifyMonitoredItemsCount, v.ModifyMonitoredItemsCount)
                && ServicesCodec.Eq(SetMonitoringModeCount, v.SetMonitoringModeCount)
                && ServicesCodec.Eq(SetTriggeringCount, v.SetTriggeringCount)
                && ServicesCodec.Eq(DeleteMonitoredItemsCount, v.DeleteMonitoredItemsCount)
                && ServicesCodec.Eq(CreateSubscriptionCount, v.CreateSubscriptionCount)
                && ServicesCodec.Eq(ModifySubscriptionCount, v.ModifySubscriptionCount)
                && ServicesCodec.Eq(SetPublishingModeCount, v.SetPublishingModeCount)
                && ServicesCodec.Eq(PublishCount, v.PublishCount)
                && ServicesCodec.Eq(RepublishCount, v.RepublishCount)
                && ServicesCodec.Eq(TransferSubscriptionsCount, v.TransferSubscriptionsCount)
                && ServicesCodec.Eq(DeleteSubscriptionsCount, v.DeleteSubscriptionsCount)
                && ServicesCodec.Eq(AddNodesCount, v.AddNodesCount)
                && ServicesCodec.Eq(AddReferencesCount, v.AddReferencesCount)
                && ServicesCodec.Eq(DeleteNodesCount, v.DeleteNodesCount)
                && ServicesCodec.Eq(DeleteReferencesCount, v.DeleteReferencesCount)
                && ServicesCodec.Eq(BrowseCount, v.BrowseCount)
                && ServicesCodec.Eq(BrowseNextCount, v.BrowseNextCount)
                && ServicesCodec.Eq(TranslateBrowsePathsToNodeIdsCount, v.TranslateBrowsePathsToNodeIdsCount)
                && ServicesCodec.Eq(QueryFirstCount, v.QueryFirstCount)
                && ServicesCodec.Eq(QueryNextCount, v.QueryNextCount)
                && ServicesCodec.Eq(RegisterNodesCount, v.RegisterNodesCount)
                && ServicesCodec.Eq(UnregisterNodesCount, v.UnregisterNodesCount);
        }
        public virtual object Clone()
        {
            var c = (SessionDiagnosticsDataType)MemberwiseClone();
            c.ClientDescription = (ApplicationDescription)ServicesCodec.Copy(ClientDescription);
            c.LocaleIds = (StringCollection)ServicesCodec.Copy(LocaleIds);
            c.TotalRequestCount = (ServiceCounterDataType)ServicesCodec.Copy(TotalRequestCount);
            c.ReadCount = (ServiceCounterDataType)ServicesCodec.Copy(ReadCount);
            c.HistoryReadCount = (ServiceCounterDataType)ServicesCodec.Copy(HistoryReadCount);
            c.WriteCount = (ServiceCounterDataType)ServicesCodec.Copy(WriteCount);
            c.HistoryUpdateCount = (ServiceCounterDataType)ServicesCodec.Copy(HistoryUpdateCount);
            c.CallCount = (ServiceCounterDataType)ServicesCodec.Copy(CallCount);
            c.CreateMonitoredItemsCount = (ServiceCounterDataType)ServicesCodec.Copy(CreateMonitoredItemsCount);
            c.ModifyMonitoredItemsCount = (ServiceCounterDataType)ServicesCodec.Copy(ModifyMonitoredItemsCount);
            c.SetMonitoringModeCount = (ServiceCounterDataType)ServicesCodec.Copy(SetMonitoringModeCount);
            c.SetTriggeringCount = (ServiceCounterDataType)ServicesCodec.Copy(SetTriggeringCount);
            c.DeleteMonitoredItemsCount = (ServiceCounterDataType)ServicesCodec.Copy(DeleteMonitoredItemsCount);
            c.CreateSubscriptionCount = (ServiceCounterDataType)ServicesCodec.Copy(CreateSubscriptionCount);
            c.ModifySubscriptionCount = (ServiceCounterDataType)ServicesCodec.Copy(ModifySubscriptionCount);
            c.SetPublishingModeCount = (ServiceCounterDataType)ServicesCodec.Copy(SetPublishingModeCount);
            c.PublishCount = (ServiceCounterDataType)ServicesCodec.Copy(PublishCount);
            c.RepublishCount = (ServiceCounterDataType)ServicesCodec.Copy(RepublishCount);
            c.TransferSubscriptionsCount = (ServiceCounterDataType)ServicesCodec.Copy(TransferSubscriptionsCount);
            c.DeleteSubscriptionsCount = (ServiceCounterDataType)ServicesCodec.Copy(DeleteSubscriptionsCount);
            c.AddNodesCount = (ServiceCounterDataType)ServicesCodec.Copy(AddNodesCount);
            c.AddReferencesCount = (ServiceCounterDataType)ServicesCodec.Copy(AddReferencesCount);
            c.DeleteNodesCount = (ServiceCounterDataType)ServicesCodec.Copy(DeleteNodesCount);
            c.DeleteReferencesCount = (ServiceCounterDataType)ServicesCodec.Copy(DeleteReferencesCount);
            c.BrowseCount = (ServiceCounterDataType)ServicesCodec.Copy(BrowseCount);
            c.BrowseNextCount = (ServiceCounterDataType)ServicesCodec.Copy(BrowseNextCount);
            c.TranslateBrowsePathsToNodeIdsCount = (ServiceCounterDataType)ServicesCodec.Copy(TranslateBrowsePathsToNodeIdsCount);
            c.QueryFirstCount = (ServiceCounterDataType)ServicesCodec.Copy(QueryFirstCount);
            c.QueryNextCount = (ServiceCounterDataType)ServicesCodec.Copy(QueryNextCount);
            c.RegisterNodesCount = (ServiceCounterDataType)ServicesCodec.Copy(RegisterNodesCount);
            c.UnregisterNodesCount = (ServiceCounterDataType)ServicesCodec.Copy(UnregisterNodesCount);
            return c;
        }
    }
    #endregion

    #region SubscriptionDiagnosticsDataType Class
    public partial class SubscriptionDiagnosticsDataType : IEncodeable, ICloneable
    {
        public NodeId SessionId { get; set; }
        public uint SubscriptionId { get; set; }
        public byte Priority { get; set; }
        public double PublishingInterval { get; set; }
        public uint MaxKeepAliveCount { get; set; }
        public uint MaxLifetimeCount { get; set; }
        public uint MaxNotificationsPerPublish { get; set; }
        public bool PublishingEnabled { get; set; }
        public uint ModifyCount { get; set; }
        public uint EnableCount { get; set; }
        public uint DisableCount { get; set; }
        public uint RepublishRequestCount { get; set; }
        public uint RepublishMessageRequestCount { get; set; }
        public uint RepublishMessageCount { get; set; }
        public uint TransferRequestCount { get; set; }
        public uint TransferredToAltClientCount { get; set; }
        public uint TransferredToSameClientCount { get; set; }
        public uint PublishRequestCount { get; set; }
        public uint DataChangeNotificationsCount { get; set; }
        public uint EventNotificationsCount { get; set; }
        public uint NotificationsCount { get; set; }
        public uint LatePublishRequestCount { get; set; }
        public uint CurrentKeepAliveCount { get; set; }
        public uint CurrentLifetimeCount { get; set; }
        public uint UnacknowledgedMessageCount { get; set; }
        public uint DiscardedMessageCount { get; set; }
        public uint MonitoredItemCount { get; set; }
        public uint DisabledMonitoredItemCount { get; set; }
        public uint MonitoringQueueOverflowCount { get; set; }
        public uint NextSequenceNumber { get; set; }
        public uint EventQueueOverFlowCount { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(874u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(876u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(875u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteNodeId("SessionId", SessionId);
            encoder.WriteUInt32("SubscriptionId", SubscriptionId);
            encoder.WriteByte("Priority", Priority);
            encoder.WriteDouble("PublishingInterval", PublishingInterval);
            encoder.WriteUInt32("MaxKeepAliveCount", MaxKeepAliveCount);
            encoder.WriteUInt32("MaxLifetimeCount", MaxLifetimeCount);
            encoder.WriteUInt32("MaxNotificationsPerPublish", MaxNotificationsPerPublish);
            encoder.WriteBoolean("PublishingEnabled", PublishingEnabled);
            encoder.WriteUInt32("ModifyCount", ModifyCount);
            encoder.WriteUInt32("EnableCount", EnableCount);
            encoder.WriteUInt32("DisableCount", DisableCount);
            encoder.WriteUInt32("RepublishRequestCount", RepublishRequestCount);
            encoder.WriteUInt32("RepublishMessageRequestCount", RepublishMessageRequestCount);
            encoder.WriteUInt32("RepublishMessageCount", RepublishMessageCount);
            encoder.WriteUInt32("TransferRequestCount", TransferRequestCount);
            encoder.WriteUInt32("TransferredToAltClientCount", TransferredToAltClientCount);
            encoder.WriteUInt32("TransferredToSameClientCount", TransferredToSameClientCount);
            encoder.WriteUInt32("PublishRequestCount", PublishRequestCount);
            encoder.WriteUInt32("DataChangeNotificationsCount", DataChangeNotificationsCount);
            encoder.WriteUInt32("EventNotificationsCount", EventNotificationsCount);
            encoder.WriteUInt32("NotificationsCount", NotificationsCount);
            encoder.WriteUInt32("LatePublishRequestCount", LatePublishRequestCount);
            encoder.WriteUInt32("CurrentKeepAliveCount", CurrentKeepAliveCount);
            encoder.WriteUInt32("CurrentLifetimeCount", CurrentLifetimeCount);
            encoder.WriteUInt32("UnacknowledgedMessageCount", UnacknowledgedMessageCount);
            encoder.WriteUInt32("DiscardedMessageCount", DiscardedMessageCount);
            encoder.WriteUInt32("MonitoredItemCount", MonitoredItemCount);
            encoder.WriteUInt32("DisabledMonitoredItemCount", DisabledMonitoredItemCount);
            encoder.WriteUInt32("MonitoringQueueOverflowCount", MonitoringQueueOverflowCount);
            encoder.WriteUInt32("NextSequenceNumber", NextSequenceNumber);
            encoder.WriteUInt32("EventQueueOverFlowCount", EventQueueOverFlowCount);
        }
        public virtual void Decode(IDecoder decoder)
        {
            SessionId = decoder.ReadNodeId("SessionId");
            SubscriptionId = decoder.ReadUInt32("SubscriptionId");
            Priority = decoder.ReadByte("Priority");
            PublishingInterval = decoder.ReadDouble("PublishingInterval");
            MaxKeepAliveCount = decoder.ReadUInt32("MaxKeepAliveCount");
            MaxLifetimeCount = decoder.ReadUInt32("MaxLifetimeCount");
            MaxNotificationsPerPublish = decoder.ReadUInt32("MaxNotificationsPerPublish");
            PublishingEnabled = decoder.ReadBoolean("PublishingEnabled");
            ModifyCount = decoder.ReadUInt32("ModifyCount");
            EnableCount = decoder.ReadUInt32("EnableCount");
            DisableCount = decoder.ReadUInt32("DisableCount");
            RepublishRequestCount = decoder.ReadUInt32("RepublishRequestCount");
            RepublishMessageRequestCount = decoder.ReadUInt32("RepublishMessageRequestCount");
            RepublishMessageCount = decoder.ReadUInt32("RepublishMessageCount");
            TransferRequestCount = decoder.ReadUInt32("TransferRequestCount");
            TransferredToAltClientCount = decoder.ReadUInt32("TransferredToAltClientCount");
            TransferredToSameClientCount = decoder.ReadUInt32("TransferredToSameClientCount");
            PublishRequestCount = decoder.ReadUInt32("PublishRequestCount");
            DataChangeNotificationsCount = decoder.ReadUInt32("DataChangeNotificationsCount");
            EventNotificationsCount = decoder.ReadUInt32("EventNotificationsCount");
            NotificationsCount = decoder.ReadUInt32("NotificationsCount");
            LatePublishRequestCount = decoder.ReadUInt32("LatePublishRequestCount");
            CurrentKeepAliveCount = decoder.ReadUInt32("CurrentKeepAliveCount");
            CurrentLifetimeCount = decoder.ReadUInt32("CurrentLifetimeCount");
            UnacknowledgedMessageCount = decoder.ReadUInt32("UnacknowledgedMessageCount");
            DiscardedMessageCount = decoder.ReadUInt32("DiscardedMessageCount");
            MonitoredItemCount = decoder.ReadUInt32("MonitoredItemCount");
            DisabledMonitoredItemCount = decoder.ReadUInt32("DisabledMonitoredItemCount");
            MonitoringQueueOverflowCount = decoder.ReadUInt32("MonitoringQueueOverflowCount");
            NextSequenceNumber = decoder.ReadUInt32("NextSequenceNumber");
            EventQueueOverFlowCount = decoder.ReadUInt32("EventQueueOverFlowCount");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as SubscriptionDiagnosticsDataType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(SessionId, v.SessionId)
                && ServicesCodec.Eq(SubscriptionId, v.SubscriptionId)
                && ServicesCodec.Eq(Priority, v.Priority)
                && ServicesCodec.Eq(PublishingInterval, v.PublishingInterval)
                && ServicesCodec.Eq(MaxKeepAliveCount, v.MaxKeepAliveCount)
                && ServicesCodec.Eq(MaxLifetimeCount, v.MaxLifetimeCount)
                && ServicesCodec.Eq(MaxNotificationsPerPublish, v.MaxNotificationsPerPublish)
                && ServicesCodec.Eq(PublishingEnabled, v.PublishingEnabled)
                && ServicesCodec.Eq(ModifyCount, v.ModifyCount)
                && ServicesCodec.Eq(EnableCount, v.EnableCount)
                && ServicesCodec.Eq(DisableCount, v.DisableCount)
                && ServicesCodec.Eq(RepublishRequestCount, v.RepublishRequestCount)
                && ServicesCodec.Eq(RepublishMessageRequestCount, v.RepublishMessageRequestCount)
                && ServicesCodec.Eq(RepublishMessageCount, v.RepublishMessageCount)
                && ServicesCodec.Eq(TransferRequestCount, v.TransferRequestCount)
                && ServicesCodec.Eq(TransferredToAltClientCount, v.TransferredToAltClientCount)
                && ServicesCodec.Eq(TransferredToSameClientCount, v.TransferredToSameClientCount)
                && ServicesCodec.Eq(PublishRequestCount, v.PublishRequestCount)
                && ServicesCodec.Eq(DataChangeNotificationsCount, v.DataChangeNotificationsCount)
                && ServicesCodec.Eq(EventNotificationsCount, v.EventNotificationsCount)
                && ServicesCodec.Eq(NotificationsCount, v.NotificationsCount)
                && ServicesCodec.Eq(LatePublishRequestCount, v.LatePublishRequestCount)
                && ServicesCodec.Eq(CurrentKeepAliveCount, v.CurrentKeepAliveCount)
                && ServicesCodec.Eq(CurrentLifetimeCount, v.CurrentLifetimeCount)
                && ServicesCodec.Eq(UnacknowledgedMessageCount, v.UnacknowledgedMessageCount)
                && ServicesCodec.Eq(DiscardedMessageCount, v.DiscardedMessageCount)
                && ServicesCodec.Eq(MonitoredItemCount, v.MonitoredItemCount)
                && ServicesCodec.Eq(DisabledMonitoredItemCount, v.DisabledMonitoredItemCount)
                && ServicesCodec.Eq(MonitoringQueueOverflowCount, v.MonitoringQueueOverflowCount)
                && ServicesCodec.Eq(NextSequenceNumber, v.NextSequenceNumber)
                && ServicesCodec.Eq(EventQueueOverFlowCount, v.EventQueueOverFlowCount);
        }
        public virtual object Clone()
        {
            var c = (SubscriptionDiagnosticsDataType)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region BuildInfo Class
    public partial class BuildInfo : IEncodeable, ICloneable
    {
        public string ProductUri { get; set; }
        public string ManufacturerName { get; set; }
        public string ProductName { get; set; }
        public string SoftwareVersion { get; set; }
        public string BuildNumber { get; set; }
        public DateTime BuildDate { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(338u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(340u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(339u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteString("ProductUri", ProductUri);
            encoder.WriteString("ManufacturerName", ManufacturerName);
            encoder.WriteString("ProductName", ProductName);
            encoder.WriteString("SoftwareVersion", SoftwareVersion);
            encoder.WriteString("BuildNumber", BuildNumber);
            encoder.WriteDateTime("BuildDate", BuildDate);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ProductUri = decoder.ReadString("ProductUri");
            ManufacturerName = decoder.ReadString("ManufacturerName");
            ProductName = decoder.ReadString("ProductName");
            SoftwareVersion = decoder.ReadString("SoftwareVersion");
            BuildNumber = decoder.ReadString("BuildNumber");
            BuildDate = decoder.ReadDateTime("BuildDate");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as BuildInfo;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ProductUri, v.ProductUri)
                && ServicesCodec.Eq(ManufacturerName, v.ManufacturerName)
                && ServicesCodec.Eq(ProductName, v.ProductName)
                && ServicesCodec.Eq(SoftwareVersion, v.SoftwareVersion)
                && ServicesCodec.Eq(BuildNumber, v.BuildNumber)
                && ServicesCodec.Eq(BuildDate, v.BuildDate);
        }
        public virtual object Clone()
        {
            var c = (BuildInfo)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region UserManagementDataType Class
    public partial class UserManagementDataType : IEncodeable, ICloneable
    {
        public string UserName { get; set; }
        public UserConfigurationMask UserConfiguration { get; set; }
        public string Description { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(24281u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(24292u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(24291u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteString("UserName", UserName);
            encoder.WriteEnumerated("UserConfiguration", UserConfiguration);
            encoder.WriteString("Description", Description);
        }
        public virtual void Decode(IDecoder decoder)
        {
            UserName = decoder.ReadString("UserName");
            UserConfiguration = (UserConfigurationMask)decoder.ReadEnumerated("UserConfiguration", typeof(UserConfigurationMask));
            Description = decoder.ReadString("Description");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as UserManagementDataType;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(UserName, v.UserName)
                && ServicesCodec.Eq(UserConfiguration, v.UserConfiguration)
                && ServicesCodec.Eq(Description, v.Description);
        }
        public virtual object Clone()
        {
            var c = (UserManagementDataType)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region SignatureData Class
    public partial class SignatureData : IEncodeable, ICloneable
    {
        public string Algorithm { get; set; }
        public byte[] Signature { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(456u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(458u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(457u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteString("Algorithm", Algorithm);
            encoder.WriteByteString("Signature", Signature);
        }
        public virtual void Decode(IDecoder decoder)
        {
            Algorithm = decoder.ReadString("Algorithm");
            Signature = decoder.ReadByteString("Signature");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as SignatureData;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Algorithm, v.Algorithm)
                && ServicesCodec.Eq(Signature, v.Signature);
        }
        public virtual object Clone()
        {
            var c = (SignatureData)MemberwiseClone();
            c.Signature = (byte[])ServicesCodec.Copy(Signature);
            return c;
        }
    }
    #endregion

    #region SignedSoftwareCertificate Class
    public partial class SignedSoftwareCertificate : IEncodeable, ICloneable
    {
        public byte[] CertificateData { get; set; }
        public byte[] Signature { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(344u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(346u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(345u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteByteString("CertificateData", CertificateData);
            encoder.WriteByteString("Signature", Signature);
        }
        public virtual void Decode(IDecoder decoder)
        {
            CertificateData = decoder.ReadByteString("CertificateData");
            Signature = decoder.ReadByteString("Signature");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as SignedSoftwareCertificate;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(CertificateData, v.CertificateData)
                && ServicesCodec.Eq(Signature, v.Signature);
        }
        public virtual object Clone()
        {
            var c = (SignedSoftwareCertificate)MemberwiseClone();
            c.CertificateData = (byte[])ServicesCodec.Copy(CertificateData);
            c.Signature = (byte[])ServicesCodec.Copy(Signature);
            return c;
        }
    }
    #endregion

    #region MonitoringParameters Class
    public partial class MonitoringParameters : IEncodeable, ICloneable
    {
        public uint ClientHandle { get; set; }
        public double SamplingInterval { get; set; }
        public ExtensionObject Filter { get; set; }
        public uint QueueSize { get; set; }
        public bool DiscardOldest { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(740u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(742u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(741u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("ClientHandle", ClientHandle);
            encoder.WriteDouble("SamplingInterval", SamplingInterval);
            encoder.WriteExtensionObject("Filter", Filter);
            encoder.WriteUInt32("QueueSize", QueueSize);
            encoder.WriteBoolean("DiscardOldest", DiscardOldest);
        }
        public virtual void Decode(IDecoder decoder)
        {
            ClientHandle = decoder.ReadUInt32("ClientHandle");
            SamplingInterval = decoder.ReadDouble("SamplingInterval");
            Filter = decoder.ReadExtensionObject("Filter");
            QueueSize = decoder.ReadUInt32("QueueSize");
            DiscardOldest = decoder.ReadBoolean("DiscardOldest");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as MonitoringParameters;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ClientHandle, v.ClientHandle)
                && ServicesCodec.Eq(SamplingInterval, v.SamplingInterval)
                && ServicesCodec.Eq(Filter, v.Filter)
                && ServicesCodec.Eq(QueueSize, v.QueueSize)
                && ServicesCodec.Eq(DiscardOldest, v.DiscardOldest);
        }
        public virtual object Clone()
        {
            var c = (MonitoringParameters)MemberwiseClone();
            c.Filter = (ExtensionObject)ServicesCodec.Copy(Filter);
            return c;
        }
    }
    #endregion

    #region MonitoredItemCreateRequest Class
    public partial class MonitoredItemCreateRequest : IEncodeable, ICloneable
    {
        public ReadValueId ItemToMonitor { get; set; } = new ReadValueId();
        public MonitoringMode MonitoringMode { get; set; }
        public MonitoringParameters RequestedParameters { get; set; } = new MonitoringParameters();
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(743u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(745u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(744u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteEncodeable("ItemToMonitor", ItemToMonitor, typeof(ReadValueId));
            encoder.WriteEnumerated("MonitoringMode", MonitoringMode);
            encoder.WriteEncodeable("RequestedParameters", RequestedParameters, typeof(MonitoringParameters));
        }
        public virtual void Decode(IDecoder decoder)
        {
            ItemToMonitor = (ReadValueId)decoder.ReadEncodeable("ItemToMonitor", typeof(ReadValueId));
            MonitoringMode = (MonitoringMode)decoder.ReadEnumerated("MonitoringMode", typeof(MonitoringMode));
            RequestedParameters = (MonitoringParameters)decoder.ReadEncodeable("RequestedParameters", typeof(MonitoringParameters));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as MonitoredItemCreateRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(ItemToMonitor, v.ItemToMonitor)
                && ServicesCodec.Eq(MonitoringMode, v.MonitoringMode)
                && ServicesCodec.Eq(RequestedParameters, v.RequestedParameters);
        }
        public virtual object Clone()
        {
            var c = (MonitoredItemCreateRequest)MemberwiseClone();
            c.ItemToMonitor = (ReadValueId)ServicesCodec.Copy(ItemToMonitor);
            c.RequestedParameters = (MonitoringParameters)ServicesCodec.Copy(RequestedParameters);
            return c;
        }
    }
    #endregion

    #region MonitoredItemCreateResult Class
    public partial class MonitoredItemCreateResult : IEncodeable, ICloneable
    {
        public StatusCode StatusCode { get; set; }
        public uint MonitoredItemId { get; set; }
        public double RevisedSamplingInterval { get; set; }
        public uint RevisedQueueSize { get; set; }
        public ExtensionObject FilterResult { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(746u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(748u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(747u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteUInt32("MonitoredItemId", MonitoredItemId);
            encoder.WriteDouble("RevisedSamplingInterval", RevisedSamplingInterval);
            encoder.WriteUInt32("RevisedQueueSize", RevisedQueueSize);
            encoder.WriteExtensionObject("FilterResult", FilterResult);
        }
        public virtual void Decode(IDecoder decoder)
        {
            StatusCode = decoder.ReadStatusCode("StatusCode");
            MonitoredItemId = decoder.ReadUInt32("MonitoredItemId");
            RevisedSamplingInterval = decoder.ReadDouble("RevisedSamplingInterval");
            RevisedQueueSize = decoder.ReadUInt32("RevisedQueueSize");
            FilterResult = decoder.ReadExtensionObject("FilterResult");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as MonitoredItemCreateResult;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StatusCode, v.StatusCode)
                && ServicesCodec.Eq(MonitoredItemId, v.MonitoredItemId)
                && ServicesCodec.Eq(RevisedSamplingInterval, v.RevisedSamplingInterval)
                && ServicesCodec.Eq(RevisedQueueSize, v.RevisedQueueSize)
                && ServicesCodec.Eq(FilterResult, v.FilterResult);
        }
        public virtual object Clone()
        {
            var c = (MonitoredItemCreateResult)MemberwiseClone();
            c.FilterResult = (ExtensionObject)ServicesCodec.Copy(FilterResult);
            return c;
        }
    }
    #endregion

    #region MonitoredItemModifyRequest Class
    public partial class MonitoredItemModifyRequest : IEncodeable, ICloneable
    {
        public uint MonitoredItemId { get; set; }
        public MonitoringParameters RequestedParameters { get; set; } = new MonitoringParameters();
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(755u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(757u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(756u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("MonitoredItemId", MonitoredItemId);
            encoder.WriteEncodeable("RequestedParameters", RequestedParameters, typeof(MonitoringParameters));
        }
        public virtual void Decode(IDecoder decoder)
        {
            MonitoredItemId = decoder.ReadUInt32("MonitoredItemId");
            RequestedParameters = (MonitoringParameters)decoder.ReadEncodeable("RequestedParameters", typeof(MonitoringParameters));
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as MonitoredItemModifyRequest;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(MonitoredItemId, v.MonitoredItemId)
                && ServicesCodec.Eq(RequestedParameters, v.RequestedParameters);
        }
        public virtual object Clone()
        {
            var c = (MonitoredItemModifyRequest)MemberwiseClone();
            c.RequestedParameters = (MonitoringParameters)ServicesCodec.Copy(RequestedParameters);
            return c;
        }
    }
    #endregion

    #region MonitoredItemModifyResult Class
    public partial class MonitoredItemModifyResult : IEncodeable, ICloneable
    {
        public StatusCode StatusCode { get; set; }
        public double RevisedSamplingInterval { get; set; }
        public uint RevisedQueueSize { get; set; }
        public ExtensionObject FilterResult { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(758u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(760u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(759u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteDouble("RevisedSamplingInterval", RevisedSamplingInterval);
            encoder.WriteUInt32("RevisedQueueSize", RevisedQueueSize);
            encoder.WriteExtensionObject("FilterResult", FilterResult);
        }
        public virtual void Decode(IDecoder decoder)
        {
            StatusCode = decoder.ReadStatusCode("StatusCode");
            RevisedSamplingInterval = decoder.ReadDouble("RevisedSamplingInterval");
            RevisedQueueSize = decoder.ReadUInt32("RevisedQueueSize");
            FilterResult = decoder.ReadExtensionObject("FilterResult");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as MonitoredItemModifyResult;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(StatusCode, v.StatusCode)
                && ServicesCodec.Eq(RevisedSamplingInterval, v.RevisedSamplingInterval)
                && ServicesCodec.Eq(RevisedQueueSize, v.RevisedQueueSize)
                && ServicesCodec.Eq(FilterResult, v.FilterResult);
        }
        public virtual object Clone()
        {
            var c = (MonitoredItemModifyResult)MemberwiseClone();
            c.FilterResult = (ExtensionObject)ServicesCodec.Copy(FilterResult);
            return c;
        }
    }
    #endregion

    #region SubscriptionAcknowledgement Class
    public partial class SubscriptionAcknowledgement : IEncodeable, ICloneable
    {
        public uint SubscriptionId { get; set; }
        public uint SequenceNumber { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(821u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(823u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(822u);
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("SubscriptionId", SubscriptionId);
            encoder.WriteUInt32("SequenceNumber", SequenceNumber);
        }
        public virtual void Decode(IDecoder decoder)
        {
            SubscriptionId = decoder.ReadUInt32("SubscriptionId");
            SequenceNumber = decoder.ReadUInt32("SequenceNumber");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as SubscriptionAcknowledgement;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(SubscriptionId, v.SubscriptionId)
                && ServicesCodec.Eq(SequenceNumber, v.SequenceNumber);
        }
        public virtual object Clone()
        {
            var c = (SubscriptionAcknowledgement)MemberwiseClone();
            return c;
        }
    }
    #endregion

    #region MonitoringFilterResult Class
    public partial class MonitoringFilterResult : IEncodeable, ICloneable
    {
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(731u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(733u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(732u);
        public virtual void Encode(IEncoder encoder)
        {
        }
        public virtual void Decode(IDecoder decoder)
        {
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as MonitoringFilterResult;
            return ReferenceEquals(this, v) || v != null;
        }
        public virtual object Clone()
        {
            var c = (MonitoringFilterResult)MemberwiseClone();
            return c;
        }
    }
    #endregion
}
