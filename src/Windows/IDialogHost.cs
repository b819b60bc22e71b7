/*
 * Declares one ShowDialog overload per dialog kind (WPF window, WinForms form, common dialog or
 * custom component), each giving back a bool.
 */
using System.Windows;
using System.Windows.Forms;

namespace Obrotro.Windows
{
    public interface IDialogHost
    {
        bool ShowDialog(Window dialog);

        bool ShowDialog(Form dialog);

        bool ShowDialog(CommonDialog dialog);

        bool ShowDialog(IDialogHostComponent component);
    }
}
