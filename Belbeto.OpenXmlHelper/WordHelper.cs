/*
 * Builds Word (.docx) documents with the Open XML SDK and returns them as in-memory streams. The
 * ExportToWord overloads create a new package on a MemoryStream and fill its body from HTML,
 * through HtmlConverter, or from DataTable and DataSet contents, through WordEntity. The template
 * methods open an existing file, either in place or as a GUID-named copy, and write text or
 * pictures at named bookmarks. They then read the saved file back with GetMemoryStreamByPath and
 * delete the copy. The setters share GetBookmarkStart to find a bookmark and GetDrawing to embed
 * images. SetBookMarkValue writes at the bookmark itself, while SetBookMarkListValue spreads
 * values across table cells starting at the bookmark's cell, and GetBookmarks and CheckBookmark
 * let callers check a template's names first.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using Belbeto.OpenXml.HtmlConverter;

namespace Belbeto.OpenXmlHelper
{

    /// <summary>
    /// Every member is static, and each public method opens, changes and closes its own package, so
    /// calls share no state beyond the files they touch.
    /// </summary>
    public class WordHelper
    {
        /// <summary>
        /// 根据Html，生成一个Word文档数据流
        /// </summary>
        /// <param name="stringhtml"></param>
        /// <returns></returns>
        public static MemoryStream ExportToWord(string stringhtml)
        {
            // The stream stays open after the package is disposed, so it can be rewound and
            // returned; the caller owns it and must dispose it.
            var stream = new MemoryStream();
            // autoSave is true, and the package writes its parts into the stream when the using
            // block disposes it; the rewind below must come after the block, or the caller would
            // read an unfinished package.
            using (WordprocessingDocument package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document, true))
            {
                // WordEntity wraps the package, and CreateMainDocumentPart supplies the main part
                // whose Document.Body is filled below.
                var wm = new WordEntity(package);
                var mp = wm.CreateMainDocumentPart();

                HtmlConverter html = new HtmlConverter(mp);
                // Parse returns the converted elements as a list; they are appended to the body in
                // list order, so an empty list leaves the body as CreateMainDocumentPart made it.
                var subList = html.Parse(stringhtml);

                Body body = mp.Document.Body;
                for (int i = 0; i < subList.Count; i++)
                {
                    body.Append(subList[i]);
                }

                // Writes the main document XML into its part before the package is closed.
                mp.Document.Save();
            }
            // Rewinds so the caller reads the .docx bytes from the start rather than from the end,
            // where writing stopped.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Same flow as the single-argument overload, except that the titles list is handed to
        /// Parse together with the HTML.
        /// </summary>
        public static MemoryStream ExportToWord(string stringhtml, List<string> titles)
        {

            var stream = new MemoryStream();

            using (WordprocessingDocument package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document, true))
            {
                var wm = new WordEntity(package);
                var mp = wm.CreateMainDocumentPart();

                HtmlConverter html = new HtmlConverter(mp);
                IList<OpenXmlCompositeElement> subList = html.Parse(stringhtml,titles);

                Body body = mp.Document.Body;
                for (int i = 0; i < subList.Count; i++)
                {
                    body.Append(subList[i]);
                }
                mp.Document.Save();
            }
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        #region 导出DataTable数据为Word文件

        /// <summary>
        /// Writes one DataTable as a Word table; with hasTitle, the table's TableName is placed
        /// above it as a title paragraph built by WordEntity.GetTitlePragraph.
        /// </summary>
        public static MemoryStream ExportToWord(DataTable table, bool hasTitle)
        {
            var stream = new MemoryStream();
            using (WordprocessingDocument package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document, true))
            {
                var wm = new WordEntity(package);
                var mp = wm.CreateMainDocumentPart();
                Body body = mp.Document.Body;

                if (hasTitle)
                {
                    // Only hasTitle is checked, so a table with an empty TableName still gets
                    // whatever GetTitlePragraph builds from it.
                    body.Append(WordEntity.GetTitlePragraph(table.TableName));
                }
                // CreateWordTable is an instance method, so it goes through the same WordEntity
                // that wraps the package.
                body.Append(wm.CreateWordTable(table));

                mp.Document.Save();
            }
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Writes the tables of the DataSet in ds.Tables order into one document; an empty DataSet
        /// yields a document whose body holds only what CreateMainDocumentPart put there.
        /// </summary>
        public static MemoryStream ExportToWord(DataSet ds, bool hasTitle)
        {
            var stream = new MemoryStream();
            using (WordprocessingDocument package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document, true))
            {
                var wm = new WordEntity(package);
                var mp = wm.CreateMainDocumentPart();

                Body body = mp.Document.Body;

                foreach (DataTable table in ds.Tables)
                {
                    // From the second table on, the body already has a table child, so a paragraph
                    // holding one break is inserted to keep consecutive tables and their titles
                    // apart. The first table gets no separator, and the test looks only at direct
                    // Table children of the body.
                    if (body.Elements<Table>().Count() > 0)
                    {
                        // A Break without a Type is a text-wrapping line break, not a page break,
                        // so the tables are not forced onto separate pages.
                        body.Append(new Paragraph(new Run(new Break())));
                    }

                    if (hasTitle)
                    {
                        body.Append(WordEntity.GetTitlePragraph(table.TableName));
                    }

                    body.Append(wm.CreateWordTable(table));
                }
                mp.Document.Save();
            }
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
        #endregion

        #region 以下为对模版文档进行操作

        /// <summary>
        /// 根据指定路径生成一个临时文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string CreateTempFile(string path)
        {
            //① 以临时GUID建立模板的副本，以防在操作过程中将所有编辑好Bookmark的文档删除
            var tempfilename = System.Guid.NewGuid().ToString() + Path.GetExtension(path);
            // The copy sits in the template's own directory under a new GUID name that keeps the
            // extension, e.g. report.docx becomes a GUID-named .docx; a bare file name has an
            // empty directory part, so the copy lands relative to the current directory.
            string tempfilepath = Path.Combine(Path.GetDirectoryName(path), tempfilename);
            // overwrite is true, so an existing file with the same GUID name would be replaced
            // instead of causing an error.
            File.Copy(path, tempfilepath, true);
            return tempfilepath;
        }

        /// <summary>
        /// 获取Word操作的结果，并以数据流的形式返回,其中DataTable的列名必须和模版一致
        /// </summary>
        /// <param name="path"></param>
        /// <param name="table"></param>
        /// <param name="isTemplet"></param>
        /// <returns></returns>
        /// isPicture（是否按图片填充） isTemplet（模版文档） isUpdate（是否更新原有块内容）
        public static MemoryStream SetWordBookMarkValue(string path, DataTable table, bool isPicture, bool isTemplet = false, bool isUpdate = false, RunProperties runProperties = null)
        {
            // With isTemplet, a copy is edited and then deleted, and the template is untouched;
            // without it, the file at path is opened for writing and the edits are saved into that
            // file itself.
            string templetFilePath = string.Empty;
            if (isTemplet)
            {
                // The copy becomes the working file for the rest of the call, including the
                // read-back and the cleanup.
                templetFilePath = CreateTempFile(path);
            }
            else
            {
                templetFilePath = path;
            }
            try
            {
                // An empty table skips opening the document entirely, so the result is the file's
                // bytes unchanged.
                if (table.Rows.Count > 0)//① 进行数据替换操作，对DataTable表格中的每一项操作
                {
                    using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(templetFilePath, true))
                    {
                        var mainPart = wordFileObj.MainDocumentPart;

                        // Each column name is used as a bookmark name, matched without regard to
                        // case; a column with no matching bookmark is passed over, because
                        // SetBookMarkValue writes nothing when the lookup returns null.
                        foreach (DataColumn col in table.Columns)
                        {
                            string markName = col.ColumnName;
                            List<string> values = new List<string>();

                            foreach (DataRow row in table.Rows)
                            {
                                // Convert.ToString turns DBNull into an empty string, so a null
                                // cell becomes empty text, or no picture when isPicture is set.
                                string value = Convert.ToString(row[col.ColumnName]);
                                values.Add(value);
                            }
                            //替换块内的值
                            SetBookMarkValue(markName, values, mainPart, isPicture, Size.Empty, isUpdate, runProperties);
                        }
                    }
                }
                // The file is read back only after the using block has disposed and saved the
                // package, so the stream holds the edited document.
                var result = GetMemoryStreamByPath(templetFilePath);
                if (isTemplet)
                {
                    // The copy is deleted only after its bytes are in memory; the returned stream
                    // does not depend on the file.
                    File.Delete(templetFilePath);
                }
                return result;
            }
            catch (Exception ex)
            {
                // On any failure the copy is removed before the exception is rethrown, so no
                // GUID-named files are left beside the template; with isTemplet false there is no
                // copy, and any edits made before the failure were saved when the using block
                // disposed the package.
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获取Word操作的结果，并以数据流的形式返回
        /// </summary>
        /// <param name="path"></param> 
        /// <param name="hashtable"></param>
        /// <returns></returns>
        /// isPicture（是否按图片填充） isTemplet（模版文档） isUpdate（是否更新原有块内容）
        public static MemoryStream SetWordBookMarkValue(string path, Hashtable hashtable, bool isPicture, bool isTemplet = false, bool isUpdate = false, RunProperties runProperties = null)
        {
            // Same copy, edit, read-back and delete flow as the DataTable overload, but each key
            // names a bookmark and its single value is written there.
            string templetFilePath = string.Empty;
            if (isTemplet)
            {
                templetFilePath = CreateTempFile(path);
            }
            else
            {
                templetFilePath = path;
            }
            try
            {
                // Unlike the DataTable overloads, this one has no emptiness check, so an empty
                // hashtable still opens and re-saves the document.
                using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(templetFilePath, true))
                {
                    var mainPart = wordFileObj.MainDocumentPart;//① 设置关键词操作，对Hashtabel中的每一项操作

                    // Keys come in Hashtable enumeration order, which is not fixed, and each must
                    // be a string for this cast to succeed. Order matters only when two keys name
                    // the same bookmark apart from case: both values then land at that bookmark,
                    // or with isUpdate the later one replaces the earlier.
                    foreach (string key in hashtable.Keys)
                    {
                        // Convert.ToString of a null value gives an empty string.
                        List<string> values = new List<string> { Convert.ToString(hashtable[key]) };

                        //替换块内的值
                        SetBookMarkValue(key, values, mainPart, isPicture, Size.Empty, isUpdate, runProperties);
                    }
                }
                var result = GetMemoryStreamByPath(templetFilePath);
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                throw ex;
            }
        }

        /// <summary>
        /// <para>获取Word操作的结果，并以数据流的形式返回</para>
        /// <para>适用于将数据表中的信息按照模版中的书签（规划细致）填充有序</para>
        /// </summary>
        /// <param name="path">文件操作路径</param>
        /// <param name="table">数据源</param>
        /// <param name="isPicture">表示该书签是否赋值图片</param>
        /// <param name="isHorizontal">插入的值是水平有序还是纵向</param>
        /// <param name="isTemplet">是否是模板</param>
        /// <param name="isUpdate">书签中值是否替换，否则追加</param>
        /// <param name="colNum">插入数据的列数,只对纵向有效</param>
        /// <returns>返回MemoryStream</returns>
        public static MemoryStream SetWordBookMarkListValue(string path, DataTable table, bool isPicture, bool isHorizontal, bool isTemplet = false, bool isUpdate = false, int colNum = 1)
        {
            // Fills table columns rather than the bookmark itself: each column's values go to the
            // table cell holding the bookmark of that name and to the cells after it.
            string templetFilePath = string.Empty;
            if (isTemplet)
            {
                templetFilePath = CreateTempFile(path);
            }
            else
            {
                templetFilePath = path;
            }
            try
            {
                if (table.Rows.Count > 0)//① 进行数据替换操作，对DataTable表格中的每一项操作
                {
                    using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(templetFilePath, true))
                    {
                        var mainPart = wordFileObj.MainDocumentPart;
                        //用ColumName作为书签的Name
                        foreach (DataColumn col in table.Columns)
                        {
                            string markName = col.ColumnName;
                            List<string> values = new List<string>();
                            foreach (DataRow row in table.Rows)
                            {
                                // Row order becomes cell order, so the first row's value lands in
                                // the bookmark's own cell.
                                values.Add(Convert.ToString(row[markName]));
                            }

                            // Size.Empty keeps pictures at their natural size; runProperties is
                            // not passed, so this path writes runs without run properties.
                            SetBookMarkListValue(markName, values, mainPart, isPicture, isHorizontal, Size.Empty, isUpdate, colNum);
                        }
                    }
                }
                var result = GetMemoryStreamByPath(templetFilePath);
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                throw ex;
            }
        }

        /// <summary>
        /// <para>获取Word操作的结果，并以数据流的形式返回</para>
        /// <para>适用于将数据表中的信息按照模版中的书签（规划细致）填充有序</para>
        /// <para>默认插入普通文本，如果isPicture=true，则表明需要插入图片，并以固定大小插入</para>
        /// </summary>
        /// <param name="path">文件操作路径</param>
        /// <param name="table">数据源</param>
        /// <param name="isPicture">是否插入图片</param>
        /// <param name="isHorizontal">按横向还是按纵向插入</param>
        /// <param name="isTemplet">是否是操作模版</param>
        /// <param name="isUpdate">书签中值是更新还是追加</param>
        /// <param name="colNum">仅仅需要纵向插入时候使用</param>
        /// <param name="size">插入的图片大小</param>
        /// <param name="filedName4SignUser">签字的字段名称</param>
        /// <returns>返回Word文档的内存流</returns>
        public static MemoryStream SetWordBookMarkListValue(string path, DataTable table, bool isPicture, bool isHorizontal, Size size, bool isTemplet = false, bool isUpdate = false, int colNum = 1, string filedName4SignUser = null)
        {
            // Same as the previous overload, plus a fixed picture size and an optional column that
            // alone is filled with pictures.
            string templetFilePath = string.Empty;
            if (isTemplet)
            {
                templetFilePath = CreateTempFile(path);
            }
            else
            {
                templetFilePath = path;
            }

            try
            {
                if (table.Rows.Count > 0)//① 进行数据替换操作，对DataTable表格中的每一项操作
                {
                    using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(templetFilePath, true))
                    {
                        var mainPart = wordFileObj.MainDocumentPart;
                        //用ColumName作为书签的Name
                        foreach (DataColumn col in table.Columns)
                        {
                            string markName = col.ColumnName;
                            List<string> values = new List<string>();
                            foreach (DataRow row in table.Rows)
                            {
                                values.Add(Convert.ToString(row[markName]));
                            }

                            // When filedName4SignUser is given, only the column with that name is
                            // filled with pictures. Otherwise isPicture decides for every column.
                            SetBookMarkListValue(markName, values, mainPart, filedName4SignUser == null ? isPicture : col.ColumnName == filedName4SignUser, isHorizontal, size, isUpdate, colNum);
                        }
                    }
                }
                var result = GetMemoryStreamByPath(templetFilePath);
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获取Word操作的结果，并以数据流的形式返回
        /// </summary>
        /// <param name="path"></param>
        /// <param name="hashtable"></param>
        /// <param name="sizes">图片大小，按键的序数顺序与键一一对应</param>
        /// <param name="isTemplet"></param>
        /// <returns></returns>
        public static MemoryStream SetWordBookMarkPicture(string path, Hashtable hashtable, List<Size> sizes, bool isTemplet = false, RunProperties runProperties = null)
        {
            string templetFilePath = string.Empty;
            if (isTemplet)
            {
                templetFilePath = CreateTempFile(path);
            }
            else
            {
                templetFilePath = path;
            }
            try
            {
                using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(templetFilePath, true))
                {
                    var mainPart = wordFileObj.MainDocumentPart;//① 设置关键词操作，对Hashtabel中的每一项操作
                    // i counts keys in sorted order, so sizes[0] goes with the ordinally smallest
                    // key; e.g. keys "b" and "A" sort as "A", "b", because uppercase letters come
                    // first in ordinal order.
                    int i = 0;
                    // Sizes are matched to the keys in ordinal key order (Hashtable order is not
                    // fixed), and a sizes list shorter than the key count throws.
                    foreach (string key in hashtable.Keys.Cast<string>().OrderBy(k => k, StringComparer.Ordinal))
                    {
                        // When sizes is null, Size.Empty makes GetDrawing use each image's own
                        // pixel size.
                        var size = Size.Empty;
                        if (sizes != null)
                        {
                            size = sizes[i];
                        }
                        // Each value is a picture file path, and empty values are skipped; since
                        // isUpdate is false, pictures are inserted before the bookmark and
                        // existing content stays.
                        List<string> values = new List<string> { Convert.ToString(hashtable[key]) };

                        //替换块内的值，指定的大小
                        SetBookMarkValue(key, values, mainPart, true, size, false, runProperties);
                        i++;
                    }
                }
                var result = GetMemoryStreamByPath(templetFilePath);
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                throw ex;
            }
        }

        /// <summary>
        /// 批量设置图片和文字，图片在上，文字在下
        /// </summary>
        /// <param name="path"></param>
        /// <param name="markName"></param>
        /// <param name="pictureDates"></param>
        /// <param name="size"></param>
        /// <param name="repeatNum"></param>
        /// <returns></returns>
        public static MemoryStream SetPictureAndDates(string path, string markName, List<string[]> pictureDates, Size size, int repeatNum, bool isTemplet = false)
        {
            // Lays out picture and caption pairs at one bookmark: in each entry, element 0 is an
            // image path and element 1 a text, and both are inserted before the bookmark start, so
            // entries appear in list order.
            string templetFilePath = string.Empty;
            if (isTemplet)
            {
                templetFilePath = CreateTempFile(path);
            }
            else
            {
                templetFilePath = path;
            }
            try
            {
                using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(templetFilePath, true))
                {
                    var mainPart = wordFileObj.MainDocumentPart;
                    // Only this one bookmark is used; if it is missing, nothing is written but the
                    // document is still returned.
                    BookmarkStart bms = GetBookmarkStart(markName, mainPart);

                    if (bms != null)
                    {
                        for (int i = 0; i < pictureDates.Count; i++)
                        {
                            // Each array needs at least two elements, because index 1 is read even
                            // when the path is empty.
                            string filepath = pictureDates[i][0];
                            string text = pictureDates[i][1];

                            if (!string.IsNullOrEmpty(filepath))
                            {
                                // Every picture uses the same size, and Size.Empty falls back to
                                // each image's own dimensions.
                                Drawing dr = GetDrawing(filepath, mainPart, size);
                                bms.InsertBeforeSelf(new Run(dr));
                            }
                            // The caption run directly follows the picture run in the same
                            // paragraph, with no break between them. An entry with only one part
                            // writes just that part, and an entry with neither writes nothing but
                            // still counts toward repeatNum.
                            if (!string.IsNullOrEmpty(text))
                            {
                                bms.InsertBeforeSelf(new Run(new Text(text)));
                            }
                            // repeatNum groups entries into lines: a break follows every
                            // repeatNum-th entry, e.g. with repeatNum 3 and 7 entries, breaks come
                            // after entries 3 and 6. A value of 0 turns breaks off and avoids a
                            // modulo by zero.
                            if (repeatNum != 0)
                            {
                                if ((i + 1) % repeatNum == 0)
                                {
                                    bms.InsertBeforeSelf(new Run(new Break()));
                                }
                            }
                        }
                    }
                }
                var result = GetMemoryStreamByPath(templetFilePath);
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获取Word操作的结果，并以数据流的形式返回,其中DataTable的列名必须和模版一致
        /// </summary>
        /// <param name="path"></param>
        /// <param name="table"></param>
        /// <param name="sizes"></param>
        /// <param name="isTemplet"></param>
        /// <returns></returns>
        public static MemoryStream SetWordBookMarkPicture(string path, DataTable table, List<Size> sizes, bool isTemplet = false, RunProperties runProperties = null)
        {
            // Same copy, edit and read-back flow; every column is treated as a bookmark of picture
            // paths.
            string templetFilePath = string.Empty;
            if (isTemplet)
            {
                templetFilePath = CreateTempFile(path);
            }
            else
            {
                templetFilePath = path;
            }
            try
            {
                if (table.Rows.Count > 0)//① 进行数据替换操作，对DataTable表格中的每一项操作
                {
                    using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(templetFilePath, true))
                    {
                        var mainPart = wordFileObj.MainDocumentPart;
                        // Sizes are matched to columns by position, so sizes[0] applies to every
                        // picture in the first column; a sizes list shorter than the column count
                        // throws when the extra column is reached.
                        int i = 0;
                        foreach (DataColumn col in table.Columns)
                        {
                            string markName = col.ColumnName;
                            var size = Size.Empty;
                            if (sizes != null)
                            {
                                size = sizes[i];
                            }

                            List<string> values = new List<string>();
                            foreach (DataRow row in table.Rows)
                            {
                                // All row values of a column are picture paths for the same
                                // bookmark, inserted in row order before it.
                                string value = Convert.ToString(row[col.ColumnName]);
                                values.Add(value);
                            }
                            SetBookMarkValue(markName, values, mainPart, true, size, false, runProperties);
                            i++;
                        }
                    }
                }
                var result = GetMemoryStreamByPath(templetFilePath);

                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                throw ex;
            }
        }

        /// <summary>
        ///  获取Word操作的结果，并以数据流的形式返回
        /// </summary>
        /// <param name="path"></param>
        /// <param name="table"></param>
        /// <param name="isTemplet"></param>
        /// <returns></returns>
        public static MemoryStream SetWordBookMarkListPicture(string path, DataTable table, bool isHorizontal, List<Size> sizes, bool isTemplet = false)
        {
            // Picture counterpart of SetWordBookMarkListValue: each column's picture paths fill
            // table cells from the bookmark's cell onward, with sizes matched to columns by
            // position.
            string templetFilePath = string.Empty;
            if (isTemplet)
            {
                templetFilePath = CreateTempFile(path);
            }
            else
            {
                templetFilePath = path;
            }
            try
            {
                if (table.Rows.Count > 0)//① 进行数据替换操作，对DataTable表格中的每一项操作
                {
                    using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(templetFilePath, true))
                    {
                        var mainPart = wordFileObj.MainDocumentPart;
                        int i = 0;
                        foreach (DataColumn col in table.Columns)
                        {
                            string markName = col.ColumnName;
                            List<string> values = new List<string>();
                            foreach (DataRow row in table.Rows)
                            {
                                values.Add(Convert.ToString(row[markName]));
                            }
                            // An empty path yields an empty text run in its cell rather than a
                            // picture, so cell positions still advance; isUpdate stays false and
                            // colNum stays 1.
                            var size = Size.Empty;
                            if (sizes != null)
                            {
                                size = sizes[i];
                            }
                            SetBookMarkListValue(markName, values, mainPart, true, isHorizontal, size);
                            i++;
                        }
                    }
                }
                var result = GetMemoryStreamByPath(templetFilePath);

                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (isTemplet)
                {
                    File.Delete(templetFilePath);
                }
                throw ex;
            }
        }

        /// <summary>
        /// 从模版或者文件中读取自定义的书签名称集
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<string> GetBookmarks(string path)
        {
            // Collects names from the body first, then from each header part, then from each
            // footer part; names keep their case, and a name found in several places appears once
            // per place.
            List<string> bookmarks = new List<string>();
            // The document is opened for editing even though it is only read, so the file must be
            // writable.
            using (WordprocessingDocument wordFileObj = WordprocessingDocument.Open(path, true))
            {
                var mainPart = wordFileObj.MainDocumentPart;
                // Descendants finds bookmarks at any depth, including inside tables.
                var bmsList = mainPart.Document.Body.Descendants<BookmarkStart>();
                var markList = from bm in bmsList
                               select (string)bm.Name;
                bookmarks.AddRange(markList);

                //追加页眉中的书签
                foreach (var headerPart in mainPart.HeaderParts)
                {
                    var bmsHeadList = headerPart.Header.Descendants<BookmarkStart>();
                    var markHeadList = from bm in bmsHeadList
                                       select (string)bm.Name;
                    bookmarks.AddRange(markHeadList);
                }
                //追加页脚中的书签
                foreach (var footerPart in mainPart.FooterParts)
                {
                    var bmsFootList = footerPart.Footer.Descendants<BookmarkStart>();
                    var markFootList = from bm in bmsFootList
                                       select (string)bm.Name;
                    bookmarks.AddRange(markFootList);
                }

            }
            return bookmarks;
        }

        /// <summary>
        /// 检查Word中的书签集markNames是否已全部存在
        /// </summary>
        /// <param name="path"></param>
        /// <param name="markNames"></param>
        /// <returns></returns>
        public static bool CheckBookmark(string path, List<string> markNames)
        {
            // Stops at the first missing name, and an empty markNames list returns true. Contains
            // compares case-sensitively, whereas GetBookmarkStart ignores case when the setters
            // look names up.
            List<string> bookmarks = GetBookmarks(path);
            foreach (var name in markNames)
            {
                if (!bookmarks.Contains(name))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 检查Word中的书签集markNames是否已全部存在
        /// </summary>
        /// <param name="path"></param>
        /// <param name="markNames"></param>
        /// <param name="noMarkNames"></param>
        /// <returns></returns>
        public static bool CheckBookmark(string path, List<string> markNames, out  List<string> noMarkNames)
        {
            // Unlike the two-argument overload, this one checks every name, so noMarkNames lists
            // all missing names in markNames order and repeats a name that appears twice in
            // markNames.
            List<string> bookmarks = GetBookmarks(path);
            noMarkNames = new List<string>();
            bool isCheck = true;
            foreach (var name in markNames)
            {
                if (!bookmarks.Contains(name))
                {
                    isCheck = false;
                    noMarkNames.Add(name);
                }
            }
            return isCheck;
        }
        #endregion

        #region 设置值

        /// <summary>
        /// 从文件中取出书签对象，按转了页眉和页脚，这里只能以遍历的方式查找了
        /// </summary>
        /// <param name="markname"></param>
        /// <param name="mainPart"></param>
        protected static BookmarkStart GetBookmarkStart(string markname, MainDocumentPart mainPart)
        {
            // Names are compared after ToLower, so "Name" and "NAME" count as the same bookmark.
            // The body wins over headers, headers win over footers, and within a part the first
            // match in document order is taken.
            var tmpbms = mainPart.Document.Body.Descendants<BookmarkStart>().Where(bm => ((string)bm.Name).ToLower() == markname.ToLower());
            BookmarkStart bms = null;
            if (tmpbms.Count() > 0)
            {
                bms = tmpbms.First();
            }
            else
            {
                // Header parts are searched in HeaderParts order, and break stops at the first
                // header with a match.
                foreach (HeaderPart headerPart in mainPart.HeaderParts)
                {
                    var tmpHeadList = headerPart.Header.Descendants<BookmarkStart>().Where(bm => ((string)bm.Name).ToLower() == markname.ToLower());
                    if (tmpHeadList.Count() > 0)
                    {
                        bms = tmpHeadList.First();
                        break;
                    }
                }
                // Footers are searched only when neither the body nor any header had a match.
                if (bms == null)
                {
                    foreach (FooterPart footerPart in mainPart.FooterParts)
                    {
                        var tmpFootList = footerPart.Footer.Descendants<BookmarkStart>().Where(bm => ((string)bm.Name).ToLower() == markname.ToLower());
                        if (tmpFootList.Count() > 0)
                        {
                            bms = tmpFootList.First();
                            break;
                        }
                    }
                }
            }
            // Null when no part has the name; each caller in this class writes nothing in that
            // case.
            return bms;
        }

        /// <summary>
        /// <para>将Values中的值设置到word文件的bookmark的位置</para>
        /// <para>每一行都是一个值</para>
        /// <para>优化默认大小</para>
        /// </summary>
        /// <param name="markname"></param>
        /// <param name="values"></param>
        /// <param name="mainPart"></param>
        protected static void SetBookMarkValue(string markname, List<string> values, MainDocumentPart mainPart, bool isPicture, Size size, bool isUpdate = false, RunProperties runProperties = null)
        {
            // Two modes. With isUpdate, what lies between the bookmark's start and end is replaced
            // by one new run placed right after the start. Otherwise each value becomes its own
            // run inserted before the start, so existing content is kept and the new text comes
            // before it.
            BookmarkStart bms = GetBookmarkStart(markname, mainPart);
            if (bms != null)
            {
                if (isUpdate)
                {
                    // Removes the start's following siblings up to the first BookmarkEnd sibling,
                    // whichever bookmark that end belongs to; if no BookmarkEnd shares the start's
                    // parent, every later sibling in that parent is removed.
                    var bmsNext = bms.NextSibling();
                    while (bmsNext != null && !(bmsNext is BookmarkEnd))
                    {
                        // The next sibling is taken before Remove, because an element that has
                        // been removed no longer has siblings to walk to.
                        var bmsTemp = bmsNext.NextSibling();
                        bmsNext.Remove();
                        bmsNext = bmsTemp;
                    }
                    var run = new Run();
                    if (runProperties != null)
                    {
                        RunProperties rp = new RunProperties();
                        // Cloning leaves the caller's RunProperties unattached, so the same object
                        // can be passed again for the next bookmark.
                        rp = (RunProperties)runProperties.Clone();
                        run.Append(rp);
                    }
                    else
                    {
                        // The default styling is FontSize 32, which Word reads in half-points,
                        // i.e. 16 pt.
                        runProperties = new RunProperties();
                        FontSize fs = new FontSize() { Val = "32" };
                        runProperties.Append(fs);
                        run.Append(runProperties);
                    }
                    // In update mode all values are written into one run, in order; pictures are
                    // drawn at the given size and empty picture paths are skipped.
                    foreach (string value in values)
                    {
                        if (!isPicture)
                        {
                            // Several text values are joined in one run with no separator, e.g.
                            // "a" and "b" show as "ab"; empty picture paths are skipped.
                            run.Append(new Text(value));
                        }
                        else if (!string.IsNullOrEmpty(value))
                        {
                            run.Append(GetDrawing(value, mainPart, size));
                        }
                    }
                    // The run goes directly after the start, so it sits inside the bookmark range
                    // when the end is a sibling.
                    bms.Parent.InsertAfter(run, bms);
                }
                else
                {
                    //正序
                    for (int i = 0; i < values.Count; i++)
                    {
                        // InsertBeforeSelf keeps each new run ahead of the start, and each value
                        // lands after the ones before it, so values appear in list order.
                        string value = values[i];

                        if (isPicture)
                        {
                            if (!string.IsNullOrEmpty(value))
                            {
                                Drawing dr = GetDrawing(value, mainPart, size);
                                bms.InsertBeforeSelf(new Run(dr));
                            }
                        }
                        else
                        {
                            string splitcode = string.Empty;
                            // The checks run from most to least specific: "\r\n" is tested before
                            // "\n" so that Windows line ends leave no stray "\r". Only the first
                            // separator kind found is split on, e.g. "a\r\nb<br>c" splits into "a"
                            // and "b<br>c".
                            if (value.IndexOf("\r\n") >= 0)
                            {
                                splitcode = "\r\n";
                            }
                            else if (value.IndexOf("\n") >= 0)
                            {
                                splitcode = "\n";
                            }
                            else if (value.IndexOf("<br>") >= 0)
                            {
                                splitcode = "<br>";
                            }

                            if (!string.IsNullOrEmpty(splitcode))
                            {
                                // The split run starts with an empty Text and then alternates text
                                // and Break, e.g. "x\ny" becomes "", "x", Break, "y". Unlike the
                                // single-line branch, it gets no run properties, neither
                                // runProperties nor the 16 pt default.
                                Run newRun = new Run(new Text(""));
                                // StringSplitOptions.None keeps empty pieces, so consecutive
                                // separators give consecutive breaks.
                                var arrResult = value.Split(new string[] { splitcode }, StringSplitOptions.None);
                                for (int j = 0; j < arrResult.Length; j++)
                                {
                                    newRun.Append(new Text(arrResult[j]));
                                    if (j != arrResult.Length - 1)
                                        newRun.Append(new Break());
                                }
                                bms.InsertBeforeSelf(newRun);
                            }
                            else
                            {
                                var run = new Run();
                                if (runProperties != null)
                                {
                                    RunProperties rp = new RunProperties();
                                    // Each single-line value takes its own clone, because one
                                    // RunProperties element can belong to only one run.
                                    rp = (RunProperties)runProperties.Clone();
                                    run.Append(rp);
                                }
                                else
                                {
                                    // When the caller gave none, the first single-line value
                                    // creates a 16 pt property set and attaches that very object;
                                    // since runProperties is now non-null, later single-line
                                    // values in this call take clones of it.
                                    runProperties = new RunProperties();
                                    FontSize fs = new FontSize() { Val = "32" };
                                    runProperties.Append(fs);
                                    run.Append(runProperties);
                                }
                                run.Append(new Text(value));
                                bms.InsertBeforeSelf(run);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// <para>将Values中的值设置到word文件的bookmark的位置</para>
        /// <para>每一行都是一个值</para>
        /// <para>优化默认大小</para>
        /// </summary>
        /// <param name="markname"></param>
        /// <param name="values"></param>
        /// <param name="mainPart"></param>
        protected static void SetBookMarkListValue(string markname, List<string> values, MainDocumentPart mainPart, bool isPicture, bool isHorizontal, Size size, bool isUpdate = false, int colNum = 1, RunProperties runProperties = null)
        {
            // Holds the outer XML of the bookmark's cell, used to build any cell that has to be
            // added to a row.
            string CloneCode = string.Empty;
            BookmarkStart bms = GetBookmarkStart(markname, mainPart);
            if (bms != null)
            {
                // Works only when the bookmark start sits in a paragraph directly inside a table
                // cell; otherwise, e.g. for a bookmark in a body paragraph, nothing is written.
                var preTableCell = bms.Parent.Parent;
                if (preTableCell is TableCell)
                {
                    TableCell preTcell = preTableCell as TableCell;
                    // The cell's parent is a row, and the row's parent is the table.
                    Table tb = preTcell.Parent.Parent as Table;
                    // y is the column index and j the row index of the bookmark's cell, both
                    // counted from 0 among the direct TableCell and TableRow children.
                    int y = 0;
                    int j = 0;
                    bool isCon = false;
                    var rows = tb.Elements<TableRow>();
                    // chiCount tracks the current row count and grows as rows are appended below.
                    int chiCount = rows.Count();
                    for (int i = 0; i < rows.Count(); i++)
                    {
                        var tcells = rows.ElementAt(i).Elements<TableCell>();

                        for (int k = 0; k < tcells.Count(); k++)
                        {
                            if (tcells.ElementAt(k) == preTcell)
                            {
                                y = k;
                                j = i;
                                isCon = true;
                                // The cell is captured as XML here, before any value is added, so
                                // each clone repeats the cell's original content and properties,
                                // including the bookmark markers it holds.
                                CloneCode = preTcell.OuterXml;
                                break;
                            }
                        }
                        if (isCon)
                        {
                            break;
                        }
                    }

                    // Values go one per cell, starting at the bookmark's own cell: with
                    // isHorizontal each next value moves one column right, otherwise one row down.
                    // E.g. a bookmark at row 1, column 2 with three values filled vertically fills
                    // rows 1, 2 and 3 of column 2.
                    for (int v = 0; v < values.Count; v++)
                    {
                        string value = Convert.ToString(values[v]);
                        Run run = null;
                        // A picture needs a non-empty path; an empty value, or any value when
                        // isPicture is false, becomes a text run.
                        if (isPicture && !string.IsNullOrEmpty(value))
                        {
                            Drawing dr = GetDrawing(value, mainPart, size);
                            run = new Run(dr);
                        }
                        else
                        {
                            run = new Run(new Text(value));
                        }

                        // Rows are appended as needed; a new TableRow has no cells, so the loop
                        // below pads it with clones of the template cell up to column y.
                        while (j + 1 > chiCount)
                        {
                            var newRow = new TableRow();
                            tb.AppendChild(newRow);
                            chiCount++;
                        }
                        // Row j is looked up again on every value, because the table may just have
                        // grown.
                        TableRow tr = tb.Elements<TableRow>().ElementAt(j);
                        var tcellCount = tr.Elements<TableCell>().Count();
                        // Pads the row with clones until index y exists, e.g. y = 2 in a new empty
                        // row adds three cells.
                        while (y + 1 > tcellCount)
                        {
                            var newCell = new TableCell(CloneCode);
                            tr.AppendChild(newCell);
                            tcellCount++;
                        }
                        var tc = tr.Elements<TableCell>().ElementAt(y);
                        // In append mode, the run is added to the cell's last paragraph, after
                        // whatever is already there.
                        if (tc.Elements<Paragraph>().Count() > 0 && !isUpdate)
                        {
                            tc.Elements<Paragraph>().LastOrDefault().AppendChild(run);
                        }
                        else if (tc.Elements<Paragraph>().Count() > 0 && isUpdate)
                        {
                            // In update mode, the runs of the last paragraph are removed before
                            // the new run is added.
                            if (tc.Elements<Paragraph>().LastOrDefault().ChildElements.Count > 0)
                            {
                                // The next sibling is read before each removal; non-Run children
                                // such as paragraph properties or bookmark markers are kept.
                                var child = tc.Elements<Paragraph>().LastOrDefault().ChildElements[0];

                                while (child != null)
                                {
                                    var nextChild = child.NextSibling();
                                    if (child is Run)
                                    {
                                        child.Remove();
                                    }
                                    child = nextChild;
                                }
                            }
                            tc.Elements<Paragraph>().LastOrDefault().AppendChild(run);
                        }
                        else
                        {
                            // A cell without paragraphs gets a new paragraph holding the run, in
                            // both modes.
                            tc.AppendChild(new Paragraph(run));
                        }
                        if (isHorizontal)
                        {
                            y++;
                        }
                        else
                        {
                            j++;
                        }
                    }
                    // After a vertical fill with fewer values than the table has rows, the rows
                    // below are cleared in column y by removing the runs from each cell's last
                    // paragraph. Clearing starts at row values.Count + colNum, counted from the
                    // table's first row rather than from the bookmark's row; e.g. 2 values, colNum
                    // 1 and 6 rows clear rows 3 to 5.
                    if (values.Count < chiCount && !isHorizontal)
                    {
                        //取值插入表格后 还有剩余行，清掉该列的插入表格中空余行 剩余行为colNum+values.count
                        for (int v = values.Count + colNum; v < chiCount; v++)
                        {
                            var tr = tb.Elements<TableRow>().ElementAt(v);
                            var tc = tr.Elements<TableCell>().ElementAt(y);
                            if (tc != null)
                            {
                                // Only Run children are removed, so paragraph properties and
                                // bookmark markers stay.
                                if (tc.Elements<Paragraph>().LastOrDefault().ChildElements.Count > 0)
                                {
                                    var child = tc.Elements<Paragraph>().LastOrDefault().ChildElements[0];
                                    while (child != null)
                                    {
                                        var nextChild = child.NextSibling();
                                        if (child is Run)
                                        {
                                            child.Remove();
                                        }
                                        child = nextChild;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 从硬盘中获取一个图片并转化成Drawing对象
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="mainPart"></param>
        /// <returns></returns>
        protected static Drawing GetDrawing(string filePath, MainDocumentPart mainPart, Size size)
        {
            // Each call adds a new image part, so the same file inserted twice is stored twice in
            // the package.
            ImagePartType ipt = GetImagePartType(filePath);
            //这里添加到了图片的根目录下
            ImagePart ip = mainPart.AddImagePart(ipt);
            long imgwidth = 0;
            long imgheight = 0;
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // FeedData copies the file's bytes into the part, and the file stream is closed
                // before the image is opened again below.
                ip.FeedData(fs);
            }
            imgwidth = 0; imgheight = 0;
            // System.Drawing reads the file a second time, only for its pixel size and resolution.
            System.Drawing.Image img = System.Drawing.Image.FromFile(filePath);
            if (size == Size.Empty)
            {
                // Extents are in EMUs, 914400 per inch: pixels times (914400 / dpi), with the
                // per-pixel factor truncated to a whole number. E.g. 200 px at 96 dpi gives 200 ×
                // 9525 = 1,905,000 EMUs, about 2.08 in.
                imgwidth = (long)img.Width * (long)(914400 / img.HorizontalResolution);
                imgheight = (long)img.Height * (long)(914400 / img.VerticalResolution);
            }
            else
            {
                // A given size is in pixels at the image's own resolution, so the same Size prints
                // larger for a 72 dpi file (12700 EMUs per pixel) than for a 300 dpi one (3048);
                // Size(0, 0) equals Size.Empty and so means natural size.
                imgwidth = (long)size.Width * (long)(914400 / img.HorizontalResolution);
                imgheight = (long)size.Height * (long)(914400 / img.VerticalResolution);
            }
            // Disposing releases the file, so callers can delete or reuse it afterwards.
            img.Dispose();
            // The relationship id links the drawing's Blip to the image part, and it also serves
            // as the drawing's name.
            string id = mainPart.GetIdOfPart(ip);
            // An inline picture sits in the text flow like a character; the Extent here and the
            // Extents in the transform carry the same size, so the picture is shown at that size.
            Drawing dr = new Drawing(
                new DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline(
                    new DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent() { Cx = imgwidth, Cy = imgheight },
                    new DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent()
                    {
                        LeftEdge = 0L,
                        TopEdge = 0L,
                        RightEdge = 0L,
                        BottomEdge = 0L
                    },
                    new DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties()
                    {
                        Id = (UInt32Value)1U,
                        Name = id
                    },
                    new DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties(
                        new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks() { NoChangeAspect = true }),
                    new DocumentFormat.OpenXml.Drawing.Graphic(
                        new DocumentFormat.OpenXml.Drawing.GraphicData(
                            new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                                new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                                    new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties()
                                    {
                                        Id = (UInt32Value)0U,
                                        Name = id
                                    },
                                    new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()),
                                    new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                                        new DocumentFormat.OpenXml.Drawing.Blip(
                                            new DocumentFormat.OpenXml.Drawing.BlipExtensionList(
                                                new DocumentFormat.OpenXml.Drawing.BlipExtension()
                                                {
                                                    Uri = id
                                                })
                                         )
                                         {
                                             // Embed holds the relationship id, the link through
                                             // which Word finds the image bytes.
                                             Embed = id,
                                             CompressionState =
                                             DocumentFormat.OpenXml.Drawing.BlipCompressionValues.Print
                                         },
                                         new DocumentFormat.OpenXml.Drawing.Stretch(
                                             new DocumentFormat.OpenXml.Drawing.FillRectangle())),
                                    new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
                                         new DocumentFormat.OpenXml.Drawing.Transform2D(
                                             new DocumentFormat.OpenXml.Drawing.Offset() { X = 0L, Y = 0L },
                                             new DocumentFormat.OpenXml.Drawing.Extents() { Cx = imgwidth, Cy = imgheight }),
                                    new DocumentFormat.OpenXml.Drawing.PresetGeometry(
                                        new DocumentFormat.OpenXml.Drawing.AdjustValueList()
                                    )
                                    { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle }))
                            )
                            {
                                // This URI is the DrawingML picture namespace, which marks the
                                // graphic data as a picture.
                                Uri =
                                 "http://schemas.openxmlformats.org/drawingml/2006/picture"
                            })
                    )
                    {
                        // Zero distances leave no extra space around the inline picture.
                        DistanceFromTop = (UInt32Value)0U,
                        DistanceFromBottom = (UInt32Value)0U,
                        DistanceFromLeft = (UInt32Value)0U,
                        DistanceFromRight = (UInt32Value)0U,
                    });
            return dr;
        }

        /// <summary>
        /// Chooses the declared content type of the image part from the file extension, compared in
        /// lower case, e.g. "PHOTO.PNG" gives Png. Any extension not listed, or none, is declared
        /// as Jpeg, e.g. ".tif" or ".webp", and the bytes are fed unchanged either way.
        /// </summary>
        protected static ImagePartType GetImagePartType(string filePath)
        {
            ImagePartType ipt;
            string fileok = Path.GetExtension(filePath);
            switch (fileok.ToLower())
            {
                case ".bmp":
                    ipt = ImagePartType.Bmp;
                    break;
                case ".emf":
                    ipt = ImagePartType.Emf;
                    break;
                case ".gif":
                    ipt = ImagePartType.Gif;
                    break;
                case ".icon":
                    ipt = ImagePartType.Icon;
                    break;
                case ".jpg":
                case ".jpeg":
                case ".jpe":
                    ipt = ImagePartType.Jpeg;
                    break;
                case ".pcx":
                    ipt = ImagePartType.Pcx;
                    break;
                case ".png":
                    ipt = ImagePartType.Png;
                    break;
                case ".tiff":
                    ipt = ImagePartType.Tiff;
                    break;
                case ".wmf":
                    ipt = ImagePartType.Wmf;
                    break;
                default:
                    ipt = ImagePartType.Jpeg;
                    break;
            }
            return ipt;
        }

        /// <summary>
        /// 读取指定路径的文件，并以内存流的形式返回
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        protected static MemoryStream GetMemoryStreamByPath(string path)
        {
            // Reads the whole file into a byte array and wraps it; the file is closed before
            // returning, which lets the template methods delete their temporary copy right after.
            byte[] buffer = null;
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                buffer = new byte[(int)fs.Length];
                fs.Read(buffer, 0, buffer.Length);
            }
            // The stream starts at position 0 over the buffer, ready to read.
            return new MemoryStream(buffer);
        }

        #endregion
    }
}
