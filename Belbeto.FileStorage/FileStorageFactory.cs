/*
 * Static entry point for file storage. It holds one factory instance and one shared provider, both
 * built in the static constructor, which currently yields the disk provider. Its temp-file helpers
 * append uploads to <temp>\Belbeto\<id>.tmp. Check-in and check-out call the P_File_Checkin and
 * P_File_Checkout procedures inside a DBTransScope. Lookups go through PortalFileVersion: they map
 * any version id to its root, then read CurrentId or CheckoutUserId from the root's
 * PORTALFILESTORAGE row. Check-out copies the current content on disk into the new edit id through
 * the provider's CopyContent.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using System.Data.Common;
using Belbeto.Organization.Standard;

namespace Belbeto.FileStorage
{
    /// <summary>
    /// 文件存储工厂
    /// </summary>
    public class FileStorageFactory
    {
        //通过临时文件创建(作为源--根版本的ID)
        private static readonly string TempFolder = null;
        /// <summary>
        /// Set once by the static constructor and returned by Factory.
        /// </summary>
        private static readonly FileStorageFactory defaultFactory = null;
        /// <summary>
        /// The single provider shared by every caller. CreateInstance() and Provider both return
        /// it.
        /// </summary>
        private static IFileStorageProvider provider = null;

        /// <summary>
        /// Order matters: defaultFactory must be assigned before InitInstance, because InitInstance
        /// calls through Factory and would get null otherwise.
        /// </summary>
        static FileStorageFactory()
        {
            // Uses the temp folder of the running process's user. CreateDirectory is skipped when
            // the folder already exists.
            string folder = Path.Combine(Path.GetTempPath(), "Belbeto");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            TempFolder = folder;

            defaultFactory = new FileStorageFactory();

            InitInstance();
        }

        /// <summary>
        /// 获取文件服务工厂实例。
        /// </summary>
        public static FileStorageFactory Factory
        {
            get { return defaultFactory; }
        }

        #region Temp File

        /// <summary>
        /// 获取临时文件的完全限定路径
        /// 作为文档临时--根--版本ID(ID:AAA 指向根ID)
        /// </summary>
        /// <param name="fileId">文档标识</param>
        /// <returns></returns>
        public string GetTempFileName(Guid fileId)
        {
            // For an id g this gives <temp>\Belbeto\g.tmp, with g in the Guid's default string
            // form.
            return Path.Combine(TempFolder, fileId + ".tmp");
        }

        /// <summary>
        /// 数据流写入临时文件.
        /// 采用追加内容方式
        /// </summary>
        /// <param name="fileId">文件的ID,指向根ID标识</param>
        /// <param name="inputStream">分块读取</param>
        /// <returns>完全限定。文件已由建立，可直接读取。</returns>
        public string CreateTempFile(Guid fileId, Stream inputStream)
        {
            string path = GetTempFileName(fileId);
            // FileMode.Append creates a missing file and otherwise writes at its end. Repeated
            // calls for one id therefore add up chunks, and a leftover file is extended rather
            // than replaced. The input stream is read to its end but not disposed.
            using (FileStream newFile = File.Open(path, FileMode.Append))
            {
                byte[] buffer = new byte[4096];
                int readedsize;
                while ((readedsize = inputStream.Read(buffer, 0,
                    buffer.Length)) != 0)
                {
                    newFile.Write(buffer, 0, readedsize);
                }
            }
            return path;
        }

        /// <summary>
        /// 获取临时文件流:必须保证临时文件已经上传到服务器
        /// 并保存从客户端编辑的文档(作为源--根版本的ID)
        /// </summary>
        /// <param name="tempFileId"></param>
        /// <returns></returns>
        public Stream GetTempFileStream(Guid tempFileId)
        {
            string path = GetTempFileName(tempFileId);
            // Throws if no temp file exists for the id. The returned stream is open for read and
            // write and not shared, so the caller must dispose it before the file is deleted.
            return File.Open(path, FileMode.Open);
        }

        /// <summary>
        /// 删除临时文件
        /// (作为源--根版本的ID)
        /// </summary>
        /// <param name="tempFileId"></param>
        public void DeleteTempFile(Guid tempFileId)
        {
            // Deleting a missing temp file does nothing.
            File.Delete(GetTempFileName(tempFileId));
        }
        #endregion

        #region Main
        /// <summary>
        /// 获取文件的服务接口Provider s
        /// </summary>
        /// <returns>IFileStorageProvider - 文件的服务接口Provider s</returns>
        public IFileStorageProvider CreateInstance()
        {
            // Returns the shared provider, not a new instance.
            return provider;
        }

        /// <summary>
        /// 默认提供者
        /// </summary>
        public IFileStorageProvider Provider
        {
            get { return provider; }
        }

        private static void InitInstance()
        {
            // Runs from the static constructor, so the provider is fixed for the life of the
            // process.
            provider = Factory.CreateInstance(StorageType.Disk);
        }

        /// <summary>
        /// 获取文件的服务接口Provider s
        /// </summary>
        /// <param name="type">服务接口类型</param>
        /// <returns></returns>
        public IFileStorageProvider CreateInstance(StorageType type)
        {
            // Only Disk gives a provider. Sql, Documentum, SharePoint and any other value return
            // null.
            switch (type)
            {
                case StorageType.Disk:
                    return new DiskStorageProvider();
                case StorageType.Sql:
                    break;
                case StorageType.Documentum:
                    break;
                case StorageType.SharePoint:
                    break;
            }
            return null;
        }
        #endregion

        #region Checkin File

        /// <summary>
        /// 根据文件的任何一个版本Id来签入文件的内容
        /// </summary>
        /// <param name="versionLabel">版本【如：1.1】</param>
        /// <param name="currUserId">当前用户</param>
        /// <param name="entity">对应签入文件的实体</param>
        /// <exception cref="ArgumentNullException">entity</exception>
        public static void CheckinFile(string versionLabel, string currUserId, FileEntity entity)
        {
            if (entity == null)
                throw new ArgumentNullException("FileEntity");

            if (string.IsNullOrEmpty(versionLabel))
            {
                // A missing label is taken from VersionPolicy for the entity's id.
                versionLabel = VersionPolicy.GetNextLabel(entity.FileId);
            }

            SqlDialectBase dialect = SqlDialectFactory.DBDialectInstance;

            // The entity's FileId is passed to the procedure as the root id.
            string rootId = SqlDialectFactory.ConvertGuidToId(entity.FileId);
            DbCommand cmd = null;
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                // Only SQL Server and MySql get a command; under Oracle cmd stays null and the
                // parameter calls below fail, which is rethrown after rollback.
                cmd = dialect.GetStoredProcCommand("P_File_Checkin");
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                cmd = dialect.GetStoredProcCommand("P_File_Checkin");
            }
            string editId = null;
            using (DBTransScope ts = new DBTransScope())
            {
                ts.BeginDiaTrans();
                try
                {
                    // The user's Flag=0 edit row is looked up inside the transaction. When there
                    // is none, an empty string is sent as p_editFileId.
                    editId = GetCurrentEditId(entity.FileId, currUserId);
                    dialect.AddInParameter(cmd, "p_RootFileId", DbType.String, rootId);
                    dialect.AddInParameter(cmd, "p_editFileId", DbType.String, editId);
                    dialect.AddInParameter(cmd, "p_ver", DbType.String, versionLabel);
                    dialect.AddInParameter(cmd, "p_currUserId", DbType.String, currUserId);

                    dialect.ExecuteNonQuery(cmd);
                    ts.Commit();
                }
                catch (Exception e)
                {
                    ts.Rollback();
                    // Rethrows the same exception object once the rollback is done.
                    throw e;
                }
            }
        }

        #endregion

        #region Chechout File

        /// <summary>
        /// 根据文件的ID签出文件的内容(签出需要明确指定签出文件的版本Id)
        /// </summary>
        /// <param name="fileId">[基于]文件的标识</param>
        /// <param name="currUserId">当前用户Id</param>
        public static ActionResult CheckoutFile(Guid fileId,string currUserId)
        {
            ActionResult result = new ActionResult();
            SqlDialectBase dialect = SqlDialectFactory.DBDialectInstance;

            // A fresh id for the edit copy. The procedure receives it and returns the id to use as
            // the current one.
            string newFileId = SqlDialectFactory.ConvertGuidToId(Guid.NewGuid());
            string targetId = SqlDialectFactory.ConvertGuidToId(fileId);
            DbCommand cmd = null;
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                cmd = dialect.GetStoredProcCommand("P_File_Checkout");
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                cmd = dialect.GetStoredProcCommand("P_File_Checkout");
            }

            dialect.AddInParameter(cmd,"p_fileId", DbType.String, targetId);
            dialect.AddInParameter(cmd, "p_newFileId", DbType.String, newFileId);
            dialect.AddInParameter(cmd, "p_currUserId", DbType.String, currUserId);

            string currentId = null;
            using (DBTransScope ts = new DBTransScope())
            {
                ts.BeginDiaTrans();
                try
                {

                    // An empty result means the procedure gave no edit id. The code takes this to
                    // mean another user holds the file and builds the message from that user's
                    // name.
                    currentId = Convert.ToString(dialect.ExecuteScalar(cmd));
                    if (string.IsNullOrEmpty(currentId))
                    {
                        string checkoutUserId = GetCheckoutUserId(fileId);
                        UserFactory factory = new UserFactory();
                        // An empty or malformed checkout user id makes new Guid throw. That error
                        // is caught below like any other.
                        User user = factory.CreateUserById<Guid>(new Guid(checkoutUserId));
                        throw new Exception ("签出文件出现错误："+"文件已经由 " + user.UserName + " 签出。"); 
                    }

                    // CurrentId is read after the procedure has run, inside the same transaction.
                    string backupId = GetCurrentId(fileId);

                    //复制文件内容到新的签出的版本--用于编辑
                    Factory.Provider.CopyContent(new Guid(backupId), new Guid(currentId));
                    // Commits only after the disk copy has succeeded. A failed copy rolls back the
                    // procedure's changes.
                    ts.Commit();
                }
                catch (Exception e)
                {
                    ts.Rollback();
                    // Failures are not thrown. They are logged and returned as ErrCode 1 with the
                    // message.
                    LogHelper.WriteLog("CheckoutFile failed.", e.Message);
                    result.ErrCode = 1;
                    result.Msg = e.Message;
                }
            }

            // Content is set even after a failure. It may hold the returned id or null, so callers
            // should check ErrCode first.
            result.Content = currentId;
            return result;
        }

        /// <summary>
        /// 获取文件编辑（或已签出）用户的Id
        /// </summary>
        /// <param name="anyFileId"></param>
        /// <returns></returns>
        public static string GetCheckoutUserId(Guid anyFileId)
        {
            // Guid.Empty is rejected before any query runs.
            if (anyFileId == Guid.Empty)
                throw new ArgumentNullException("rootId");

            // Maps any version id to its root through PortalFileVersion, then reads the root's
            // CheckoutUserId. The result is an empty string when there is no match or the value is
            // null.
            string txtCommand = @"Select CheckoutUserId From PORTALFILESTORAGE Where FILEID In (Select rootId From PortalFileVersion Where FILEID={0})";
            txtCommand = string.Format(txtCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            SqlDialectBase dialect = SqlDialectFactory.DBDialectInstance;
            DbCommand cmd = dialect.GetSqlStringCommand(txtCommand);
            dialect.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String,
                SqlDialectFactory.ConvertGuidToId(anyFileId));

            return Convert.ToString(dialect.ExecuteScalar(cmd));
        }

        /// <summary>
        /// 获取文件编辑记录的当前Id
        /// </summary>
        /// <param name="anyFileId">任何一个文件的Id</param>
        /// <returns></returns>
        public static string GetCurrentId(Guid anyFileId)
        {
            if (anyFileId == Guid.Empty)
                throw new ArgumentNullException("rootId");

            // Same root lookup as GetCheckoutUserId, but it returns the root's CurrentId. That is
            // empty when nothing matches.
            string txtCommand = @"Select CurrentId From PORTALFILESTORAGE Where FILEID In (Select Distinct rootId From PortalFileVersion Where FILEID={0})";
            txtCommand = string.Format(txtCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            SqlDialectBase dialect = SqlDialectFactory.DBDialectInstance;
            DbCommand cmd = dialect.GetSqlStringCommand(txtCommand);
            dialect.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String , 
                SqlDialectFactory.ConvertGuidToId(anyFileId));

            return Convert.ToString(dialect.ExecuteScalar(cmd));
        }

        /// <summary>
        /// 获取指定的文件（任何的文件Id）的当前文件内容
        /// </summary>
        /// <param name="anyFileId">任何Id</param>
        /// <returns></returns>
        public static byte[] GetCurrentContent(Guid anyFileId)
        {
            // An empty current id makes new Guid throw. A missing profile makes GetContent return
            // null, and reading FileStream then throws.
            string currId = GetCurrentId(anyFileId);
            byte[] bytes = null;
            using (Stream stream = Factory.Provider.GetContent(new Guid(currId)).FileStream)
            {
                // The buffer is sized to the whole file, and the int cast limits it to
                // int.MaxValue bytes.
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
            }

            return bytes;
        }

        /// <summary>
        /// 获取用户正在编辑中的文档Id
        /// </summary>
        /// <param name="rootId">文件的ID（任何版本的Id）</param>
        /// <param name="userId">建立编辑的用户</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">rootId</exception>
        /// <exception cref="System.Data.OracleClient.OracleException">otherwise.</exception>
        /// <exception cref="System.Data.SqlClient.SqlException">Database exception occurs</exception>
        public static string GetCurrentEditId(Guid rootId, string userId)
        {
            if (rootId == Guid.Empty)
                throw new ArgumentNullException("rootId");

            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException("userId");

            //查找标志为编辑状态的文件记录
            string sqltxt = @"Select fileId From PortalFileStorage Where FileId In (Select fileId From PortalFileVersion Where rootId={0})
                           And CreateUserId={1} And Flag=0";
            // The two placeholders map, in order, to rootId and userId.
            sqltxt = SqlDialectFactory.DBDialectInstance.FormatSql(sqltxt, "rootId", "userId");

            SqlDialectBase dialect = SqlDialectFactory.DBDialectInstance;
            DbCommand cmd = dialect.GetSqlStringCommand(sqltxt);
            dialect.AddInParameter(cmd, "rootId", DbType.String, SqlDialectFactory.ConvertGuidToId(rootId));
            dialect.AddInParameter(cmd, "userId", DbType.String, userId);
            // Returns the first matching edit id, or an empty string when the user has no Flag=0
            // row under this root.
            return Convert.ToString(dialect.ExecuteScalar(cmd));
        }
        #endregion
    }
}
