/*
 * Mirrors a native tree item record for the directory browse dialog. The path and class are
 * pointer strings, while the name and icon location are fixed inline buffers.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "Win32 data structure")]
    internal struct DsbItem
    {
        [MarshalAs(UnmanagedType.U4)]
        public int Size;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string AdsPath;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string ObjectClass;

        [MarshalAs(UnmanagedType.U4)]
        public int Mask;

        [MarshalAs(UnmanagedType.U4)]
        public int State;

        [MarshalAs(UnmanagedType.U4)]
        public int StateMask;

        /// <summary>
        /// Stored inline as 64 UTF-16 characters, or 128 bytes. With the terminating null, at most
        /// 63 characters of a longer name survive marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string DisplayName;

        /// <summary>
        /// Same scheme with 260 characters, so 520 bytes inline and up to 259 usable characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string IconLocation;

        [MarshalAs(UnmanagedType.I4)]
        public int IconResId;
    }
}
