// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.Database (not served by any registry).
// Only the members the portal calls, doing the work over ADO.NET with the connection's DbProviderFactory.
// The three UpdateDataSet forms that take table names are called by the portal although the library has
// no such overloads: they build their insert, update and delete commands with the provider's command builder.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
        private readonly string connectionString;
        private readonly DbProviderFactory dbProviderFactory;

        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            if (string.IsNullOrEmpty(connectionString)) throw new ArgumentException("connectionString");
            if (dbProviderFactory == null) throw new ArgumentNullException("dbProviderFactory");
            this.connectionString = connectionString;
            this.dbProviderFactory = dbProviderFactory;
        }

        public string ConnectionString { get { return connectionString; } }

        public DbProviderFactory DbProviderFactory { get { return dbProviderFactory; } }

        /// <summary>The character that marks a parameter in SQL text and in parameter names.</summary>
        protected virtual char ParameterToken { get { return '@'; } }

        public virtual DbConnection CreateConnection()
        {
            DbConnection connection = dbProviderFactory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        public virtual string BuildParameterName(string name)
        {
            // Enterprise Library's base Database, which its GenericDatabase does not override,
            // returns the name unchanged and leaves the token to provider subclasses such as
            // SqlDatabase. This stub prefixes '@' for every database.
            if (string.IsNullOrEmpty(name) || name[0] == ParameterToken) return name;
            return ParameterToken + name;
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            return CreateCommand(CommandType.Text, query);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType)
        {
            AddInParameter(command, name, dbType, null);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = BuildParameterName(name);
            parameter.DbType = dbType;
            parameter.Direction = ParameterDirection.Input;
            parameter.Value = ToDbValue(value, dbType);
            command.Parameters.Add(parameter);
        }

        public virtual void SetParameterValue(DbCommand command, string parameterName, object value)
        {
            DbParameter parameter = command.Parameters[BuildParameterName(parameterName)];
            parameter.Value = ToDbValue(value, parameter.DbType);
        }

        public virtual DataSet ExecuteDataSet(DbCommand command)
        {
            DataSet dataSet = new DataSet();
            LoadDataSet(command, dataSet, new string[] { "Table" });
            return dataSet;
        }

        public virtual DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            DataSet dataSet = new DataSet();
            LoadDataSet(command, dataSet, new string[] { "Table" }, transaction);
            return dataSet;
        }

        public virtual DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            return ExecuteDataSet(CreateCommand(commandType, commandText));
        }

        public virtual DataSet ExecuteDataSet(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteDataSet(CreateCommand(commandType, commandText), transaction);
        }

        public virtual DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            DataSet dataSet = new DataSet();
            LoadDataSet(storedProcedureName, dataSet, new string[] { "Table" }, parameterValues);
            return dataSet;
        }

        public virtual int ExecuteNonQuery(DbCommand command)
        {
            return Run(command, null, c => c.ExecuteNonQuery());
        }

        public virtual int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            return Run(command, transaction, c => c.ExecuteNonQuery());
        }

        public virtual int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(CreateCommand(commandType, commandText));
        }

        public virtual int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(CreateCommand(commandType, commandText), transaction);
        }

        public virtual int ExecuteNonQuery(DbTransaction transaction, string storedProcedureName, params object[] parameterValues)
        {
            DbCommand command = GetStoredProcCommand(storedProcedureName);
            return Run(command, transaction, c => { AssignParameters(c, parameterValues); return c.ExecuteNonQuery(); });
        }

        public virtual object ExecuteScalar(DbCommand command)
        {
            return Run(command, null, c => c.ExecuteScalar());
        }

        public virtual object ExecuteScalar(DbCommand command, DbTransaction transaction)
        {
            return Run(command, transaction, c => c.ExecuteScalar());
        }

        public virtual object ExecuteScalar(CommandType commandType, string commandText)
        {
            return ExecuteScalar(CreateCommand(commandType, commandText));
        }

        public virtual object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteScalar(CreateCommand(commandType, commandText), transaction);
        }

        /// <summary>Fills the data set; result set i goes into the table named tableNames[i].</summary>
        public virtual void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            LoadDataSet(command, dataSet, tableNames, null);
        }

        /// <summary>
        /// The library throws ArgumentException for a null or empty tableNames array or an empty
        /// name. This stub checks none of these, and an empty array adds no mappings, so result
        /// sets keep their default Table names.
        /// </summary>
        public virtual void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames, DbTransaction transaction)
        {
            Run(command, transaction, c =>
            {
                DbDataAdapter adapter = dbProviderFactory.CreateDataAdapter();
                adapter.SelectCommand = c;
                for (int i = 0; i < tableNames.Length; i++)
                    adapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, tableNames[i]);
                return adapter.Fill(dataSet);
            });
        }

        public virtual void LoadDataSet(string storedProcedureName, DataSet dataSet, string[] tableNames, params object[] parameterValues)
        {
            DbCommand command = GetStoredProcCommand(storedProcedureName);
            Run(command, null, c =>
            {
                AssignParameters(c, parameterValues);
                DbDataAdapter adapter = dbProviderFactory.CreateDataAdapter();
                adapter.SelectCommand = c;
                for (int i = 0; i < tableNames.Length; i++)
                    adapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, tableNames[i]);
                return adapter.Fill(dataSet);
            });
        }

        public int UpdateDataSet(DataSet dataSet, string dbTableName, string dataTableName)
        {
            return UpdateDataSet(dataSet, new string[] { dbTableName }, new string[] { dataTableName }, null);
        }

        public int UpdateDataSet(DataSet dataSet, string dbTableName, string dataTableName, DbTransaction transaction)
        {
            return UpdateDataSet(dataSet, new string[] { dbTableName }, new string[] { dataTableName }, transaction);
        }

        /// <summary>
        /// Writes the changed rows of each data table into the database table of the same index, in order.
        /// Only the columns that the data table and the database table share are written; rows are found by
        /// the database table's primary key.
        /// </summary>
        public int UpdateDataSet(DataSet dataSet, string[] dbTableNames, string[] dataTableNames, DbTransaction transaction)
        {
            int count = 0;
            for (int i = 0; i < dbTableNames.Length; i++)
            {
                DataTable dataTable = dataSet.Tables[dataTableNames[i]];
                DbCommand select = GetSqlStringCommand("SELECT * FROM " + dbTableNames[i] + " WHERE 1=0");
                count += Run(select, transaction, c =>
                {
                    DbCommandBuilder builder = dbProviderFactory.CreateCommandBuilder();
                    List<string> columns = new List<string>();
                    using (DbDataReader reader = c.ExecuteReader(CommandBehavior.SchemaOnly))
                    {
                        for (int field = 0; field < reader.FieldCount; field++)
                        {
                            if (dataTable.Columns.Contains(reader.GetName(field)))
                                columns.Add(builder.QuoteIdentifier(reader.GetName(field)));
                        }
                    }
                    c.CommandText = "SELECT " + string.Join(",", columns) + " FROM " + dbTableNames[i];
                    DbDataAdapter adapter = dbProviderFactory.CreateDataAdapter();
                    adapter.SelectCommand = c;
                    builder.DataAdapter = adapter;
                    builder.ConflictOption = ConflictOption.OverwriteChanges;
                    adapter.InsertCommand = builder.GetInsertCommand();
                    adapter.UpdateCommand = builder.GetUpdateCommand();
                    adapter.DeleteCommand = builder.GetDeleteCommand();
                    foreach (DbCommand command in new DbCommand[] { adapter.InsertCommand, adapter.UpdateCommand, adapter.DeleteCommand })
                    {
                        command.Connection = c.Connection;
                        command.Transaction = c.Transaction;
                    }
                    return adapter.Update(dataSet, dataTableNames[i]);
                });
            }
            return count;
        }

        protected DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            DbCommand command = dbProviderFactory.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        /// <summary>
        /// Runs the command on the transaction's connection, or on a new connection that is closed afterwards.
        /// </summary>
        private T Run<T>(DbCommand command, DbTransaction transaction, Func<DbCommand, T> work)
        {
            if (transaction != null)
            {
                command.Connection = transaction.Connection;
                command.Transaction = transaction;
                return work(command);
            }
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                try
                {
                    return work(command);
                }
                finally
                {
                    command.Connection = null;
                }
            }
        }

        /// <summary>
        /// Asks the database for the stored procedure's parameters, then gives them the values in order.
        /// </summary>
        private void AssignParameters(DbCommand command, object[] parameterValues)
        {
            // The library's GenericDatabase throws NotSupportedException on parameter discovery,
            // and the library caches discovered parameters. This stub instead derives them on each
            // call through a public static DeriveParameters on the provider's command builder.
            DbCommandBuilder builder = dbProviderFactory.CreateCommandBuilder();
            MethodInfo derive = builder.GetType().GetMethod("DeriveParameters", BindingFlags.Public | BindingFlags.Static);
            if (derive == null)
                throw new NotSupportedException("The provider cannot discover the parameters of " + command.CommandText);
            derive.Invoke(null, new object[] { command });
            int index = 0;
            foreach (DbParameter parameter in command.Parameters)
            {
                if (parameter.Direction == ParameterDirection.ReturnValue) continue;
                if (parameter.Direction == ParameterDirection.Output) { index++; continue; }
                if (parameterValues == null || index >= parameterValues.Length) break;
                parameter.Value = ToDbValue(parameterValues[index++], parameter.DbType);
            }
        }

        private static object ToDbValue(object value, DbType dbType)
        {
            if (value == null) return DBNull.Value;
            if (value is Enum)
            {
                if (dbType == DbType.String || dbType == DbType.AnsiString || dbType == DbType.StringFixedLength || dbType == DbType.AnsiStringFixedLength)
                    return value.ToString();
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }
            return value;
        }
    }

    /// <summary>A database reached through any ADO.NET provider.</summary>
    public class GenericDatabase : Database
    {
        public GenericDatabase(string connectionString, DbProviderFactory dbProviderFactory)
            : base(connectionString, dbProviderFactory)
        {
        }
    }
}
