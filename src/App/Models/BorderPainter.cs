using System.Drawing;

namespace App.Models
{
    public static class BorderPainter
    {
        /// <summary>
        /// Draws the border just inside the rectangle, so the right and bottom edges show.
        /// </summary>
        public static void smethod_0(Graphics graphics, Pen pen, Rectangle rectangle)
        {
            graphics.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
        }
    }
}
