/*
 * Declares the structs that describe what the object picker returns. Each selected object gets one
 * entry, and a list header carries the item and fetched-attribute counts.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSSelection
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzClass;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzUPN;

        /// <summary>
        /// Raw pointer to the fetched attribute values, whose count is cFetchedAttributes in the
        /// enclosing list.
        /// </summary>
        public nint pvarFetchedAttributes;

        public uint flScopeType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSSelectionList
    {
        public uint cItems;

        public uint cFetchedAttributes;

        public DSSelection[] aDsSelection;
    }
}
