/*
 * Drives the control demo pages and their handlers over HTTP as the signed-in admin, and asserts
 * on fragments of the returned HTML, JSON or exported workbook. A test loads a page with
 * PortalDb.Get, then replays postbacks with PostBackHtml or PostBack from that page's HTML, adding
 * only the form fields a click or an edit would send. Table and SheetText narrow the output to one
 * grid or to the first sheet before the asserts run. Tests that write to the seeded claim or its
 * items put the old values back in finally blocks, since other tests here assert on those same
 * values.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J27-J31, the server controls of 016, through the pages of web/Controls and the handlers of web/Sys/Handler.</summary>
    public class ControlPageTests
    {
        /// <summary>
        /// Key of the seeded claim row in XFormExpense (ExpenseId), shown and saved on Fields.aspx
        /// and grouped on the report.
        /// </summary>
        private const string Claim = "6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001";
        /// <summary>
        /// ItemId of the seeded XFormExpenseItem row (住宿, 600) that the in-row edit changes and
        /// restores.
        /// </summary>
        private const string Lodging = "6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0012";
        /// <summary>
        /// Key of the unit named 技术研发部, used as the checked grid key and as the drop-down tree's
        /// choice.
        /// </summary>
        private const string RdUnit = "0A000000-0000-4000-8000-000000000003";

        /// <summary>
        /// Matches lazily from the element's id attribute to the first closing table tag, so a
        /// table nested inside would cut the match short; with no match the empty string makes the
        /// later Contains asserts fail.
        /// </summary>
        private static string Table(string html, string id)
        {
            return Regex.Match(html, "id=\"" + id + "\">.*?</table>", RegexOptions.Singleline).Value;
        }

        /// <summary>The cell texts of the first sheet of an exported workbook.</summary>
        private static string SheetText(HttpResponseMessage export)
        {
            // The whole response body is read into memory and opened read-only; InnerText runs all
            // cell texts together with no separator, which is why the report export asserts
            // "上海出差机票1200".
            using (var book = SpreadsheetDocument.Open(new MemoryStream(export.Content.ReadAsByteArrayAsync().Result), false))
                return book.WorkbookPart.WorksheetParts.First().Worksheet.InnerText;
        }

        [Fact]
        public void J27_GridPagesItsSqlAndSortsOnPostBack()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                string page = PortalDb.Get(admin, "Controls/Grids.aspx");
                string users = Table(page, "gvUsers");
                Assert.Contains("<td>ZHANGSAN</td>", users);
                Assert.DoesNotContain("<td>LISI</td>", users);
                // Four users in total over two pages: the first page holds ZHANGSAN but not LISI.
                Assert.Contains("总数&nbsp;4 第1/2页", users);
                Assert.Contains("onclick=\"openUser('ADMIN');\"", users);

                // The Next image button of the pager: the next page of the SQL (MySql branch of PagingData).
                string next = Regex.Match(users, "name=\"(gvUsers\\$[^\"]+)\" title=\"转到下一页\"").Groups[1].Value;
                // An image button posts its click as name.x and name.y, and these two fields alone
                // make the server raise the Next click.
                users = Table(PortalDb.PostBackHtml(admin, "Controls/Grids.aspx", page, next + ".x", "1", next + ".y", "1"), "gvUsers");
                Assert.Contains("<td>LISI</td>", users);
                Assert.Contains("<td>WANGWU</td>", users);
                Assert.Contains("总数&nbsp;4 第2/2页", users);

                // Sorting the bound table twice turns the order round.
                string sorted = PortalDb.PostBackHtml(admin, "Controls/Grids.aspx", page, "__EVENTTARGET", "gvUnits", "__EVENTARGUMENT", "Sort$ORGUNITCODE");
                // Only cells whose text starts with "BB" are collected, so other columns of the
                // row are ignored.
                string[] codes = Regex.Matches(Table(sorted, "gvUnits"), "<td>(BB[^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                Assert.Equal(new[] { "BB", "BB-ADM", "BB-PRJ", "BB-RD", "BB-RD-SW" }, codes);
                // This second postback starts from the already sorted page, so it carries the
                // first sort's state and must give the reverse order.
                sorted = PortalDb.PostBackHtml(admin, "Controls/Grids.aspx", sorted, "__EVENTTARGET", "gvUnits", "__EVENTARGUMENT", "Sort$ORGUNITCODE");
                Assert.Equal(Enumerable.Reverse(codes), Regex.Matches(Table(sorted, "gvUnits"), "<td>(BB[^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
            }
        }

        [Fact]
        public void J27_CheckColumnKeepsOnlyKeysOfTheGridAndExportSendsTheRows()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                string page = PortalDb.Get(admin, "Controls/Grids.aspx");
                // The hidden key array holds one real unit key and one that is no row of the grid;
                // the page must echo only the real one.
                string checkedKeys = PortalDb.PostBackHtml(admin, "Controls/Grids.aspx", page,
                    "gvUnits$gvUnits_hiArray", "[\"" + RdUnit + "\",\"NOT-A-ROW\"]", "showChecked", "x");
                Assert.Contains("<span id=\"checkedUnits\">" + RdUnit + "</span>", checkedKeys);

                // The export button's generated name is found by its "$BtnExcel" ending, not
                // written out.
                string excel = Regex.Match(page, "name=\"(gvUnits\\$[^\"]+\\$BtnExcel)\"").Groups[1].Value;
                // PostBack returns the raw response, not HTML, since the reply is a file.
                var export = PortalDb.PostBack(admin, "Controls/Grids.aspx", page, excel + ".x", "1", excel + ".y", "1");
                // The file name may sit in a content header or a response header, so the values of
                // both sets are joined and searched.
                Assert.Contains("filename=units.xlsx", string.Join(";", export.Content.Headers.Concat(export.Headers).SelectMany(h => h.Value)));
                string sheet = SheetText(export);
                Assert.Contains("技术研发部", sheet);
                Assert.Contains("BB-RD-SW", sheet);
            }
        }

        [Fact]
        public void J27_TreeGroupAjaxPageAndInRowEdit()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                // Tree order: 软件开发组 under 技术研发部 (1.2), a leaf one indent further in.
                string tree = Table(PortalDb.Get(admin, "Controls/Grids.aspx"), "tgUnits");
                // The level-1 row for 1.2 is matched loosely by regex; the level-2 row below is
                // checked exactly, including its 60px indent.
                Assert.Matches("id=\"tgUnits_1_2\" level=\"1\"[^>]*>.*1\\.2</div></td><td>技术研发部</td>", tree);
                Assert.Contains("<div id=\"tgUnits_1_2_1\" level=\"2\" cb='' style=\"padding-left:60px;\">1.2.1</div></td><td>软件开发组</td>", tree);

                // Grouped by department: one header per department with its row count.
                string grouped = Table(PortalDb.Get(admin, "Controls/FlexGrid.aspx?fgUsers_HiGroup=ORGUNITNAME"), "fgUsers");
                Assert.Contains("综合管理部:2</span>", grouped);
                Assert.Contains("技术研发部:1</span>", grouped);
                // The columns come back from the view state: a column the posted XML adds is not grouped on.
                string page = PortalDb.Get(admin, "Controls/FlexGrid.aspx");
                // The field XML sits HTML-encoded in a hidden input's value attribute and is
                // decoded before it is edited.
                string xml = WebUtility.HtmlDecode(Regex.Match(page, "name=\"fgUsers_HiFieldsXml\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);
                Assert.Contains("USERNAME", xml);
                // The posted XML swaps USERNAME for LOGINID and asks to group on LOGINID; because
                // the columns are rebuilt from view state, no LOGINID column may appear.
                Assert.DoesNotContain("name='LOGINID'", PortalDb.PostBackHtml(admin, "Controls/FlexGrid.aspx", page,
                    "fgUsers_HiFieldsXml", xml.Replace("USERNAME", "LOGINID"), "fgUsers_HiGroup", "LOGINID"));

                // The Ajax pager's call: page 2 of the units as HTML with the counts.
                string ajax = PortalDb.Get(admin, "Controls/Grids.aspx?dgv=1");
                // Five units over three pages; page 2 holds 技术研发部 but not the first unit, Belbeto.
                Assert.StartsWith("<div RecCount='5' PageCount='3'></div>", ajax);
                Assert.Contains("<td>技术研发部</td>", ajax);
                Assert.DoesNotContain("<td>Belbeto</td>", ajax);

                // In-row edit: the row's JSON becomes an UPDATE of the item.
                try
                {
                    // The posted body is one JSON object: rowid picks the item row, and each other
                    // key is a column to update.
                    Assert.Equal("ok", PortalDb.Post(admin, "Controls/Grids.aspx", "edit", "{\"rowid\":\"" + Lodging + "\",\"ItemText\":\"酒店\",\"Amount\":\"650\"}"));
                    Assert.Equal("酒店/650", PortalDb.Scalar("SELECT CONCAT(ItemText,'/',Amount) FROM XFormExpenseItem WHERE ItemId=@p0", Lodging));
                }
                finally
                {
                    // Puts back 住宿/600, which the chart test expects in its series and axis
                    // labels.
                    PortalDb.Post(admin, "Controls/Grids.aspx", "edit", "{\"rowid\":\"" + Lodging + "\",\"ItemText\":\"住宿\",\"Amount\":\"600\"}");
                }
            }
        }

        [Fact]
        public void J28_ChartsCarryTheExpenseRowsAndReadBackAClick()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                string html = PortalDb.Get(admin, "Controls/Charts.aspx");
                // The series values come out as JSON strings ("1200"), not numbers.
                Assert.Contains("\"series\":[{\"data\":[\"1200\",\"600\"]", html);
                Assert.Contains("\"xAxis\":[{\"axisLabel\":{},\"data\":[\"机票\",\"住宿\"],\"type\":\"category\"}]", html);
                // The pie sums every claim of the category (the workflow tests add claims too).
                Assert.Contains("\"name\":\"差旅\",\"value\":" + PortalDb.Scalar("SELECT SUM(Amount) FROM XFormExpense WHERE Category='TRAVEL'"), html);
                Assert.Contains("addEChartsHandler(param,option,null,'Charts.aspx')", html);
                // Each flot bar series is one category label with a single [index, amount] point,
                // here [0,1200].
                Assert.Contains("$.plot($('#flotItems_PH'),[{\"lines\":{\"show\":false},\"bars\":{\"show\":true,\"barWidth\":1},\"label\":\"机票\",\"data\":[[0,1200]]}", html);
                Assert.Contains("var flotItems_Array=[\"机票\",\"住宿\"]", html);
                // One tick per x value, so each label sits under its own bar.
                Assert.Contains("xaxis:{tickSize:1,", html);

                // The Chinese series and category are URL-escaped; the page echoes the clicked
                // point as series/category/value.
                string clicked = PortalDb.Get(admin, "Controls/Charts.aspx?echartSeri=" + Uri.EscapeDataString("金额") + "&echartCate=" + Uri.EscapeDataString("机票") + "&echartVal=1200");
                Assert.Contains("<span id=\"clickedPoint\">金额/机票/1200</span>", clicked);
            }
        }

        [Fact]
        public void J29_TreesSelectorsAndTheirHandlers()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                string page = PortalDb.Get(admin, "Controls/Selectors.aspx");
                // Tree nodes carry extra columns under ExAttrs alongside the name.
                Assert.Contains("\"ExAttrs\":{\"ORGUNITCODE\":\"BB-RD-SW\"},\"name\":\"软件开发组\"", page);
                Assert.Contains("$.fn.zTree.init($(\"#treeUnits\")", page);
                Assert.Contains("{\"id\":\"" + RdUnit + "\",\"name\":\"技术研发部\",\"pId\":\"0A000000-0000-4000-8000-000000000001\"}", page);
                // Item 1 of the check list has the value TRAVEL; its label's for matches the
                // checkbox id.
                Assert.Contains("value=\"TRAVEL\" /><label for=\"dclCategory_checkList_1\">差旅</label>", page);
                // The category named 停用类别 must not be listed.
                Assert.DoesNotContain("停用类别", page);
                Assert.Contains("'User','False','name,dept','','id','True','selUser','/Sys/Handler/JsonSelectorHandler.ashx'", page);
                Assert.Contains("/Custom/list/ObjectSelector.aspx?dictcode=XFormCategory", page);
                // The content grid is set up with a page size of 1 and points at the ExpenseItems
                // page method through the handler.
                Assert.Contains("toContentGrid({ PageSize:1,PageCount:5,Url:'/Sys/Handler/ContentGridHandler.ashx',Method:'~/Controls/Selectors.aspx/ExpenseItems'", page);

                // Postbacks: the drop-down tree's choice, the user picked in the selector, the checked categories.
                Assert.Contains("单位：" + RdUnit + " 技术研发部", PortalDb.PostBackHtml(admin, "Controls/Selectors.aspx", page,
                    "__EVENTTARGET", "ddsUnit", "ddsUnit_hiValue", "[\"" + RdUnit + "\"]", "ddsUnit_hiText", "[\"技术研发部\"]"));
                // The selector's hidden field is spelled "hivalue" in lower case.
                Assert.Contains("用户：0C000000-0000-4000-8000-000000000002", PortalDb.PostBackHtml(admin, "Controls/Selectors.aspx", page,
                    "__EVENTTARGET", "selUser", "selUser_hivalue", "0C000000-0000-4000-8000-000000000002"));
                // The checkbox posts under its name with $ before the index, matching the id with
                // _ asserted above.
                Assert.Contains("类别：TRAVEL<", PortalDb.PostBackHtml(admin, "Controls/Selectors.aspx", page, "dclCategory_checkList$1", "TRAVEL", "btnCategories", "x"));

                // The handlers the controls call.
                Assert.Equal("[{\"id\":\"0C000000-0000-4000-8000-000000000002\",\"name\":\"张三\",\"loginid\":\"ZHANGSAN\",\"dept\":\"综合管理部\"}]",
                    PortalDb.Get(admin, "Sys/Handler/JsonSelectorHandler.ashx?flag=User&term=" + Uri.EscapeDataString("张")));
                Assert.Contains("\"name\":\"软件开发组\",\"code\":\"BB-RD-SW\"", PortalDb.Get(admin, "Sys/Handler/JsonSelectorHandler.ashx?flag=Dept&term=RD-"));
                // count is the total row number (2), while datas holds only the first page of one
                // row.
                Assert.Equal("{\"count\":2,\"datas\":[{\"ItemText\":\"住宿\",\"Amount\":600,\"Title\":\"上海出差\"}]}",
                    PortalDb.Get(admin, "Sys/Handler/ContentGridHandler.ashx?Method=~/Controls/Selectors.aspx/ExpenseItems&PageIndex=1&PageSize=1"));
            }
        }

        [Fact]
        public void J30_FormFieldsShowTheClaimAndThePropertyGridSavesIt()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                string page = PortalDb.Get(admin, "Controls/Fields.aspx?id=" + Claim);
                Assert.Contains("<span PropertyInfo=\"ExpenseId\">" + Claim + "</span>", page);
                // The text box's name is generated, so only its value, class and PropertyInfo are
                // pinned.
                Assert.Matches("value=\"1800\" name=\"\\w+\" class=\"kpms-textbox\" PropertyInfo=\"Amount\" regex=", page);
                // A disabled text box stays in the form (read-only); a disabled list posts nothing, its value sits in an unnamed hidden input.
                Assert.Contains("name=\"txtAmountRead\" isDisabled=\"true\" readonly=\"readonly\"", page);
                Assert.Contains("<input value=\"差旅\" isDisabled=\"true\" readonly=\"readonly\"", page);
                // The hidden copy has an id but no name, so it is never posted.
                Assert.Contains("<input id=\"ddlCategoryRead\" type=\"hidden\" value=\"TRAVEL\" />", page);
                Assert.Contains("<td id=\"cellLabel\"><span id=\"lblTitle\">标题</span></td><td><input name=\"txtTitle\" id=\"txtTitle\" type=\"text\" value=\"上海出差\" />", page);
                // CRLF is turned into LF so the check holds whichever line ending the XML is
                // written with.
                Assert.Contains("&lt;Field&gt;Title&lt;/Field&gt;\n  &lt;TableName&gt;XFormExpense&lt;/TableName&gt;", page.Replace("\r\n", "\n"));
                // The key list is JSON inside an attribute, so its quotes arrive as &quot;.
                Assert.Contains("value=\"[{&quot;df&quot;:&quot;ExpenseId&quot;,&quot;tn&quot;:&quot;XFormExpense&quot;,&quot;val&quot;:&quot;" + Claim + "&quot;}]\"", page);
                Assert.Contains("openLFUIframe(&#39;sys/filedocument/fileuploader.aspx?hideClose=1&amp;fileSourceId=" + Claim, page);

                // Finds the generated name of the text box bound to a property, so the postback
                // can fill it.
                Func<string, string> name = property => Regex.Match(page, "name=\"(\\w+)\" class=\"kpms-textbox\" PropertyInfo=\"" + property + "\"").Groups[1].Value;
                try
                {
                    // Posts new values for three fields and presses btnSave; the page reports the
                    // number of saved rows.
                    string saved = PortalDb.PostBackHtml(admin, "Controls/Fields.aspx?id=" + Claim, page, name("Title"), "北京出差", name("Amount"), "2100", name("Category"), "TRAVEL", "btnSave", "x");
                    Assert.Contains("已保存 1", saved);
                    Assert.Equal("北京出差/2100", PortalDb.Scalar("SELECT CONCAT(Title,'/',Amount) FROM XFormExpense WHERE ExpenseId=@p0", Claim));
                }
                finally
                {
                    // Restores 上海出差/1800, which the report test expects as its group label and
                    // total.
                    PortalDb.PostBackHtml(admin, "Controls/Fields.aspx?id=" + Claim, page, name("Title"), "上海出差", name("Amount"), "1800", name("Category"), "TRAVEL", "btnSave", "x");
                }
            }
        }

        [Fact]
        public void J31_ReportGroupsTheItemsByClaimFiltersByParameterAndExports()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                string page = PortalDb.Get(admin, "Controls/Report.aspx");
                // TRAVEL is preselected when no parameter is posted.
                Assert.Contains("<option value='TRAVEL' selected='selected'>差旅</option><option value='OFFICE'>办公</option>", page);
                // The cut ends at <tfoot>, and the 合计 row must fall inside it.
                string table = Regex.Match(page, "<table class='list' id='rvExpense_tablix0'.*?<tfoot>").Value;
                // Grouped by claim, items by amount descending, then the total.
                Assert.Contains("<td colspan='1'  rowspan='2' >上海出差</td><td>机票</td><td>1200</td></tr><tr class='list-odd'><td>住宿</td><td>600</td></tr>", table);
                Assert.Contains("<td>合计</td><td>1800</td>", table);
                // The detail member sorts by amount, whatever order the rows come in.
                PortalDb.Scalar("INSERT INTO XFormExpenseItem (ItemId, ExpenseId, ItemText, Amount) VALUES ('6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0013', @p0, '出租车', 1500)", Claim);
                try
                {
                    Assert.Contains("<td>出租车</td><td>1500</td></tr><tr class='list-odd'><td>机票</td><td>1200</td>", PortalDb.Get(admin, "Controls/Report.aspx"));
                }
                finally
                {
                    // Deleting it brings back the two-item claim the later asserts in this test
                    // rely on.
                    PortalDb.Scalar("DELETE FROM XFormExpenseItem WHERE ItemId='6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0013'");
                }

                // Posting OFFICE as the parameter must drop every TRAVEL item, such as 机票.
                string office = PortalDb.PostBackHtml(admin, "Controls/Report.aspx", page, "rvExpense_parameter_Category", "OFFICE", "rvExpense_btnSearch", "x");
                Assert.Contains("<option value='OFFICE' selected='selected'>办公</option>", office);
                Assert.DoesNotContain("机票", office);

                // The export names tablix 0 and posts TRAVEL again, so the sheet holds the travel
                // claim's rows.
                var export = PortalDb.PostBack(admin, "Controls/Report.aspx", page, "__EVENTTARGET", "rvExpense_BtnExcel", "rvExpense_TablixIndex", "0", "rvExpense_parameter_Category", "TRAVEL");
                string sheet = SheetText(export);
                Assert.Contains("上海出差机票1200", sheet);
                Assert.Contains("住宿600", sheet);
            }
        }
    }
}
