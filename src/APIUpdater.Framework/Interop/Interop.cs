/*
 * Declares native file deletion for Windows and for POSIX systems. The Windows call returns true
 * on success; unlink returns zero on success.
 */
using System.Runtime.InteropServices;

namespace APIUpdater.Framework.Interop
{
    public static class Win32Interop
    {
        [DllImport("kernel32.dll", EntryPoint = "DeleteFileW", CharSet = CharSet.Unicode)]
        public static extern bool Unlink(string path);
    }

    public static class PosixInterop
    {
        [DllImport("libc", EntryPoint = "unlink")]
        public static extern int Unlink(string path);
    }
}
