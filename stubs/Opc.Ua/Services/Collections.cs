// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;

namespace Opc.Ua
{
    public partial class AddNodesItemCollection : List<AddNodesItem>, ICloneable
    {
        public AddNodesItemCollection() { }
        public AddNodesItemCollection(int capacity) : base(capacity) { }
        public AddNodesItemCollection(IEnumerable<AddNodesItem> collection) : base(collection) { }
        public static implicit operator AddNodesItemCollection(AddNodesItem[] values) => values == null ? new AddNodesItemCollection() : new AddNodesItemCollection(values);
        public static explicit operator AddNodesItem[](AddNodesItemCollection values) => values?.ToArray();
        /// <summary>
        /// Unlike the OPC UA .NET stack, where the generated Clone is virtual and builds a new
        /// collection by cloning each element one by one, this stub's Clone is not virtual, so a
        /// subclass cannot override it, and it returns whatever ServicesCodec.Copy gives for the
        /// whole collection. The same holds for every Clone in this file.
        /// </summary>
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class AddNodesResultCollection : List<AddNodesResult>, ICloneable
    {
        public AddNodesResultCollection() { }
        public AddNodesResultCollection(int capacity) : base(capacity) { }
        public AddNodesResultCollection(IEnumerable<AddNodesResult> collection) : base(collection) { }
        public static implicit operator AddNodesResultCollection(AddNodesResult[] values) => values == null ? new AddNodesResultCollection() : new AddNodesResultCollection(values);
        public static explicit operator AddNodesResult[](AddNodesResultCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class AddReferencesItemCollection : List<AddReferencesItem>, ICloneable
    {
        public AddReferencesItemCollection() { }
        public AddReferencesItemCollection(int capacity) : base(capacity) { }
        public AddReferencesItemCollection(IEnumerable<AddReferencesItem> collection) : base(collection) { }
        public static implicit operator AddReferencesItemCollection(AddReferencesItem[] values) => values == null ? new AddReferencesItemCollection() : new AddReferencesItemCollection(values);
        public static explicit operator AddReferencesItem[](AddReferencesItemCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class ApplicationDescriptionCollection : List<ApplicationDescription>, ICloneable
    {
        public ApplicationDescriptionCollection() { }
        public ApplicationDescriptionCollection(int capacity) : base(capacity) { }
        public ApplicationDescriptionCollection(IEnumerable<ApplicationDescription> collection) : base(collection) { }
        public static implicit operator ApplicationDescriptionCollection(ApplicationDescription[] values) => values == null ? new ApplicationDescriptionCollection() : new ApplicationDescriptionCollection(values);
        public static explicit operator ApplicationDescription[](ApplicationDescriptionCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class ArgumentCollection : List<Argument>, ICloneable
    {
        public ArgumentCollection() { }
        public ArgumentCollection(int capacity) : base(capacity) { }
        public ArgumentCollection(IEnumerable<Argument> collection) : base(collection) { }
        public static implicit operator ArgumentCollection(Argument[] values) => values == null ? new ArgumentCollection() : new ArgumentCollection(values);
        public static explicit operator Argument[](ArgumentCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class BrowseDescriptionCollection : List<BrowseDescription>, ICloneable
    {
        public BrowseDescriptionCollection() { }
        public BrowseDescriptionCollection(int capacity) : base(capacity) { }
        public BrowseDescriptionCollection(IEnumerable<BrowseDescription> collection) : base(collection) { }
        public static implicit operator BrowseDescriptionCollection(BrowseDescription[] values) => values == null ? new BrowseDescriptionCollection() : new BrowseDescriptionCollection(values);
        public static explicit operator BrowseDescription[](BrowseDescriptionCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class BrowsePathCollection : List<BrowsePath>, ICloneable
    {
        public BrowsePathCollection() { }
        public BrowsePathCollection(int capacity) : base(capacity) { }
        public BrowsePathCollection(IEnumerable<BrowsePath> collection) : base(collection) { }
        public static implicit operator BrowsePathCollection(BrowsePath[] values) => values == null ? new BrowsePathCollection() : new BrowsePathCollection(values);
        public static explicit operator BrowsePath[](BrowsePathCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class BrowsePathResultCollection : List<BrowsePathResult>, ICloneable
    {
        public BrowsePathResultCollection() { }
        public BrowsePathResultCollection(int capacity) : base(capacity) { }
        public BrowsePathResultCollection(IEnumerable<BrowsePathResult> collection) : base(collection) { }
        public static implicit operator BrowsePathResultCollection(BrowsePathResult[] values) => values == null ? new BrowsePathResultCollection() : new BrowsePathResultCollection(values);
        public static explicit operator BrowsePathResult[](BrowsePathResultCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class BrowsePathTargetCollection : List<BrowsePathTarget>, ICloneable
    {
        public BrowsePathTargetCollection() { }
        public BrowsePathTargetCollection(int capacity) : base(capacity) { }
        public BrowsePathTargetCollection(IEnumerable<BrowsePathTarget> collection) : base(collection) { }
        public static implicit operator BrowsePathTargetCollection(BrowsePathTarget[] values) => values == null ? new BrowsePathTargetCollection() : new BrowsePathTargetCollection(values);
        public static explicit operator BrowsePathTarget[](BrowsePathTargetCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class BrowseResultCollection : List<BrowseResult>, ICloneable
    {
        public BrowseResultCollection() { }
        public BrowseResultCollection(int capacity) : base(capacity) { }
        public BrowseResultCollection(IEnumerable<BrowseResult> collection) : base(collection) { }
        public static implicit operator BrowseResultCollection(BrowseResult[] values) => values == null ? new BrowseResultCollection() : new BrowseResultCollection(values);
        public static explicit operator BrowseResult[](BrowseResultCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class CallMethodRequestCollection : List<CallMethodRequest>, ICloneable
    {
        public CallMethodRequestCollection() { }
        public CallMethodRequestCollection(int capacity) : base(capacity) { }
        public CallMethodRequestCollection(IEnumerable<CallMethodRequest> collection) : base(collection) { }
        public static implicit operator CallMethodRequestCollection(CallMethodRequest[] values) => values == null ? new CallMethodRequestCollection() : new CallMethodRequestCollection(values);
        public static explicit operator CallMethodRequest[](CallMethodRequestCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class CallMethodResultCollection : List<CallMethodResult>, ICloneable
    {
        public CallMethodResultCollection() { }
        public CallMethodResultCollection(int capacity) : base(capacity) { }
        public CallMethodResultCollection(IEnumerable<CallMethodResult> collection) : base(collection) { }
        public static implicit operator CallMethodResultCollection(CallMethodResult[] values) => values == null ? new CallMethodResultCollection() : new CallMethodResultCollection(values);
        public static explicit operator CallMethodResult[](CallMethodResultCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class ContentFilterElementCollection : List<ContentFilterElement>, ICloneable
    {
        public ContentFilterElementCollection() { }
        public ContentFilterElementCollection(int capacity) : base(capacity) { }
        public ContentFilterElementCollection(IEnumerable<ContentFilterElement> collection) : base(collection) { }
        public static implicit operator ContentFilterElementCollection(ContentFilterElement[] values) => values == null ? new ContentFilterElementCollection() : new ContentFilterElementCollection(values);
        public static explicit operator ContentFilterElement[](ContentFilterElementCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class DeleteNodesItemCollection : List<DeleteNodesItem>, ICloneable
    {
        public DeleteNodesItemCollection() { }
        public DeleteNodesItemCollection(int capacity) : base(capacity) { }
        public DeleteNodesItemCollection(IEnumerable<DeleteNodesItem> collection) : base(collection) { }
        public static implicit operator DeleteNodesItemCollection(DeleteNodesItem[] values) => values == null ? new DeleteNodesItemCollection() : new DeleteNodesItemCollection(values);
        public static explicit operator DeleteNodesItem[](DeleteNodesItemCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class DeleteReferencesItemCollection : List<DeleteReferencesItem>, ICloneable
    {
        public DeleteReferencesItemCollection() { }
        public DeleteReferencesItemCollection(int capacity) : base(capacity) { }
        public DeleteReferencesItemCollection(IEnumerable<DeleteReferencesItem> collection) : base(collection) { }
        public static implicit operator DeleteReferencesItemCollection(DeleteReferencesItem[] values) => values == null ? new DeleteReferencesItemCollection() : new DeleteReferencesItemCollection(values);
        public static explicit operator DeleteReferencesItem[](DeleteReferencesItemCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class EnumFieldCollection : List<EnumField>, ICloneable
    {
        public EnumFieldCollection() { }
        public EnumFieldCollection(int capacity) : base(capacity) { }
        public EnumFieldCollection(IEnumerable<EnumField> collection) : base(collection) { }
        public static implicit operator EnumFieldCollection(EnumField[] values) => values == null ? new EnumFieldCollection() : new EnumFieldCollection(values);
        public static explicit operator EnumField[](EnumFieldCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class EventFieldListCollection : List<EventFieldList>, ICloneable
    {
        public EventFieldListCollection() { }
        public EventFieldListCollection(int capacity) : base(capacity) { }
        public EventFieldListCollection(IEnumerable<EventFieldList> collection) : base(collection) { }
        public static implicit operator EventFieldListCollection(EventFieldList[] values) => values == null ? new EventFieldListCollection() : new EventFieldListCollection(values);
        public static explicit operator EventFieldList[](EventFieldListCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class HistoryEventFieldListCollection : List<HistoryEventFieldList>, ICloneable
    {
        public HistoryEventFieldListCollection() { }
        public HistoryEventFieldListCollection(int capacity) : base(capacity) { }
        public HistoryEventFieldListCollection(IEnumerable<HistoryEventFieldList> collection) : base(collection) { }
        public static implicit operator HistoryEventFieldListCollection(HistoryEventFieldList[] values) => values == null ? new HistoryEventFieldListCollection() : new HistoryEventFieldListCollection(values);
        public static explicit operator HistoryEventFieldList[](HistoryEventFieldListCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class HistoryReadResultCollection : List<HistoryReadResult>, ICloneable
    {
        public HistoryReadResultCollection() { }
        public HistoryReadResultCollection(int capacity) : base(capacity) { }
        public HistoryReadResultCollection(IEnumerable<HistoryReadResult> collection) : base(collection) { }
        public static implicit operator HistoryReadResultCollection(HistoryReadResult[] values) => values == null ? new HistoryReadResultCollection() : new HistoryReadResultCollection(values);
        public static explicit operator HistoryReadResult[](HistoryReadResultCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class HistoryReadValueIdCollection : List<HistoryReadValueId>, ICloneable
    {
        public HistoryReadValueIdCollection() { }
        public HistoryReadValueIdCollection(int capacity) : base(capacity) { }
        public HistoryReadValueIdCollection(IEnumerable<HistoryReadValueId> collection) : base(collection) { }
        public static implicit operator HistoryReadValueIdCollection(HistoryReadValueId[] values) => values == null ? new HistoryReadValueIdCollection() : new HistoryReadValueIdCollection(values);
        public static explicit operator HistoryReadValueId[](HistoryReadValueIdCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class HistoryUpdateResultCollection : List<HistoryUpdateResult>, ICloneable
    {
        public HistoryUpdateResultCollection() { }
        public HistoryUpdateResultCollection(int capacity) : base(capacity) { }
        public HistoryUpdateResultCollection(IEnumerable<HistoryUpdateResult> collection) : base(collection) { }
        public static implicit operator HistoryUpdateResultCollection(HistoryUpdateResult[] values) => values == null ? new HistoryUpdateResultCollection() : new HistoryUpdateResultCollection(values);
        public static explicit operator HistoryUpdateResult[](HistoryUpdateResultCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class ModificationInfoCollection : List<ModificationInfo>, ICloneable
    {
        public ModificationInfoCollection() { }
        public ModificationInfoCollection(int capacity) : base(capacity) { }
        public ModificationInfoCollection(IEnumerable<ModificationInfo> collection) : base(collection) { }
        public static implicit operator ModificationInfoCollection(ModificationInfo[] values) => values == null ? new ModificationInfoCollection() : new ModificationInfoCollection(values);
        public static explicit operator ModificationInfo[](ModificationInfoCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class MonitoredItemCreateRequestCollection : List<MonitoredItemCreateRequest>, ICloneable
    {
        public MonitoredItemCreateRequestCollection() { }
        public MonitoredItemCreateRequestCollection(int capacity) : base(capacity) { }
        public MonitoredItemCreateRequestCollection(IEnumerable<MonitoredItemCreateRequest> collection) : base(collection) { }
        public static implicit operator MonitoredItemCreateRequestCollection(MonitoredItemCreateRequest[] values) => values == null ? new MonitoredItemCreateRequestCollection() : new MonitoredItemCreateRequestCollection(values);
        public static explicit operator MonitoredItemCreateRequest[](MonitoredItemCreateRequestCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class MonitoredItemCreateResultCollection : List<MonitoredItemCreateResult>, ICloneable
    {
        public MonitoredItemCreateResultCollection() { }
        public MonitoredItemCreateResultCollection(int capacity) : base(capacity) { }
        public MonitoredItemCreateResultCollection(IEnumerable<MonitoredItemCreateResult> collection) : base(collection) { }
        public static implicit operator MonitoredItemCreateResultCollection(MonitoredItemCreateResult[] values) => values == null ? new MonitoredItemCreateResultCollection() : new MonitoredItemCreateResultCollection(values);
        public static explicit operator MonitoredItemCreateResult[](MonitoredItemCreateResultCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class MonitoredItemModifyRequestCollection : List<MonitoredItemModifyRequest>, ICloneable
    {
        public MonitoredItemModifyRequestCollection() { }
        public MonitoredItemModifyRequestCollection(int capacity) : base(capacity) { }
        public MonitoredItemModifyRequestCollection(IEnumerable<MonitoredItemModifyRequest> collection) : base(collection) { }
        public static implicit operator MonitoredItemModifyRequestCollection(MonitoredItemModifyRequest[] values) => values == null ? new MonitoredItemModifyRequestCollection() : new MonitoredItemModifyRequestCollection(values);
        public static explicit operator MonitoredItemModifyRequest[](MonitoredItemModifyRequestCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class MonitoredItemModifyResultCollection : List<MonitoredItemModifyResult>, ICloneable
    {
        public MonitoredItemModifyResultCollection() { }
        public MonitoredItemModifyResultCollection(int capacity) : base(capacity) { }
        public MonitoredItemModifyResultCollection(IEnumerable<MonitoredItemModifyResult> collection) : base(collection) { }
        public static implicit operator MonitoredItemModifyResultCollection(MonitoredItemModifyResult[] values) => values == null ? new MonitoredItemModifyResultCollection() : new MonitoredItemModifyResultCollection(values);
        public static explicit operator MonitoredItemModifyResult[](MonitoredItemModifyResultCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class MonitoredItemNotificationCollection : List<MonitoredItemNotification>, ICloneable
    {
        public MonitoredItemNotificationCollection() { }
        public MonitoredItemNotificationCollection(int capacity) : base(capacity) { }
        public MonitoredItemNotificationCollection(IEnumerable<MonitoredItemNotification> collection) : base(collection) { }
        public static implicit operator MonitoredItemNotificationCollection(MonitoredItemNotification[] values) => values == null ? new MonitoredItemNotificationCollection() : new MonitoredItemNotificationCollection(values);
        public static explicit operator MonitoredItemNotification[](MonitoredItemNotificationCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class ReadValueIdCollection : List<ReadValueId>, ICloneable
    {
        public ReadValueIdCollection() { }
        public ReadValueIdCollection(int capacity) : base(capacity) { }
        public ReadValueIdCollection(IEnumerable<ReadValueId> collection) : base(collection) { }
        public static implicit operator ReadValueIdCollection(ReadValueId[] values) => values == null ? new ReadValueIdCollection() : new ReadValueIdCollection(values);
        public static explicit operator ReadValueId[](ReadValueIdCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class ReferenceDescriptionCollection : List<ReferenceDescription>, ICloneable
    {
        public ReferenceDescriptionCollection() { }
        public ReferenceDescriptionCollection(int capacity) : base(capacity) { }
        public ReferenceDescriptionCollection(IEnumerable<ReferenceDescription> collection) : base(collection) { }
        public static implicit operator ReferenceDescriptionCollection(ReferenceDescription[] values) => values == null ? new ReferenceDescriptionCollection() : new ReferenceDescriptionCollection(values);
        public static explicit operator ReferenceDescription[](ReferenceDescriptionCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class RelativePathElementCollection : List<RelativePathElement>, ICloneable
    {
        public RelativePathElementCollection() { }
        public RelativePathElementCollection(int capacity) : base(capacity) { }
        public RelativePathElementCollection(IEnumerable<RelativePathElement> collection) : base(collection) { }
        public static implicit operator RelativePathElementCollection(RelativePathElement[] values) => values == null ? new RelativePathElementCollection() : new RelativePathElementCollection(values);
        public static explicit operator RelativePathElement[](RelativePathElementCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class SignedSoftwareCertificateCollection : List<SignedSoftwareCertificate>, ICloneable
    {
        public SignedSoftwareCertificateCollection() { }
        public SignedSoftwareCertificateCollection(int capacity) : base(capacity) { }
        public SignedSoftwareCertificateCollection(IEnumerable<SignedSoftwareCertificate> collection) : base(collection) { }
        public static implicit operator SignedSoftwareCertificateCollection(SignedSoftwareCertificate[] values) => values == null ? new SignedSoftwareCertificateCollection() : new SignedSoftwareCertificateCollection(values);
        public static explicit operator SignedSoftwareCertificate[](SignedSoftwareCertificateCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class SimpleAttributeOperandCollection : List<SimpleAttributeOperand>, ICloneable
    {
        public SimpleAttributeOperandCollection() { }
        public SimpleAttributeOperandCollection(int capacity) : base(capacity) { }
        public SimpleAttributeOperandCollection(IEnumerable<SimpleAttributeOperand> collection) : base(collection) { }
        public static implicit operator SimpleAttributeOperandCollection(SimpleAttributeOperand[] values) => values == null ? new SimpleAttributeOperandCollection() : new SimpleAttributeOperandCollection(values);
        public static explicit operator SimpleAttributeOperand[](SimpleAttributeOperandCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class SubscriptionAcknowledgementCollection : List<SubscriptionAcknowledgement>, ICloneable
    {
        public SubscriptionAcknowledgementCollection() { }
        public SubscriptionAcknowledgementCollection(int capacity) : base(capacity) { }
        public SubscriptionAcknowledgementCollection(IEnumerable<SubscriptionAcknowledgement> collection) : base(collection) { }
        public static implicit operator SubscriptionAcknowledgementCollection(SubscriptionAcknowledgement[] values) => values == null ? new SubscriptionAcknowledgementCollection() : new SubscriptionAcknowledgementCollection(values);
        public static explicit operator SubscriptionAcknowledgement[](SubscriptionAcknowledgementCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }

    public partial class WriteValueCollection : List<WriteValue>, ICloneable
    {
        public WriteValueCollection() { }
        public WriteValueCollection(int capacity) : base(capacity) { }
        public WriteValueCollection(IEnumerable<WriteValue> collection) : base(collection) { }
        public static implicit operator WriteValueCollection(WriteValue[] values) => values == null ? new WriteValueCollection() : new WriteValueCollection(values);
        public static explicit operator WriteValue[](WriteValueCollection values) => values?.ToArray();
        public object Clone() => ServicesCodec.Copy(this);
    }
}
