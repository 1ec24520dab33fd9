using System;
using System.Runtime.InteropServices;

internal static partial class Win32Interop
{
    internal static partial class MessageBoxInterop
    {
        /// <summary>
        /// Displays a modal dialog box that contains a system icon, a set of buttons, and a brief application-specific message, such as status or error information. The message box returns an integer value that indicates which button the user clicked.
        /// </summary>
        /// <param name="hWnd">A handle to the owner window of the message box to be created. If this parameter is <c>NULL</c>, the message box has no owner window.</param>
        /// <param name="text">The message to be displayed. If the string consists of more than one line, you can separate the lines using a carriage return and/or line feed character between each line.</param>
        /// <param name="caption">The dialog box title. If this parameter is <c>NULL</c>, the default title is Error.</param>
        /// <param name="type">The contents and behavior of the dialog box. This parameter can be a combination of flags from the following groups of flags.</param>
        /// <returns>If the function succeeds, the return value is one of the following menu-item values.</returns>
        [DllImport("user32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern MessageBoxResult ShowMessageBox(IntPtr hWnd, string text, string caption, MessageBoxOptions type);
    }
}
