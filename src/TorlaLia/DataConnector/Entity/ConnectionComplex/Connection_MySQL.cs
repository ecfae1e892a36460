/*
 * Holds the settings for a MySQL connection: server host, database name and the on/off switches
 * for pooling, compression, reconnecting and zero date-times. The class only stores these values.
 */
namespace TorlaLia.DataConnector.Entity.ConnectionComplex
{
    public class Connection_MySQL
    {
        private bool _isPooled;
        /// <summary>
        /// The DefaultValue attribute only tells designers and serializers that false is the
        /// default value. The field itself starts as false because that is the default value of a
        /// bool.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsPooled
        {
            get { return this._isPooled; }
            set { this._isPooled = value; }
        }

        /// <summary>
        /// The host and database name have no default attribute and start as null.
        /// </summary>
        private string _serverHost;
        private string _databaseName;
        private bool _useCompression;
        private bool _autoReconnect;
        private bool _allowZeroDateTime;

        public string ServerHost
        {
            get { return this._serverHost; }
            set { this._serverHost = value; }
        }

        public string DatabaseName
        {
            get { return this._databaseName; }
            set { this._databaseName = value; }
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool UseCompression
        {
            get { return this._useCompression; }
            set { this._useCompression = value; }
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool AutoReconnect
        {
            get { return this._autoReconnect; }
            set { this._autoReconnect = value; }
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool AllowZeroDateTime
        {
            get { return this._allowZeroDateTime; }
            set { this._allowZeroDateTime = value; }
        }

    }
}
