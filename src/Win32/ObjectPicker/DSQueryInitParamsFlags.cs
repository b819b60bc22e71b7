/*
 * Bit flags for initializing a directory query form. Each value is a separate power of two, so any
 * set combines with OR, for example NOSAVE | HASCREDENTIALS gives 0x21.
 */
namespace Obrotro.Win32.ObjectPicker
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [Flags]
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "Win32 data structure")]
    internal enum DSQueryInitParamsFlags : int
    {
        NOSAVE = 1,
        SAVELOCATION = 2,
        SHOWHIDDENOBJECTS = 4,
        ENABLEADMINFEATURES = 8,
        ENABLEADVANCEDFEATURES = 0x10,
        HASCREDENTIALS = 0x20,
        NOCHOOSECOLUMNS = 0x40,
    }
}
