using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles a shelve timeout and is invoked when an
    /// associated OPC UA alarm condition was timed-shelved.
    /// </summary>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="duration">
    /// The configured shelving duration.
    /// </param>
    /// <returns>
    /// The <see cref="OpcStatusCode"/> returned by the shelve timeout.
    /// </returns>
    public delegate OpcStatusCode OpcTimedShelveCallback(OpcContext context, TimeSpan duration);
}
