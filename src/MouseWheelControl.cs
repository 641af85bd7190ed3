using System.Drawing;

namespace Ralrator
{
    public enum MouseWheelDir
    {
        UP,
        DOWN
    }

    /// <summary>
    /// A control that handles the wheel itself; location is in screen coordinates.
    /// </summary>
    public interface MouseWheelControl
    {
        bool MouseWheel(MouseWheelDir dir, Point location);
    }
}
