// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase and .Oracle.OracleDatabase
// (not served by any registry): databases bound to the framework's SQL Server and Oracle providers.
using System.Data;
using System.Data.OracleClient;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    /// <summary>
    /// Databases that hand the connection string and the framework's SqlClient or OracleClient
    /// provider factory to the Database base class; Oracle overrides the parameter token with a
    /// colon.
    /// </summary>
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, SqlClientFactory.Instance)
        {
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Oracle
{
    public class OracleDatabase : Database
    {
        public OracleDatabase(string connectionString)
            : base(connectionString, OracleClientFactory.Instance)
        {
        }

        protected override char ParameterToken { get { return ':'; } }

        public void AddParameter(OracleCommand command, string name, OracleType oracleType, int size, ParameterDirection direction,
            bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            OracleParameter parameter = new OracleParameter(BuildParameterName(name), oracleType, size, direction, nullable,
                precision, scale, sourceColumn, sourceVersion, value ?? System.DBNull.Value);
            command.Parameters.Add(parameter);
        }
    }
}
