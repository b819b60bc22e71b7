/*
 * Carries the settings for opening a query window across the native boundary, laid out field by
 * field in declaration order.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct OpenQueryWindow
    {
        /// <summary>
        /// Set to the marshalled size of this struct.
        /// </summary>
        public int StructSize;

        public OpenQueryWindowFlags Flags;

        public Guid HandlerClsid;

        public nint HandlerParameters;

        public Guid DefaultFormClsid;

        public nint PersistQuery;

        public nint FormParameters;
    }
}
