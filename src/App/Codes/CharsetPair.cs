using System.Text;

namespace App.Codes
{
    /// <summary>
    /// A forced charset: the characters of a string are taken as bytes of one charset and read again
    /// as text of another, e.g. Latin-1 text that really holds UTF-8 bytes.
    /// </summary>
    public class CharsetPair
    {
        private readonly Encoding encodingFrom;
        private readonly Encoding encodingTo;

        public CharsetPair(string fromEnc, string toEnc)
        {
            this.encodingFrom = Encoding.GetEncoding(fromEnc);
            this.encodingTo = Encoding.GetEncoding(toEnc);
        }

        /// <summary>
        /// A string comes back re-read; any other value as it is.
        /// </summary>
        public object method_0(object v)
        {
            string text = v as string;
            if (text == null)
            {
                return v;
            }
            return this.encodingTo.GetString(this.encodingFrom.GetBytes(text));
        }
    }
}
