using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using System.Collections;

namespace Opc.DaldaNix.Server {
    /// <summary>
    /// Represents an endpoint to view, archive and update the value history of
    /// an Variable node.
    /// </summary>
    public class OpcNodeHistorian : IOpcNodeHistoryProvider {
        private readonly OpcNodeHistory<OpcHistoryValue> history;
        private readonly OpcModifiedNodeHistory modifiedHistory;
        private readonly OpcVariableNode node;
        private readonly OpcNodeManager owner;

        private readonly object syncRoot;
        private bool autoUpdateHistory;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistorian"/> class
        /// with the given owner and variable data node.
        /// </summary>
        /// <param name="owner">Owner of the historian.</param>
        /// <param name="node">Node to archive value history of.</param>
        /// <exception cref="ArgumentNullException">Is thrown if given owner or node is null.</exception>
        public OpcNodeHistorian(OpcNodeManager owner, OpcVariableNode node)
            : this(owner, node, -1) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistorian"/> class
        /// with the given owner, variable data node and history capacity.
        /// </summary>
        /// <param name="owner">Owner of the historian.</param>
        /// <param name="node">Node to archive value history of.</param>
        /// <param name="capacity">Capacity of the history.</param>
        /// <exception cref="ArgumentNullException">Is thrown if given owner or node is null.</exception>
        public OpcNodeHistorian(OpcNodeManager owner, OpcVariableNode node, int capacity)
            : this(owner, node, capacity, -1) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistorian"/> class
        /// with the given owner, variable data node, history capacity, and modified history capacity.
        /// </summary>
        /// <param name="owner">Owner of the historian.</param>
        /// <param name="node">Node to archive value history of.</param>
        /// <param name="capacity">Capacity of the history.</param>
        /// <param name="modifiedCapacity">Capacity of the modified history.</param>
        /// <exception cref="ArgumentNullException">Is thrown if given owner or node is null.</exception>
        public OpcNodeHistorian(OpcNodeManager owner, OpcVariableNode node, int capacity, int modifiedCapacity) {
            ArgumentValidator.Assert(owner, nameof(owner), false);
            ArgumentValidator.Assert(node, nameof(node), false);

            this.owner = owner;
            this.node = node;
            // Marks the node as history-readable and history-writable and as historizing, so
            // clients can use the history services on it.
            this.node.AccessLevel |= OpcAccessLevel.HistoryReadOrWrite;
            this.node.UserAccessLevel |= OpcAccessLevel.HistoryReadOrWrite;
            this.node.IsHistorizing = true;
            this.syncRoot = new object();

            history = new OpcNodeHistory<OpcHistoryValue>(capacity);
            // Every change to the value history, whether made by a client or by auto-archiving,
            // refreshes the archive configuration through OnNodeHistoryEvent.
            history.Added += this.OnNodeHistoryEvent;
            history.Removed += this.OnNodeHistoryEvent;
            history.Replaced += this.OnNodeHistoryEvent;

            this.modifiedHistory = new OpcModifiedNodeHistory(modifiedCapacity);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the historian archives values
        /// before node changes are applied.
        /// </summary>
        /// <value>True if the historian is automatically archiving node values; otherwise false.</value>
        public bool AutoUpdateHistory {
            get {
                lock (this.syncRoot) {
                    return this.autoUpdateHistory;
                }
            }
            set {
                lock (this.syncRoot) {
                    // The handler is attached or detached only on an actual change of the flag.
                    // This stops repeated sets from subscribing it twice and archiving each value
                    // twice.
                    if (this.autoUpdateHistory != value) {
                        this.autoUpdateHistory = value;

                        if (this.autoUpdateHistory) {
                            this.node.BeforeApplyChanges += this.OnNodeApplyChanges;
                        } else {
                            this.node.BeforeApplyChanges -= this.OnNodeApplyChanges;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current value history of the node.
        /// </summary>
        /// <value>
        /// The history of values collected automatically or updated by
        /// a history server using the
        /// <see cref="OpcNodeHistorian.CreateHistory(OpcContext, OpcHistoryModificationInfo, OpcValueCollection)"/>
        /// method.
        /// </value>
        public OpcNodeHistory<OpcHistoryValue> History => history;

        /// <summary>
        /// Gets the current value history of modified values.
        /// </summary>
        /// <value>
        /// The history of values that have been modified, deleted or inserted
        /// by a history server using the
        /// <see cref="CreateHistory(OpcContext, OpcHistoryModificationInfo, OpcValueCollection)"/>,
        /// <see cref="OpcNodeHistorian.DeleteHistory(OpcContext, OpcHistoryModificationInfo, System.Collections.Generic.IEnumerable{DateTime})"/>,
        /// <see cref="OpcNodeHistorian.DeleteHistory(OpcContext, OpcHistoryModificationInfo, OpcValueCollection)"/>,
        /// <see cref="OpcNodeHistorian.DeleteHistory(OpcContext, OpcHistoryModificationInfo, Nullable{DateTime}, Nullable{DateTime}, OpcDeleteHistoryOptions)"/>,
        /// <see cref="OpcNodeHistorian.ReplaceHistory(OpcContext, OpcHistoryModificationInfo, OpcValueCollection)"/>,
        /// and
        /// <see cref="OpcNodeHistorian.UpdateHistory(OpcContext, OpcHistoryModificationInfo, OpcValueCollection)"/>
        /// methods.
        /// </value>
        public OpcModifiedNodeHistory ModifiedHistory => this.modifiedHistory;

        /// <summary>
        /// Gets the node the historian is archiving value history for.
        /// </summary>
        /// <value>
        /// The node containing the values to be stored.
        /// </value>
        public OpcVariableNode Node => this.node;

        /// <summary>
        /// Gets the owner of the historian.
        /// </summary>
        public OpcNodeManager Owner => this.owner;

        /// <summary>
        /// Gets the object a thread can use for synchronization with
        /// the historian.
        /// </summary>
        /// <value>
        /// The object used to synchronize access to the historian.
        /// </value>
        public object SyncRoot => this.syncRoot;

        /// <summary>
        /// Inserts new values in the value history.
        /// </summary>
        /// <param name="context">Context of the operation.</param>
        /// <param name="modificationInfo">Modification information.</param>
        /// <param name="values">Values to insert in the history.</param>
        /// <returns>
        /// A collection containing the
        /// <see cref="OpcStatusCode.GoodEntryInserted"/> status for each
        /// archived value; <see cref="OpcStatusCode.BadEntryExists"/>
        /// if an entry with the value's timestamp already exists; or
        /// <see cref="OpcStatusCode.BadTypeMismatch"/> if the type of the
        /// value does not match the node's type.
        /// </returns>
        public OpcStatusCollection CreateHistory(OpcContext context, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values) {
            ArgumentValidator.Assert(modificationInfo, nameof(modificationInfo), false);
            ArgumentValidator.Assert(values, nameof(values), false);

            OpcHistoryValue archiveValue;
            OpcStatus status;
            // Results are pre-filled as Good, one per value, and each status is updated in place,
            // so result i always matches input i.
            OpcStatusCollection results = OpcStatusCollection.Create(OpcStatusCode.Good, values.Count);

            lock (syncRoot) {
                for (int i = 0; i < values.Count; i++) {
                    status = results[i];
                    archiveValue = OpcHistoryValue.Create(values[i]);

                    if (ValidateValue(archiveValue)) {
                        // An insert never overwrites an entry: a matching timestamp gives
                        // BadEntryExists, and the existing value stays as it was.
                        if (history.Contains(archiveValue.Timestamp)) {
                            status.Update(OpcStatusCode.BadEntryExists);
                        } else {
                            history.Add(archiveValue);
                            OpcModifiedHistoryValue modHistValue = archiveValue.CreateModified(modificationInfo);
                            modifiedHistory.Add(modHistValue);
                            status.Update(OpcStatusCode.GoodEntryInserted);
                        }
                    } else {
                        status.Update(OpcStatusCode.BadTypeMismatch);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Deletes value history.
        /// </summary>
        /// <param name="context">Context of the operation.</param>
        /// <param name="modificationInfo">Modification information.</param>
        /// <param name="times">Times of the entries to delete from the value history.</param>
        /// <returns>
        /// A collection containing the set the
        /// <see cref="OpcStatusCode.Good"/> status for each value
        /// deleted, or the
        /// <see cref="OpcStatusCode.BadNoEntryExists"/> status if
        /// the value could not be found.
        /// </returns>
        public OpcStatusCollection DeleteHistory(OpcContext context, OpcHistoryModificationInfo modificationInfo, IEnumerable<DateTime> times) {
            ArgumentValidator.Assert(modificationInfo, nameof(modificationInfo), false);
            ArgumentValidator.Assert(times, nameof(times), false);

            // times is enumerated twice, once by Count and once by foreach. A sequence that gives
            // different items on each pass can make index run past the result collection.
            OpcStatusCollection results = OpcStatusCollection.Create(OpcStatusCode.Good, times.Count());

            lock (syncRoot) {
                int index = 0;
                foreach (DateTime time in times) {
                    // A match keeps its pre-filled Good status. If a timestamp appears twice in
                    // times, the second occurrence gets BadNoEntryExists because the entry is
                    // already gone.
                    OpcStatus opcStatus = results[index++];
                    if (history.Contains(time)) {
                        OpcHistoryValue historyValue = history[time];
                        history.RemoveAt(time);
                        OpcModifiedHistoryValue modHistValue = historyValue.CreateModified(modificationInfo);
                        this.modifiedHistory.Add(modHistValue);
                    } else {
                        opcStatus.Update(OpcStatusCode.BadNoEntryExists);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Deletes value history.
        /// </summary>
        /// <param name="context">Context of the operation.</param>
        /// <param name="modificationInfo">Modification information.</param>
        /// <param name="values">Values to delete from the history.</param>
        /// <returns>
        /// A collection containing the set the
        /// <see cref="OpcStatusCode.Good"/> status for each value
        /// deleted, or the
        /// <see cref="OpcStatusCode.BadNoEntryExists"/> status if
        /// the value could not be found.
        /// </returns>
        public OpcStatusCollection DeleteHistory(OpcContext context, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values) {
            ArgumentValidator.Assert(modificationInfo, nameof(modificationInfo), false);
            ArgumentValidator.Assert(values, nameof(values), false);

            int i;
            DateTime timestamp;
            OpcStatusCollection results = OpcStatusCollection.Create(OpcStatusCode.Good, values.Count);

            lock (syncRoot) {
                for (i = 0; i < values.Count; i++) {
                    // Only the timestamp of each value is used to find the entry; its content is
                    // not compared with the stored value.
                    timestamp = OpcHistoryValue.Create(values[i]).Timestamp;
                    OpcStatus status = results[i];
                    if (history.Contains(timestamp)) {
                        OpcHistoryValue historyValue = history[timestamp];
                        history.RemoveAt(timestamp);
                        OpcModifiedHistoryValue modHistValue = historyValue.CreateModified(modificationInfo);
                        modifiedHistory.Add(modHistValue);
                    } else {
                        status.Update(OpcStatusCode.BadNoEntryExists);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Deletes value history.
        /// </summary>
        /// <param name="context">Context of the operation.</param>
        /// <param name="modificationInfo">Modification information.</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="options">Options controlling which values to delete from the history.</param>
        /// <returns>
        /// Returns a collection containing the set of <see cref="OpcStatusCode.Good"/> statuses.
        /// </returns>
        public OpcStatusCollection DeleteHistory(OpcContext context, OpcHistoryModificationInfo modificationInfo, DateTime? startTime, DateTime? endTime, OpcDeleteHistoryOptions options) {
            ArgumentValidator.Assert(modificationInfo, nameof(modificationInfo), false);
            OpcStatusCollection results = new OpcStatusCollection();

            lock (syncRoot) {
                // With the Modified flag set, only the modification log is trimmed and the value
                // history is left untouched. The result in that case is always empty.
                if ((options & OpcDeleteHistoryOptions.Modified) == OpcDeleteHistoryOptions.Modified) {
                    modifiedHistory.RemoveRange(startTime, endTime);
                    return results;
                }

                // The entries in range are copied before RemoveRange so each deleted value can
                // still be logged to ModifiedHistory. The result has one Good status per removed
                // entry; it is empty when nothing falls in the range.
                OpcHistoryValue[] deletedValues = history.Enumerate(startTime, endTime).ToArray();
                history.RemoveRange(startTime, endTime);

                for (int i = 0; i < deletedValues.Length; i++) {
                    OpcHistoryValue hv = deletedValues[i];
                    modifiedHistory.Add(hv.CreateModified(modificationInfo));
                    results.Add(OpcStatusCode.Good);
                }
            }

            return results;
        }

        /// <summary>
        /// Reads value history.
        /// </summary>
        /// <param name="context">Context of the operation.</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="options">Options controlling which values to read from the history.</param>
        /// <returns>Returns the values.</returns>
        public IEnumerable<OpcHistoryValue> ReadHistory(OpcContext context, DateTime? startTime, DateTime? endTime, OpcReadHistoryOptions options) {
            lock (syncRoot) {
                // With the Modified flag set, the modification log is read, seen through its
                // OpcHistoryValue base type. ToArray copies the result while the lock is held, so
                // callers can enumerate it after the lock is released.
                if ((options & OpcReadHistoryOptions.Modified) == OpcReadHistoryOptions.Modified) {
                    return this.modifiedHistory.Enumerate(startTime, endTime).Cast<OpcHistoryValue>().ToArray();
                }

                return this.history.Enumerate(startTime, endTime).ToArray();
            }
        }

        /// <summary>
        /// Replaces value history entries.
        /// </summary>
        /// <param name="context">Context of the operation.</param>
        /// <param name="modificationInfo">Modification information.</param>
        /// <param name="values">Values to replace the current value history entries with.</param>
        /// <returns>
        /// A collection containing the
        /// <see cref="OpcStatusCode.GoodEntryReplaced"/> status for each
        /// entry added; <see cref="OpcStatusCode.BadNoEntryExists"/>
        /// if an entry with the value's timestamp does not exist; or
        /// <see cref="OpcStatusCode.BadTypeMismatch"/> if the type of the
        /// value does not match the node's type.
        /// </returns>
        public OpcStatusCollection ReplaceHistory(OpcContext context, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values) {
            ArgumentValidator.Assert(modificationInfo, nameof(modificationInfo), false);
            ArgumentValidator.Assert(values, nameof(values), false);

            OpcHistoryValue historyValue;
            OpcStatus status;
            OpcStatusCollection stats = OpcStatusCollection.Create(OpcStatusCode.Good, values.Count);

            lock (syncRoot) {
                for (int i = 0; i < values.Count; i++) {
                    status = stats[i];
                    historyValue = OpcHistoryValue.Create(values[i]);

                    if (ValidateValue(historyValue)) {
                        if (history.Contains(historyValue.Timestamp)) {
                            // The previous entry is fetched before Replace so that the log records
                            // the old value, not the new one.
                            OpcHistoryValue existValue = history[historyValue.Timestamp];
                            history.Replace(historyValue);

                            OpcModifiedHistoryValue modHistValue = existValue.CreateModified(modificationInfo);
                            this.modifiedHistory.Add(modHistValue);
                            status.Update(OpcStatusCode.GoodEntryReplaced);
                        } else {
                            status.Update(OpcStatusCode.BadNoEntryExists);
                        }
                    } else {
                        status.Update(OpcStatusCode.BadTypeMismatch);
                    }
                }
            }

            return stats;
        }

        /// <summary>
        /// Update value history.
        /// </summary>
        /// <param name="context">Context of the operation.</param>
        /// <param name="modificationInfo">Modification information.</param>
        /// <param name="values">Values to replace the current value history entries with.</param>
        /// <returns>
        /// A collection containing the
        /// <see cref="OpcStatusCode.GoodEntryReplaced"/> status for each
        /// replaced entry; <see cref="OpcStatusCode.GoodEntryInserted"/> for each
        /// inserted entry; or <see cref="OpcStatusCode.BadTypeMismatch"/> if the type
        /// of the value does not match the node's type.
        /// </returns>
        public OpcStatusCollection UpdateHistory(OpcContext context, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values) {
            ArgumentValidator.Assert(modificationInfo, nameof(modificationInfo), false);
            ArgumentValidator.Assert(values, nameof(values), false);

            OpcHistoryValue historyValue;
            int i;
            OpcStatus status;
            OpcStatusCollection results = OpcStatusCollection.Create(OpcStatusCode.Good, values.Count);

            lock (syncRoot) {
                for (i = 0; i < values.Count; i++) {
                    status = results[i];
                    historyValue = OpcHistoryValue.Create(values[i]);

                    if (ValidateValue(historyValue)) {
                        if (history.Contains(historyValue.Timestamp)) {
                            // As in ReplaceHistory, the replaced entry's old value is logged. An
                            // entry with a new timestamp is inserted and logs the inserted value,
                            // so ModifiedHistory holds mixed before and after values.
                            OpcHistoryValue existValue = history[historyValue.Timestamp];
                            history.Replace(historyValue);

                            OpcModifiedHistoryValue modHistValue = existValue.CreateModified(modificationInfo);
                            modifiedHistory.Add(modHistValue);
                            status.Update(OpcStatusCode.GoodEntryReplaced);
                        } else {
                            history.Add(historyValue);
                            OpcModifiedHistoryValue modHistValue = historyValue.CreateModified(modificationInfo);
                            modifiedHistory.Add(modHistValue);
                            status.Update(OpcStatusCode.GoodEntryInserted);
                        }
                    } else {
                        status.Update(OpcStatusCode.BadTypeMismatch);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// This handles Added, Removed and Replaced on the value history. It recounts the whole
        /// history on every event, so each single insert or delete costs time proportional to the
        /// history size. The lock is re-entrant on the same thread, so it also works when raised
        /// from inside the public methods that already hold syncRoot.
        /// </summary>
        private void OnNodeHistoryEvent(object sender, OpcNodeHistoryEventArgs<OpcHistoryValue> e) {
            lock (syncRoot) {
                DateTime? start = this.history.StartTime;
                OpcHistoryConfigurationNode aconode = this.node.HistoryConfiguration;
                OpcAggregateConfigurationNode agconode = aconode?.AggregateConfiguration;

                // A null StartTime is taken to mean the history is empty. The archive start is
                // then reset to DateTime.MinValue and the data counted as fully good, and the
                // method returns before ApplyChanges is called.
                if (!start.HasValue) {
                    if (aconode != null) {
                        aconode.StartOfArchive = DateTime.MinValue;
                        aconode.StartOfOnlineArchive = DateTime.MinValue;

                        if (agconode != null) {
                            agconode.PercentDataBad = 0;
                            agconode.PercentDataGood = 100;
                        }
                    }

                    return;
                }

                if (aconode != null) {
                    aconode.StartOfArchive = start.Value;
                    aconode.StartOfOnlineArchive = start.Value;

                    if (agconode != null) {
                        bool uncertainAsBad = agconode.TreatUncertainAsBad;
                        int badCount = 0;
                        int goodCount = 0;
                        int i;
                        for (i = 0; i < history.Count; i++) {
                            OpcStatus v = history[i].Status;
                            if (v.IsBad) {
                                badCount++;
                            } else if (v.IsGood) {
                                goodCount++;
                            } else if (v.IsUncertain) {
                                if (uncertainAsBad) {
                                    badCount++;
                                } else {
                                    goodCount++;
                                }
                            }
                        }
                        // Integer division would be wrong here, so the count is cast to double
                        // first; the byte cast then truncates. Example: 2 bad of 3 entries gives
                        // 66.67, stored as 66. Because both percentages are truncated, they can
                        // sum below 100, e.g. 66 + 33 = 99. Statuses that are neither bad, good
                        // nor uncertain are counted in neither, which also lowers the sum.
                        // history.Count is at least one here, since a null StartTime returned
                        // earlier.
                        agconode.PercentDataBad = (byte)((double)badCount / history.Count * 100);
                        agconode.PercentDataGood = (byte)((double)goodCount / history.Count * 100);
                    }
                    // This runs only when a history configuration node exists. It publishes the
                    // new start times and percentages; on the empty-history path above it is never
                    // reached.
                    aconode.ApplyChanges(this.owner.SystemContext, true);
                }
            }
        }

        /// <summary>
        /// Archives the node's new value before the change is applied, and only while
        /// AutoUpdateHistory is on. A value with no timestamp, or a change that does not touch
        /// Value, is skipped. An existing entry with the same timestamp is replaced instead of
        /// added, so automatic archiving never yields BadEntryExists. Unlike the client-driven
        /// methods, it writes nothing to ModifiedHistory; like them, it takes syncRoot.
        /// </summary>
        private void OnNodeApplyChanges(object sender, OpcNodeChangesEventArgs e) {
            lock (syncRoot) {
                DateTime? timestamp = node.Timestamp;
                if (timestamp.HasValue && e.IsChangeOf(OpcNodeChanges.Value)) {
                    OpcHistoryValue newValue = new OpcHistoryValue(node.Value, timestamp.Value);
                    if (ValidateValue(newValue)) {
                        if (this.history.Contains(newValue.Timestamp)) {
                            this.history.Replace(newValue);
                        } else {
                            this.history.Add(newValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A value is accepted only if its built-in type and value rank both match the node's
        /// DataTypeId and ValueRank. If the wrapped value carries no type info, the type is
        /// inferred from the raw value. A value whose type cannot be determined is rejected.
        /// </summary>
        private bool ValidateValue(OpcHistoryValue value) {
            BuiltInType nodeType = TypeInfo.GetBuiltInType((NodeId)node.DataTypeId);
            TypeInfo valueType = ((IOpcContainer<DataValue>)value).Content.WrappedValue.TypeInfo;

            if (valueType == null) { valueType = TypeInfo.Construct(value.Value); }

            return valueType != null &&
                      valueType.BuiltInType == nodeType &&
                      valueType.ValueRank == this.node.ValueRank;
        }

    }

    /// <summary>
    /// Provides data for a host historian data event.
    /// </summary>
    /// <typeparam name="T">Type of the values.</typeparam>
    public class OpcNodeHistoryEventArgs<T> : EventArgs where T : OpcHistoryValue {

        private IEnumerable<T> values;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryEventArgs{T}"/> class
        /// with a single value.
        /// </summary>
        /// <param name="value">Value involved in the event.</param>
        public OpcNodeHistoryEventArgs(T value)
            : this(new T[] { value }) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryEventArgs{T}"/> class
        /// with a collection of values.
        /// </summary>
        /// <param name="values">Values involved in the event.</param>
        /// <exception cref="ArgumentNullException">is thrown if given values is null.</exception>
        public OpcNodeHistoryEventArgs(IEnumerable<T> values) {
            ArgumentValidator.Assert(values, nameof(values), false);
            this.values = values;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryEventArgs{T}"/> class
        /// with the given array of values.
        /// </summary>
        /// <param name="values">Values involved in the event.</param>
        public OpcNodeHistoryEventArgs(params T[] values) : this((IEnumerable<T>)values) { }

        /// <summary>
        /// Gets the values involved in the event.
        /// </summary>
        public IEnumerable<T> Values => this.values;

    }

}
