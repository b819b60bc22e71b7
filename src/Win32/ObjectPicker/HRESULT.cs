/*
 * Holds HRESULT codes as signed ints for comparing with the results of PreserveSig interop calls.
 */
namespace Obrotro.Win32.ObjectPicker
{
    internal static class HRESULT
    {
        public const int S_OK = 0x00000000;
        public const int S_FALSE = 0x00000001;
        /// <summary>
        /// Codes with the top bit set exceed int.MaxValue, so unchecked reinterprets the bits. For
        /// example, 0x80004001 becomes a negative int, and a negative value marks failure.
        /// </summary>
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        public const int DV_E_FORMATETC = unchecked((int)0x80040064);
        public const int DV_E_TYMED = unchecked((int)0x80040069);
        public const int DV_E_DVASPECT = unchecked((int)0x8004006B);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int E_OUTOFMEMORY = unchecked((int)0X8007000E);
    }
}
