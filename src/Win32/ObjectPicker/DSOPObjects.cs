/*
 * Declares the interop structs that configure the directory object picker. Per-scope settings
 * carry their filter flags nested inline, and the overall init info points to an unmanaged array
 * of those scopes. Field order follows the native layout, so fields must not be reordered.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_SCOPE_INIT_INFO
    {
        public uint cbSize;

        public uint flType;

        public uint flScope;

        /// <summary>
        /// Embedded by value, so its four uint fields sit inline between flScope and pwzDcName.
        /// </summary>
        public DsopFilterFlags FilterFlags;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzDcName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;

        /// <summary>
        /// Left for the native side to fill with a result code for this scope.
        /// </summary>
        public uint hr;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_INIT_INFO
    {
        public uint cbSize;

        public nint pwzTargetComputer;

        public uint cDsScopeInfos;

        /// <summary>
        /// Points to unmanaged memory holding cDsScopeInfos consecutive DSOP_SCOPE_INIT_INFO
        /// structs, so the count and the buffer must agree.
        /// </summary>
        public nint aDsScopeInfos;

        public uint flOptions;

        public uint cAttributesToFetch;

        public nint apwzAttributeNames;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_UPLEVEL_FILTER_FLAGS
    {
        public uint flBothModes;

        public uint flMixedModeOnly;

        public uint flNativeModeOnly;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DsopFilterFlags
    {
        public DSOP_UPLEVEL_FILTER_FLAGS Uplevel;

        public uint flDownlevel;
    }
}
