using System;
using System.Linq;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>Jobs J25 (web/Dictionary.aspx) and J26 (web/DataSet.aspx).</summary>
    public class BdmPageTests
    {
        [Fact]
        public void J25_DictionaryImportsTableFromCatalogBuildsItAndDeletes()
        {
            var admin = PortalDb.SignIn("admin", "admin");
            PortalDb.Scalar("DROP TABLE IF EXISTS XT_BDMTEST");
            try
            {
                // Import through the data connection PortalDB: the MariaDB catalog gives the columns and the key.
                string html = PortalDb.Post(admin, "Dictionary.aspx?con=PortalDB", "action", "import", "table", "XFormExpenseItem", "name", "报销明细");
                Assert.Contains("<td>ItemId</td><td>ItemId</td><td>varchar</td><td>36</td><td>0</td><td>NOT NULL</td><td>PK</td>", html);
                Assert.Equal("PortalDB", PortalDb.Scalar("SELECT DataConName FROM BD_Dict WHERE DictCode='XFORMEXPENSEITEM'"));

                // Built at once from the import's page, as its form posts (the code it shows, the name left empty): the table
                // builder makes a new table of that definition, saved as an XTable dictionary under the source's name.
                html = PortalDb.PostBackHtml(admin, "Dictionary.aspx?con=PortalDB", html, "action", "build", "newcode", "xt_bdmtest", "name", "");
                Assert.Contains("CREATE TABLE `xt_bdmtest`", html);
                Assert.Contains("`ExpenseId` varchar(36) NOT NULL", html);
                Assert.Contains("PRIMARY KEY (`ItemId`)", html);
                Assert.Contains("<h3 id=\"dict\">XT_BDMTEST 报销明细 (XTable)</h3>", html);

                foreach (string code in new[] { "XT_BDMTEST", "XFORMEXPENSEITEM" })
                {
                    string id = Convert.ToString(PortalDb.Scalar("SELECT DictId FROM BD_Dict WHERE DictCode=@p0", code));
                    PortalDb.Post(admin, "Dictionary.aspx", "action", "delete", "id", id);
                    Assert.Null(PortalDb.Scalar("SELECT DictId FROM BD_Dict WHERE DictCode=@p0", code));
                    // Deleted, the definition is no longer read from the cache either.
                    Assert.DoesNotContain("id=\"dict\"", PortalDb.Get(admin, "Dictionary.aspx?code=" + code));
                }

                // A connection that can't be opened shows its message on the page.
                PortalDb.Post(admin, "DataSet.aspx", "action", "addcon", "name", "BadCon", "password", "wrong", "sqlType", "2",
                    "connectionString", "Server=127.0.0.1;Port=3316;Database=belbeto;User ID=belbeto;Password={0};GuidFormat=None");
                Assert.Contains("<p id=\"error\">Access denied for user", PortalDb.Get(admin, "Dictionary.aspx?con=BadCon"));
            }
            finally
            {
                PortalDb.Scalar("DROP TABLE IF EXISTS XT_BDMTEST");
                PortalDb.Scalar("DELETE FROM BD_Dict WHERE DictCode IN ('XT_BDMTEST','XFORMEXPENSEITEM')");
                PortalDb.Post(admin, "DataSet.aspx", "action", "delcon", "conId", Convert.ToString(PortalDb.Scalar("SELECT ID FROM BD_DataCon WHERE NAME='BadCon'")));
            }
        }

        [Fact]
        public void J26_DataSetRunsThroughItsConnectionAndListEditorShowsRecord()
        {
            var admin = PortalDb.SignIn("admin", "admin");

            string html = PortalDb.Get(admin, "DataSet.aspx?id=B0D20000-0000-4000-8000-000000000001");
            Assert.Contains("<td>PortalDB</td><td>MySql</td>", html);
            Assert.Contains("<th>标题</th><th>日期</th><th>金额</th><th>类别</th>", html);
            Assert.Contains("<td>上海出差</td>", html);
            Assert.Contains("<td>差旅</td>", html);   // from the joined XFormCategory

            html = PortalDb.Get(admin, "DataSet.aspx?editor=B0D20000-0000-4000-8000-000000000002&biz=6d1b1c9e-4c4f-4e55-9f0b-2b7e2c1a0001");
            Assert.Contains("<td>XFormExpense</td><td>报销单</td><td>ExpenseId</td><td>MainTable</td>", html);
            Assert.Contains("<th>Category</th><td>TRAVEL</td>", html);
        }

        [Fact]
        public void J26_DataSetPageAddsAConnectionUsedAtOnceAndDeletesIt()
        {
            var admin = PortalDb.SignIn("admin", "admin");
            string[] add = { "action", "addcon", "name", "TestCon", "password", "belbeto", "sqlType", "2",
                "connectionString", "Server=127.0.0.1;Port=3316;Database=belbeto;User ID=belbeto;Password={0};GuidFormat=None" };
            try
            {
                Assert.Contains("<tr><td>TestCon</td><td>MySql</td>", PortalDb.Post(admin, "DataSet.aspx", add));
                // The name is taken, whatever its case; the dictionary reads the catalog through the new connection.
                Assert.Contains("<p id=\"error\">连接名已存在：testcon</p>", PortalDb.Post(admin, "DataSet.aspx", add.Concat(new[] { "name", "testcon" }).ToArray()));
                Assert.Contains("<option>xformexpense</option>", PortalDb.Get(admin, "Dictionary.aspx?con=TestCon").ToLower());
                Assert.Contains("<p id=\"error\">", PortalDb.Get(admin, "Dictionary.aspx?con=NoSuchCon"));

                string id = Convert.ToString(PortalDb.Scalar("SELECT ID FROM BD_DataCon WHERE NAME='TestCon'"));
                Assert.DoesNotContain("TestCon", PortalDb.Post(admin, "DataSet.aspx", "action", "delcon", "conId", id));
                Assert.Null(PortalDb.Scalar("SELECT ID FROM BD_DataCon WHERE NAME='TestCon'"));
            }
            finally
            {
                PortalDb.Scalar("DELETE FROM BD_DataCon WHERE NAME='TestCon'");
            }
        }

    }
}
