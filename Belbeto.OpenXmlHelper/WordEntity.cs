/*
 * Wraps a WordprocessingDocument and builds pieces of its content: the main document part, a
 * styles part, a bordered table filled from a DataTable, and a centered bold title paragraph.
 * Every instance method works on the document given to the constructor. CreateMainDocumentPart
 * should run before AddStylesPartToPackage, which reads MainDocumentPart directly. CreateWordTable
 * and GetTitlePragraph only build detached elements, which the caller must append to the body.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Data;
using Belbeto.OpenXmlHelper;

namespace Belbeto.OpenXmlHelper
{
    public class WordEntity
    {
        /// <summary>
        /// Word文档实体
        /// </summary>
        public WordprocessingDocument WordprocessingDocument { get; set; }

        /// <summary>
        /// Word实体构造方法
        /// </summary>
        /// <param name="document"></param>
        public WordEntity(WordprocessingDocument document)
        {
            this.WordprocessingDocument = document;
        }

        /// <summary>
        /// 创建Open XML的mainDocumentPart
        /// </summary>
        /// <returns></returns>
        public MainDocumentPart CreateMainDocumentPart()
        {
            // Returns the existing main part when there is one, so repeated calls do not add a
            // second part.
            MainDocumentPart mainDocumentPart = WordprocessingDocument.MainDocumentPart;

            if (mainDocumentPart == null)
            {
                mainDocumentPart = WordprocessingDocument.AddMainDocumentPart();
                // A new main part gets an empty Document with a Body saved into it, which gives
                // later code a body to append to.
                new Document(new Body()).Save(mainDocumentPart);
            }

            return mainDocumentPart;
        }

        /// <summary>
        /// 为word文档增加styles.xml
        /// </summary>
        /// <returns></returns>
        public StyleDefinitionsPart AddStylesPartToPackage()
        {
            // Adds a new part on each call and needs the main part to exist already; without one,
            // the chained access throws a NullReferenceException.
            StyleDefinitionsPart styleDefinitionsPart1 = WordprocessingDocument.MainDocumentPart.AddNewPart<StyleDefinitionsPart>();
            Styles styles1 = new Styles();
            // Saves an empty Styles root, so the part holds no style definitions until some are
            // added.
            styles1.Save(styleDefinitionsPart1);
            return styleDefinitionsPart1;
        }

        /// <summary>
        /// 创建Word中的表格，并填充数据
        /// </summary>
        /// <param name="dataTable">数据表</param>
        /// <returns></returns>
        public Table CreateWordTable(DataTable dataTable)
        {
            Table table = new Table();
            // All six border kinds use single lines of size 5. WordprocessingML border sizes are
            // in eighths of a point, so 5 gives a 5/8 pt line.
            table.AppendChild<TableProperties>(new TableProperties(
                                               new TableBorders(
                                                    new TopBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 5 },
                                                    new BottomBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 5 },
                                                    new LeftBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 5 },
                                                    new RightBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 5 },
                                                    new InsideHorizontalBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 5 },
                                                    new InsideVerticalBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 5 })));
            // The header row is always added first, so a DataTable with no rows still yields a
            // one-row table of column names.
            TableRow tableRow = this.CreateTableHeader(dataTable);//添加表头
            table.AppendChild<TableRow>(tableRow);

            // Appends one table row per DataRow, in DataTable order.
            foreach (DataRow row in dataTable.Rows)
            {
                TableRow dataRow = this.CreateTableRow(row);
                table.AppendChild<TableRow>(dataRow);
            }
            return table;
        }

        /// <summary>
        /// 创建Word中的表头
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <returns></returns>
        private TableRow CreateTableHeader(DataTable dt)
        {
            TableRow tableRow = new TableRow();
            foreach (DataColumn column in dt.Columns)
            {
                TableCell tableCell = new TableCell();
                // Auto width lets the column be sized to its content instead of a fixed measure.
                tableCell.Append(
                                new TableCellProperties(
                                    new TableCellWidth()
                                    {
                                        Type = TableWidthUnitValues.Auto
                                    }
                                ));
                tableCell.Append(
                                new Paragraph(
                                                new Run(
                                                    new Text(column.ColumnName)
                                                )
                                            ));
                tableRow.AppendChild<TableCell>(tableCell);
            }

            return tableRow;
        }

        /// <summary>
        /// 创建Word中的一行数据
        /// </summary>
        /// <param name="dr">数据行</param>
        /// <returns></returns>
        private TableRow CreateTableRow(DataRow dr)
        {
            TableRow tableRow = new TableRow();

            // Cells are read by column index, so their order matches the header row built from the
            // same Columns collection.
            for (int j = 0; j < dr.Table.Columns.Count; j++)
            {
                TableCell tableCell = new TableCell();
                tableCell.Append(
                                new TableCellProperties(
                                    new TableCellWidth() { Type = TableWidthUnitValues.Auto }));
                // Convert.ToString gives empty text for DBNull and null, and formats other values
                // with the current culture; for example, 3.5 becomes "3.5" or "3,5" depending on
                // the culture.
                tableCell.Append(
                                    new Paragraph(new Run(new Text(Convert.ToString(dr[j])))
                                    ));

                tableRow.AppendChild<TableCell>(tableCell);
            }

            return tableRow;
        }

        /// <summary>
        /// 获取标题段落
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public static Paragraph GetTitlePragraph(string title)
        {
            Run titleRun = new Run(new Text(title));
            // The same font name is set for the ASCII, high-ANSI and East Asian ranges, so every
            // character of the title uses it. FontSize counts half-points, so "28" gives a 14 pt
            // bold title.
            titleRun.PrependChild<StyleRunProperties>(
                new StyleRunProperties(
                    new RunFonts()
                    {
                        Ascii = "宋体 (中文标题)",
                        HighAnsi = "宋体 (中文标题)",
                        EastAsia = "宋体 (中文标题)"
                    },
                    new FontSize()
                    {
                        Val = "28"
                    },
                    new Bold()
                    {

                    }));
            // Centering is set through the paragraph properties, which come before the run as the
            // paragraph's first child.
            Paragraph titleParagraph = new Paragraph(
                new ParagraphProperties(
                    new Justification()
                    {
                        Val = JustificationValues.Center
                    }),
                titleRun);
            // The method is static and needs no WordEntity instance; the caller still has to
            // append the returned paragraph.
            return titleParagraph;
        }
    }
}
