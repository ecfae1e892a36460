using System.Drawing;

namespace App.Models
{
    /// <summary>
    /// Colours and font of the calendar head.
    /// </summary>
    public class HeadStyle
    {
        private Brush _brush_1;

        /// <summary>
        /// Background; none when null.
        /// </summary>
        public Brush Brush_1
        {
            get { return _brush_1; }
            set { _brush_1 = value; }
        }

        private Pen _pen_0 = SystemPens.ControlDark;

        /// <summary>
        /// Border.
        /// </summary>
        public Pen Pen_0
        {
            get { return _pen_0; }
            set { _pen_0 = value; }
        }

        private Font _font_0 = SystemFonts.DefaultFont;

        /// <summary>
        /// Title font.
        /// </summary>
        public Font Font_0
        {
            get { return _font_0; }
            set { _font_0 = value; }
        }

        private Brush _brush_0 = SystemBrushes.ControlText;

        /// <summary>
        /// Title colour.
        /// </summary>
        public Brush Brush_0
        {
            get { return _brush_0; }
            set { _brush_0 = value; }
        }

        public HeadStyle()
        {
        }
    }
}
