/*
 * Base for configuration objects persisted as serialized XML in the PORTALCONFIG table, one row
 * per configuration, keyed by the subclass's Id as converted by SqlDialectFactory.ConvertGuidToId.
 * Save serializes the object and inserts or updates that row, and Delete removes it. GetXmlById
 * reads the text back for BuildInstance to deserialize into the requested type. GetInstance adds a
 * MemoryCache layer keyed by the upper-cased Id string, and Reset evicts that entry so the next
 * GetInstance reloads. CreateInstance reaches a subclass's static Instance property by reflection.
 */
using System;
using System.ComponentModel;
using Belbeto.SqlDialect;
using System.Xml.Linq;
using System.Data;
using System.Data.Common;
using System.Runtime.Caching;
using System.Xml.Serialization;
using Belbeto.Framework;

namespace Belbeto.Configuration
{
    /// <summary>
    /// 系统及各模块的参数配置
    /// </summary>
    [Serializable()]
    public abstract class BaseConfig : Belbeto.Framework.SerializeObject, IConfig
    {
        [DisplayName("配置Id")]
        [Browsable(false)]
        public abstract Guid Id { get; }

        [DisplayName("配置名称")]
        public abstract string Name { get; }


        public virtual void Save()
        {

            Type t = this.GetType();
            string className = t.FullName;
            string cfgXml = this.Serialize();
            // Counts rows for this Id to choose between insert and update; the dialect's
            // ParameterIdFlag serves both as the placeholder text and as the parameter name.
            string selectSql = string.Format("SELECT COUNT(*) FROM PORTALCONFIG WHERE CONFIGID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand selectCmd = AppConfig.PortalDataBase.GetSqlStringCommand(selectSql);
            AppConfig.PortalDataBase.AddInParameter(selectCmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
            int count = Convert.ToInt32(AppConfig.PortalDataBase.ExecuteScalar(selectCmd));
            // With no row yet, the insert also records the creation time. An existing row has only
            // EXPRESSION replaced, so CREATEDATE keeps its first value.
            if (count == 0)
            {
                string insertSql = SqlDialectFactory.DBDialectInstance.FormatSql("INSERT INTO PORTALCONFIG (CONFIGID,EXPRESSION,CREATEDATE) VALUES ({0},{1},{2})",
                    "p_cfgId", "p_expression", "p_createDate");
                DbCommand insertCmd = AppConfig.PortalDataBase.GetSqlStringCommand(insertSql);
                AppConfig.PortalDataBase.AddInParameter(insertCmd, "p_cfgId", DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
                AppConfig.PortalDataBase.AddInParameter(insertCmd, "p_expression", DbType.String, cfgXml);
                AppConfig.PortalDataBase.AddInParameter(insertCmd, "p_createDate", DbType.DateTime, DateTime.Now);
                AppConfig.PortalDataBase.ExecuteNonQuery(insertCmd);
            }
            else
            {
                string updateSql = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE PORTALCONFIG SET EXPRESSION={1} WHERE CONFIGID={0}", "p_cfgId", "p_expression");
                DbCommand updateCmd = AppConfig.PortalDataBase.GetSqlStringCommand(updateSql);
                AppConfig.PortalDataBase.AddInParameter(updateCmd, "p_cfgId", DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
                AppConfig.PortalDataBase.AddInParameter(updateCmd, "p_expression", DbType.String, cfgXml);
                AppConfig.PortalDataBase.ExecuteNonQuery(updateCmd);
            }
        }

        public virtual void Delete()
        {
            // Removes only the stored row; a copy that GetInstance placed in MemoryCache stays
            // until Reset or its sliding expiry.
            string deleteSql = string.Format("DELETE FROM PORTALCONFIG WHERE CONFIGID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand deleteCmd = AppConfig.PortalDataBase.GetSqlStringCommand(deleteSql);
            AppConfig.PortalDataBase.AddInParameter(deleteCmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
            AppConfig.PortalDataBase.ExecuteNonQuery(deleteCmd);
        }

        /// <summary>
        /// 重置配置
        /// </summary>
        public virtual void Reset()
        {
            ObjectCache cache = MemoryCache.Default;
            // The key must match the one GetInstance uses. Guid.ToString gives lowercase hex, so
            // a6e28266-... becomes A6E28266-... after ToUpper.
            cache.Remove(Id.ToString().ToUpper());
        }

        protected static string GetXmlById(Guid configId)
        {
            string selectSql = string.Format("SELECT EXPRESSION FROM PORTALCONFIG WHERE CONFIGID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand selectCmd = AppConfig.PortalDataBase.GetSqlStringCommand(selectSql);
            AppConfig.PortalDataBase.AddInParameter(selectCmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(configId));
            // A missing row gives null and a NULL column gives DBNull; Convert.ToString turns both
            // into an empty string, which BuildInstance treats as no configuration.
            return Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(selectCmd));
        }

        public static T CreateInstance<T>(string className)
        {
            // Type.GetType resolves a name without an assembly qualifier only in the calling
            // assembly or mscorlib. An unresolved name leaves t null, and the next line throws
            // NullReferenceException. The property is read as static, so the type must expose a
            // public static Instance.
            Type t = Type.GetType(className);
            return (T)t.GetProperty("Instance").GetValue(null,null);
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configId">配置存储的关键字</param>
        /// <returns></returns>
        protected static T BuildInstance<T>(Guid configId)
        {
            // Returns default(T), which is null for reference types, when nothing is stored,
            // leaving the fallback choice to the caller.
            string cfgXml = GetXmlById(configId);
            if(!string.IsNullOrEmpty(cfgXml))
            {
                return (T)SerializeObjectWrapper.DesializeFromXml(cfgXml, typeof(T));
            }
            
            return default(T);
        }

        protected static void BuildInstance<T>(object syncRoot, ref T cfgInstance, Func<T> newObject)
        {
            lock (syncRoot)
            {
                // The new object exists only to supply Id and is then replaced by the stored
                // instance. That is default(T) when no row exists, so the caller's field ends up
                // null in that case. On failure the field is set to default before the exception
                // is rethrown.
                cfgInstance = newObject();

                try
                {
                    BaseConfig cfgBase = cfgInstance as BaseConfig;
                    cfgInstance = BuildInstance<T>(cfgBase.Id);
                }
                catch (Exception e)
                {
                    cfgInstance = default(T);
                    throw e;
                }
            }
        }

        protected static T GetInstance<T>(Func<T> newObject) where T:BaseConfig
        {
            ObjectCache cache = MemoryCache.Default;
            // A fresh object is built on every call just to get Id; it is also what gets returned
            // when nothing is stored.
            T newObj = newObject();
            string configId = newObj.Id.ToString().ToUpper();
            T config = (T)cache[configId];
            if (null == config)
            {
                // A missing row is not cached, so each later call queries the database again until
                // a row exists.
                config = BuildInstance<T>(newObj.Id);
                if(null == config)//无法读取配置时，返回默认配置
                    return newObj;

                CacheItemPolicy policy = new CacheItemPolicy();
                // Three-hour sliding expiry: an entry read at least once every three hours stays,
                // otherwise it is evicted and reloaded. MemoryCache.Add does not replace an entry
                // another thread added meanwhile; this call then returns its own copy.
                policy.SlidingExpiration = new TimeSpan(3, 0, 0);
                cache.Add(configId, config, policy);
            }
            return config;
        }
    }
}
