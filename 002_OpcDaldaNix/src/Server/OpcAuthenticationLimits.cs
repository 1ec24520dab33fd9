namespace Opc.DaldaNix.Server
{
    using System;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents an OPC unified architecture server capable of limits on authentication attempts.
    /// </summary>
    public class OpcAuthenticationLimits
    {
        /// <summary>
        /// The OPC server for this wrapper.
        /// </summary>
        private readonly OpcServerBase owner;

        /// <summary>
        /// The OPC unified architecture authentication limiter.
        /// </summary>
        private readonly OpcAuthenticationLimiter limiter;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAuthenticationLimits"/> class
        /// with the specified owner.
        /// </summary>
        /// <param name="owner">The OPC server for this wrapper.</param>
        internal OpcAuthenticationLimits(OpcServerBase owner)
        {
            // A public facade over the internal limiter. Every property reads and writes the
            // limiter directly, so changes apply to the next evaluation.
            Guard.NotNull(owner, nameof(owner));

            this.owner = owner;
            // The limiter starts with 32 concurrent attempts, 3 per identity, 5 failures per 5 s
            // window, a 1 s delay capped at 30 s, and 50000 records.
            limiter = new OpcAuthenticationLimiter(owner);
        }

        /// <summary>
        /// In true, allow to variable setting; default is false.
        /// </summary>
        public bool AutoDetermineLimits
        {
            get => limiter.AutoDetermineLimits;
            // Setting this alone changes nothing until Configure runs. Configure then replaces
            // MaxLockoutRecords, MaxConcurrentAttempts and MaxConcurrentAttemptsPerIdentity.
            set => limiter.AutoDetermineLimits = value;
        }

        /// <summary>
        /// Delay time, default is 1 seconds.
        /// </summary>
        public TimeSpan Delay
        {
            get => limiter.Delay;
            set => limiter.Delay = value;
        }

        /// <summary>
        /// Effective delay window, default is 5 seconds.
        /// </summary>
        public TimeSpan DelayWindow
        {
            get => limiter.DelayWindow;
            set => limiter.DelayWindow = value;
        }

        /// <summary>
        /// Max concurrent attempts allowed.
        /// </summary>
        public int MaxConcurrentAttempts
        {
            get => limiter.MaxConcurrentAttempts;
            set => limiter.MaxConcurrentAttempts = value;
        }

        /// <summary>
        /// Specifies the maximum number of concurrent authentication attempts allowed
        /// for the same user identity.
        /// </summary>
        public int MaxConcurrentAttemptsPerIdentity
        {
            get => limiter.MaxConcurrentAttemptsPerIdentity;
            set => limiter.MaxConcurrentAttemptsPerIdentity = value;
        }

        /// <summary>
        /// Max delay time, default is 30 seconds.
        /// </summary>
        public TimeSpan MaxDelay
        {
            get => limiter.MaxDelay;
            set => limiter.MaxDelay = value;
        }

        /// <summary>
        /// Max failed attempts one can have in this delay window.
        /// </summary>
        public int MaxFailedAttempts
        {
            get => limiter.MaxFailedAttempts;
            set => limiter.MaxFailedAttempts = value;
        }

        /// <summary>
        /// Specifies the maximum number of lockout records to maintain.
        /// </summary>
        public int MaxLockoutRecords
        {
            get => limiter.MaxLockoutRecords;
            set => limiter.MaxLockoutRecords = value;
        }

        /// <summary>
        /// Assigns default or optimal authentication restriction configurations.
        /// </summary>
        internal void Configure()
        {
            // With AutoDetermineLimits on, the three computed limits overwrite any values set
            // before this call.
            limiter.Configure();
        }

        /// <summary>
        /// Evaluates the user identity to authenticate and returns result.
        /// </summary>
        /// <param name="context">The OPC unified architecture operation context.</param>
        /// <param name="identityToken">
        /// The <see cref="OpcIdentityToken"/>.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAuthenticationDecisionResult"/> that indicates whether the authentication
        /// is allowed, delayed or rejected.
        /// </returns>
        internal OpcAuthenticationDecisionResult Evaluate(OpcOperationContext context, OpcIdentityToken identityToken)
        {
            // An Allow result keeps slots held until RegisterFailure or RegisterSuccess is called
            // for the same context and token.
            return limiter.Evaluate(context, identityToken);
        }

        /// <summary>
        /// Register the invalid user identity for gets one.
        /// </summary>
        /// <param name="context">The OPC unified architecture operation context.</param>
        /// <param name="identityToken">The <see cref="OpcIdentityToken"/>.</param>
        internal void RegisterFailure(OpcOperationContext context, OpcIdentityToken identityToken)
        {
            // Call this once for each allowed attempt that failed, with the same socket and
            // identity passed to Evaluate, so the key matches.
            limiter.RegisterFailure(context, identityToken);
        }

        /// <summary>
        /// Register the valid user identity for gets one.
        /// </summary>
        /// <param name="context">The OPC unified architecture operation context.</param>
        /// <param name="identityToken">The <see cref="OpcIdentityToken"/>.</param>
        internal void RegisterSuccess(OpcOperationContext context, OpcIdentityToken identityToken)
        {
            // Clears the failure history for the key and lifts any current delay.
            limiter.RegisterSuccess(context, identityToken);
        }
    }
}
