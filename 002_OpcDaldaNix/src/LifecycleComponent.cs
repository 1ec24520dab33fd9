using System;
using System.Threading;

/// <summary>
/// Represents the base implementation of a component with a start/stop lifecycle.
/// </summary>
internal abstract class LifecycleComponent
    : ManagedComponent
{
    /// <summary>
    /// Written only through SetState, so every change of this field raises the matching transition
    /// event. It starts at the enum's default value, which the documentation on State names as
    /// Idle.
    /// </summary>
    private ConnectionState _state;

    private EventHandler _starting;
    private EventHandler _stopping;

    private EventHandler _started;
    private EventHandler _stopped;

    protected LifecycleComponent()
    {
    }

    /// <summary>
    /// Invoked when the component is starting.
    /// </summary>
    protected abstract bool RunStart();

    /// <summary>
    /// Invoked when the component is stopping.
    /// </summary>
    protected abstract bool RunStop();

    /// <summary>
    /// Adds a handler that is invoked after the component started.
    /// </summary>
    public void AddStartedHandler(EventHandler value)
    {
        // Lock-free add: combine against a snapshot and publish with CompareExchange. If another
        // thread changed the field in between, the returned value differs from the snapshot and
        // the loop retries with it, so no concurrent add or remove is lost.
        EventHandler current = _started;
        EventHandler original;
        do
        {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, value);
            current = Interlocked.CompareExchange(ref _started, updated, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Removes a handler that is invoked after the component started.
    /// </summary>
    public void RemoveStartedHandler(EventHandler value)
    {
        // Same retry loop as the add. Delegate.Remove leaves the list unchanged when the handler
        // is absent, and yields null when the last handler goes, which the Raise methods allow
        // for.
        EventHandler current = _started;
        EventHandler original;
        do
        {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, value);
            current = Interlocked.CompareExchange(ref _started, updated, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Adds a handler that is invoked when the component is starting.
    /// </summary>
    public void AddStartingHandler(EventHandler value)
    {
        EventHandler current = _starting;
        EventHandler original;
        do
        {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, value);
            current = Interlocked.CompareExchange(ref _starting, updated, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Removes a handler that is invoked when the component is starting.
    /// </summary>
    public void RemoveStartingHandler(EventHandler value)
    {
        EventHandler current = _starting;
        EventHandler original;
        do
        {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, value);
            current = Interlocked.CompareExchange(ref _starting, updated, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Adds a handler that is invoked after the component stopped.
    /// </summary>
    public void AddStoppedHandler(EventHandler value)
    {
        EventHandler current = _stopped;
        EventHandler original;
        do
        {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, value);
            current = Interlocked.CompareExchange(ref _stopped, updated, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Removes a handler that is invoked after the component stopped.
    /// </summary>
    public void RemoveStoppedHandler(EventHandler value)
    {
        EventHandler current = _stopped;
        EventHandler original;
        do
        {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, value);
            current = Interlocked.CompareExchange(ref _stopped, updated, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Adds a handler that is invoked when the component is stopping.
    /// </summary>
    public void AddStoppingHandler(EventHandler value)
    {
        EventHandler current = _stopping;
        EventHandler original;
        do
        {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Combine(original, value);
            current = Interlocked.CompareExchange(ref _stopping, updated, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Removes a handler that is invoked when the component is stopping.
    /// </summary>
    public void RemoveStoppingHandler(EventHandler value)
    {
        EventHandler current = _stopping;
        EventHandler original;
        do
        {
            original = current;
            EventHandler updated = (EventHandler)Delegate.Remove(original, value);
            current = Interlocked.CompareExchange(ref _stopping, updated, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Gets a value indicating the name of the component.
    /// </summary>
    /// <value>
    /// The string that contains the name of the component.
    /// </value>
    public virtual string Name => GetType().Name;

    /// <summary>
    /// Gets a value indicating the current state of the component.
    /// </summary>
    /// <value>
    /// One of <see cref="ConnectionState"/> values. The default is <see cref="ConnectionState.Idle"/>.
    /// </value>
    public ConnectionState State => _state;

    /// <summary>
    /// Changes the state of the component and raises the related event about that state change.
    /// </summary>
    /// <remarks>
    /// Related state events will not be raised when the state specified is the same as the actual state.
    /// </remarks>
    /// <param name="state">
    /// One of the enumeration values that specifies the new state of the component.
    /// </param>
    private void SetState(ConnectionState state)
    {
        // Setting the current state again raises nothing. This matters on rollback only when the
        // state already equals the target.
        if (_state == state) return;
        _state = state;
        // Only the four transition states raise events. Setting Idle, for example on a rollback
        // from Starting, changes the state silently.
        if (_state == ConnectionState.Stopping)
        {
            RaiseStopping(EventArgs.Empty);
            return;
        }

        if (_state == ConnectionState.Starting)
        {
            RaiseStarting(EventArgs.Empty);
            return;
        }

        if (_state == ConnectionState.Stopped)
        {
            RaiseStopped(EventArgs.Empty);
            return;
        }

        if (_state == ConnectionState.Started)
        {
            RaiseStarted(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Attempts to start the component.
    /// </summary>
    /// <returns>
    /// <b>true</b> if the component is successfully started:
    /// Otherwise <b>false</b>
    /// </returns>
    public bool Start()
    {
        bool result = false;

        // Start is accepted only from Idle or Stopped. Calls in any other state, including
        // Started, return false without raising events.
        if (_state == ConnectionState.Idle || _state == ConnectionState.Stopped)
        {
            // Remembered so an exception can put the component back where it was, either Idle or
            // Stopped.
            ConnectionState current = _state;

            try
            {
                // Starting handlers run before RunStart. An exception thrown by a handler also
                // takes the catch path and rolls back.
                SetState(ConnectionState.Starting);
                result = RunStart();
                // Only a true result moves the component to Started. A false result puts it back
                // in its previous state, so Start can be called again, and Start returns false.
                SetState(result ? ConnectionState.Started : current);
            }
            catch
            {
                // Rolling back from Starting to Stopped raises Stopped again, whereas rolling back
                // to Idle raises nothing. If the Started handlers throw, the state falls from
                // Started to the previous state.
                SetState(current);
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Attempts to stop the component.
    /// </summary>
    /// <returns>
    /// <b>true</b> if the component is successfully stopped:
    /// Otherwise <b>false</b>
    /// </returns>
    public bool TryStop()
    {
        bool result = false;

        // Stop is accepted only from Started. A component still in Starting or Stopping, or
        // already Stopped, returns false.
        if (_state == ConnectionState.Started)
        {
            ConnectionState current = _state;

            try
            {
                SetState(ConnectionState.Stopping);
                // Unlike Start, a false result from RunStop still moves the component to Stopped,
                // and only the return value reports the failure.
                result = RunStop();
                SetState(ConnectionState.Stopped);
            }
            catch
            {
                // The rollback goes back to Started, which raises the Started handlers a second
                // time even though no new start took place.
                SetState(current);
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Raised when the component is starting.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void RaiseStarting(EventArgs e)
    {
        // Copied to a local first, so a concurrent removal that nulls the field cannot cause a
        // null call between the check and the invoke.
        EventHandler handler = _starting;
        handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raised when the component started.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void RaiseStarted(EventArgs e)
    {
        EventHandler handler = _started;
        handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raised when the component is stopping.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void RaiseStopping(EventArgs e)
    {
        EventHandler handler = _stopping;
        handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raised when the component stopped.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void RaiseStopped(EventArgs e)
    {
        EventHandler handler = _stopped;
        handler?.Invoke(this, e);
    }
}
