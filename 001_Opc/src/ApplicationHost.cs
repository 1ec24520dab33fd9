/*
 * Holds process-wide application settings behind one abstract host type. The first host
 * constructed becomes the static current host, and every static getter reads through it, returning
 * null or default when no host exists. Each host is also recorded against the managed thread ID
 * that built it, and a second host on the same thread throws. Subclasses supply values by
 * overriding the virtual Read methods and hook into the lifecycle through OnStart,
 * OnBeforeShutdown and OnShutdown. Each instance also carries a string-keyed value bag that
 * GetValue and SetValue read and write.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

internal abstract partial class ApplicationHost {
    /// <summary>
    /// Per-instance bag behind GetValue and SetValue. Keys use the default ordinal string comparer,
    /// and a null key throws ArgumentNullException.
    /// </summary>
    private readonly Dictionary<String, Object> _system;
    /// <summary>
    /// Assigned only while still null, so later hosts never replace the first one.
    /// </summary>
    private static ApplicationHost _current;
    private readonly String _applicationName;
    private readonly Object _tag;
    private readonly String _configPath;
    private readonly Version _version;

    protected ApplicationHost() {
        if (GetCurrent() == null) {
            SetCurrentContext(this);
        }

        Int32 threadId = Thread.CurrentThread.ManagedThreadId;
        // A thread can own at most one host. Constructing another on the same thread throws before
        // anything is registered or the bag is created.
        if (_table.ContainsKey(threadId)) {
            throw new InvalidOperationException();
        }
        _table.Add(threadId, this);

        _system = new Dictionary<string, object>();
    }

    /// <summary>
    /// Maps a thread ID to the host built on that thread. The constructor adds one entry per
    /// thread.
    /// </summary>
    private static readonly Dictionary<Int32, ApplicationHost> _table = new Dictionary<int, ApplicationHost>();

    public static String GetApplicationName() {
        return GetCurrent()?.ReadApplicationName();
    }

    /// <summary>
    /// Unlike GetCurrent, this returns the host constructed on the calling thread, or null if that
    /// thread built none.
    /// </summary>
    public static ApplicationHost GetInstanceForThread() {
        Int32 threadId = Thread.CurrentThread.ManagedThreadId;
        if (_table.ContainsKey(threadId)) {
            return _table[threadId];
        }
        return null;
    }

    public static Object GetTag() {
        return GetCurrent()?.ReadTag();
    }

    public static String GetConfigPath() {
        return GetCurrent()?.ReadConfigPath();
    }

    /// <summary>
    /// A null, empty or whitespace-only path from ReadProcessPath yields null, which makes
    /// StartProcess fall back to the main module path.
    /// </summary>
    public static String GetProcessDirectory() {
        ApplicationHost host = GetCurrent();
        if (host == null) {
            return null;
        }

        String location = host.ReadProcessPath();
        if (location == null) {
            return null;
        }

        return location.TrimOrNull();
    }

    public static ApplicationIdentifier GetIdentifier() {
        return GetCurrent()?.ReadIdentifier() ?? default(ApplicationIdentifier);
    }

    public static ApplicationHost GetCurrent() {
        return _current;
    }

    private static void SetCurrentContext(ApplicationHost host) {
        _current = host;
    }

    public static Version GetVersion() {
        return GetCurrent()?.ReadVersion();
    }

    public virtual String ReadProcessPath() {
        return Process.GetCurrentProcess().MainModule.FileName;
    }

    public virtual String ReadApplicationName() {
        return _applicationName;
    }

    public virtual Object ReadTag() {
        return _tag;
    }

    public virtual String ReadConfigPath() {
        return _configPath;
    }

    public virtual ApplicationIdentifier ReadIdentifier() {
        return default(ApplicationIdentifier);
    }

    public virtual Version ReadVersion() {
        return _version;
    }

    public static Process StartProcess(String[] arguments) {
        // Starts the path from GetProcessDirectory, which returns the executable path itself and
        // not a directory; arguments are quoted where needed and joined with spaces.
        return Process.Start(GetProcessDirectory() ?? Process.GetCurrentProcess().MainModule.FileName, String.Join(" ", Array.ConvertAll(arguments, QuoteArgument)));
    }

    /// <summary>
    /// Quotes one argument by the usual backslash-and-quote rules so a command-line parser reads it
    /// back unchanged. Example: my dir\ becomes "my dir\\", and say "hi" becomes "say \"hi\"".
    /// </summary>
    private static String QuoteArgument(String argument) {
        // An empty or null argument becomes a pair of quotes so it is not lost when the arguments
        // are joined with spaces.
        if (String.IsNullOrEmpty(argument)) {
            return "\"\"";
        }
        // Text without whitespace or quotes passes through untouched, even when it contains
        // backslashes.
        if (argument.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0) {
            return argument;
        }
        StringBuilder builder = new StringBuilder("\"");
        Int32 backslashes = 0;
        foreach (Char c in argument) {
            if (c == '\\') {
                backslashes++;
                continue;
            }
            // Before a quote, n pending backslashes become 2n+1 so the quote itself is escaped.
            // Before any other character they are written as they were.
            builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
            backslashes = 0;
            builder.Append(c);
        }
        // Trailing backslashes are doubled so they do not escape the closing quote.
        builder.Append('\\', backslashes * 2);
        builder.Append('"');
        return builder.ToString();
    }

    /// <summary>
    /// Returns default(T) when the key is missing or the stored value is not a T, which includes a
    /// stored null.
    /// </summary>
    public T GetValue<T>(String key) {
        Object value;

        if (_system.TryGetValue(key, out value) && value is T) {
            T result = (T)value;
            return result;
        }

        return default(T);
    }

    public void Start() {
        OnStart();
    }

    /// <summary>
    /// Order matters here. OnBeforeShutdown runs before ReadExitCode is called, and OnShutdown runs
    /// after the code is stored in Environment.ExitCode.
    /// </summary>
    public void Shutdown() {
        OnBeforeShutdown();
        Environment.ExitCode = ReadExitCode();
        OnShutdown();
    }

    /// <summary>
    /// Adds a new key or overwrites the value of an existing one.
    /// </summary>
    public void SetValue<T>(String key, T value) {
        if (_system.ContainsKey(key)) {
            _system[key] = value;
        }
        else {
            _system.Add(key, value);
        }
    }

    protected virtual void OnShutdown() {
    }

    protected virtual void OnBeforeShutdown() {
    }

    protected virtual void OnStart() {
    }
}
