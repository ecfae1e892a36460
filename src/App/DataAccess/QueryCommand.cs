using System;
using System.Data;
using System.Data.Common;

namespace App.DataAccess
{
    /// <summary>
    /// One ADO.NET command made by IDatabaseConnector.CreateCommand, bound to the connector's
    /// connection. Parameter values may stay null until the command runs; they go out as DBNull.
    /// </summary>
    public class QueryCommand
    {
        private DbCommand dbCommand;

        public QueryCommand(DbCommand command)
        {
            this.dbCommand = command;
        }

        public DbCommand DbCommand_0
        {
            get { return this.dbCommand; }
        }

        public DbParameter AddParameter(string name, object value)
        {
            DbParameter parameter = this.dbCommand.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            this.dbCommand.Parameters.Add(parameter);
            return parameter;
        }

        public void method_7(DbTransaction transaction)
        {
            this.dbCommand.Transaction = transaction;
        }

        /// <summary>
        /// Unless the command holds a live transaction of its own, it takes the connection's
        /// open one (or none).
        /// </summary>
        internal QueryCommand Attach(DbTransaction openTransaction)
        {
            DbTransaction current = this.dbCommand.Transaction;
            if (current == null || current.Connection == null)
            {
                this.dbCommand.Transaction = openTransaction != null && openTransaction.Connection != null ? openTransaction : null;
            }
            return this;
        }

        /// <summary>
        /// Values still unset go out as DBNull.
        /// </summary>
        internal DbCommand Prepare()
        {
            foreach (DbParameter parameter in this.dbCommand.Parameters)
            {
                if (parameter.Value == null) parameter.Value = DBNull.Value;
            }
            return this.dbCommand;
        }
    }
}
