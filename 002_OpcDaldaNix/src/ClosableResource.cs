/*
 * Disposable contract that also lets callers attach and detach data-change handlers.
 */
using System;

internal interface ClosableResource : IDisposable {
    void AddDataChangeListener(EventHandler handler);

    void RemoveDataChangeListener(EventHandler handler);
}
