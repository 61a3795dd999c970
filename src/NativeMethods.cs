/*
 * Calls user32 DestroyIcon to free an icon handle; it returns false on failure, and SetLastError
 * keeps the error code readable.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeMethods
{
    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool DestroyIcon(IntPtr hIcon);
}
