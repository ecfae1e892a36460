using System.Drawing;

namespace App.Models
{
    public static class TextFormats
    {
        /// <summary>
        /// Centred both ways, on one line.
        /// </summary>
        public static readonly StringFormat stringFormat_0 = new StringFormat(StringFormatFlags.NoWrap)
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };
    }
}
