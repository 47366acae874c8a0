/*
 * Loads dictionary definitions stored as XML in the BD_DICT table, turns them into BDDict objects,
 * and caches them in a process-wide hashtable. Lookups go by Guid id or by code. Both public
 * getters check the cache under one shared lock, load the entry on a miss, and read it from the
 * cache after the lock is released. Ids and codes share the same hashtable, so a definition
 * fetched both ways is stored twice under different keys.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;

namespace Belbeto.Portal.BDM
{
    public class BDDictFactory
    {
        /// <summary>
        /// 字典内存集合
        /// </summary>
        public static Hashtable BDDictHash = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Guards the check-then-add sequence so that two threads missing the same key do not both
        /// call Add, which would throw on the duplicate key.
        /// </summary>
        private static object InsObject = new object();

        /// <summary>
        /// 通过数据表ID获取实体对象
        /// </summary>
        /// <param name="dictId"></param>
        /// <returns></returns>
        private static BDDict GetEntityById(Guid dictId)
        {
            var xml = GetXmlById(dictId);
            if (string.IsNullOrEmpty(xml)) return null;
            return SerializeObjectWrapper.DesializeFromXml(xml, typeof(BDDict), null) as BDDict;
            
        }

        private static string GetXmlById(Guid dictId)
        {
            // The dialect's parameter flag is used both as the placeholder in the SQL text and as
            // the bound parameter's name, so the two always agree.
            var sql = string.Format("SELECT EXPRESSION FROM BD_DICT  WHERE DICTID={0}", SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            var dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialect.SqlDialectFactory.ConvertGuidToId(dictId));
            // Convert.ToString turns a missing row (null) or a database NULL into an empty string,
            // which the callers treat as not found.
            return Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(dbCommand));
        }

        /// <summary>
        /// 通过数据表编码获取实体对象
        /// </summary>
        /// <param name="dictCode"></param>
        /// <returns></returns>
        private static BDDict GetEntityByCode(string dictCode)
        {

            var xml = GetXmlByCode(dictCode);
            if (string.IsNullOrEmpty(xml)) return null;
            var bdDict = new BDDict();
            return bdDict.Deserialize<BDDict>(xml);
        }

        private static string GetXmlByCode(string dictCode)
        {
            var sql = string.Format("SELECT Expression FROM BD_Dict  WHERE DictCode={0}", SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            var dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, dictCode.ToUpper());
            return Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(dbCommand));
        }

        public static BDDict GetBDDictById(Guid  dictId)
        {
            lock (InsObject)
            {
                // Failed loads are not cached, so an unknown id goes to the database again on
                // every call.
                if (!BDDictHash.ContainsKey(dictId))
                {
                    var dt = GetEntityById(dictId);
                    if (dt != null)
                        BDDictHash.Add(dictId, dt);
                    else
                        return null;
                }
                    
            }

            return BDDictHash[dictId] as Belbeto.Portal.BDM.BDDict;
        }





        public static BDDict GetBDDictByCode(string dictCode)
        { 
             // Upper-casing first makes the lookup case-insensitive: "abc" and "ABC" share one
             // cache key, and GetXmlByCode queries with the same upper-cased value.
             dictCode = dictCode.ToUpper();
            lock (InsObject)
            {
                if (!BDDictHash.ContainsKey(dictCode))
                {
                    var dt = GetEntityByCode(dictCode);
                    if (dt != null)
                        BDDictHash.Add(dictCode, dt);
                    else
                        return null;
                }

            }

            return BDDictHash[dictCode] as Belbeto.Portal.BDM.BDDict;
        }

     
    }
}
