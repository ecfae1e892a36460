using System;

namespace App.Models
{
    public static class ExceptionLogger
    {
        /// <summary>
        /// Writes the exception with its stack to the error output; never throws.
        /// </summary>
        public static void HandlerException(Exception ex)
        {
            try
            {
                Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + smethod_3(ex));
            }
            catch
            {
            }
        }

        /// <summary>
        /// The full text of the exception, inner exceptions and stack trace included.
        /// </summary>
        public static string smethod_3(Exception ex)
        {
            return ex == null ? null : ex.ToString();
        }
    }
}
