/*
 * Adds, lists and removes rows in PORTALOBJECTTRACK in the workflow database, keyed by user,
 * object id and track type. Each method formats its SQL through the dialect's FormatSql, passing
 * the parameter names to fill the placeholders. It then adds parameters under those same names and
 * runs the command through DataBaseExtend. User ids go through ConvertGuidToId, and object ids are
 * upper-cased on both insert and delete so the two match.
 */
using System;
using Belbeto.SqlDialect;
using System.Data;

namespace Belbeto.SOA
{
    public class ObjectTrackManager
    {
        public static void CreateObjectTrack(Guid userId, string objectId, ObjectTrackType type)
        {
            //userId注意想数据库插入的形式。
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("INSERT INTO PORTALOBJECTTRACK (USERID,OBJECTID,TRACKTYPE) VALUES ({0},{1},{2})", "userId", "prcId", "trackType");
            // FormatSql fills {0}, {1} and {2} with "userId", "prcId" and "trackType", so these
            // names must match the AddInParameter calls below.
            var cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "userId", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            // Upper-casing here and in DeleteObjectTrack lets deletes find inserted rows whatever
            // case callers use; a null objectId throws before the database is touched.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "prcId", DbType.String, objectId.ToUpper());
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "trackType", DbType.String, (int)type);
            
            Belbeto.SqlDialect.DataBaseExtend.ExecuteScopeNonQuery(AppConfig.WorkflowDataBase, cmd);
        }
        
        /// <summary>
        /// Returns every column of every row for the user and track type, across all object ids.
        /// </summary>
        public static DataTable GetObjectTrack(Guid userId, ObjectTrackType type)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM  PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={1}", "userId", "trackType");
            var cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "userId", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "trackType", DbType.Int32, (int)type);

            // Only the first table of the returned data set holds the query result.
            return Belbeto.SqlDialect.DataBaseExtend.ExecuteScopeDataSet(AppConfig.WorkflowDataBase, cmd).Tables[0];
        }

        /// <summary>
        /// Removes only rows that match the user, the upper-cased object id and the track type
        /// together.
        /// </summary>
        public static void DeleteObjectTrack(Guid userId, string objectId, ObjectTrackType type)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("DELETE FROM PORTALOBJECTTRACK WHERE USERID={0} AND OBJECTID={1} AND TRACKTYPE={2}", "userId", "prcId", "trackType");
            var cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "userId", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "prcId", DbType.String, objectId.ToUpper());
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "trackType", DbType.Int32, (int)type);
            
            Belbeto.SqlDialect.DataBaseExtend.ExecuteScopeNonQuery(AppConfig.WorkflowDataBase, cmd);
        }
    }
}
