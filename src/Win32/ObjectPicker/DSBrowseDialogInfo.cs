/*
 * Declares the managed shapes of the directory browse dialog's interop data. These are a callback
 * delegate, an enum for the format of the returned path, a flags enum, and the browse info struct
 * that carries them. The struct uses sequential layout with Unicode strings, so its fields must
 * stay in the native order and every string crosses as UTF-16. Pointers kept as raw handles are
 * declared as nint rather than marshaled.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Marshaled as a native function pointer when stored in DsBrowseInfo.Callback, so the delegate
    /// instance must stay referenced for as long as the dialog can call it.
    /// </summary>
    internal delegate int BffCallback(nint hwnd, uint uMsg, nint lParam, nint lpData);

    internal enum AdsFormat
    {
        None = 0,
        Windows = 1,
        WindowsNoServer = 2,
        WindowsDn = 3,
        WindowsParent = 4,
        X500 = 5,
        X500NoServer = 6,
        X500Dn = 7,
        X500Parent = 8,
        Server = 9,
        Provider = 10,
        Leaf = 11
    }

    [Flags]
    internal enum Dsbi
    {
        None = 0,
        NoButtons = 0x00000001,
        NoLines = 0x00000002,
        NoLinesAtRoot = 0x00000004,
        CheckBoxes = 0x00000100,
        NoRoot = 0x00010000,
        IncludeHidden = 0x00020000,
        ExpandOnOpen = 0x00040000,
        /// <summary>
        /// 0x00090000 is 0x00080000 combined with the NoRoot bit 0x00010000, so setting this value
        /// also sets NoRoot.
        /// </summary>
        EntireDirectory = 0x00090000,
        ReturnFormat = 0x00100000,
        HasCredentials = 0x00200000,
        IgnoreTreatAsLeaf = 0x00400000,
        SimpleAuthenticate = 0x00800000,
        ReturnObjectClass = 0x01000000
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "Win32 data structure")]
    internal struct DsBrowseInfo
    {
        public int StructSize;

        public nint DlgOwner;

        public string DlgCaption;

        public string TreeViewTitle;

        public nint RootPath;

        public string Path;

        public int PathSize;

        public Dsbi Flags;

        public BffCallback Callback;

        public nint LParam;

        public AdsFormat ReturnFormat;

        public string UserName;

        /// <summary>
        /// Held as a raw pointer, so the caller allocates and frees the password memory itself.
        /// </summary>
        public nint Password;

        public string ObjectClass;

        public int ObjectClassSize;
    }
}
