/*
 * Declares the Win32 functions the object picker calls: the directory container browser, window
 * messaging, the SID checks, conversion and account lookup, and LocalFree. The Unicode entry
 * points are named explicitly with ExactSpelling. Functions marked SetLastError let callers read
 * the Win32 error through Marshal.GetLastWin32Error after a failure.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System;
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        [DllImport("dsuiext.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int DsBrowseForContainerW(ref DsBrowseInfo info);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EqualSid(IntPtr sid1, IntPtr sid2);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsValidSid(IntPtr sid);

        /// <summary>
        /// The string that this call returns is allocated by the system and must be released with
        /// LocalFree.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ConvertSidToStringSidW(IntPtr sid, out IntPtr stringSid);

        /// <summary>
        /// The name buffers are raw pointers. The two size arguments go in as buffer lengths in
        /// characters and come back as the lengths needed, which lets a caller query sizes first.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool LookupAccountSidW(
            string systemName,
            IntPtr sid,
            IntPtr name,
            ref uint nameSize,
            IntPtr referencedDomainName,
            ref uint referencedDomainNameSize,
            out Win32Api.SID_NAME_USE use);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr LocalFree(IntPtr mem);
    }
}
