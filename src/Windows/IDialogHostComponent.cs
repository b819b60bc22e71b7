/*
 * A component that shows itself given a native parent window handle and reports a bool.
 */
namespace Obrotro.Windows
{
    public interface IDialogHostComponent
    {
        bool Show(nint parentHandle);
    }
}
