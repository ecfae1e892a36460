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
        /// Makes the command ready to run: unset values become DBNull and an open transaction of
        /// the connection is attached.
        /// </summary>
        internal DbCommand Prepare(DbTransaction activeTransaction)
        {
            foreach (DbParameter parameter in this.dbCommand.Parameters)
            {
                if (parameter.Value == null) parameter.Value = DBNull.Value;
            }
            if (this.dbCommand.Transaction == null && activeTransaction != null && activeTransaction.Connection != null)
            {
                this.dbCommand.Transaction = activeTransaction;
            }
            return this.dbCommand;
        }
    }
}
