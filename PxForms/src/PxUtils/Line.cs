using System.Drawing;

namespace PxUtils
{
    /// <summary>
    /// The guide line drawn on a signature pad.
    /// </summary>
    public class Line
    {
        public Color Color { get; set; }
        public int Thickness { get; set; }
        public Point Origin { get; set; }
        public Point End { get; set; }
    }
}
