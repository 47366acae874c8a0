/*
 * Builds and caches two views of the Metro portal pages. GetMetroData asks the P_ACL_METROACL
 * stored procedure, through GetMETROACL, for the metros a user may see, then for each metro its
 * groups and for each group its tiles. It keeps the resulting MetroAcl tree per user id in a
 * synchronized Hashtable until ClearMetroData empties it. BaseMetroViews loads every metro
 * definition with its groups and tiles through Dapper into a static list, which lasts until
 * ClearBaseViewsCache; GetBaseMetroView searches that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Dapper;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.SqlDialect;

namespace Belbeto.Portal.Metro
{
    public class MetroHelper
    {
        public MetroHelper()
        {
        }

        #region Metro数据
        /// <summary>
        /// 获取Metro集合
        /// </summary>
        /// <param name="userId">当前用户id</param>
        /// <param name="accessLevel">权限级别</param>
        /// <param name="isadmin">当前角色是不是管理员</param>
        /// <returns></returns>
        private static Hashtable MetroHash = Hashtable.Synchronized(new Hashtable());        
        /// <summary>
        /// Entries are keyed by userId alone, so accessLevel only shapes the first load for a user,
        /// and later calls return that list until ClearMetroData. The whole check-and-load runs
        /// under the Hashtable's SyncRoot, so concurrent first calls are serialized and each user
        /// is loaded once.
        /// </summary>
        public static List<Metro.MetroAcl> GetMetroData(string userId, int accessLevel, bool isadmin)
        { 
            lock (MetroHash.SyncRoot)
            {
                if (!MetroHash.ContainsKey(userId))
                {
                    List<Metro.MetroAcl> datalist = new List<MetroAcl>();
                    // All three levels of queries run between BeginTrans and Commit. Any exception
                    // calls Rollback and is rethrown, and the Add below is never reached, so
                    // nothing is cached for the user.
                    using (DBTransScope ts = new DBTransScope())
                    {
                        ts.BeginTrans();
                        try
                        {
                            //查询出来的集合是登录人一个metro的集合
                            foreach (DataRow dt in GetMETROACL(typeof(Metro.MetroAcl).Name, accessLevel, userId, null).Rows)
                            {
                                // Each row of the top-level query (type MetroAcl, parent null)
                                // becomes one MetroAcl, and its METROID is the parent id for the
                                // group query; each GROUPID is in turn the parent for the tile
                                // query.
                                Metro.MetroAcl mac = new Metro.MetroAcl();
                                mac.MetroId = Convert.ToString(dt["METROID"]);
                                List<Metro.GroupAcl> galist = new List<GroupAcl>();
                                //可能某一个metro相应的有多个组
                                foreach (DataRow groupRow in GetMETROACL(typeof(Metro.GroupAcl).Name, accessLevel, userId, mac.MetroId).Rows)
                                {
                                    Metro.GroupAcl gmac = new GroupAcl();
                                    gmac.GroupId = Convert.ToString(groupRow["GROUPID"]);

                                    List<Metro.TileAcl> tactmp = new List<TileAcl>();
                                    //组下面可以有多个磁贴
                                    foreach (DataRow tileRow in GetMETROACL(typeof(Metro.TileAcl).Name, accessLevel, userId, gmac.GroupId).Rows)
                                    {
                                        // Tiles are the leaves and keep only TILEID. With 2 metros
                                        // of 3 groups each, one load makes 1 + 2 + 6 = 9 procedure
                                        // calls.
                                        Metro.TileAcl tac = new TileAcl();
                                        tac.TileID = Convert.ToString(tileRow["TILEID"]);
                                        tactmp.Add(tac);
                                    }
                                    gmac.TileAcl = tactmp;
                                    galist.Add(gmac);
                                }
                                mac.GroupAcl = galist;
                                datalist.Add(mac);
                            }
                            ts.Commit();
                        }
                        catch (Exception e)
                        {
                            ts.Rollback();
                            throw e;
                        }
                    }
                    MetroHash.Add(userId, datalist);
                }
                // Callers get the cached List itself, not a copy, so changes they make to it show
                // up for every later caller for this user.
                return MetroHash[userId] as List<Metro.MetroAcl>;
            }
        }
        /// <summary> 
        /// 获取角色定义集合
        /// 权限辅助操作 true:有权限 false:没有权限
        /// </summary>
        /// <param name="type">获取数据的类型</param>
        /// <param name="level">所能查看的级别</param>
        /// <param name="userid">用户id</param>
        /// <param name="parentid">父ID</param>
        /// <returns></returns>
        public static DataTable GetMETROACL(string type, int level, string userid, string parentid)
        {
            try
            {
                // Runs P_ACL_METROACL with the four inputs and returns only the first table of the
                // result. The type is the bare class name, and parentid is passed as given: null
                // for the top level in GetMetroData.
                DbCommand dbCommand = AppConfig.PortalDataBase.GetStoredProcCommand("P_ACL_METROACL");
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "p_type", DbType.String, type);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "p_userid", DbType.String, userid);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "p_accesslevel", DbType.Int32, level);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "p_parentid", DbType.String, parentid);
                return AppConfig.PortalDataBase.ExecuteScopeDataSet(dbCommand).Tables[0];
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 清除Metro数据
        /// </summary>
        public static void ClearMetroData()
        {
            // Empties every user's cached tree at once; each user's next GetMetroData call queries
            // the database again.
            MetroHash.Clear();
        }
        #endregion

        #region 所有数据
        /// <summary>
        /// 所有的Metro定义集合
        /// </summary>
        static List<MetroView> baseMetroViews = null;

        /// <summary>
        /// 所有Metro磁贴定义
        /// </summary>
        public static List<MetroView> BaseMetroViews
        {
            get
            {
                // The field is read once into a local, so the getter returns a complete list even
                // if ClearBaseViewsCache nulls the field meanwhile.
                List<MetroView> views = baseMetroViews;
                if (views == null)
                {
                    views = new List<MetroView>();
                    using (IDbConnection connection = AppConfig.PortalDataBase.CreateConnection())
                    {
                        string metroSql = "SELECT * FROM PORTALMETRO ORDER BY SORT";
                        // FormatSql gets the parameter name id for {0}, matching the id property
                        // of the anonymous objects passed to Query below.
                        string metroGroupSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM PORTALMETROGROUP WHERE METROID={0} ORDER BY SORT", "id");
                        string metroTileSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM PORTALMETROTILE WHERE GROUPID={0} ORDER BY SORT", "id");
                        // Dapper maps columns to properties by name. One query loads the metros,
                        // then there is one query per metro for its groups and one per group for
                        // its tiles, each ordered by SORT.
                        views = connection.Query<MetroView>(metroSql).ToList();
                        foreach (MetroView metroView in views)
                        {
                            List<MetroGroup> groups = connection.Query<MetroGroup>(metroGroupSql, new { id = metroView.MetroId }).ToList();
                            foreach (MetroGroup grp in groups)
                            {
                                grp.Tiles = connection.Query<MetroTile>(metroTileSql, new { id = grp.GroupId }).ToList();
                            }
                            metroView.Groups = groups;
                        }
                    }
                    // The field is set only after every metro has its groups and tiles, so other
                    // readers never see a half-filled list through it.
                    baseMetroViews = views;
                }
                return views;
            }
        }

        /// <summary>
        /// 获取Metro磁贴定义集合
        /// </summary>
        /// <param name="metroId">磁贴ID</param>
        /// <returns></returns>
        public static MetroView GetBaseMetroView(string metroId)
        {
            // Triggers the lazy load. Matching ignores case, so ab and AB are equal, and null
            // comes back when no metro matches.
            return BaseMetroViews.FirstOrDefault(v => string.Compare(v.MetroId, metroId, true) == 0);
        }

        /// <summary>
        /// 清空基本磁贴数据集合
        /// </summary>
        public static void ClearBaseViewsCache()
        {
            // The next BaseMetroViews read reloads from the database; lists already handed to
            // callers stay as they were.
            baseMetroViews = null;
        }
        #endregion
    }

    #region Metro权限
    /// <summary>
    /// Metro权限组
    /// </summary>
    public class MetroAcl
    {
        /// <summary>
        /// Metro的ID
        /// </summary>
        public string MetroId
        {
            get;
            set;
        }

        /// <summary>
        /// 组ACL权限
        /// </summary>
        public List<GroupAcl> GroupAcl
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 组权限
    /// </summary>
    public class GroupAcl
    {
        /// <summary>
        /// 组ID
        /// </summary>
        public string GroupId
        {
            get;
            set;
        }
        /// <summary>
        /// 磁贴ACL权限
        /// </summary>
        public List<TileAcl> TileAcl
        {
            get;
            set;
        }

    }
    /// <summary>
    /// 磁贴权限
    /// </summary>
    public class TileAcl
    {
        /// <summary>
        /// 磁贴ID
        /// </summary>
        public string TileID
        {
            get;
            set;
        }
    }
    #endregion
}
