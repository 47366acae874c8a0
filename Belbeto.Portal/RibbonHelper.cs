/*
 * Deletes a ribbon group only after checking that it has no child groups and no actions. Every
 * group from PORTALRIBBONGROUP, ordered by SORT, is kept in a static list that AllGroups loads on
 * first use and ClearGroups drops. BuildGroup turns each row into a RibbonGroup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Portal.Custom;
using Belbeto.SqlDialect;


namespace Belbeto.Portal
{
    /// <summary>
    /// 组别管理辅助类
    /// </summary>
    public class RibbonHelper
    {
        #region 删除业务分组
        /// <summary>
        /// 删除业务分组
        /// </summary>
        /// <param name="groupId">组别id</param>
        public static void DeleteRibbonGroup(string groupId)
        {
            // One batch returns two counts, child groups first and actions second; the order of
            // the statements fixes which result table is which below.
            string tmpSql = @"BEGIN SELECT COUNT(*) FROM PORTALRIBBONGROUP WHERE PARENTID={0};SELECT COUNT(*) FROM BD_DICTACTION WHERE GROUPID={0};END";
            // MySql returns both result sets from the two statements without a BEGIN ... END block.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                tmpSql = @"SELECT COUNT(*) FROM PORTALRIBBONGROUP WHERE PARENTID={0};SELECT COUNT(*) FROM BD_DICTACTION WHERE GROUPID={0};";
            }
            // Both {0} placeholders become the single p_id parameter.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(tmpSql, "p_id");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "p_id", DbType.String, groupId.ToUpper());
            DataSet ds = AppConfig.PortalDataBase.ExecuteScopeDataSet(dbCommand);
            // Child groups are checked before actions, so a group with both reports the
            // child-group message; either check throws before anything is deleted.
            if (Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0)
            {
                throw new Exception("分组已有子级分组不能删除。");
            }
            else if (Convert.ToInt32(ds.Tables[1].Rows[0][0]) > 0)
            {
                throw new Exception("分组已有功能按钮不能删除。");
            }
            ds.Dispose();
            // The delete leaves the cached AllGroups list as it is; ClearGroups must be called for
            // the removal to show there.
            string strDelRibbonGroup = SqlDialectFactory.DBDialectInstance.FormatSql("DELETE FROM PORTALRIBBONGROUP WHERE GROUPID={0};", "p_id");
            DbCommand ribbonGroupDeleteCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strDelRibbonGroup);
            AppConfig.PortalDataBase.AddInParameter(ribbonGroupDeleteCmd, "p_id", DbType.String, groupId.ToUpper());
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(ribbonGroupDeleteCmd);

        }
        #endregion

        #region 加载所有的组别
        /// <summary>
        /// 所有的组别
        /// </summary>
        private static List<RibbonGroup> allGroups;
        /// <summary>
        /// 加载所有的组别
        /// </summary>
        public static List<RibbonGroup> AllGroups
        {
            get
            {
                //为空才加载
                List<RibbonGroup> groups = allGroups;
                // Loads only when the field is null. The local keeps the returned list whole even
                // if ClearGroups runs meanwhile.
                if (groups == null)
                {
                    groups = new List<RibbonGroup>();

                    string strSql = "SELECT * FROM PORTALRIBBONGROUP ORDER BY SORT";
                    using (DataTable thisTable = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
                    {
                        foreach (DataRow thisRow in thisTable.Rows)
                        {
                            groups.Add(BuildGroup(thisRow));
                        }
                    }
                    allGroups = groups;
                }
                return groups;
            }
        }


        /// <summary>
        /// 清除组别数据
        /// </summary>
        public static void ClearGroups() 
        {
            allGroups = null;
        }
        #endregion

        #region 生成想要的RibbonGroup
        /// <summary>
        /// 生成RibbonGroup
        /// </summary>
        /// <param name="row">传入的行</param>
        /// <returns></returns>
        private static RibbonGroup BuildGroup(DataRow row)
        {
            // GroupId must be a GUID string, and Scope must name an ActionScope member or its
            // number exactly, since Enum.Parse here is case-sensitive. A NULL Sort makes
            // Convert.ToInt32 throw InvalidCastException.
            RibbonGroup group = new RibbonGroup
            {
                Id = new Guid(Convert.ToString(row["GroupId"])),
                Label = Convert.ToString(row["Label"]),
                Icon = Convert.ToString(row["Icon"]),
                Scope = (ActionScope)Enum.Parse(typeof(ActionScope),
                Convert.ToString(row["Scope"])),
                Sort = Convert.ToInt32(row["Sort"])
            };
            // A NULL ParentId leaves ParentId at Guid.Empty, which marks a top-level group.
            if (row["ParentId"] != DBNull.Value)
            {
                group.ParentId = new Guid(Convert.ToString(row["ParentId"]));
            }
            return group;
        }
        #endregion
    }
}
