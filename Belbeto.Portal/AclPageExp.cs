/*
 * Loads each page's access rules, stored as XML in the PORTALPAGES table, and caches the
 * deserialized AclPageExp objects in a static Hashtable keyed by page id. GetAclPageExpById checks
 * the cache first, then queries under a lock and deserializes the XML through GetEntity.
 * ClearAclPageExps empties the cache so later lookups reload. Each AclPageItem pairs a condition
 * with a target page and a sort priority.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Belbeto.Framework;
using Belbeto.SOA;
using Belbeto.Portal;
using Belbeto.Portal.Custom;

namespace Belbeto.Portal {

    public class AclPageExp : SerializeObject {

        public AclPageExp() {
            Items = new List<AclPageItem>();
        }

        public List<AclPageItem> Items { get; set; }
    }


    public class AclPageItem : IComparable<AclPageItem> {

        public AclPageItem() {
            OperatorExp = new ConditionExp();
        }

        /// <summary>
        /// 逻辑比较运算符
        /// </summary>
        public ConditionExp OperatorExp { get; set; }

        /// <summary>
        /// 最终访问页面, 请注意这个页面不支持带参数
        /// </summary>
        public Guid PageId { get; set; }

        /// <summary>
        /// 权限优先级
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Compares other to this, so higher Level sorts first: levels 1, 5, 3 sort to 5, 3, 1.
        /// </summary>
        public int CompareTo(AclPageItem other) {
            return other.Level.CompareTo(this.Level);
        }
    }

    public class AclPageExpFactory {

        private static Object InstanceObject = new object();

        private static System.Collections.Hashtable AclPageExps = new System.Collections.Hashtable();

        public static AclPageExp GetEntity(string xml) {
            return new AclPageExp().Deserialize<AclPageExp>(xml);
        }

        public static AclPageExp GetAclPageExpById(string pageId) {

            // The unlocked check lets cached ids skip the lock. The repeat check inside the lock
            // stops two threads from adding the same key, which Hashtable.Add would reject with an
            // exception.
            if (!AclPageExps.Contains(pageId)) {

                lock (InstanceObject) {

                    if (!AclPageExps.Contains(pageId)) {

                        var db = AppConfig.PortalDataBase;
                        string selectsql = String.Format("SELECT ACLPAGEEXP FROM PORTALPAGES WHERE PAGEID={0}", db.BuildParameterName("PAGEID"));

                        string xml;
                        using (DbCommand command = db.GetSqlStringCommand(selectsql)) {
                            // Only the query value is uppercased; the cache key keeps the caller's
                            // casing. So "abc" and "ABC" read the same row but get separate cache
                            // entries.
                            db.AddInParameter(command, "PAGEID", DbType.String, pageId.ToUpper());
                            xml = Convert.ToString(db.ExecuteScalar(command));
                        }
                        if (!String.IsNullOrEmpty(xml)) {
                            AclPageExps.Add(pageId, AclPageExpFactory.GetEntity(xml));
                        }
                        else {
                            // A missing or empty XML value is not cached, so every later call for
                            // that id queries the database again.
                            return null;
                        }


                    }
                }
            }


            return (AclPageExp)AclPageExps[pageId];
        }

        public static void ClearAclPageExps() {
            // Emptying the cache makes the next lookup for any page reload its rules from the
            // database.
            AclPageExps.Clear();
        }

    }
}
