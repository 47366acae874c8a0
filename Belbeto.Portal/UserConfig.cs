/*
 * Stores one user's portal preferences, serialized as XML in the Expression column of
 * PortalUserConfig keyed by user id. ReadById returns the copy cached in MemoryCache.Default under
 * the id's string. Otherwise it deserializes the row and caches it with a three-hour sliding
 * expiry, or returns a new uncached default when no row exists. Save inserts or updates the row in
 * one transaction and Delete removes it. Reset only drops the cached copy, so ReadById sees a
 * changed row after Reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.Caching;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Configuration;
using Belbeto.Framework;
using Belbeto.Organization.Standard;
using Belbeto.Portal.Metro;
using Belbeto.SqlDialect;
using System.ComponentModel;

namespace Belbeto.Portal
{
    [Serializable]
    public class UserConfig : BaseConfig
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public UserConfig() { }

        /// <summary>
        /// 行级别隐藏字段
        /// </summary>
        [Browsable(false)]
        public override Guid Id
        {
            // Id and Name have no setters; they change only through the Guid constructor and
            // SetHiddenProps, which write the private fields below.
            get { return this.id; }
         }

        /// <summary>
        /// 行级别隐藏字段
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// 行级别隐藏字段
        /// </summary>
        [Browsable(false)]
        public string LoginId
        {
            get;
            set;
        }

        /// <summary>
        /// 行级别隐藏字段
        /// </summary>
        [Browsable(false)]
        public string UserName
        {
            get;
            set;
        }

        /// <summary> 
        /// 是否显示办理跟踪（默认）
        /// </summary>
        [Browsable(false)]
        [DisplayName("默认展开工作跟踪")]
        public bool ShowFormTracking
        {
            get;
            set;
        }
         
        /// <summary>
        /// 是否使用新版个人门户
        /// </summary>
        [DisplayName("默认新版个人门户")]
        public bool ShowNewPortal
        {
            get;
            set;
        }

        /// <summary>
        /// 系统首页
        /// </summary>
        [Browsable(false)]
        [DisplayName("系统首页")]
        public string SysHome
        {
            get;
            set;
        }

        /// <summary>
        /// 系统样式
        /// </summary>
        [Browsable(false)]
        [DisplayName("系统样式")]
        public string SysStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        [Browsable(false)]
        [DisplayName("字体大小")]
        public string FontSize
        {
            get;
            set;
        }

        /// <summary>
        /// 提醒
        /// </summary>
        [Browsable(false)]
        [DisplayName("提醒类型")]
        public string AlertType
        {
            get;
            set;
        }

        /// <summary>
        /// 重复提醒
        /// </summary>
        [Browsable(false)]
        [DisplayName("是否重复提醒")]
        public int IsRepeat
        {
            get;
            set;
        }

        /// <summary>
        /// 重复提醒
        /// </summary>
        [Browsable(false)]
        [DisplayName("重复提醒次数")]
        public int RemindNum
        {
            get;
            set;
        }

        /// <summary>
        /// 提醒间隔时间
        /// </summary>
        [Browsable(false)]
        [DisplayName("提醒间隔小时")]
        public int IntervalHours
        {
            get;
            set;
        }

        /// <summary>
        /// Meotro自定义页
        /// </summary>
        [Browsable(false)]
        public List<MetroView> MetroViews
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults for an object made with the parameterless constructor, as ReadById returns when
        /// no row exists: Id is Guid.Empty and Name is empty.
        /// </summary>
        private Guid id = Guid.Empty;
        private string name = String.Empty;

        /// <summary>
        /// Id is always set; UserName and LoginId stay null when UserFactory finds no user for the
        /// id.
        /// </summary>
        public UserConfig(Guid userId)
        {
            this.id = userId;
            User thisUser = new UserFactory().CreateUserById<Guid>(userId);
            if (thisUser != null)
            {
                this.UserName = thisUser.Name;
                this.LoginId = thisUser.LoginId;
            }
        }

        /// <summary>
        /// name is written to both Name and UserName.
        /// </summary>
        public void SetHiddenProps(Guid id, string name, string loginId)
        {
            this.id = id;
            this.name = name;
            this.UserName = name;
            this.LoginId = loginId;
        }

        #region 基类方法重写

        /// <summary>
        /// 从数据库中读取指定用户的用户配置信息
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private static String ReadXml(Guid userId)
        {
            // The id is placed in a quoted literal after ConvertGuidToId. When no row matches,
            // Convert.ToString turns a null or DBNull result into an empty string, which ReadById
            // treats as no config.
            string strSql = string.Format("SELECT Expression FROM PortalUserConfig WHERE UserId='{0}'", SqlDialectFactory.ConvertGuidToId(userId));
            return Convert.ToString(AppConfig.PortalDataBase.ExecuteScopeScalar(CommandType.Text, strSql));
        }

        /// <summary>
        /// 根据用户Id获取用户配置信息实例
        /// </summary>
        /// <param name="userId">用户的Id</param>
        /// <returns>返回指定用户Id的用户配置信息实体</returns>
        public static UserConfig ReadById(Guid userId)
        {
            //读取当前用户的配置缓存
            ObjectCache cache = MemoryCache.Default;
            var cacheKey = userId.ToString();
            UserConfig userConfig = cache.Get(cacheKey) as UserConfig;

            if (userConfig == null)
            {
                string xml = ReadXml(userId);
                if (!String.IsNullOrEmpty(xml))
                {
                    userConfig = (UserConfig)SerializeObjectWrapper.DesializeFromXml(xml, typeof(UserConfig));
                    //缓存成功并设置缓存过期策略
                    CacheItemPolicy cachePolicy = new CacheItemPolicy();
                    // Sliding expiry: each read within three hours pushes removal back, so an
                    // entry read every hour stays, while one left unread for three hours is
                    // dropped.
                    cachePolicy.SlidingExpiration = new TimeSpan(3, 0, 0);
                    // MemoryCache.Add keeps an existing entry and returns false when another
                    // request cached this key first; this call still returns its own deserialized
                    // copy.
                    cache.Add(cacheKey, userConfig, cachePolicy);
                }
                else
                {
                    // Not cached, so every call for a user without a row reads the database again;
                    // its Id is Guid.Empty unless SetHiddenProps is called.
                    userConfig = new UserConfig();
                }
            }
            return userConfig;
        }

        /// <summary>
        /// 保存用户配置信息到数据库
        /// </summary>
        public override void Save()
        {
            // The row count is read inside the same transaction as the write and chooses the
            // statement: 0 rows inserts, and any other count updates every row for this user.
            string strSql = string.Format("SELECT COUNT(*) FROM PortalUserConfig WHERE UserId='{0}'", SqlDialectFactory.ConvertGuidToId(this.Id));
            using (var conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                var tran = conn.BeginTransaction();//打开事物
                try
                {
                    string insertOutSql = string.Empty;
                    //先查询是否存在如果存在插入如果不存在就修改
                    if (Convert.ToInt16(AppConfig.PortalDataBase.ExecuteScalar(tran,
                        CommandType.Text, strSql)) == 0)
                    {
                        insertOutSql = SqlDialectFactory.DBDialectInstance.FormatSql(
                            "INSERT PortalUserConfig(UserId,Expression) VALUES ({0},{1})", "p_userId", "p_exp");
                    }
                    else
                    {
                        insertOutSql = SqlDialectFactory.DBDialectInstance.FormatSql(
                            "UPDATE PortalUserConfig SET Expression={1} WHERE UserId={0}", "p_userId", "p_exp");
                    }
                    DbCommand comm = AppConfig.PortalDataBase.GetSqlStringCommand(insertOutSql);
                    AppConfig.PortalDataBase.AddInParameter(comm, "p_userId", DbType.String,
                        SqlDialectFactory.ConvertGuidToId(this.Id));
                    // The whole object is serialized again into Expression, replacing the stored
                    // XML.
                    AppConfig.PortalDataBase.AddInParameter(comm, "p_exp", DbType.String, this.Serialize());
                    AppConfig.PortalDataBase.ExecuteNonQuery(comm, tran);
                    // The cached copy is not refreshed; callers that want ReadById to reload must
                    // call Reset.
                    tran.Commit();
                }
                catch (Exception e)
                {
                    tran.Rollback();
                    throw e;
                }
            }
        }

        /// <summary>
        /// 删除配置信息
        /// </summary>
        public override void Delete()
        {
            // Deleting the row leaves any cached copy in MemoryCache until Reset or expiry.
            string strSql = string.Format("DELETE FROM PortalUserConfig WHERE UserId='{0}'", SqlDialectFactory.ConvertGuidToId(this.Id));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }
        /// <summary>
        /// 重置配置信息
        /// </summary>
        public override void Reset()
        {
            // Uses the same key as ReadById, the id's string, so the next ReadById reads the
            // database again.
            MemoryCache.Default.Remove(this.Id.ToString());
        }
        #endregion
    }
}
