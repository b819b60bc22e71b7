/*
 * Lists the vertical directions a reveal can run in, or none.
 */
namespace Obrotro.Windows.Controls
{
    public enum VerticalRevealMode
    {
        None,

        FromTopToBottom,

        FromBottomToTop,

        FromCenterToEdge,
    }
}
