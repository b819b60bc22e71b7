namespace Obrotro.Windows
{
    using System;

    public enum CtxMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
    }

    public enum CtxMessageBoxIcon
    {
        Error,
        Warning,
        Information,
        Question,
    }

    [Flags]
    public enum CtxMessageBoxOptions
    {
        None                  = 0,
        DefaultDesktopOnly    = 0x00000001,
        RightAlign            = 0x00000002,
        RtlReading            = 0x00000004,
        ServiceNotification   = 0x00000008
    }
    
    public enum CtxMessageBoxResult
    {
        OK,
        Cancel,
        Yes,
        No,
        None,
    }
}
