/*
 * Defines the choices that configure a GalretiaMessageBox: buttons, icon, option flags and the
 * result.
 */
namespace Obrotro.Windows
{
    using System;

    public enum GalretiaMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
    }

    public enum GalretiaMessageBoxIcon
    {
        Error,
        Warning,
        Information,
        Question,
    }

    /// <summary>
    /// The values are powers of two and can be combined; for example, RightAlign | RtlReading is 6.
    /// </summary>
    [Flags]
    public enum GalretiaMessageBoxOptions
    {
        None                  = 0,
        DefaultDesktopOnly    = 0x00000001,
        RightAlign            = 0x00000002,
        RtlReading            = 0x00000004,
        ServiceNotification   = 0x00000008
    }
    
    public enum GalretiaMessageBoxResult
    {
        OK,
        Cancel,
        Yes,
        No,
        /// <summary>
        /// None is the last member, so default(GalretiaMessageBoxResult) is OK rather than None.
        /// </summary>
        None,
    }
}
