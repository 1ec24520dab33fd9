/*
 * Disposable contract for registering and removing EventHandler callbacks that are told about
 * changes.
 */
using System;

internal interface IChangeNotifier : IDisposable {
    void AddChangeHandler(EventHandler handler);
    void RemoveChangeHandler(EventHandler handler);
}
