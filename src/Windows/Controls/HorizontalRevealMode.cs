/*
 * Lists the horizontal directions a reveal can run in, or none.
 */
namespace Obrotro.Windows.Controls
{
    public enum HorizontalRevealMode
    {
        None,

        FromLeftToRight,

        FromRightToLeft,

        FromCenterToEdge,
    }
}
