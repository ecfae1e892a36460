using System;

namespace App.Codes
{
    /// <summary>
    /// A charset conversion of string values. Declaration only, so that DbSyncWorker compiles;
    /// [engine-options] (issue 6) implements it.
    /// </summary>
    internal class CharsetMap
    {
        public CharsetMap(string fromEncoding, string toEncoding)
        {
            throw new NotSupportedException("Charset conversion is not implemented yet.");
        }

        public object method_0(object value)
        {
            throw new NotSupportedException("Charset conversion is not implemented yet.");
        }
    }
}
