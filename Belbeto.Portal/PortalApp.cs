/*
 * Keeps an in-memory list of the portal page rows and resolves a page's module from it. The list
 * is loaded from the database on first use and shared by every later caller. AllPages does the
 * lazy load under a lock, and GetModuleId searches that list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;
using Belbeto.SqlDialect;

namespace Belbeto.Portal
{
    /// <summary>
    /// 门户应用：页面定义（PORTALPAGES）
    /// </summary>
    public static class PortalApp
    {
        private static readonly object SyncRoot = new object();
        private static List<PortalPage> allPages;

        /// <summary>
        /// 所有页面，按 SORT 排序；首次访问时从 PORTALPAGES 加载并缓存
        /// </summary>
        public static List<PortalPage> AllPages
        {
            get
            {
                // Reading the field once into a local lets the common, already-loaded path return
                // without taking the lock.
                List<PortalPage> pages = allPages;
                if (pages == null)
                {
                    lock (SyncRoot)
                    {
                        // Checked again inside the lock so that threads that raced past the first
                        // test load the table only once.
                        if (allPages == null)
                        {
                            // An empty table still gives a non-null list, which stays cached;
                            // allPages is private and set only here, so the list is not reloaded
                            // for the life of the AppDomain.
                            allPages = LoadPages();
                        }
                        pages = allPages;
                    }
                }
                return pages;
            }
        }

        /// <summary>
        /// 取页面所属的模块ID，页面不存在或没有模块时返回空字符串
        /// </summary>
        /// <param name="pageId">页面ID</param>
        public static string GetModuleId(Guid pageId)
        {
            string id = SqlDialectFactory.ConvertGuidToId(pageId);
            // Case-insensitive match on the converted id; if several rows share it, the first in
            // SORT order wins.
            PortalPage page = AllPages.Find(p => string.Compare(p.PageId, id, true) == 0);
            return page == null ? string.Empty : Convert.ToString(page.ModuleId);
        }

        private static List<PortalPage> LoadPages()
        {
            List<PortalPage> pages = new List<PortalPage>();
            string strSql = "SELECT * FROM PORTALPAGES ORDER BY SORT";
            using (DataTable table = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                foreach (DataRow row in table.Rows)
                {
                    pages.Add(new PortalPage
                    {
                        PageId = Convert.ToString(row["PageId"]),
                        ModuleId = row["ModuleId"] == DBNull.Value ? null : Convert.ToString(row["ModuleId"]),
                        PageName = Convert.ToString(row["PageName"]),
                        DictCode = row["DictCode"] == DBNull.Value ? null : Convert.ToString(row["DictCode"]),
                        IsPublic = row["IsPublic"].ParseBool(),
                        ActionIsPublic = row["ActionIsPublic"].ParseBool()
                    });
                }
            }
            return pages;
        }
    }
}
