using System;

namespace Belbeto.SqlDialect
{
    /// <summary>
    /// 数据库类型。The parts spell one database several ways; each spelling is an alias of that database's value,
    /// so a comparison with any of them matches.
    /// </summary>
    public enum SqlType
    {
        SqlServer = 0,
        SQLServer = SqlServer,
        SQLSERVER = SqlServer,
        MsSql = SqlServer,
        SqlSever = SqlServer,
        SqlserverType = SqlServer,
        Sql2000 = SqlServer,

        Oracle = 1,
        OracleType = Oracle,
        OracleSql = Oracle,
        OracleServer = Oracle,
        OracleODP = Oracle,
        OracleODPNet = Oracle,

        MySql = 2
    }
}
