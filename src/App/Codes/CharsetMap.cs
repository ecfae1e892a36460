using System.Text;

namespace App.Codes
{
    /// <summary>
    /// A charset conversion: a string is carried from one charset into another, so that it holds
    /// only what the target charset can hold (the rest becomes the target's replacement character).
    /// </summary>
    public class CharsetMap
    {
        private readonly Encoding encodingFrom;
        private readonly Encoding encodingTo;

        public CharsetMap(string from, string to)
        {
            this.encodingFrom = Encoding.GetEncoding(from);
            this.encodingTo = Encoding.GetEncoding(to);
        }

        /// <summary>
        /// A string comes back converted; any other value as it is.
        /// </summary>
        public object method_0(object v)
        {
            string text = v as string;
            if (text == null)
            {
                return v;
            }
            return this.encodingTo.GetString(Encoding.Convert(this.encodingFrom, this.encodingTo, this.encodingFrom.GetBytes(text)));
        }
    }
}
