using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides a collection of historical modification values that are associated with a node. 
    /// </summary>
    [DebuggerDisplay("Modified History, {StartTime} - {EndTime}, Count = {Count}")]
    public class OpcModifiedNodeHistory : IEnumerable<OpcModifiedHistoryValue>
    {

        /// <summary>
        /// The maximum number of historical values that the array can contain.
        /// </summary>
        private readonly Int32 capacity;

        /// <summary>
        /// The sequence numbers used to break ties when multiple historical values have the same value timestamp.
        /// </summary>
        private readonly List<long> sequenceNumbers;

        /// <summary>
        /// The synchronization root for the collection.
        /// </summary>
        private readonly Object syncRoot;

        /// <summary>
        /// The collection of historical values.
        /// </summary>
        private readonly List<OpcModifiedHistoryValue> values;

        private Boolean enableRaisingEvents;
        private long nextSequenceNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcModifiedNodeHistory"/> class.
        /// </summary>
        public OpcModifiedNodeHistory()
            : this(-1)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcModifiedNodeHistory"/> class with the given capacity.
        /// </summary>
        /// <param name="capacity">The maximum number of historical values that the array can contain.</param>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public OpcModifiedNodeHistory(Int32 capacity)
        {
            OpcNodeHistory<OpcModifiedHistoryValue>.DenyInvalidCapacity(capacity, nameof(capacity));

            this.capacity = capacity;

            this.enableRaisingEvents = true;
            this.syncRoot = new Object();
            this.sequenceNumbers = new List<long>();
            this.values = new List<OpcModifiedHistoryValue>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcModifiedNodeHistory"/> class populated with the given values.
        /// </summary>
        /// <param name="values">A collection with which to populate the array.</param>
        public OpcModifiedNodeHistory(IEnumerable<OpcModifiedHistoryValue> values)
            : this(-1, values)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcModifiedNodeHistory"/> class with the given values and capacity.
        /// </summary>
        /// <param name="capacity">The maximum number of historical values that the array can contain.</param>
        /// <param name="values">A collection with which to populate the array.</param>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public OpcModifiedNodeHistory(Int32 capacity, IEnumerable<OpcModifiedHistoryValue> values)
            : this(capacity)
        {
            AddRange(values);
        }

        /// <summary>
        /// Occurs when historical values have been added to the collection.
        /// </summary>
        public event EventHandler<OpcNodeHistoryEventArgs<OpcModifiedHistoryValue>> Added;

        /// <summary>
        /// Occurs when historical values have been removed from the collection.
        /// </summary>
        public event EventHandler<OpcNodeHistoryEventArgs<OpcModifiedHistoryValue>> Removed;

        #region Properties

        /// <summary>
        /// Gets the historical value at the specified index in the collection.
        /// </summary>
        /// <param name="index">The zero-based index from which to retrieve the historical value.</param>
        /// <returns>The historical value at <paramref name="index"/>.</returns>
        public OpcModifiedHistoryValue this[Int32 index]
        {
            get
            {
                // Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
                lock (this.syncRoot)
                {
                    return this.values[index];
                }
            }
        }

        /// <summary>
        /// Gets the maximum number of historical values that the collection can contain. 
        /// </summary>
        public Int32 Capacity
        {
            get { return this.capacity; }
        }

        /// <summary>
        /// Gets the number of historical values in the collection. 
        /// </summary>
        public Int32 Count
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.values.Count;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to raise an event when a new historical value is added or removed from the collection. 
        /// </summary>
        public Boolean EnableRaisingEvents
        {
            get
            {
                lock (this.syncRoot)
                    return this.enableRaisingEvents;
            }
            set
            {
                lock (this.syncRoot)
                    this.enableRaisingEvents = value;
            }
        }


        /// <summary>
        /// Gets the end of the time range that the history contains, if any. 
        /// </summary>
        public DateTime? EndTime
        {
            get
            {
                lock (this.syncRoot)
                {
                    if (this.values.Count == 0)
                        return null;

                    // Values are sorted by ValueTimestamp, so the last element has the latest
                    // timestamp and the first the earliest.
                    return this.values[this.values.Count - 1].ValueTimestamp;
                }
            }
        }

        /// <summary>
        /// Gets the start of the time range that the history contains, if any. 
        /// </summary>
        public DateTime? StartTime
        {
            get
            {
                lock (this.syncRoot)
                {
                    if (this.values.Count == 0)
                        return null;

                    return this.values[0].ValueTimestamp;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the given historical value to the collection. 
        /// </summary>
        /// <param name="value">The historical value to add to the collection, if any.</param>
        public void Add(OpcModifiedHistoryValue value)
        {
            AddRange(value);
        }

        /// <summary>
        /// Adds the specified historical values to the collection. 
        /// </summary>
        /// <param name="values">A collection of historical values to add to the collection, if any.</param>
        /// <exception cref="NullReferenceException"/>
        public void AddRange(IEnumerable<OpcModifiedHistoryValue> values)
        {
            Opc.Ua.Utils.IfNull(values, nameof(values));

            // Snapshot so the source is enumerated once, outside the lock, and the same items are
            // checked, inserted and reported.
            OpcModifiedHistoryValue[] valuesArray = values.ToArray();

            // Every item is checked before the lock is taken, so a null item leaves the collection
            // unchanged.
            for (Int32 index = 0; index < valuesArray.Length; index++)
            {
                Opc.Ua.Utils.IfNull(valuesArray[index], $"values[{index}]");
            }

            var removedValues = new List<OpcModifiedHistoryValue>();

            lock (this.syncRoot)
            {
                foreach (OpcModifiedHistoryValue value in valuesArray)
                {
                    // A capacity of -1 never equals Count, so the history is then unbounded. When
                    // full, one value is evicted before each insert, so Count never exceeds
                    // capacity; an evicted value may be one added earlier in this same call.
                    if (this.capacity == this.values.Count)
                    {
                        Int32 removeIndex = IndexOfOldestModification();
                        removedValues.Add(this.values[removeIndex]);

                        RemoveRangeCore(removeIndex, 1);
                    }

                    Int32 insertIndex = IndexOfInsert(value);
                    this.values.Insert(insertIndex, value);

                    // sequenceNumbers runs parallel to values and must be inserted and removed at
                    // the same indexes. The counter is never reset, not even by Clear, so later
                    // adds always get higher numbers.
                    this.sequenceNumbers.Insert(insertIndex, this.nextSequenceNumber++);
                }
            }

            // Events are raised after the lock is released so handlers do not run while holding
            // it. Removed is raised before Added; Added is raised even for an empty input.
            if (removedValues.Count != 0)
            {
                RaiseRemoved(removedValues);
            }

            RaiseAdded(valuesArray);
        }

        /// <summary>
        /// Adds the specified historical values to the collection. 
        /// </summary>
        /// <param name="values">One or more historical values to add to the collection, if any.</param>
        /// <exception cref="NullReferenceException"/>
        public void AddRange(params OpcModifiedHistoryValue[] values)
        {
            AddRange((IEnumerable<OpcModifiedHistoryValue>)values);
        }

        /// <summary>
        /// Clears the contents of the collection.
        /// </summary>
        public void Clear()
        {
            OpcModifiedHistoryValue[] removedValues;

            lock (this.syncRoot)
            {
                // Copied before removal so the Removed event can report the cleared values;
                // Removed is raised even when the collection was already empty.
                removedValues = this.values.ToArray();

                RemoveRangeCore(0, this.values.Count);
            }

            RaiseRemoved(removedValues);
        }

        /// <summary>
        /// Determines whether the collection contains any values for the given timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp for which to search for historical values.</param>
        /// <returns><see langword="true"/> if the collection contains one or more historical values for <paramref name="timestamp"/>; otherwise <see langword="false"/>.</returns>
        public Boolean Contains(DateTime timestamp)
        {
            lock (this.syncRoot)
            {
                var index = IndexOfFirstAtOrLater(timestamp);

                // The index is Count when every value is earlier, hence the bounds check before
                // reading the timestamp.
                return index < this.values.Count && this.values[index].ValueTimestamp == timestamp;
            }
        }

        /// <summary>
        /// Returns an enumerator for the collection.
        /// </summary>
        /// <returns>A enumerator for the collection.</returns>
        public IEnumerable<OpcModifiedHistoryValue> Enumerate()
        {
            lock (this.syncRoot)
            {
                // Returns a copy so callers can enumerate without holding the lock and later
                // changes do not affect it.
                return this.values.ToArray();
            }
        }

        /// <summary>
        /// Returns an enumerator for the collection within the specified time range.
        /// </summary>
        /// <param name="startTime">A <see cref="DateTime"/> from which to start enumeration.</param>
        /// <returns>A enumerator for the collection bounded by <paramref name="startTime"/>.</returns>
        public IEnumerable<OpcModifiedHistoryValue> Enumerate(DateTime? startTime)
        {
            return Enumerate(startTime, null);
        }

        /// <summary>
        /// Returns an enumerator for the collection within the specified time range.
        /// </summary>
        /// <param name="startTime">A <see cref="DateTime"/> from which to start enumeration.</param>
        /// <param name="endTime">A <see cref="DateTime"/> after which to end enumeration.</param>
        /// <returns>An enumerator for the collection bounded by <paramref name="startTime"/> and <paramref name="endTime"/>.</returns>
        public IEnumerable<OpcModifiedHistoryValue> Enumerate(DateTime? startTime, DateTime? endTime)
        {
            lock (this.syncRoot)
            {
                IndexRangeOf(startTime, endTime, out var startIndex, out var endIndex);

                // Copied while locked; an empty range gives an empty array, not null.
                return this.values.GetRange(startIndex, endIndex - startIndex).ToArray();
            }
        }

        /// <summary>
        /// Returns an enumerator for the historical values in the collection.
        /// </summary>
        /// <returns>An enumerator for the collection.</returns>
        public IEnumerator<OpcModifiedHistoryValue> GetEnumerator()
        {
            return Enumerate().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gets the historical modification values at the specified timestamp from the collection.
        /// </summary>
        /// <param name="timestamp">The timestamp from which to retrieve the written values.</param>
        /// <returns>An array of historical modification values for the timestamp.</returns>
        public IEnumerable<OpcModifiedHistoryValue> GetValues(DateTime timestamp)
        {
            lock (this.syncRoot)
            {
                // The two searches bracket all values with exactly this timestamp; an absent
                // timestamp gives equal indexes and an empty array.
                var startIndex = IndexOfFirstAtOrLater(timestamp);
                var endIndex = IndexOfFirstLater(timestamp);

                return this.values
                    .GetRange(startIndex, endIndex - startIndex)
                    .ToArray();
            }
        }

        /// <summary>
        /// Removes the historical value at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(Int32 index)
        {
            OpcModifiedHistoryValue historicalValue;

            lock (this.syncRoot)
            {
                // An invalid index throws here, before anything is removed or any event is raised.
                historicalValue = this.values[index];

                RemoveRangeCore(index, 1);
            }

            RaiseRemoved(new OpcModifiedHistoryValue[] { historicalValue });
        }

        /// <summary>
        /// Removes all historical values starting at the specified time range. 
        /// </summary>
        /// <param name="startTime">A <see cref="DateTime"/> from which to start removing historical values.</param>
        public void RemoveRange(DateTime? startTime)
        {
            RemoveRange(startTime, null);
        }

        /// <summary>
        /// Removes all historical values within the specified time range. 
        /// </summary>
        /// <param name="startTime">A <see cref="DateTime"/> from which to start removing historical values.</param>
        /// <param name="endTime">A <see cref="DateTime"/> after which to stop removing historical values.</param>
        public void RemoveRange(DateTime? startTime, DateTime? endTime)
        {
            OpcModifiedHistoryValue[] historicalValues;

            lock (this.syncRoot)
            {
                IndexRangeOf(startTime, endTime, out Int32 startIndex, out Int32 endIndex);

                historicalValues = this.values
                    .GetRange(startIndex, endIndex - startIndex)
                    .ToArray();

                // Removed is raised even when the range matched nothing.
                RemoveRangeCore(startIndex, endIndex - startIndex);
            }

            RaiseRemoved(historicalValues);
        }

        /// <summary>
        /// Raises the <see cref="Added"/> event with the provided arguments. 
        /// </summary>
        /// <param name="e">The arguments to pass when the event is raised.</param>
        protected virtual void OnAdded(OpcNodeHistoryEventArgs<OpcModifiedHistoryValue> e)
        {
            Added?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="Removed"/> event with the provided arguments.
        /// </summary>
        /// <param name="e">The arguments pass when the event is raised.</param>
        protected virtual void OnRemoved(OpcNodeHistoryEventArgs<OpcModifiedHistoryValue> e)
        {
            Removed?.Invoke(this, e);
        }

        /// <summary>
        /// Defines the list order: ascending ValueTimestamp, and for equal timestamps the newer
        /// ModificationTime comes first. Equal in both returns false, so IndexOfInsert places the
        /// new value after existing equal ones, keeping them in insertion order.
        /// </summary>
        private static Boolean Precedes(OpcModifiedHistoryValue value, OpcModifiedHistoryValue other)
        {
            if (value.ValueTimestamp != other.ValueTimestamp)
                return value.ValueTimestamp < other.ValueTimestamp;

            return value.ModificationTime > other.ModificationTime;
        }

        /// <summary>
        /// Binary search for the first index whose value satisfies the predicate. The predicate
        /// must be false for a prefix of the list and true for the rest; returns Count when none
        /// match.
        /// </summary>
        private Int32 IndexOfFirst(Func<OpcModifiedHistoryValue, Boolean> predicate)
        {
            Int32 index = 0;
            Int32 count = this.values.Count;

            while (index < count)
            {
                // Written as an offset from index so the sum cannot overflow Int32.
                Int32 median = index + ((count - index) / 2);

                if (predicate(this.values[median]))
                {
                    count = median;
                }
                else
                {
                    index = median + 1;
                }
            }

            return index;
        }

        private Int32 IndexOfFirstAtOrLater(DateTime timestamp)
        {
            return IndexOfFirst(value => value.ValueTimestamp >= timestamp);
        }

        private Int32 IndexOfFirstLater(DateTime timestamp)
        {
            return IndexOfFirst(value => value.ValueTimestamp > timestamp);
        }

        private Int32 IndexOfInsert(OpcModifiedHistoryValue value)
        {
            return IndexOfFirst(other => Precedes(value, other));
        }

        /// <summary>
        /// Linear scan for the value with the earliest ModificationTime, which need not be the one
        /// with the earliest ValueTimestamp. The list is ordered by ValueTimestamp, so no binary
        /// search applies here.
        /// </summary>
        private Int32 IndexOfOldestModification()
        {
            Int32 index = 0;

            for (Int32 next = 1; next < this.values.Count; next++)
            {
                DateTime nextTime = this.values[next].ModificationTime;
                DateTime time = this.values[index].ModificationTime;

                // Ties on ModificationTime fall to the lower sequence number, so among equally old
                // modifications the one added first is evicted first.
                if (nextTime < time || (nextTime == time && this.sequenceNumbers[next] < this.sequenceNumbers[index]))
                    index = next;
            }

            return index;
        }

        /// <summary>
        /// Turns an optional time range into a half-open index range [startIndex, endIndex),
        /// inclusive of both timestamps. Example: timestamps 10, 20, 20, 30 with start 20 and end
        /// 20 give startIndex 1 and endIndex 3, i.e. both values at 20.
        /// </summary>
        private void IndexRangeOf(DateTime? startTime, DateTime? endTime, out Int32 startIndex, out Int32 endIndex)
        {
            // DateTime.MinValue and DateTime.MaxValue are treated the same as null, meaning an
            // open bound.
            if (startTime == DateTime.MinValue || startTime == DateTime.MaxValue)
                startTime = null;

            if (endTime == DateTime.MinValue || endTime == DateTime.MaxValue)
                endTime = null;

            // A reversed range is swapped rather than rejected. When either bound is null the
            // lifted comparison is false and no swap happens.
            if (startTime > endTime)
            {
                DateTime? time = startTime;

                startTime = endTime;
                endTime = time;
            }

            startIndex = startTime == null ? 0 : IndexOfFirstAtOrLater(startTime.Value);
            // IndexOfFirstLater skips every value equal to endTime, making the end bound
            // inclusive.
            endIndex = endTime == null ? this.values.Count : IndexOfFirstLater(endTime.Value);
        }

        private void RaiseAdded(IEnumerable<OpcModifiedHistoryValue> values)
        {
            // The flag is read under the lock, but it may change between the update and this
            // check.
            if (EnableRaisingEvents)
                OnAdded(new OpcNodeHistoryEventArgs<OpcModifiedHistoryValue>(values));
        }

        private void RaiseRemoved(IEnumerable<OpcModifiedHistoryValue> values)
        {
            if (EnableRaisingEvents)
                OnRemoved(new OpcNodeHistoryEventArgs<OpcModifiedHistoryValue>(values));
        }

        /// <summary>
        /// The only removal path; keeps values and sequenceNumbers the same length and aligned.
        /// </summary>
        private void RemoveRangeCore(Int32 index, Int32 count)
        {
            this.values.RemoveRange(index, count);
            this.sequenceNumbers.RemoveRange(index, count);
        }

        #endregion
    }
}
