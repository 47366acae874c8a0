/*
 * Writes portal file metadata straight to the portal database with parameterized SQL built for the
 * active dialect. It records file downloads, links files to objects and updates stored file
 * attributes. Each method builds SQL text with FormatSql placeholders, creates a command on
 * AppConfig.PortalDataBase, binds each placeholder name with AddInParameter, then runs it with
 * ExecuteScopeNonQuery. Guids are stored as strings from SqlDialectFactory.ConvertGuidToId, so
 * every id parameter is DbType.String. The methods share no state and can be called in any order.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace Belbeto.FileStorage
{
    /// <summary>
    ///  对于非文件存储方式特性的方法不建议写入文件文件存储接口（此类方法为业务方法，跟如何存储文件没有关系，只需要读取原数据即可）。
    /// </summary>
    public class FileStorageMgr
    {
        /// <summary>
        /// Records one download of a file by a user. Each call adds a row with a fresh LogId, so
        /// repeated downloads are all kept.
        /// </summary>
        public static void CreateFileDownloadLog(System.Guid userId, System.Guid fileId)
        {
            // The download time is the dialect's NowDateFunction text spliced into the statement,
            // not a bound parameter.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
                @"INSERT INTO PortalFileDownloadLog (LogId,UserId,FileId,DownloadTime)
                  VALUES ({0},{1},{2}," + SqlDialectFactory.DBDialectInstance.NowDateFunction + ")",
                "p_logid",
                "p_userid",
                "p_fileid");
            // The names bound below must match the names given to FormatSql above.
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(
               cmd,
               "p_logid",
                DbType.String,
               SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()));
            AppConfig.PortalDataBase.AddInParameter(
                cmd,
                "p_userid",
                DbType.String,
                SqlDialectFactory.ConvertGuidToId(userId));
            AppConfig.PortalDataBase.AddInParameter(
                cmd,
                "p_fileid",
                DbType.String,
                SqlDialectFactory.ConvertGuidToId(fileId));
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// Links a file to an object. Every dialect branch inserts the pair only when it is absent,
        /// so calling twice with the same ids leaves one row.
        /// </summary>
        public static void CreateFileRelation(System.Guid fileId, System.Guid objectId)
        {
            string sql = null;

            // Only SQL Server, Oracle and MySql dialects set the text; any other dialect leaves sql
            // null before it is formatted.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlserverType)
            {
                sql = @"IF NOT EXISTS (SELECT * FROM PORTALFILERELATION WHERE FILEID={0} AND OBJECTID={1})
                                 BEGIN INSERT INTO PORTALFILERELATION (FILEID,OBJECTID) VALUES ({0},{1}) END";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleType)
            {

                sql = @"DECLARE V_COUNT NUMBER; BEGIN
                              SELECT COUNT(*) INTO V_COUNT FROM PORTALFILERELATION WHERE FILEID={0} AND OBJECTID={1};
                              IF V_COUNT=0 THEN INSERT INTO PORTALFILERELATION (FILEID,OBJECTID)
                              VALUES ({0},{1});END IF;END;";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // MySql/MariaDB: insert only when no row with this pair exists.
                sql = @"INSERT INTO PORTALFILERELATION (FILEID,OBJECTID) SELECT {0},{1} FROM DUAL
                              WHERE NOT EXISTS (SELECT * FROM PORTALFILERELATION WHERE FILEID={0} AND OBJECTID={1})";
            }

            // Each id placeholder appears twice in every variant, but only one parameter per name
            // is bound. This relies on repeated placeholders resolving to the same name.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(
                sql,
                "p_fileid",
                "p_objectid");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(
                cmd, 
                "p_fileid",
                DbType.String,
                SqlDialectFactory.ConvertGuidToId(fileId));
            AppConfig.PortalDataBase.AddInParameter(
                cmd,
                "p_objectid",
                DbType.String,
                SqlDialectFactory.ConvertGuidToId(objectId));
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// Sets chosen columns of the file's PortalFileStorage row. Each key names a column and
        /// each value is bound as a string. Null or empty input returns without touching the
        /// database.
        /// </summary>
        public static void UpdateProFile(Guid fileId, System.Collections.Generic.Dictionary<string, string> attrs)
        {
            if (attrs == null || attrs.Count == 0) return;

            string sql = "UPDATE PORTALFILESTORAGE SET ";
            int i = 0;
            foreach (string key in attrs.Keys)
            {
                // Keys are concatenated into the SQL text, so each must be a plain identifier. A
                // key such as "Name;X" throws before any command is built. Values never enter the
                // text.
                if (!System.Text.RegularExpressions.Regex.IsMatch(key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    throw new ArgumentException("Invalid column name: " + key, "attrs");

                // The counter gives each column its own parameter name. For example, keys Name
                // then Size produce Name=p_attr0 and Size=p_attr1 markers.
                sql += SqlDialectFactory.DBDialectInstance.FormatSql(
                    key + "={0},",
                    "p_attr" + i.ToString());

                i++;
            }
            sql = sql.TrimEnd(',');
            sql += SqlDialectFactory.DBDialectInstance.FormatSql(
                    " WHERE FILEID={0}",
                    "p_fileId");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            i = 0;
            // The second loop walks the keys again with i reset to zero. The dictionary is
            // unchanged between the loops, so p_attrN binds the value of the Nth column in the
            // text.
            foreach (string key in attrs.Keys)
            {
                AppConfig.PortalDataBase.AddInParameter(
                    cmd, 
                    "p_attr" + i.ToString(),
                    DbType.String,
                    attrs[key]);
                i++;
            }
            AppConfig.PortalDataBase.AddInParameter(
                cmd,
                "p_fileId",
           
                DbType.String, 
                SqlDialectFactory.ConvertGuidToId(fileId));
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }
     
    }
}
