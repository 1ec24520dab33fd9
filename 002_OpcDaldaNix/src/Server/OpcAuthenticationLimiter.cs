namespace Opc.DaldaNix.Server
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Net;
    using System.Threading;
    using Opc.Ua;
    using Opc.Ua.Server;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents the limit of authentication mechanism.
    /// </summary>
    /// <remarks>
    /// It'd be used by the DDoS user authentication mechanism.
    /// </remarks>
    internal class OpcAuthenticationLimiter
    {
        /// <summary>
        /// Records the current number of concurrent authentication session.
        /// </summary>
        private int concurrentAttempts;

        /// <summary>
        /// A dictionary to record the user or role lockout status.
        /// </summary>
        private readonly ConcurrentDictionary<string, LockoutRecord> lockoutRecords;

        /// <summary>
        /// The OPC server for this wrapper.
        /// </summary>
        private readonly OpcServerBase server;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAuthenticationLimiter"/> class.
        /// </summary>
        /// <param name="server">The OPC unified architecture server.</param>
        public OpcAuthenticationLimiter(OpcServerBase server)
        {
            // Keeps a global count of in-flight attempts, plus a lockout record per user and
            // client address. Each Allow that follows a record check holds one global slot and one
            // per-record slot. RegisterFailure or RegisterSuccess must then release both.
            Guard.NotNull(server, nameof(server));
            this.server = server;
            this.lockoutRecords = new ConcurrentDictionary<string, LockoutRecord>();

            // Default Settings
            this.MaxLockoutRecords = 50000;
            this.MaxConcurrentAttempts = 32;
            this.MaxConcurrentAttemptsPerIdentity = 3;

            this.MaxFailedAttempts = 5;
            this.DelayWindow = TimeSpan.FromSeconds(5);
            this.Delay = TimeSpan.FromSeconds(1);
            this.MaxDelay = TimeSpan.FromSeconds(30);
        }

        /// <summary>
        /// In true, allow to variable setting; default is false.
        /// </summary>
        public bool AutoDetermineLimits { get; set; }

        /// <summary>
        /// Delay time, default is 1 seconds.
        /// </summary>
        public TimeSpan Delay { get; set; }

        /// <summary>
        /// Effective delay window, default is 5 seconds.
        /// </summary>
        public TimeSpan DelayWindow { get; set; }

        /// <summary>
        /// Max concurrent attempts allowed.
        /// </summary>
        public int MaxConcurrentAttempts { get; set; }

        /// <summary>
        /// Specifies the maximum number of concurrent authentication attempts allowed
        /// for the same user identity.
        /// </summary>
        public int MaxConcurrentAttemptsPerIdentity { get; set; }

        /// <summary>
        /// Max delay time, default is 30 seconds.
        /// </summary>
        public TimeSpan MaxDelay { get; set; }

        /// <summary>
        /// Max failed attempts one can have in this delay window.
        /// </summary>
        public int MaxFailedAttempts { get; set; }

        /// <summary>
        /// Specifies the maximum number of lockout records to maintain.
        /// </summary>
        public int MaxLockoutRecords { get; set; }

        /// <summary>
        /// Specifies the total amount of available memory (in bytes)
        /// to consider when automatically determining authentication limits.
        /// </summary>
        /// <remarks>Set the value to <c>null</c> to reset to the default value.</remarks>
        public long? TotalAvailableMemoryBytes { get; set; }

        /// <summary>
        /// Specifies the total number of logical processor cores
        /// to consider when automatically determining authentication limits.
        /// </summary>
        /// <remarks>Set the value to <c>null</c> to reset to the default value.</remarks>
        public int? TotalLogicalProcessorCores { get; set; }

        /// <summary>
        /// Gets the effective available memory in bytes, based on the
        /// <see cref="TotalAvailableMemoryBytes"/> property or a default value.
        /// </summary>
        private long EffectiveAvailableMemoryBytes
        {
            // 8589934592 bytes is 8 GiB. With this default, Configure yields 8 * 2000 = 16000
            // lockout records.
            get { return this.TotalAvailableMemoryBytes ?? 8589934592L; }
        }

        /// <summary>
        /// Gets the effective number of logical processors cores, based on the
        /// <see cref="TotalLogicalProcessorCores"/>  property or a default value.
        /// </summary>
        private int EffectiveLogicalProcessorCores
        {
            get
            {
                int totalLogicalCores;
                if (this.TotalLogicalProcessorCores.HasValue)
                {
                    totalLogicalCores = this.TotalLogicalProcessorCores.GetValueOrDefault();
                }
                else
                {
                    totalLogicalCores = Environment.ProcessorCount;
                }

                // Only 70% of the cores count, rounded and never below 1. For example, 8 cores
                // give 6 and 1 core gives 1.
                return Math.Max(1, (int)Math.Round(totalLogicalCores * .7));
            }
        }

        /// <summary>
        /// Returns the value in the valid range.
        /// </summary>
        /// <param name="value">Current value.</param>
        /// <param name="min">Min value.</param>
        /// <param name="max">Max value.</param>
        /// <returns>The valid value.</returns>
        private static int Clamp(int value, int min, int max)
        {
            // Assumes min <= max. Otherwise a value below min returns min even though min exceeds
            // max.
            if (value < min)
            {
                return min;
            }

            if (value > max)
            {
                return max;
            }

            return value;
        }

        /// <summary>
        /// Converts the ticks to <see cref="TimeSpan"/> object.
        /// </summary>
        /// <param name="ticks">The tick count.</param>
        /// <returns>The <see cref="TimeSpan"/> was converted.</returns>
        private static TimeSpan TicksToTime(long ticks)
        {
            // Stopwatch ticks run at Stopwatch.Frequency per second and differ from TimeSpan
            // ticks, so record timestamps pass through these two helpers.
            return TimeSpan.FromSeconds(ticks / (double)Stopwatch.Frequency);
        }

        /// <summary>
        /// Converts the <see cref="TimeSpan"/> object to ticks.
        /// </summary>
        /// <param name="value">The <see cref="TimeSpan"/> object.</param>
        /// <returns>The ticks were converted.</returns>
        private static long TimeToTicks(TimeSpan value)
        {
            return (long)(value.TotalSeconds * Stopwatch.Frequency);
        }

        /// <summary>
        /// Evaluates the user identity to authenticate and returns result.
        /// </summary>
        /// <param name="context">An OPC operation context.</param>
        /// <param name="identityToken">
        /// The <see cref="OpcIdentityToken"/>.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAuthenticationDecision"/>.
        /// </returns>
        public OpcAuthenticationDecisionResult Evaluate(OpcOperationContext context, OpcIdentityToken identityToken)
        {
            // Reject and every delay release the slots taken before returning. Only the final
            // Allow keeps both slots for the matching Register call.
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(identityToken, nameof(identityToken));

            // Detect current concurrent attempts.
            if (Interlocked.Increment(ref this.concurrentAttempts) > this.MaxConcurrentAttempts)
            {
                // The increment is undone so a rejected attempt holds no slot. Under contention
                // the counter can briefly exceed the limit between the increment and the undo.
                Interlocked.Decrement(ref this.concurrentAttempts);

                return OpcAuthenticationDecisionResult.Reject();
            }

            var content = identityToken.GetContent<UserIdentityToken>();
            var userIdentity = new OpcUserIdentity(content);

            // Get user identity information and determine validity.
            var now = Stopwatch.GetTimestamp();
            // A null socket gives no key, and the attempt is then allowed without any per-identity
            // record.
            var key = LockoutRecord.GetKey(context.Socket, userIdentity);
            if (key == null)
            {
                return OpcAuthenticationDecisionResult.Allow();
            }

            // A new record starts with WindowStartTicks 0, so the window check below normally
            // opens a fresh window for it.
            var record = this.lockoutRecords.GetOrAdd(key, new LockoutRecord(context.Socket, userIdentity));

            // All record fields are read and written under its SyncRoot; the dictionary only
            // guards lookup and insertion.
            lock (record.SyncRoot)
            {
                // Detect enabled or disabled.
                if (record.NextAllowedTicks > now)
                {
                    Interlocked.Decrement(ref this.concurrentAttempts);

                    // If the record is blocked until 3 s from now, the caller is told to wait 3 s.
                    // No failure is counted for this attempt.
                    var remainingDelay = TicksToTime(record.NextAllowedTicks - now);
                    return OpcAuthenticationDecisionResult.DelayFor(remainingDelay);
                }

                // Detect max concurrent attempt in per identity.
                if (record.ConcurrentAttempts >= this.MaxConcurrentAttemptsPerIdentity)
                {
                    // With the default of 3, a fourth in-flight attempt for the same key is
                    // rejected outright.
                    Interlocked.Decrement(ref this.concurrentAttempts);

                    return OpcAuthenticationDecisionResult.Reject();
                }

                // Increments concurrent attempts in per identity.
                record.ConcurrentAttempts++;

                // Start a new delay window if the current one has expired.
                var windowTicks = TimeToTicks(this.DelayWindow);
                if (now - record.WindowStartTicks > windowTicks)
                {
                    record.WindowStartTicks = now;
                    record.FailuresInWindow = 0;
                }

                // If in window are exceed max failed attempts, assign a new delay period
                if (record.FailuresInWindow >= this.MaxFailedAttempts)
                {
                    // Reached when an earlier block has run out but the window still holds
                    // MaxFailedAttempts failures. A new delay is set, counted from now.
                    var progressiveDelay = this.ComputeProgressiveDelay(record.TotalFailures);
                    record.NextAllowedTicks = now + TimeToTicks(progressiveDelay);

                    // Restore concurrent attempts in per identity.
                    record.ConcurrentAttempts--;
                    // The per-record slot taken above is returned together with the global slot.
                    Interlocked.Decrement(ref this.concurrentAttempts);

                    return OpcAuthenticationDecisionResult.DelayFor(progressiveDelay);
                }
            }

            // Both slots stay taken here; RegisterFailure or RegisterSuccess releases them.
            return OpcAuthenticationDecisionResult.Allow();
        }

        /// <summary>
        /// Registers a failed authentication attempt of the user identity.
        /// </summary>
        /// <param name="context">An OPC operation context.</param>
        /// <param name="identityToken">The <see cref="OpcIdentityToken"/>.</param>
        public void RegisterFailure(OpcOperationContext context, OpcIdentityToken identityToken)
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(identityToken, nameof(identityToken));

            var content = identityToken.GetContent<UserIdentityToken>();
            var userIdentity = new OpcUserIdentity(content);

            var key = LockoutRecord.GetKey(context.Socket, userIdentity);
            if (key == null)
            {
                Interlocked.Decrement(ref this.concurrentAttempts);
                return;
            }

            var now = Stopwatch.GetTimestamp();
            // A record first created on failure starts its window now.
            var record = this.lockoutRecords.GetOrAdd(key, new LockoutRecord(context.Socket, userIdentity, now));

            lock (record.SyncRoot)
            {
                // Release the concurrent attempt of this identity.
                record.ConcurrentAttempts = Math.Max(0, record.ConcurrentAttempts - 1);
                // The per-record count is kept at zero or above; the global count is always
                // decremented.
                Interlocked.Decrement(ref this.concurrentAttempts);

                // Start a new delay window if the current one has expired.
                var windowTicks = TimeToTicks(this.DelayWindow);
                if (now - record.WindowStartTicks > windowTicks)
                {
                    record.WindowStartTicks = now;
                    record.FailuresInWindow = 0;
                }

                // With defaults, the fifth failure within 5 s sets a 1 s block. TotalFailures
                // keeps growing across windows and drives the longer delays.
                record.FailuresInWindow++;
                record.TotalFailures++;

                // If in window are exceed max failed attempts, assign a new delay period
                if (record.FailuresInWindow >= this.MaxFailedAttempts)
                {
                    var progressiveDelay = this.ComputeProgressiveDelay(record.TotalFailures);
                    record.NextAllowedTicks = now + TimeToTicks(progressiveDelay);
                }
            }

            // Trimming runs outside the record lock.
            this.TrimIfNeeded(key);
        }

        /// <summary>
        /// Registers a successful authentication attempt of the user identity.
        /// </summary>
        /// <param name="context">An OPC operation context.</param>
        /// <param name="identityToken">The <see cref="OpcIdentityToken"/>.</param>
        public void RegisterSuccess(OpcOperationContext context, OpcIdentityToken identityToken)
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(identityToken, nameof(identityToken));

            var content = identityToken.GetContent<UserIdentityToken>();
            var userIdentity = new OpcUserIdentity(content);

            var key = LockoutRecord.GetKey(context.Socket, userIdentity);
            if (key == null)
            {
                Interlocked.Decrement(ref this.concurrentAttempts);
                return;
            }

            if (this.lockoutRecords.TryGetValue(key, out var record))
            {
                // When a record exists, both slots are released; without one, only the global slot
                // is released below.
                Interlocked.Decrement(ref this.concurrentAttempts);

                // Reset the lockout state of this identity.
                lock (record.SyncRoot)
                {
                    record.ConcurrentAttempts = Math.Max(0, record.ConcurrentAttempts - 1);
                    record.FailuresInWindow = 0;
                    record.TotalFailures = 0;
                    // Zero lies before any current timestamp, so the block check in the next
                    // Evaluate passes. WindowStartTicks is kept.
                    record.NextAllowedTicks = 0;
                }

                this.TrimIfNeeded(key);
                return;
            }

            Interlocked.Decrement(ref this.concurrentAttempts);
        }

        /// <summary>
        /// Assigns default or optimal authentication restriction configurations.
        /// </summary>
        internal void Configure()
        {
            // Without AutoDetermineLimits, the current values stay, whether defaults or
            // caller-set. With it, the three limits below are overwritten.
            if (this.AutoDetermineLimits)
            {
                var logicalCores = this.EffectiveLogicalProcessorCores;
                // With 8 GiB this gives 16000 records. With 3 GiB it gives 6000, which is raised
                // to 10000.
                var availableMemoryBytes = this.EffectiveAvailableMemoryBytes;

                // Convert the available memory to gigabytes, but ensure at least 1.
                var availableMemoryGb = Math.Max(1, (int)Math.Round(availableMemoryBytes / 1024d / 1024d / 1024d));

                // Restriction of records the maximum number of records maintained.
                this.MaxLockoutRecords = Clamp(availableMemoryGb * 2000, 10000, 200000);

                // Restriction of concurrent attempt per identity.
                var maxPerIdentityConcurrentAttempts = (int)Math.Ceiling(logicalCores / 4.0);
                // With 6 effective cores, ceil(6 / 4) gives 2 per identity and 6 * 4 gives 24
                // overall. With 40 effective cores, the per-identity value of 10 is clamped to 6
                // and the overall 160 is clamped to 128.
                this.MaxConcurrentAttemptsPerIdentity = Clamp(maxPerIdentityConcurrentAttempts, 2, 6);

                // Restriction of concurrent attempt.
                this.MaxConcurrentAttempts = Clamp(logicalCores * 4, 16, 128);
            }
        }

        /// <summary>
        /// Computes the progessive delay span via total failures.
        /// </summary>
        /// <param name="totalFailures">The total failures.</param>
        /// <returns>The progressive delay span was computed.</returns>
        private TimeSpan ComputeProgressiveDelay(int totalFailures)
        {
            // Up to MaxFailedAttempts total failures, the base Delay applies.
            if (totalFailures <= this.MaxFailedAttempts)
            {
                return this.Delay;
            }

            // Restriction of number of delay contribution.
            const int MaxShift = 16;

            // Each failure beyond MaxFailedAttempts doubles Delay. With defaults, 6 failures give
            // 2 s, 7 give 4 s, and 10 give 32 s, which is capped to 30 s.
            var successiveFailures = Math.Max(0, totalFailures - this.MaxFailedAttempts);
            // Capping the shift at 16 keeps the tick shift far from overflow: 1 s shifted 16 times
            // is 65536 s.
            successiveFailures = Math.Min(MaxShift, successiveFailures);

            // Delay time moves left once for each additional failure.
            var newSpan = TimeSpan.FromTicks(this.Delay.Ticks << successiveFailures);

            return newSpan > this.MaxDelay
                ? this.MaxDelay
                : newSpan;
        }

        /// <summary>
        /// If the main memory are exceed the range, detect to remove out-of-date record.
        /// </summary>
        /// <param name="lastKey">The key of the record accessed last.</param>
        private void TrimIfNeeded(string lastKey)
        {
            // Removes at most one idle, unblocked record per call, never the key just used.
            if (this.lockoutRecords.Count <= this.MaxLockoutRecords)
            {
                return;
            }

            var now = Stopwatch.GetTimestamp();
            var windowTicks = TimeToTicks(this.DelayWindow);
            foreach (var pair in this.lockoutRecords)
            {
                if (pair.Key == lastKey)
                {
                    continue;
                }

                var record = pair.Value;
                lock (record.SyncRoot)
                {
                    if (record.ConcurrentAttempts == 0
                        && record.NextAllowedTicks <= now
                        && now - record.WindowStartTicks > windowTicks)
                    {
                        this.lockoutRecords.TryRemove(pair.Key, out _);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Represents a record with a user lockout.
        /// </summary>
        public class LockoutRecord
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="LockoutRecord"/> class
            /// with the specified socket and user.
            /// </summary>
            /// <param name="socket">The OPC unified architecture socket.</param>
            /// <param name="user">The OPC unified architecture user.</param>
            public LockoutRecord(OpcSocketIdentity socket, OpcUserIdentity user)
            {
                // SyncRoot guards every mutable field of the record.
                this.Socket = socket;
                this.User = user;
                this.SyncRoot = new object();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="LockoutRecord"/> class
            /// with the specified socket, user and timestamp.
            /// </summary>
            /// <param name="socket">The OPC unified architecture socket.</param>
            /// <param name="user">The OPC unified architecture user.</param>
            /// <param name="startTicks">The OPC unified architecture timestamp.</param>
            public LockoutRecord(OpcSocketIdentity socket, OpcUserIdentity user, long startTicks)
                : this(socket, user)
            {
                this.WindowStartTicks = startTicks;
            }

            /// <summary>
            /// Gets the synchronization object, ensures the uniqueness
            /// of the internal value detected.
            /// </summary>
            public object SyncRoot { get; }

            /// <summary>
            /// Gets the OPC unified architecture socket.
            /// </summary>
            public OpcSocketIdentity Socket { get; }

            /// <summary>
            /// Gets the OPC unified architecture user.
            /// </summary>
            public OpcUserIdentity User { get; }

            /// <summary>
            /// Records the timestamp value of the lockout.
            /// </summary>
            public long WindowStartTicks { get; set; }

            /// <summary>
            /// Records the failures count in the window period.
            /// </summary>
            public int FailuresInWindow { get; set; }

            /// <summary>
            /// Records the total failures count.
            /// </summary>
            public int TotalFailures { get; set; }

            /// <summary>
            /// Records the next allowed authentication timestamp value.
            /// </summary>
            public long NextAllowedTicks { get; set; }

            /// <summary>
            /// Records the concurrent attempts count.
            /// </summary>
            public int ConcurrentAttempts { get; set; }

            /// <summary>
            /// Returns the combined composite string generated from the OPC unified architecture socket
            /// and the OPC unified architecture user.
            /// </summary>
            /// <param name="socket">The OPC unified architecture socket.</param>
            /// <param name="user">The OPC unified architecture user.</param>
            /// <returns>
            /// A composite string containing the user display name and client address.
            /// </returns>
            public static string GetKey(OpcSocketIdentity socket, OpcUserIdentity user)
            {
                // A null key makes every caller skip limiting for that attempt.
                if (socket == null)
                {
                    return null;
                }

                // Identities without a display name share a key built from their type name.
                var userKey = user.DisplayName ?? user.GetType().Name;
                // For IP endpoints only the address is used, so connections from one host on
                // different ports share one record.
                var socketKey = (socket.RemoteEndpoint is IPEndPoint endpoint)
                    ? endpoint.Address.ToString()
                    : socket.RemoteEndpoint.ToString();

                return $"{userKey}:{socketKey}";
            }
        }
    }
}
