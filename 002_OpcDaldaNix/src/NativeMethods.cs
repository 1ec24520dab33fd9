/*
 * Nested static classes hold the user32 MessageBoxW import.
 */
using System.Runtime.InteropServices;

internal static partial class NativeMethods {
    internal static partial class User32 {
        /// <summary>
        /// ExactSpelling binds only the wide-character export, with strings marshaled as UTF-16.
        /// </summary>
        [DllImportAttribute("user32.dll", EntryPoint="MessageBoxW", ExactSpelling=true, CharSet=  CharSet.Unicode)]
        public static extern MessageBoxResult MessageBoxW(System.IntPtr owner, string text, string caption, MessageBoxOptions options);
    }
}
