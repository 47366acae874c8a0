using System;
using System.Data;
using Belbeto.SqlDialect;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>The rules the jobs rest on: the MariaDB dialect, the Database stand-in and DBTransScope.</summary>
    public class SqlDialectTests
    {
        private static string NewId()
        {
            return SqlDialectFactory.ConvertGuidToId(Guid.NewGuid());
        }

        private static int CountItems(string paramId)
        {
            return Convert.ToInt32(PortalDb.Scalar("SELECT COUNT(*) FROM PortalParamItem WHERE ParamId=@p0", paramId));
        }

        [Fact]
        public void DialectOfTheDefaultConnectionIsMySqlWithItsMarkers()
        {
            var dialect = SqlDialectFactory.DBDialectInstance;

            Assert.Equal(SqlType.MySql, dialect.SqlDialectType);
            Assert.Equal("@Id", dialect.ParameterIdFlag);
            Assert.Equal("UPDATE T SET A=@p_a WHERE ID=@p_id AND B=@x", dialect.FormatSql("UPDATE T SET A={1} WHERE ID={0} AND B={2}", "p_id", "p_a", "@x"));
            Assert.Equal("A6E28266-082B-40E8-9A8F-01FAE1060F6A", SqlDialectFactory.ConvertGuidToId(new Guid("a6e28266-082b-40e8-9a8f-01fae1060f6a")));
        }

        [Fact]
        public void SpellingsOfOneDatabaseAreOneValue()
        {
            Assert.Equal(SqlType.SqlServer, SqlType.SQLServer);
            Assert.Equal(SqlType.SqlServer, SqlType.Sql2000);
            Assert.Equal(SqlType.Oracle, SqlType.OracleODPNet);
            Assert.NotEqual(SqlType.Oracle, SqlType.MySql);
        }

        [Fact]
        public void ParametersTakeBareOrPrefixedNamesAndNullBecomesDbNull()
        {
            var db = AppConfig.PortalDataBase;
            string itemId = NewId(), paramId = NewId();
            var insert = db.GetSqlStringCommand("INSERT INTO PortalParamItem (ItemId,ParamId,ItemValue,ItemText,Sort,Flag) VALUES (@itemId,@paramId,@v,@t,@sort,@flag)");
            db.AddInParameter(insert, "itemId", DbType.String, itemId);
            db.AddInParameter(insert, "@paramId", DbType.String, paramId);
            db.AddInParameter(insert, "v", DbType.String, null);
            db.AddInParameter(insert, "t", DbType.String);
            db.SetParameterValue(insert, "t", "text");
            db.AddInParameter(insert, "sort", DbType.Int32, DayOfWeek.Tuesday);
            db.AddInParameter(insert, "flag", DbType.Int32, 1);
            Assert.Equal(1, db.ExecuteNonQuery(insert));

            DataRow row = db.ExecuteDataSet(CommandType.Text, "SELECT * FROM PortalParamItem WHERE ItemId='" + itemId + "'").Tables[0].Rows[0];
            Assert.Equal(DBNull.Value, row["ItemValue"]);
            Assert.Equal("text", row["ItemText"]);
            Assert.Equal(2, Convert.ToInt32(row["Sort"]));
            db.ExecuteNonQuery(CommandType.Text, "DELETE FROM PortalParamItem WHERE ParamId='" + paramId + "'");
        }

        [Fact]
        public void UpdateDataSetByTableNameInsertsUpdatesAndDeletes()
        {
            var db = AppConfig.PortalDataBase;
            string paramId = NewId(), keep = NewId(), drop = NewId();
            var ds = new DataSet();
            var cmd = db.GetSqlStringCommand("SELECT * FROM PortalParamItem WHERE ParamId=@p");
            db.AddInParameter(cmd, "p", DbType.String, paramId);
            db.LoadDataSet(cmd, ds, new[] { "Items" });
            DataTable items = ds.Tables["Items"];
            items.Rows.Add(keep, paramId, "1", "one", 1, 1);
            items.Rows.Add(drop, paramId, "2", "two", 2, 1);
            Assert.Equal(2, db.UpdateDataSet(ds, "PortalParamItem", "Items"));

            items.Select("ItemId='" + keep + "'")[0]["ItemText"] = "eins";
            items.Select("ItemId='" + drop + "'")[0].Delete();
            db.UpdateDataSet(ds, "PortalParamItem", "Items");

            Assert.Equal(1, CountItems(paramId));
            Assert.Equal("eins", PortalDb.Scalar("SELECT ItemText FROM PortalParamItem WHERE ItemId=@p0", keep));
            db.ExecuteNonQuery(CommandType.Text, "DELETE FROM PortalParamItem WHERE ParamId='" + paramId + "'");
        }

        private static void InsertItem(string paramId)
        {
            var db = AppConfig.PortalDataBase;
            var cmd = db.GetSqlStringCommand("INSERT INTO PortalParamItem (ItemId,ParamId,Sort,Flag) VALUES (@i,@p,0,1)");
            db.AddInParameter(cmd, "i", DbType.String, NewId());
            db.AddInParameter(cmd, "p", DbType.String, paramId);
            db.ExecuteScopeNonQuery(cmd);
        }

        [Fact]
        public void ScopeCommitKeepsAndRollbackDropsTheScopedWrites()
        {
            string committed = NewId(), rolledBack = NewId();
            using (var scope = new DBTransScope())
            {
                scope.BeginTrans();
                InsertItem(committed);
                // The dialect's own commands join the same transaction.
                Assert.Equal(1, Convert.ToInt32(SqlDialectFactory.DBDialectInstance.ExecuteScalar(
                    SqlDialectFactory.DBDialectInstance.GetSqlStringCommand("SELECT COUNT(*) FROM PortalParamItem WHERE ParamId='" + committed + "'"))));
                scope.Commit();
            }
            using (var scope = new DBTransScope())
            {
                scope.BeginTrans();
                InsertItem(rolledBack);
                Assert.Equal(0, CountItems(rolledBack));
                scope.Rollback();
            }
            using (var scope = new DBTransScope())
            {
                scope.BeginTrans();
                InsertItem(rolledBack);
            }

            Assert.Null(DBTransScope.DBTrans);
            Assert.Equal(1, CountItems(committed));
            Assert.Equal(0, CountItems(rolledBack));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, "DELETE FROM PortalParamItem WHERE ParamId='" + committed + "'");
        }
    }
}
