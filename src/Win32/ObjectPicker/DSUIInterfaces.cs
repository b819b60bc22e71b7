/*
 * Declares the COM interfaces used to run the object picker and read its result. The picker is
 * initialized, its dialog invoked, and the returned data object queried for the selection. Methods
 * are bound by vtable slot, so their order must match the native interfaces exactly.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7")]
    internal interface IDsObjectPicker
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT instead of throwing, so callers compare it with
        /// the HRESULT constants. Initialize must succeed before InvokeDialog is called.
        /// </summary>
        [PreserveSig]
        int Initialize(ref DSOP_INIT_INFO pInitInfo);

        [PreserveSig]
        int InvokeDialog(nint hwnd, out IDataObjectInterop lpDataObject);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000010e-0000-0000-C000-000000000046")]
    internal interface IDataObjectInterop
    {
        [PreserveSig]
        int GetData(ref FORMATETC pFormatEtc, nint b);

        /// <summary>
        /// Without PreserveSig, a failing HRESULT here surfaces as an exception rather than a
        /// return value.
        /// </summary>
        void GetDataHere(ref FORMATETC pFormatEtc, ref STGMEDIUM b);

        [PreserveSig]
        int QueryGetData(ref FORMATETC pFormatEtc);

        [PreserveSig]
        int GetCanonicalFormatEtc(nint a, nint b);

        [PreserveSig]
        int SetData(nint a, nint b, int c);

        [PreserveSig]
        int EnumFormatEtc(uint a, nint b);

        [PreserveSig]
        int DAdvise(nint a, uint b, nint c, ref uint d);

        [PreserveSig]
        int DUnadvise(uint a);

        [PreserveSig]
        int EnumDAdvise(nint a);
    }
}
