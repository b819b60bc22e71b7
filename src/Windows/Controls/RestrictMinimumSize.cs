using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// This class is a workaround for GOT-518178: DockableContent and DockablePane both out of sync when MinimumSize is set
    /// </summary>
    /// <remarks>Don't yet know why the InvalidateMeasure is called while Measuring.</remarks>
    public class RestrictMinimumSize : Decorator
    {
        private Size _lastArrangeSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (this._lastArrangeSize != arrangeSize)
            {
                this._lastArrangeSize = arrangeSize;
                base.MeasureOverride(arrangeSize);
            }
            return base.ArrangeOverride(arrangeSize);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(new Size(Math.Min(_lastArrangeSize.Width, constraint.Width), Math.Min(_lastArrangeSize.Height, constraint.Height)));
            return Size.Empty;
        }
    }
}
