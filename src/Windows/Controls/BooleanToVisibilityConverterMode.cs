/*
 * Lists four pairings of a boolean value with a collapsed or hidden result.
 */
namespace Obrotro.Windows.Controls
{
    public enum BooleanToVisibilityConverterMode
    {
        FalseCollapsed,

        FalseHidden,

        TrueCollapsed,

        TrueHidden,
    }
}
