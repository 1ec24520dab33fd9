/*
 * Terminates the process at once on an OutOfMemoryException. Otherwise it returns true, so it can
 * sit in a catch filter.
 */
using System;

internal static class ExceptionExtensions {
    public static Boolean FailFastOnOutOfMemory(this Exception ex) {
        if (ex as OutOfMemoryException != null) {
            Environment.FailFast(ex.Message, ex);
        }

        return true;
    }
}
