/*
 * Resolves a known-folder GUID to its path through the shell32 SHGetKnownFolderPath call, and
 * returns an empty string when the call fails.
 */
using System;
using System.Runtime.InteropServices;

[System.Security.SuppressUnmanagedCodeSecurity]
internal static class KnownFolders
{
   static class NativeMethods
   {
      [DllImport("shell32.dll", EntryPoint = "SHGetKnownFolderPath", CharSet = CharSet.Unicode)]
      public static extern Int32 SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, UInt32 dwFlags, IntPtr hToken, out string pszPath);
   }

   public static string GetKnownFolderPath(Guid folderId, Environment.SpecialFolderOption option)
   {
      string folderPath;
      // The folder option is passed as the call's flags, and a zero token asks for the current
      // user's folder.
      int hr = NativeMethods.SHGetKnownFolderPath(folderId, (UInt32)option, IntPtr.Zero, out folderPath);
      if (hr != 0)
      {
         return string.Empty;
      }

      return folderPath;
   }
}
