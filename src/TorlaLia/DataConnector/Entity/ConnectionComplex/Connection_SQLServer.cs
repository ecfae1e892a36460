/*
 * Holds an on/off flag and a text value, each a property over its own field with no checks.
 */
using System.ComponentModel;

namespace TorlaLia.DataConnector.Entity.ConnectionComplex
{
    public class Connection_SQLServer
    {
        /// <summary>
        /// DefaultValue is only metadata; the field initializer is what makes the flag start false.
        /// </summary>
        [DefaultValue(false)]
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }

        private bool enabled = false;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        private string text;

    }
}
