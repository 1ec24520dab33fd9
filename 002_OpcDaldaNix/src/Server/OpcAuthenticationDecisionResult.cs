namespace Opc.DaldaNix.Server
{
    using System;

    /// <summary>
    /// Represents the output of the authentication evaluation.
    /// </summary>
    internal class OpcAuthenticationDecisionResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAuthenticationDecisionResult"/> class
        /// with the specified decision.
        /// </summary>
        /// <param name="decision">
        /// An <see cref="OpcAuthenticationDecision"/> value that indicates whether or not
        /// an authentication attempt should be aborted or continued.
        /// </param>
        private OpcAuthenticationDecisionResult(OpcAuthenticationDecision decision)
        {
            // The constructors are private, so results come only from Allow, DelayFor and Reject.
            // Delay keeps its default of TimeSpan.Zero for Allow and Reject.
            this.Decision = decision;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAuthenticationDecisionResult"/> class
        /// with the specified decision and delay time.
        /// </summary>
        /// <param name="decision">
        /// An <see cref="OpcAuthenticationDecision"/> value that indicates whether or not
        /// an authentication attempt should be aborted or continued.
        /// </param>
        /// <param name="delay">
        /// If <paramref name="decision"/> is <see cref="OpcAuthenticationDecision.Delay"/>,
        /// the <see cref="Delay"/> is specified.
        /// </param>
        private OpcAuthenticationDecisionResult(OpcAuthenticationDecision decision, TimeSpan delay)
            : this(decision)
        {
            // DelayFor does not check the value, so a zero or negative span is passed through as
            // given.
            this.Delay = delay;
        }

        /// <summary>
        /// Gets an <see cref="OpcAuthenticationDecision"/> value that indicates whether or not
        /// an authentication attempt should be aborted or continued.
        /// </summary>
        public OpcAuthenticationDecision Decision { get; }

        /// <summary>
        /// If <see cref="Decision"/> is <see cref="OpcAuthenticationDecision.Delay"/>,
        /// the <see cref="Delay"/> is specified.
        /// </summary>
        public TimeSpan Delay { get; }

        /// <summary>
        /// Allows to authenticate.
        /// </summary>
        /// <returns>Allow authentication result.</returns>
        public static OpcAuthenticationDecisionResult Allow()
        {
            return new OpcAuthenticationDecisionResult(OpcAuthenticationDecision.Allow);
        }

        /// <summary>
        /// Allows to authenticate with specified delay.
        /// </summary>
        /// <param name="delay">Delay time.</param>
        /// <returns>Delay authentication result.</returns>
        public static OpcAuthenticationDecisionResult DelayFor(TimeSpan delay)
        {
            // Only this factory sets a delay; callers read Delay only when Decision is Delay.
            return new OpcAuthenticationDecisionResult(OpcAuthenticationDecision.Delay, delay);
        }

        /// <summary>
        /// Rejects to authenticate.
        /// </summary>
        /// <returns>Reject authentication result.</returns>
        public static OpcAuthenticationDecisionResult Reject()
        {
            return new OpcAuthenticationDecisionResult(OpcAuthenticationDecision.Reject);
        }
    }
}
