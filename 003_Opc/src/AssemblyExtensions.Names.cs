// The assembly lookups stand under a second name in the callers; it points at AssemblyExtensions.
global using AssemblyScanner = AssemblyExtensions;
