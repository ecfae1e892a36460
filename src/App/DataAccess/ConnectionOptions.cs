using System;

namespace App.DataAccess
{
    /// <summary>
    /// Options a connector folds into its connection string: timeouts (seconds), the MySQL
    /// charset, pooling, and the address's ConnectionComplex (a Connection_MySQL or a
    /// Connection_SQLServer, or null).
    /// </summary>
    public class ConnectionOptions
    {
        private int connectTimeout;
        private int commandTimeout;
        private string charset;
        private object connectionComplex;
        private bool pooling = true;

        /// <summary>
        /// The registry passes its query timeout here; it bounds both the connect and the
        /// commands.
        /// </summary>
        public ConnectionOptions(int connectTimeout, string charset, object connectionComplex)
            : this(connectTimeout, connectTimeout, charset, connectionComplex)
        {
        }

        public ConnectionOptions(int connectTimeout, int commandTimeout, string charset, object connectionComplex)
        {
            this.connectTimeout = connectTimeout;
            this.commandTimeout = commandTimeout;
            this.charset = charset;
            this.connectionComplex = connectionComplex;
        }

        public int ConnectTimeout
        {
            get { return this.connectTimeout; }
        }

        public int CommandTimeout
        {
            get { return this.commandTimeout; }
        }

        public string Charset
        {
            get { return this.charset; }
        }

        public object ConnectionComplex
        {
            get { return this.connectionComplex; }
        }

        /// <summary>
        /// Connection pooling; the worker turns it off when it retries lost connections.
        /// </summary>
        public bool Boolean_0
        {
            get { return this.pooling; }
            set { this.pooling = value; }
        }
    }
}
