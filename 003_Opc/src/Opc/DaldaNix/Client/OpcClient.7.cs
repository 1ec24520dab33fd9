/*
 * Builds monitoring requests and history-creation requests for an OPC UA client, then hands each
 * one to a shared worker method. Each SubscribeDataChange overload packs its arguments into an
 * OpcSubscribeDataChange, and each SubscribeEvent overload packs them into an OpcSubscribeEvent.
 * Both kinds go to SubscribeNode, and its OpcSubscription is returned unchanged. The overloads
 * differ only in how the node is named (byte[], Guid, int, uint, string or OpcNodeId) and in which
 * optional parts are supplied: namespace index, attribute, and either a filter or a trigger. The
 * CreateNodeHistory overloads wrap one value or many into an OpcCreateNodeHistory and route it to
 * the request-based CreateNodeHistory, so any change in behaviour belongs in those target methods
 * rather than here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client {
    /// <summary>
    /// Provides a client allowing applications to communicate using the OPC UA protocol.
    /// </summary>
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver,
        IOpcAddNodesService, IOpcAddReferencesService, IOpcBrowseService, IOpcBrowseNextService, IOpcCallMethodsService,
        IOpcDeleteNodesService, IOpcDeleteReferencesService, IOpcReadNodesService, IOpcReadNodesHistoryService,
        IOpcRegisterNodesService, IOpcTranslatePathsService, IOpcUnregisterNodesService, IOpcUpdateNodesHistoryService,
        IOpcWriteNodesService {
        /// <summary>
        /// Subscribes with a raw byte-array identifier plus an explicit namespace index and
        /// attribute, with no filter or trigger. The arguments go into the OpcSubscribeDataChange
        /// constructor in the same order they arrive, so any defaults for the missing filter are
        /// decided there. The returned OpcSubscription is exactly what SubscribeNode returns, with
        /// no extra checks, wrapping or error handling in this method.
        /// </summary>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// Same shape as the byte-array overload, keyed by a Guid instead. Guid is a value type, so
        /// callers cannot pass null for the identifier here, unlike with the byte[] and string
        /// forms.
        /// </summary>
        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// The int and uint overloads sit side by side, so an unsuffixed literal picks this one.
        /// For example, SubscribeDataChange(1001, 2, attribute, handler) binds here with nodeId
        /// 1001 and namespaceIndex 2, while 1001u would bind to the uint overload that follows.
        /// </summary>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// Unsigned twin of the int overload above. It is reached only when the argument is typed
        /// uint or carries the u suffix, and it forwards the value unchanged to the matching
        /// OpcSubscribeDataChange constructor.
        /// </summary>
        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// String form of the namespace-and-attribute group. A bare null literal for nodeId does
        /// not compile against this group without a cast, because both the byte[] and string
        /// overloads accept null and neither is more specific than the other.
        /// </summary>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// From here on, overloads take either an OpcDataChangeFilter or an OpcDataChangeTrigger,
        /// never both. Each pair differs only in that one argument, which goes straight to the
        /// OpcSubscribeDataChange constructor beside the identifier. When no namespace index or
        /// attribute is given, those parts of the request are left entirely to that constructor.
        /// </summary>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        /// <summary>
        /// Trigger variant of the overload above: the caller supplies only the trigger, and this
        /// method builds no filter object of its own.
        /// </summary>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// Guid-keyed filter form. The filter object is passed by reference into the request as-is,
        /// so a caller that changes it afterwards may affect the request, depending on what the
        /// constructor does with it.
        /// </summary>
        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// Integer-keyed filter and trigger pair. The same int-versus-uint rule applies: an
        /// unsuffixed literal such as 42 lands here, and 42u lands in the uint pair below.
        /// </summary>
        public OpcSubscription SubscribeDataChange(int nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        public OpcSubscription SubscribeDataChange(int nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        public OpcSubscription SubscribeDataChange(uint nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        public OpcSubscription SubscribeDataChange(uint nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// String-keyed filter and trigger pair. These close the group that has neither a namespace
        /// index nor an attribute.
        /// </summary>
        public OpcSubscription SubscribeDataChange(string nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        public OpcSubscription SubscribeDataChange(string nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// This group adds the namespace index after the identifier. For example, ("Speed", 2,
        /// trigger, handler) reaches the string-and-trigger overload below with index 2, and all
        /// four values are forwarded in that order. The index is handed over as an int, so any
        /// range check happens in the constructor, not here.
        /// </summary>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        /// <summary>
        /// Integer identifier with a namespace index. Both numeric arguments are int, so the first
        /// positional value is always the identifier and the second the index. Swapping them still
        /// compiles, but it addresses a different node.
        /// </summary>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        /// <summary>
        /// String identifier with a namespace index and filter. The trigger twin follows, and every
        /// overload in this group forwards to the four-argument OpcSubscribeDataChange constructor.
        /// </summary>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, trigger, received));
        }

        /// <summary>
        /// This group replaces the namespace index with an OpcAttribute and keeps the
        /// filter-or-trigger choice. The attribute sits between the identifier and the filter or
        /// trigger, both in the signature and in the constructor call.
        /// </summary>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(byte[] nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// Integer identifier with attribute and filter. As elsewhere, the method adds nothing
        /// beyond building the request and returning SubscribeNode's result.
        /// </summary>
        public OpcSubscription SubscribeDataChange(int nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(int nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        public OpcSubscription SubscribeDataChange(uint nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(uint nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// String identifier with attribute and filter. Its trigger twin follows, and together they
        /// complete the attribute group.
        /// </summary>
        public OpcSubscription SubscribeDataChange(string nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(string nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// Fullest form for the raw identifier types. Identifier, namespace index, attribute, and
        /// filter (or trigger in the next overload) are all supplied and forwarded in order, so the
        /// OpcSubscribeDataChange constructor receives every part from the caller and needs no
        /// defaults.
        /// </summary>
        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        /// <summary>
        /// Integer identifier in the fullest form. The call SubscribeDataChange(1001, 2, attribute,
        /// filter, handler) resolves here with nodeId 1001 and namespaceIndex 2.
        /// </summary>
        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        /// <summary>
        /// String identifier in the fullest form. Its trigger twin follows and ends the
        /// raw-identifier data-change overloads.
        /// </summary>
        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, attribute, trigger, received));
        }

        /// <summary>
        /// The OpcNodeId overloads take no namespace index argument; the node is described entirely
        /// by the OpcNodeId object passed in. This simplest one supplies only the node and the
        /// handler.
        /// </summary>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
        }

        /// <summary>
        /// Adds an attribute to the OpcNodeId form, forwarded to the matching two-part
        /// OpcSubscribeDataChange constructor.
        /// </summary>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
        }

        /// <summary>
        /// Filter and trigger stay mutually exclusive here too: no data-change overload in this
        /// file accepts both at once.
        /// </summary>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, filter, received));
        }

        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, trigger, received));
        }

        /// <summary>
        /// OpcNodeId with attribute and filter. Its trigger twin follows, which completes the
        /// data-change overloads.
        /// </summary>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, trigger, received));
        }

        /// <summary>
        /// Event subscriptions follow the same pattern, using OpcSubscribeEvent and an
        /// OpcEventReceivedEventHandler. Their only optional refinement is an OpcEventFilter; no
        /// event overload takes a trigger. This simplest form passes just the identifier and the
        /// handler.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, received));
        }

        public OpcSubscription SubscribeEvent(Guid nodeId, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, received));
        }

        /// <summary>
        /// Integer-keyed event subscription. The int-versus-uint literal rule from the data-change
        /// overloads applies here as well.
        /// </summary>
        public OpcSubscription SubscribeEvent(int nodeId, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, received));
        }

        public OpcSubscription SubscribeEvent(uint nodeId, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, received));
        }

        /// <summary>
        /// String-keyed event subscription. A bare null for nodeId is ambiguous here too, between
        /// the byte[], string and other reference-typed identifier overloads.
        /// </summary>
        public OpcSubscription SubscribeEvent(string nodeId, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, received));
        }

        /// <summary>
        /// Event group that names an attribute. The attribute is passed between the identifier and
        /// the handler to the OpcSubscribeEvent constructor.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, received));
        }

        public OpcSubscription SubscribeEvent(Guid nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, received));
        }

        public OpcSubscription SubscribeEvent(int nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, received));
        }

        public OpcSubscription SubscribeEvent(uint nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, received));
        }

        public OpcSubscription SubscribeEvent(string nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, received));
        }

        /// <summary>
        /// Event group that names a namespace index instead of an attribute. The index is forwarded
        /// unchecked as an int.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, int namespaceIndex, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, received));
        }

        public OpcSubscription SubscribeEvent(Guid nodeId, int namespaceIndex, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, received));
        }

        public OpcSubscription SubscribeEvent(int nodeId, int namespaceIndex, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, received));
        }

        public OpcSubscription SubscribeEvent(uint nodeId, int namespaceIndex, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, received));
        }

        public OpcSubscription SubscribeEvent(string nodeId, int namespaceIndex, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, received));
        }

        /// <summary>
        /// Event group with both a namespace index and an attribute, forwarded in that order.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received));
        }

        public OpcSubscription SubscribeEvent(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received));
        }

        public OpcSubscription SubscribeEvent(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received));
        }

        public OpcSubscription SubscribeEvent(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received));
        }

        public OpcSubscription SubscribeEvent(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received));
        }

        /// <summary>
        /// Event group with a filter but no namespace index or attribute. The filter goes directly
        /// into the OpcSubscribeEvent constructor.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, filter, received));
        }

        public OpcSubscription SubscribeEvent(Guid nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, filter, received));
        }

        public OpcSubscription SubscribeEvent(int nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, filter, received));
        }

        public OpcSubscription SubscribeEvent(uint nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, filter, received));
        }

        public OpcSubscription SubscribeEvent(string nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, filter, received));
        }

        /// <summary>
        /// Event group with a namespace index and a filter.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, int namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeEvent(Guid nodeId, int namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeEvent(int nodeId, int namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeEvent(uint nodeId, int namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received));
        }

        public OpcSubscription SubscribeEvent(string nodeId, int namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received));
        }

        /// <summary>
        /// Event group with an attribute and a filter.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeEvent(Guid nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeEvent(int nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeEvent(uint nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, filter, received));
        }

        public OpcSubscription SubscribeEvent(string nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, filter, received));
        }

        /// <summary>
        /// Fullest event form: identifier, namespace index, attribute and filter are all forwarded
        /// to the five-argument OpcSubscribeEvent constructor.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeEvent(Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeEvent(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeEvent(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received));
        }

        public OpcSubscription SubscribeEvent(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received));
        }

        /// <summary>
        /// OpcNodeId event overloads carry their namespace inside the OpcNodeId. Four forms follow:
        /// plain, with an attribute, with a filter, and with both.
        /// </summary>
        public OpcSubscription SubscribeEvent(OpcNodeId nodeId, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, received));
        }

        public OpcSubscription SubscribeEvent(OpcNodeId nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, received));
        }

        public OpcSubscription SubscribeEvent(OpcNodeId nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, filter, received));
        }

        /// <summary>
        /// Last event overload. It combines attribute and filter for an OpcNodeId, and like every
        /// subscribe method here it returns SubscribeNode's OpcSubscription directly.
        /// </summary>
        public OpcSubscription SubscribeEvent(OpcNodeId nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received) {
            return SubscribeNode(new OpcSubscribeEvent(nodeId, attribute, filter, received));
        }

        /// <summary>
        /// Creates a new data value history for the specified node using the given <see cref="OpcValue"/>.
        /// </summary>
        /// <param name="nodeId">
        ///     The identifier of the <see cref="OpcNode"/> to create the history for.
        /// </param>
        /// <param name="value">
        ///     An <see cref="OpcValue"/> object representing the data value to append.
        /// </param>
        /// <returns>
        ///     The first <see cref="OpcStatus"/> containing result information about the
        ///     creation of the history.
        /// </returns>
        public OpcStatus CreateNodeHistory(OpcNodeId nodeId, OpcValue value) {
            // The single value is wrapped in a one-element array so it can travel in the same
            // request type used for sequences. The request-based overload returns a collection,
            // and FirstOrDefault takes its first status. If that collection is empty, the caller
            // gets default(OpcStatus) instead of an exception.
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, new OpcValue[1] { value })).FirstOrDefault();
        }

        /// <summary>
        /// Creates a new data value history for the specified node using the given sequence of <see cref="OpcValue"/> objects.
        /// </summary>
        /// <param name="nodeId">
        ///     The identifier of the <see cref="OpcNode"/> to create the history for.
        /// </param>
        /// <param name="values">
        ///     A sequence of <see cref="OpcValue"/> objects representing the data values to append.
        /// </param>
        /// <returns>
        ///     An <see cref="OpcStatusCollection"/> containing result information about the
        ///     creation of the history.
        /// </returns>
        public OpcStatusCollection CreateNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values) {
            // Passes the sequence unchanged into OpcCreateNodeHistory and returns the whole status
            // collection. A caller appending three values therefore gets back every status the
            // request-based overload returns, not only the first as in the single-value overloads.
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, values));
        }

        /// <summary>
        /// Creates a new data value history for the specified node using the given sequence of <see cref="OpcValue"/> objects.
        /// </summary>
        /// <param name="nodeId">
        ///     The identifier of the <see cref="OpcNode"/> to create the history for.
        /// </param>
        /// <param name="values">
        ///     An array of <see cref="OpcValue"/> objects representing the data values to append.
        /// </param>
        /// <returns>
        ///     An <see cref="OpcStatusCollection"/> containing result information about the
        ///     creation of the history.
        /// </returns>
        public OpcStatusCollection CreateNodeHistory(OpcNodeId nodeId, params OpcValue[] values) {
            // The cast to IEnumerable<OpcValue> is required. Without it, an OpcValue[] argument
            // would bind to this params overload again, because an array matches its own type
            // better than an interface, and the call would recurse until the stack overflows.
            // Calling with no values produces an empty array, which is forwarded as an empty
            // sequence.
            return CreateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        /// <summary>
        /// Creates a new data value history for the specified node using the given <see cref="OpcValue"/>.
        /// </summary>
        /// <param name="nodeId">
        ///     The identifier of the <see cref="OpcNode"/> to create the history for.
        /// </param>
        /// <param name="value">
        ///     An <see cref="OpcValue"/> object representing the data value to append.
        /// </param>
        /// <returns>
        ///     The first <see cref="OpcStatus"/> containing result information about the
        ///     creation of the history.
        /// </returns>
        public OpcStatus CreateNodeHistory(string nodeId, OpcValue value) {
            // String-identifier twin of the single-value OpcNodeId overload. The string goes
            // directly into the OpcCreateNodeHistory constructor, and the same FirstOrDefault rule
            // applies, so an empty result yields default(OpcStatus).
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, new OpcValue[1] { value })).FirstOrDefault();
        }
    }
}
