/*
 * Declares the COM interface that opens a directory query window under a parent handle and hands
 * back the selection as a data object.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("ab50dec0-6f1d-11d0-a1c4-00aa00c16e65")]
    internal interface ICommonQuery
    {
        int OpenQueryWindow(nint hwdnParent, ref OpenQueryWindow pQueryWnd, out IDataObject ppDataObj);
    }
}
