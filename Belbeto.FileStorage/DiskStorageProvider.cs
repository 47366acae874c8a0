/*
 * Keeps file content on disk under one root directory and a matching row in PORTALFILESTORAGE.
 * Each file is stored as root\FolderId\FileId, where FileId uses the Guid's default string form.
 * CreateFile and UpdateFile get their content in one of two ways: they copy the entity's stream in
 * 4096-byte chunks, or they move the file found at FilePath. Each then writes the size to the
 * table. DeleteFile reads the stored folder and deletes the rows inside a DBTransScope, deleting
 * the disk file before it commits. GetProfile turns a row and its optional extension columns into
 * a FileEntity, and GetContent adds an open read stream. Because the disk path is rebuilt from the
 * FILEPATH column and the id, the table and the disk layout must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Data.OracleClient;

using Belbeto.Organization.Standard;
using Belbeto.SqlDialect;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Oracle;

using System.Diagnostics.CodeAnalysis;
using System.Data.Common;


namespace Belbeto.FileStorage
{
    /// <summary>
    /// 将文件存放于操作系统的磁盘中
    /// </summary>
    public class DiskStorageProvider : IFileStorageProvider
    {
        //文件存放根目录
        private static string FileBase;

        /// <summary>
        /// Read-only view of the root directory. It is fixed once by the static constructor and
        /// never changes afterwards.
        /// </summary>
        public static string FileBasePath
        {
            get { return FileBase; }
        }

        //初始化
        static DiskStorageProvider()
        {
            // Runs once before the first use of the class. A null or empty configured value falls
            // back to the application base directory, so a base of C:\App\ gives C:\App\Storage.
            // The root itself is not created here.
            FileBase = AppConfig.Instance.BaseFileStorage;
            if (string.IsNullOrEmpty(FileBase))
            {
                //基于当前程序的目录
                FileBase = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Storage");
            }
        }
        /// <summary>
        /// Builds the same path that CreateFile writes to. For a FolderId of Form\yyyyMM it gives
        /// root\Form\yyyyMM\&lt;guid&gt;.
        /// </summary>
        public string GetFileStoragePath(FileEntity entity)
        {
            string dir = Path.Combine(FileBasePath, entity.FolderId);
            return Path.Combine(dir, entity.FileId.ToString());
        }
        /// <summary>
        /// 创建文件内容于操作系统硬盘中
        /// </summary>
        /// <param name="entity"></param>
        public virtual void CreateFile(FileEntity entity)
        {
            // Directory.CreateDirectory also creates any missing parents, so File.Open and
            // File.Move below do not fail on a new month folder.
            string dir = Path.Combine(FileBasePath, entity.FolderId);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // From here on, dir holds the full file path, not the folder.
            dir = Path.Combine(dir, entity.FileId.ToString());

            long fileSize = 0;
            // The length is captured inside the condition before copying. A zero-length stream is
            // treated like no stream and falls through to the FilePath branch. Reading Length
            // needs a seekable stream.
            if (entity.FileStream != null && (fileSize = entity.FileStream.Length) > 0)
            {
                // Disposes the caller's stream once the copy ends, so the caller cannot reuse it.
                using (entity.FileStream)
                {
                    // FileMode.Create truncates any existing file with this id, so the new content
                    // replaces it.
                    using (FileStream newFile = File.Open(dir, FileMode.Create, FileAccess.Write))
                    {
                        byte[] buffer = new byte[4096];
                        int readedsize;
                        while ((readedsize = entity.FileStream.Read(buffer, 0,
                            buffer.Length)) != 0)
                        {
                            newFile.Write(buffer, 0, readedsize);
                        }
                    }//end using
                }
            }
            else if (!string.IsNullOrEmpty(entity.FilePath))
            {
                // File.Delete does nothing when the path is missing. It runs first because
                // File.Move throws when the destination already exists.
                File.Delete(dir);
                // The source file is moved, not copied, so it no longer exists at entity.FilePath
                // afterwards.
                File.Move(entity.FilePath, dir);

                // The size is taken from the moved file on disk, since there is no stream to
                // measure.
                FileInfo fileInfo = new FileInfo(dir);
                fileSize = fileInfo.Length;
            }
            else
            {
                // Neither a non-empty stream nor a path was given, so no row is written. The
                // folder may already have been created above.
                throw new ArgumentException("文件内容没有找到或为空");
            }

            string sqlText = null;
            // The scripts insert only when no row has this FileId, so repeating the call for the
            // same id leaves the record unchanged. Only the SQL Server and MySql scripts also write
            // the first PortalFileVersion row, with the file as its own root, and fill CurrentId,
            // VerLabel and FileType.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                // Placeholders {0} to {13} match, in order, the names passed to FormatSql below.
                sqlText = @"IF NOT EXISTS (SELECT FILEID FROM PORTALFILESTORAGE WHERE FILEID={0})
                                 BEGIN INSERT INTO PORTALFILESTORAGE (FILEID,FILENAME,FILESOURCEID,FILESOURCEFLAG,FILEPATH,
                                 CREATEDATE,CREATEUSERID,CREATEUSERNAME,FILESIZE,LASTMODIFYDATE,Flag,CurrentId,VerLabel,FILETYPE)
                                 VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13});
                                 Insert Into PortalFileVersion (RootId,FileId,OpFlag) Values ({0},{0},2) END";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                // This block uses only {0} to {10}. The currId, verLabel and filetype parameters
                // are still added to the command.
                sqlText = @"DECLARE V_COUNT NUMBER; BEGIN
                              SELECT COUNT(*) INTO V_COUNT FROM PORTALFILESTORAGE WHERE FILEID={0};
                              IF V_COUNT=0 THEN INSERT INTO PORTALFILESTORAGE (FILEID,FILENAME,FILESOURCEID,FILESOURCEFLAG,FILEPATH,
                              CREATEDATE,CREATEUSERID,CREATEUSERNAME,FILESIZE,LASTMODIFYDATE,Flag)
                              VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10});END IF;END;";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // MySql/MariaDB: the same two inserts as SQL Server, each only when its row is missing.
                sqlText = @"INSERT INTO PORTALFILESTORAGE (FILEID,FILENAME,FILESOURCEID,FILESOURCEFLAG,FILEPATH,
                                 CREATEDATE,CREATEUSERID,CREATEUSERNAME,FILESIZE,LASTMODIFYDATE,Flag,CurrentId,VerLabel,FILETYPE)
                                 SELECT {0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13} FROM DUAL
                                 WHERE NOT EXISTS (SELECT FILEID FROM PORTALFILESTORAGE WHERE FILEID={0});
                                 INSERT INTO PortalFileVersion (RootId,FileId,OpFlag) SELECT {0},{0},2 FROM DUAL
                                 WHERE NOT EXISTS (SELECT FileId FROM PortalFileVersion WHERE FileId={0})";
            }

            // A missing CreateDate is stamped with the local current time.
            DateTime createDate = entity.CreateDate == null ? DateTime.Now : entity.CreateDate.Value;

            // The names are listed in placeholder order, {0} first. The AddInParameter calls below
            // use the same names.
            sqlText = SqlDialectFactory.DBDialectInstance.FormatSql(sqlText, "fileId", "fileName", "sourceId"
                , "flag", "path", "createDate", "createUserId", "createUserName", "fileSize", "modifyDate"
                , "dataFlag", "currId", "verLabel", "filetype");
            // Uses the default Enterprise Library database from configuration.
            Database db = DatabaseFactory.CreateDatabase();
            DbCommand cmd = db.GetSqlStringCommand(sqlText);

            // The same converted id is bound as both fileId and currId, so a newly created file is
            // its own current version.
            string id = SqlDialectFactory.ConvertGuidToId(entity.FileId);
            db.AddInParameter(cmd, "fileId", DbType.String, id);
            db.AddInParameter(cmd, "fileName", DbType.String, entity.FileName);
            // Convert.ToString returns an empty string for a null SourceId, so a missing source is
            // stored as "".
            db.AddInParameter(cmd, "sourceId", DbType.String, Convert.ToString(entity.SourceId).ToUpper());
            db.AddInParameter(cmd, "flag", DbType.String, entity.SourceFlag);
            db.AddInParameter(cmd, "path", DbType.String, entity.FolderId);
            db.AddInParameter(cmd, "createDate", DbType.DateTime, createDate);
            // CreateUserId must not be null, because ToString is called on it directly.
            db.AddInParameter(cmd, "createUserId", DbType.String, entity.CreateUserId.ToString().ToUpper());
            db.AddInParameter(cmd, "createUserName", DbType.String, entity.CreateUserName);
            db.AddInParameter(cmd, "fileSize", DbType.Double, fileSize);
            db.AddInParameter(cmd, "modifyDate", DbType.DateTime, DateTime.Now);
            db.AddInParameter(cmd, "filetype", DbType.String, entity.FileType);
            // A null Flag is stored as 1. GetProfile uses the same default, and GetCurrentEditId
            // treats Flag=0 rows as in-progress edits.
            short dataFlag = 1;
            if (entity.Flag != null)
            {
                dataFlag = entity.Flag.Value;
            }
            db.AddInParameter(cmd, "dataFlag", DbType.Int16, dataFlag);
            db.AddInParameter(cmd, "currId", DbType.String, id);
            // The label is asked for before the insert. It is bound even for Oracle, whose text
            // does not use it.
            string verLabel = VersionPolicy.GetNextLabel(entity.FileId);
            db.AddInParameter(cmd, "verLabel", DbType.String, verLabel);
            // This runs outside any transaction and after the disk write. If the insert throws,
            // the file stays on disk without a row.
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 删除文件系统中的文件内容
        /// Manages Transactions
        /// </summary>
        /// <param name="fileId"></param>
        public virtual void DeleteFile(System.Guid fileId)
        {
            // Uses AppConfig.PortalDataBase, while the other methods here use
            // DatabaseFactory.CreateDatabase().
            Database db = AppConfig.PortalDataBase;

            DbCommand cmd = null;
            // MySql/MariaDB runs the same batch as SQL Server (several statements in one command).
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer
                || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // The SELECT comes first so its result set holds FILEPATH before the rows are
                // deleted. All four statements share the one parameter named by ParameterIdFlag.
                string commandText = string.Format(@"SELECT FILEPATH FROM PORTALFILESTORAGE WHERE FILEID={0};
                                             DELETE FROM PORTALFILESTORAGEEXTEND WHERE FILEID={0};
                                             DELETE FROM PORTALFILERELATION WHERE FILEID={0};
                                             DELETE FROM PORTALFILESTORAGE WHERE FILEID={0}",
                                             SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                cmd = db.GetSqlStringCommand(commandText);
                db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag
                    , DbType.String, SqlDialectFactory.ConvertGuidToId(fileId));
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                // Oracle cannot return a plain result set from an anonymous block, so the row is
                // returned through the ref cursor named cur.
                OracleDatabase edb = db as OracleDatabase;
                string commandText1 = string.Format(@"BEGIN 
                                            OPEN :cur FOR
                                            SELECT * FROM PORTALFILESTORAGE WHERE FILEID={0};
                                            DELETE FROM PORTALFILESTORAGEEXTEND WHERE FILEID={0};
                                            DELETE FROM PORTALFILERELATION WHERE FILEID={0};
                                            DELETE FROM PORTALFILESTORAGE WHERE FILEID={0};END;",
                                             SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                cmd = edb.GetSqlStringCommand(commandText1);
                edb.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag
                    , DbType.String, SqlDialectFactory.ConvertGuidToId(fileId));
                edb.AddParameter((OracleCommand)cmd, "cur", OracleType.Cursor, 0, ParameterDirection.Output, true, 0, 0,
                    string.Empty, DataRowVersion.Default, System.DBNull.Value); 
            }
            else
            {
                // Only SQL Server, MySql and Oracle are handled; other dialects fail before any row or
                // file is touched.
                throw new NotImplementedException("此数据库没有实现。");
            }
    
            string fullPath = string.Empty;
            // Commit is reached only after the batch has run and File.Delete has returned. A
            // failure in the query, the row lookup or the delete goes to Rollback instead.
            using (DBTransScope ts = new DBTransScope())
            {
                ts.BeginTrans();
                try
                {
                    // Rows[0] throws when no row has this id, so an unknown id ends in the wrapped
                    // exception below. The disk path is rebuilt from root, FILEPATH and the Guid
                    // string, as in CreateFile.
                    fullPath = Path.Combine(FileBasePath, db.ExecuteDataSet(cmd).Tables[0].Rows[0]["FilePath"].ToString());
                    fullPath = Path.Combine(fullPath, fileId.ToString());
                    // File.Delete does not throw when the file is already missing, so a row
                    // without a file is still deleted.
                    File.Delete(fullPath);

                    ts.Commit();
                }
                catch (Exception e)
                {
                    ts.Rollback();
                    // The original error is kept as the inner exception.
                    throw new Exception("删除文件出现错误", e);
                }
            }


        }

        /// <summary>
        /// 修改文件系统中的文件内容
        /// </summary>
        /// <param name="entity"></param>
        public virtual void UpdateFile(FileEntity entity)
        {
            // Writes to the same root\FolderId\FileId path that CreateFile used.
            string filePath = GetFileStoragePath(entity);
            long fileSize = 0;
            // With neither a stream nor a path, no content changes, but the row below is still
            // updated with a size of 0.
            if (entity.FileStream != null && entity.FileStream.Length > 0)
            {
                fileSize = entity.FileStream.Length;
                using (entity.FileStream)
                {
                    using (FileStream newFile = File.Open(filePath, FileMode.Create, FileAccess.Write))
                    {
                        byte[] buffer = new byte[4096];
                        int readedsize;
                        while ((readedsize = entity.FileStream.Read(buffer, 0,
                            buffer.Length)) != 0)
                        {
                            newFile.Write(buffer, 0, readedsize);
                        }
                    }//end using
                }
            }
            else if (!string.IsNullOrEmpty(entity.FilePath))
            {
                //不能验证文件时，创建于旧文件相同的备份文件--用于可能的错误回滚备份
                File.Delete(filePath + ".bak");
                // Keeps the old content as <path>.bak, replacing any earlier backup. File.Move
                // throws here if the current file is missing, before the new file is moved in.
                File.Move(filePath, filePath + ".bak");
                File.Move(entity.FilePath, filePath);

                FileInfo fileInfo = new FileInfo(filePath);
                fileSize = fileInfo.Length;
            }

            // The placeholders stand, in order, for the size, the modify time and the id.
            string sqlText = @"UPDATE PORTALFILESTORAGE SET FILESIZE={0},LASTMODIFYDATE={1} WHERE FILEID={2}";
            sqlText = SqlDialectFactory.DBDialectInstance.FormatSql(sqlText,
                "FILESIZE", "LASTMODIFYDATE", "FILEID");
            Database db = DatabaseFactory.CreateDatabase();
            System.Data.Common.DbCommand cmd = db.GetSqlStringCommand(sqlText);

            db.AddInParameter(cmd, "fileId", System.Data.DbType.String, SqlDialectFactory.ConvertGuidToId(entity.FileId));
            db.AddInParameter(cmd, "lastModifyDate", System.Data.DbType.DateTime, System.DateTime.Now);
            db.AddInParameter(cmd, "FileSize", System.Data.DbType.Double, fileSize);
            // Runs outside any transaction, after the disk content has already changed.
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 获取附件列表
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        public DataTable GetProfilesBySourceId(System.Guid sourceId)
        {
            // Returns every row for the source, newest CreateDate first. An empty table comes back
            // when nothing matches.
            string commandText = "SELECT * FROM PORTALFILESTORAGE WHERE FILESOURCEID={0} ORDER BY CREATEDATE DESC";
            commandText = string.Format(commandText, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            Database db = DatabaseFactory.CreateDatabase();
            DbCommand cmd = db.GetSqlStringCommand(commandText);
            db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag
                , DbType.String, SqlDialectFactory.ConvertGuidToId(sourceId));

            DataSet ds = db.ExecuteDataSet(cmd);
            return ds.Tables[0];
        }

        /// <summary>
        /// 获取附件列表
        /// </summary>
        /// <param name="sourceIds"></param>
        /// <returns></returns>
        public DataTable GetProfilesBySourceIds(List<System.Guid> sourceIds)
        {
            // An empty list is queried with one empty id, so nothing matches.
            List<string> values = sourceIds.Select(g => SqlDialectFactory.ConvertGuidToId(g)).ToList();
            if (values.Count == 0) values.Add(string.Empty);
            // Builds one numbered marker per value. With a marker written as M, three ids give
            // M0,M1,M2. A null list throws from Select before any query runs.
            string ids = string.Join(",", values.Select((v, i) => SqlDialectFactory.DBDialectInstance.ParameterIdFlag + i).ToArray());

            string commandText = "SELECT * FROM PORTALFILESTORAGE WHERE FILESOURCEID IN ({0}) ORDER BY CREATEDATE DESC";
            commandText = string.Format(commandText, ids);
            Database db = DatabaseFactory.CreateDatabase();
            DbCommand cmd = db.GetSqlStringCommand(commandText);
            // Each value is bound under the same index that appears in the IN list.
            for (int i = 0; i < values.Count; i++)
            {
                db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag + i
                    , DbType.String, values[i]);
            }

            DataSet ds = db.ExecuteDataSet(cmd);
            return ds.Tables[0];
        }


        /// <summary>
        /// 复制文件，不改变表的任何记录
        /// </summary>
        public void CopyContent(System.Guid oldFileId, System.Guid newFileId)
        {
            // Only the folder of the old file is read. The new copy goes into the same folder, and
            // no table row is added or changed.
            string sqltxt = "SELECT filePath FROM PORTALFILESTORAGE WHERE fileId={0}";
            sqltxt = string.Format(sqltxt, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            SqlDialectBase dialect = SqlDialectFactory.DBDialectInstance;
            DbCommand cmd = dialect.GetSqlStringCommand(sqltxt);
            dialect.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String,
                SqlDialectFactory.ConvertGuidToId(oldFileId));
            // A missing row yields an empty string, so the paths below resolve directly under the
            // root.
            string targetPath = Convert.ToString(dialect.ExecuteScalar(cmd));

            string filePath = Path.Combine(FileBasePath, targetPath);
            string oldPath = Path.Combine(filePath, Convert.ToString(oldFileId));
            string newPath = Path.Combine(filePath, Convert.ToString(newFileId));

            // An existing target is left untouched rather than overwritten. File.Copy throws if
            // the old file is missing.
            if (!File.Exists(newPath))
            {
                File.Copy(oldPath, newPath);
            }
        }

        /// <summary>
        /// 从文件管理系统中获得文件内容
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns>文件实体，不存在时返回 null</returns>
        public virtual FileEntity GetContent(System.Guid fileId)
        {
            // Returns null without touching the disk when no single matching row exists.
            FileEntity entity = GetProfile(fileId);
            if (entity == null) return null;

            // FileBase is the same value that FileBasePath returns.
            string dir = Path.Combine(FileBase, entity.FolderId);
            entity.FilePath = Path.Combine(dir, fileId.ToString());
            // Opens the file read-only and leaves it open. The caller must dispose
            // entity.FileStream. A row whose file is missing throws here.
            entity.FileStream = new FileStream(entity.FilePath, FileMode.Open, FileAccess.Read);

            return entity;
        }

        public virtual FileEntity GetProfile(Guid fileId)
        {
            // The left join returns the profile even without an extension row. In that case PW,
            // UNIS and DOCUMENTUM are DBNull and become empty strings below.
            string sqltxt = @"SELECT p.*,e.Pw,e.Unis,e.DOCUMENTUM FROM PORTALFILESTORAGE p Left Join PortalFileStorageExtend e On  p.FileId=e.FileId WHERE p.FILEID={0}";
            sqltxt = string.Format(sqltxt,SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            Database db = DatabaseFactory.CreateDatabase();
            DbCommand cmd = db.GetSqlStringCommand(sqltxt);
            db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag
                , DbType.String, SqlDialectFactory.ConvertGuidToId(fileId));

            FileEntity entity = null;
            using (DataTable dt = db.ExecuteScopeDataSet(cmd).Tables[0])
            {
                // Only exactly one row produces an entity. Zero rows, or several extension rows
                // for one file, return null.
                if (dt.Rows.Count == 1)
                {
                    // The constructor sets a new FileId and a default FolderId and SourceFlag.
                    // FolderId and FileId are overwritten below, but SourceFlag keeps its default
                    // and SourceId is not read.
                    entity = new FileEntity();

                    DataRow row = dt.Rows[0];
                    entity.FolderId = Convert.ToString(row["filePath"]);
                    entity.FileName = Convert.ToString(row["fileName"]);
                    entity.CreateUserId = Convert.ToString(row["CreateUserId"]);
                    entity.CreateUserName = Convert.ToString(row["CreateUserName"]);
                    // Parses the column's string form. A DBNull CreateDate becomes "" and throws
                    // FormatException.
                    entity.CreateDate = DateTime.Parse(Convert.ToString(row["CreateDate"]));
                    // FILESIZE is stored as a double, as in CreateFile, and is cast back to long,
                    // dropping any fraction.
                    entity.FileSize = (long)Convert.ToDouble(row["FileSize"]);
                    entity.FileId = fileId;

                    // These three columns are optional. When they hold DBNull, the entity keeps
                    // its defaults.
                    if (row["FileCode"] != DBNull.Value)
                    {
                        entity.FileCode = Convert.ToString(row["FileCode"]);
                    }
                    if (row["FileType"] != DBNull.Value)
                    {
                        entity.FileType = Convert.ToString(row["FileType"]);
                    }
                    if (row["SecretLevel"] != DBNull.Value)
                    {
                        entity.SecretLevel =  Convert.ToInt32(row["SecretLevel"]);
                    }

                    string filePath = Path.Combine(FileBasePath, entity.FolderId);
                    filePath = Path.Combine(filePath, entity.FileId.ToString());
                    entity.FilePath = filePath;

                    DateTime lstModiDate = DateTime.Now;
                    // When parsing fails, TryParse sets lstModiDate to DateTime.MinValue, so the
                    // DateTime.Now assigned above never survives.
                    DateTime.TryParse(row["LastModifyDate"].ToString(), out lstModiDate);
                    entity.LastModifyDate = lstModiDate;
                    // A DBNull checkout user becomes an empty string.
                    entity.CheckoutUserId = Convert.ToString(row["CheckoutUserId"]);

                    string currId = null;
                    currId = Convert.ToString(row["CurrentId"]);
                    // CurrentId stays null unless the row holds a non-empty value.
                    if (!string.IsNullOrEmpty(currId))
                    {
                        entity.CurrentId = currId;
                    }

                    short flag;
                    // A null or non-numeric Flag falls back to 1, the same default that CreateFile
                    // writes.
                    if (!short.TryParse(Convert.ToString(row["Flag"]), out flag))
                    {
                        flag = 1;
                    }

                    string pw = Convert.ToString(row["PW"]);
                    string unis = Convert.ToString(row["UNIS"]);
                    string doc = Convert.ToString(row["DOCUMENTUM"]);

                    // Only the stores with a non-empty value get an entry, so the map may hold 0
                    // to 3 items.
                    entity.StoreMapping = new Dictionary<StorageType, string>(3);
                    if (!string.IsNullOrEmpty(pw))
                    {
                        entity.StoreMapping.Add(StorageType.PW, pw);
                    }
                    if (!string.IsNullOrEmpty(unis))
                    {
                        entity.StoreMapping.Add(StorageType.UNIS, unis);
                    }
                    if (!string.IsNullOrEmpty(doc))
                    {
                        entity.StoreMapping.Add(StorageType.Documentum, doc);
                    }
                    entity.Flag = flag;
                }
                
            }
            return entity;
        }
    }
}
