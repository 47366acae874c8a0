/*
 * Decides which portal modules, pages, workflow forms, form fields and extended actions an
 * operator may use, and edits the PortalACL rows those decisions come from. Each method builds a
 * command against AppConfig.PortalDataBase and turns Guids into database ids through
 * SqlDialectFactory.ConvertGuidToId. The check queries gather grants from four operator kinds:
 * single user, role, organization unit, and post through OrganizationPostId. They keep public
 * objects as well, then strip any object where a matching rule has level 0. The listing queries
 * give one effective level per object, and the editing methods insert, update or delete rules
 * singly, in bulk under a transaction, or through a DataTable written back in one call.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 权限校验类
    /// </summary>
    public class AccessController
    {
        #region Constants
        /// <summary>
        /// Column name of the level in PortalACL rows. The DataTable paths of AddObjectACL index
        /// rows with it, so it must equal the column name returned by GetObjectACL.
        /// </summary>
        public const string AccessLevelFlag = "AccessLevel";
        public const string AccessGrantTypeFlag = "AccessGrant";
        /// <summary>
        /// 权限扩展标志
        /// </summary>
        public const string ExActionFlag = "ExAction";
        #endregion

        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public AccessController()
        {
        }
        #endregion

        #region 面向字段权限
        /// <summary>
        /// 根据指定的操作员和权限级别获取字段权限列表
        /// </summary>
        /// <param name="secOperator">操作员</param>
        /// <param name="accessLevel">检查的权限级别</param>
        /// <returns>返回字段权限数据集</returns>
        public DataSet CheckFieldsSecurityRule(IOperator secOperator, short accessLevel)
        {
            // The field rules are evaluated inside the stored procedure. This method only binds
            // the operator's converted id and the minimum level, then returns what the procedure
            // yields.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetStoredProcCommand("P_ACL_CHECKSECURITYFIELDRULE");

            AppConfig.PortalDataBase.AddInParameter(dbCmd, "@userId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(secOperator.OperatorId));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "@accessLevel", DbType.Int16, accessLevel);

            // Returns the whole DataSet rather than only its first table, unlike the form, module
            // and page checks below.
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCmd);
        }

        /// <summary>
        /// 获取部分权限表单
        /// </summary>
        /// <param name="secOperator"></param>
        /// <param name="accessLevel"></param>
        /// <returns>返回所有有权限的表单定义TABLE</returns>
        public DataTable CheckFormsSecurityRule(IOperator secOperator, short accessLevel)
        {
            // Builds the allowed set in a table variable. It first adds every public form. It then
            // adds forms granted at or above the level to the user's organization unit or any of
            // its ancestors, to the user directly, to the user's roles, and to the user's posts.
            // The post pass skips forms already in the set. The other passes may add duplicates,
            // which the final IN ignores. Level 0 rows for the user, the user's own organization
            // unit (not its ancestors) and the user's roles then remove the form, even a public
            // one.
            string sqlStr = @"SET NOCOUNT ON;
    declare @tempModules table (formObjId uniqueidentifier)
    
    /*先获取公用*/
    Insert Into @tempModules
    Select ObjectId From WorkflowFormDefinition Where IsPublic=1;
    
    
    
    /*针对部门，先取人员所在部门及父级部门，再看这些部门中是否有权限*/
    with TOffical as
	(
		Select * from OrganizationOfficial
		Where OrgUnitId=(SELECT OrganizationId FROM OrganizationUsers WHERE UserId=@p_userId)
		Union all
		Select parent.*
		From TOffical as child
		join OrganizationOfficial as parent
		on child.ParentID=parent.OrgUnitId
	) 
    Insert Into @tempModules
    Select w.ObjectId From PortalACL s Inner Join WorkflowFormDefinition w On w.objectId=s.SecurityObjectId
    Where s.OperatorType=2 and s.OperatorId IN (SELECT OrgUnitId FROM TOffical) and s.AccessLevel>=@p_accessLevel
    
    
    /*针对单一用户*/
    Insert Into @tempModules
    Select w.ObjectId From PortalACL s Inner Join WorkflowFormDefinition w 
    On s.SecurityObjectId=w.objectId
    Where s.OperatorType=0 and s.OperatorId=@p_userId and s.AccessLevel>=@p_accessLevel
    
    /*针对角色*/
    Insert Into @tempModules
    Select w.ObjectId From PortalACL s Inner Join OrganizationUsersInRoles our On our.RoleId=s.OperatorId
    Inner Join WorkflowFormDefinition w On s.SecurityObjectId=w.objectId
    Where s.OperatorType=1 and our.UserId=@p_userId and s.AccessLevel>=@p_accessLevel
    
    /*针对部门+角色*/
    INSERT Into @tempModules
    SELECT w.ObjectId From PortalACL s JOIN OrganizationUsersInRoles our On our.OrganizationPostId=s.OperatorId
    JOIN WorkflowFormDefinition w On s.SecurityObjectId=w.objectId
    Where s.OperatorType=3 and our.UserId=@p_userId and s.AccessLevel>=@p_accessLevel
    AND NOT EXISTS(SELECT 1 FROM @tempModules WHERE formObjId=W.ObjectId)
    
    
    /*删除禁止权限*/
    Delete From @tempModules Where formObjId In
    (
		 Select w.ObjectId From PortalACL s Inner Join WorkflowFormDefinition w 
         On s.SecurityObjectId=w.objectId
         Where s.OperatorType=0 and s.OperatorId=@p_userId and s.AccessLevel=0
         Union
         Select w.ObjectId From PortalACL s Inner Join OrganizationUsers o
	     On s.OperatorId=o.OrganizationId Inner Join WorkflowFormDefinition w On w.objectId=s.SecurityObjectId
	     Where s.OperatorType=2 and o.UserId=@p_userId and s.AccessLevel=0
          Union 
		  Select w.ObjectId From PortalACL s Inner Join OrganizationUsersInRoles our On our.RoleId=s.OperatorId
          Inner Join WorkflowFormDefinition w On s.SecurityObjectId=w.objectId
          Where s.OperatorType=1 and our.UserId=@p_userId and s.AccessLevel=0
    )
    
    Select * From WorkflowFormDefinition Where objectId 
    In (Select formObjId From @tempModules) Order By Sort";

            // The ancestor walk compares OrgUnitId with a scalar subquery, so the user must belong
            // to at most one organization unit, or the statement raises an error. The ParentID
            // chain must also end within the server's recursion limit. A user in no organization
            // unit gets no department grants, and the other passes still run.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);

            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_userId", System.Data.DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(secOperator.OperatorId));
            // The level is a minimum: any grant row whose AccessLevel is at or above it counts.
            // Example: with 2 requested, a role row at 3 adds the form, but a user row at 0 for
            // the same form removes it again in the denial pass. Passing 0 makes every level 0 row
            // count as a grant first, and the denial pass then deletes those forms.
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_accessLevel", System.Data.DbType.Int16, accessLevel);

            // Only the last SELECT produces rows, since SET NOCOUNT ON and the inserts and delete
            // return no result sets. Tables[0] is therefore the matching form definitions ordered
            // by Sort.
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }
        #endregion

        #region 面向模块/界面/按纽
        /// <summary>
        /// 检查一个操作员是否在模块/界面级别有权限
        /// </summary>
        /// <param name="secOperator">操作员</param>
        /// <param name="accessLevel">检查的权限级别</param>
        /// <returns>返回一个模块的定义表</returns>
        public DataTable CheckModulesSecurityRule(IOperator secOperator, short accessLevel)
        {
            // Starts from every module. The first DELETE keeps only public modules and those
            // granted at or above the level to the user's organization units (direct membership,
            // no ancestors), to the user, to the user's roles or to the user's posts. Each branch
            // filters on ACL columns in WHERE, so the unmatched rows of its RIGHT JOIN drop out
            // and only granted modules survive. The second DELETE removes modules with a level 0
            // row for the user's organization units, the user or the user's roles, public modules
            // included.
            string sqlStr = @"SET NOCOUNT ON;
	
	declare @tempModules table (moduleId uniqueidentifier,ispublic bit)--flag 1:有权限访问
	declare @tempOperators table (userId uniqueidentifier)
   
  insert into @tempModules
  Select ModuleId,IsPublic From PortalModule 
    
       
    --清除没有权限的菜单
    Delete From @tempModules Where moduleId 
     Not In (
         Select moduleId From @tempModules Where ispublic=1 --取出公共访问
         Union 
		 Select t.moduleId From 
		 OrganizationUsers o Inner Join PortalACL s 
		 on o.OrganizationId=s.OperatorId
		 Right Join @tempModules t 
		 on s.SecurityObjectId=t.moduleId
		 Where  
		 (s.AccessLevel>=@p_accessLevel And s.OperatorType=2 And o.UserId=@p_userId) /*针对组织单元获取*/
		 Union 
		 Select t.moduleId From PortalACL s Right Join @tempModules t on s.SecurityObjectId=t.moduleId
		 Where  
		 (s.AccessLevel>=@p_accessLevel And s.OperatorType=0 And s.OperatorId=@p_userId)/*针对单一用户获取*/
	     Union 
	     Select t.moduleId From OrganizationUsersInRoles our Inner Join PortalACL s on our.RoleId=s.OperatorId 
	     Right Join @tempModules t on s.SecurityObjectId=t.moduleId
		 Where (s.AccessLevel>=@p_accessLevel And s.OperatorType=1 And our.UserId=@p_userId)/*针对角色获取*/ 
		 
		 UNION
		 SELECT t.moduleId FROM OrganizationUsersInRoles UR JOIN PortalACL P ON UR.OrganizationPostId=P.OperatorId
		 RIGHT JOIN @tempModules t ON P.SecurityObjectId=t.moduleId
		 WHERE (P.AccessLevel>=@p_accessLevel AND P.OperatorType=3 AND UR.UserId=@p_userId)/*针对部门+角色获取*/ 
     )
        
     /*以下过滤，无权限访问*/
     Delete From @tempModules Where moduleId 
       In (
		 Select t.moduleId From 
		 OrganizationUsers o Inner Join PortalACL s 
		 on o.OrganizationId=s.OperatorId
		 Right Join @tempModules t 
		 on s.SecurityObjectId=t.moduleId
		 Where s.AccessLevel=0 And s.OperatorType=2 And o.UserId=@p_userId /*针对组织单元获取*/
		 Union 
		 Select t.moduleId From PortalACL s Right Join @tempModules t on s.SecurityObjectId=t.moduleId
		 Where s.AccessLevel=0 And s.OperatorType=0 And s.OperatorId=@p_userId/*针对单一用户获取*/
         Union 
		 Select t.moduleId From OrganizationUsersInRoles our Inner Join PortalACL s on our.RoleId=s.OperatorId 
	     Right Join @tempModules t on s.SecurityObjectId=t.moduleId
		 Where (s.AccessLevel=0 And s.OperatorType=1 And our.UserId=@p_userId)/*针对角色获取*/ 
     )  
     /*最终返回结果*/
     
    -- select *  From @tempModules
     Select * From PortalModule Where ModuleId In (Select moduleId From @tempModules)  Order By Sort ASC";

            // Example: module M is not public, the user's role grants it level 1, and 1 is
            // requested, so M survives the first DELETE. If the user's organization unit also
            // holds a level 0 row for M, the second DELETE removes it.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);

            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_userId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(secOperator.OperatorId));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_accessLevel", DbType.Int16, accessLevel);

            // As in the form check, only the final SELECT returns rows. The first table is
            // therefore the surviving PortalModule rows in ascending Sort order.
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// 检查一个操作员是否在指定的父模块下有指定的权限
        /// </summary>
        /// <param name="secOperator">操作员</param>
        /// <param name="moduleId">父模块ID</param>
        /// <param name="accessLevel">检查的权限级别</param>
        /// <param name="recursive">是否递归获取</param>
        /// <returns></returns>
        public DataTable CheckPagesSecurityRule(IOperator secOperator, Guid moduleId, short accessLevel, bool recursive)
        {
            // Pages to check. A null page id takes all top-level pages. With recursion on, it
            // takes every descendant of the given page but not the page itself. With recursion
            // off, it takes only the direct children of the given page. The grant and denial passes
            // after this match the module query, except that denials here also include post rows.
            string sqlStr = @"SET NOCOUNT ON;
	
	declare @tempModules table (menuId uniqueidentifier,ispublic bit)--flag 1:有权限访问
	declare @tempOperators table (userId uniqueidentifier)

    if( @p_pageId is null )/*获取顶级模块权限,获取所有顶级模块*/
	   begin
         insert into @tempModules
         Select PageId,IsPublic From PortalPages Where ParentPageId is null 
       end
    else/*获取子集模块*/
       begin
		   if( @p_Recursive = 1 )/*递归获取*/
			   begin
				with ChildrenMenu AS
				(
					select PageId,IsPublic from PortalPages
					where ParentPageId=@p_pageId 
					union all
					select child.PageId,child.IsPublic
					from ChildrenMenu as Parent
					join PortalPages as child
					on Parent.PageId=child.ParentPageId 
				) 
				Insert into @tempModules
				Select PageId,IsPublic From ChildrenMenu

			  end
		  else /*非递归获取*/
			  begin 
				Insert into @tempModules
				Select PageId,IsPublic From PortalPages Where ParentPageId=@p_pageId 
			  end
       end
       
    --清除没有权限的菜单
    Delete From @tempModules Where menuId 
     Not In (
         Select menuId From @tempModules Where ispublic=1 --取出公共访问
         Union 
		 Select t.menuId From 
		 OrganizationUsers o Inner Join PortalACL s 
		 on o.OrganizationId=s.OperatorId
		 Right Join @tempModules t 
		 on s.SecurityObjectId=t.menuId
		 Where  
		 (s.AccessLevel>=@p_accessLevel And s.OperatorType=2 And o.UserId=@p_userId) /*针对组织单元获取*/
		 Union 
		 Select t.menuId From PortalACL s Right Join @tempModules t on s.SecurityObjectId=t.menuId
		 Where  
		 (s.AccessLevel>=@p_accessLevel And s.OperatorType=0 And s.OperatorId=@p_userId)/*针对单一用户获取*/
	     Union 
	     Select t.menuId From OrganizationUsersInRoles our Inner Join PortalACL s on our.RoleId=s.OperatorId 
	     Right Join @tempModules t on s.SecurityObjectId=t.menuId
		 Where (s.AccessLevel>=@p_accessLevel And s.OperatorType=1 And our.UserId=@p_userId)/*针对角色获取*/ 
		 UNION
		 SELECT t.menuId FROM OrganizationUsersInRoles UR JOIN PortalACL P ON UR.OrganizationPostId=P.OperatorId
		 RIGHT JOIN @tempModules t on P.SecurityObjectId=t.menuId
		 WHERE (P.AccessLevel>=@p_accessLevel AND P.OperatorType=3 AND UR.UserId=@p_userId)/*针对部门+角色获取*/ 
     )
        
     /*以下过滤，无权限访问*/--不针对角色无权限控制？
     Delete From @tempModules Where menuId 
       In (
		 Select t.menuId From 
		 OrganizationUsers o Inner Join PortalACL s 
		 on o.OrganizationId=s.OperatorId
		 Right Join @tempModules t 
		 on s.SecurityObjectId=t.menuId
		 Where s.AccessLevel=0 And s.OperatorType=2 And o.UserId=@p_userId /*针对组织单元获取*/
		 Union 
		 Select t.menuId From PortalACL s Right Join @tempModules t on s.SecurityObjectId=t.menuId
		 Where s.AccessLevel=0 And s.OperatorType=0 And s.OperatorId=@p_userId/*针对单一用户获取*/
         Union 
         Select t.menuId From OrganizationUsersInRoles our Inner Join PortalACL s on our.RoleId=s.OperatorId 
	     Right Join @tempModules t on s.SecurityObjectId=t.menuId
		 Where (s.AccessLevel=0 And s.OperatorType=1 And our.UserId=@p_userId)/*针对角色获取*/
         Union 
         Select t.menuId From OrganizationUsersInRoles UR JOIN PortalACL P ON UR.OrganizationPostId=P.OperatorId
	     Right Join @tempModules t on P.SecurityObjectId=t.menuId
		 Where (P.AccessLevel=0 And P.OperatorType=3 And UR.UserId=@p_userId)/*针对部门+角色获取*/
     )  
     /*最终返回结果*/
     
    -- select *  From @tempModules
     Select * From PortalPages Where PageId In (Select menuId From @tempModules)  Order By Sort ASC";

            // The recursive branch walks ParentPageId links downward with no depth guard, so the
            // page tree must be acyclic and within the server's recursion limit for the statement
            // to complete.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_userId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(secOperator.OperatorId));
            // Guid.Empty stands for no parent and is bound as DBNull, which sends the SQL into the
            // top-level branch; the recursive flag has no effect there.
            if (moduleId == Guid.Empty)
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_pageId", DbType.String, DBNull.Value);
            else
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_pageId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(moduleId));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_accessLevel", DbType.Int16, accessLevel);
            // The bool is bound as Int16, so true reaches the SQL as 1 and passes the @p_Recursive
            // = 1 test. False takes only the direct children of the given page.
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_recursive", DbType.Int16, recursive);

            // The first table holds the surviving PortalPages rows in ascending Sort order. It is
            // empty when the parent has no children or every child is filtered out.
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// 获取用户访问页面ACL
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static DataTable GetUserPageACL(Guid userId)
        {
            // Computes one row per page the user can reach, with its effective level and AclMark.
            // U, D and R each take the public pages at level 1 with AclMark 0. They add pages
            // whose ACL rows name, in turn, the user, the user's organization units, or the
            // OperatorId values listed for the user in OrganizationUsersInRoles. Grouping keeps
            // the highest level and mark per page. The outer union then prefers U over D over R,
            // so a page found in U ignores D and R. Because public pages are in all three sets,
            // they always take their values from U.
            string sqlStr = string.Format(@"WITH U AS (
                        SELECT PageId,MAX(AccessLevel) AccessLevel,MAX(AclMark) AclMark FROM (
                        SELECT PageId,1 AccessLevel,0 AclMark FROM PortalPages WHERE IsPublic=1
                        UNION
                        SELECT A.PAGEID,B.AccessLevel,1 AclMark FROM PORTALPAGES A LEFT JOIN PORTALACL B ON A.PAGEID= B.SECURITYOBJECTID 
                        WHERE OPERATORID='{0}') T GROUP BY PageId)
                        ,
                        D AS (
                        SELECT PageId,MAX(AccessLevel) AccessLevel,MAX(AclMark) AclMark FROM (
                        SELECT PageId,1 AccessLevel,0 AclMark FROM PortalPages WHERE IsPublic=1
                        UNION
                        SELECT A.PAGEID,B.AccessLevel,1 AclMark FROM PORTALPAGES A LEFT JOIN PORTALACL B ON A.PAGEID= B.SECURITYOBJECTID 
                        WHERE OPERATORID IN (SELECT OrganizationId FROM OrganizationUsers WHERE UserId='{0}')) T GROUP BY PageId)
                        ,
                        R AS (
                        SELECT PageId,MAX(AccessLevel) AccessLevel,MAX(AclMark) AclMark FROM (
                        SELECT PageId,1 AccessLevel,0 AclMark FROM PortalPages WHERE IsPublic=1
                        UNION
                        SELECT A.PAGEID,B.AccessLevel,1 AclMark FROM PORTALPAGES A LEFT JOIN PORTALACL B ON A.PAGEID= B.SECURITYOBJECTID 
                        WHERE OPERATORID IN (SELECT OperatorId FROM OrganizationUsersInRoles WHERE USERID='{0}')) T GROUP BY PageId)
                        SELECT T.AccessLevel,T.AclMark,P.*,M.MODULENAME FROM (
                        SELECT * FROM U 
                        UNION 
                        SELECT * FROM D WHERE D.PageId NOT IN (SELECT PAGEID FROM U)
                        UNION 
                        SELECT * FROM R WHERE R.PageId NOT IN (SELECT PAGEID FROM U) AND R.PageId NOT IN(SELECT PAGEID FROM D))T 
                        INNER JOIN PortalPages P ON T.PageId=P.PageId 
                        INNER JOIN PORTALMODULE M ON P.MODULEID= M.MODULEID ORDER BY MODULENAME,P.SORT", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(userId));

            // Example: page X is not public, the user's organization has a row at level 2 and a
            // role has a row at 4, with no user row. X is absent from U, D gives level 2 and
            // AclMark 1, and R's level 4 is skipped because X is already in D. Pages whose
            // ModuleId has no PORTALMODULE row are dropped by the inner join. The rest are ordered
            // by module name, then page Sort.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr).Tables[0];
        }

        /// <summary>
        /// 获取用户访问界面ACL
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static DataTable GetUserFormAcl(Guid userId)
        {
            // Applies the same layered precedence as GetUserPageACL to workflow forms, but only
            // those with Flag=1. A form with any other Flag value is never listed, even when it is
            // public or granted. Rows carry the form definition columns instead of a module name
            // and are ordered by FormType, then Sort.
            string sqlStr = string.Format(@"WITH U AS (
                        SELECT OBJECTID,MAX(AccessLevel) AccessLevel,MAX(AclMark) AclMark FROM (
                        SELECT OBJECTID,1 AccessLevel,0 AclMark FROM WorkflowFormDefinition WHERE IsPublic=1 AND Flag=1
                        UNION
                        SELECT A.OBJECTID,B.AccessLevel,1 AclMark FROM WorkflowFormDefinition A LEFT JOIN PORTALACL B ON A.OBJECTID= B.SECURITYOBJECTID 
                        WHERE OPERATORID='{0}' AND Flag=1) T  GROUP BY OBJECTID)
                        ,
                        D AS (
                        SELECT OBJECTID,MAX(AccessLevel) AccessLevel,MAX(AclMark) AclMark FROM (
                        SELECT OBJECTID,1 AccessLevel,0 AclMark FROM WorkflowFormDefinition WHERE IsPublic=1 AND Flag=1
                        UNION
                        SELECT A.OBJECTID,B.AccessLevel,1 AclMark FROM WorkflowFormDefinition A LEFT JOIN PORTALACL B ON A.OBJECTID= B.SECURITYOBJECTID 
                        WHERE OPERATORID IN (SELECT OrganizationId FROM OrganizationUsers WHERE UserId='{0}') AND Flag=1) T GROUP BY OBJECTID)
                        ,
                        R AS (
                        SELECT OBJECTID,MAX(AccessLevel) AccessLevel,MAX(AclMark) AclMark FROM (
                        SELECT OBJECTID,1 AccessLevel,0 AclMark FROM WorkflowFormDefinition WHERE IsPublic=1 AND Flag=1
                        UNION
                        SELECT A.OBJECTID,B.AccessLevel,1 AclMark FROM WorkflowFormDefinition A LEFT JOIN PORTALACL B ON A.OBJECTID= B.SECURITYOBJECTID 
                        WHERE OPERATORID IN (SELECT OperatorId FROM OrganizationUsersInRoles WHERE USERID='{0}') AND Flag=1) T GROUP BY OBJECTID)
                        SELECT T.AccessLevel,T.AclMark,W.* FROM (
                        SELECT * FROM U 
                        UNION 
                        SELECT * FROM D WHERE D.OBJECTID NOT IN (SELECT OBJECTID FROM U)
                        UNION 
                        SELECT * FROM R WHERE R.OBJECTID NOT IN (SELECT OBJECTID FROM U) AND R.OBJECTID NOT IN(SELECT OBJECTID FROM D))T
                        INNER JOIN WorkflowFormDefinition W
                        ON T.ObjectId=W.ObjectId ORDER BY FORMTYPE,W.SORT", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(userId));

            // Example: public form F with a user row at level 3. U groups the rows (1, 0) and (3,
            // 1) into level max(1,3)=3 and AclMark max(0,1)=1. AclMark 0 therefore marks objects
            // listed only because they are public.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr).Tables[0];
        }

        /// <summary>
        /// 获取操作员访问页面ACL
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        public static DataTable GetOperatorPageAcl(Guid operId)
        {
            // Unlike GetUserPageACL, this matches ACL rows only on the given id itself, with no
            // organization or role expansion. It lists the rules set directly for one operator of
            // any kind, plus the public pages at level 1.
            string sqlStr = string.Format(@"WITH R AS (
                            SELECT PageId,MAX(AccessLevel) AccessLevel,MAX(AclMark) AclMark FROM (
                            SELECT PageId,1 AccessLevel,0 AclMark FROM PortalPages WHERE IsPublic=1
                            UNION
                            SELECT A.PAGEID,B.AccessLevel,1 AclMark FROM PORTALPAGES A LEFT JOIN PORTALACL B ON A.PAGEID= B.SECURITYOBJECTID 
                            WHERE OPERATORID='{0}')T GROUP BY PageId)
                            SELECT R.AccessLevel,R.AclMark,P.*,M.MODULENAME FROM R
                            INNER JOIN PortalPages P ON R.PageId=P.PageId 
                            INNER JOIN PORTALMODULE M ON P.MODULEID= M.MODULEID ORDER BY MODULENAME,P.SORT", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(operId));

            // A public page with a level 0 rule for this operator comes out at level max(1,0)=1
            // with AclMark 1. The level alone therefore does not show the stored 0, and callers
            // must read the mark as well.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr).Tables[0];
        }

        /// <summary>
        /// 获取操作员访问表单ACL
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        public static DataTable GetOperatorFormAcl(Guid operId)
        {
            // Form counterpart of GetOperatorPageAcl. It returns the direct rules of one operator
            // plus the public forms, all restricted to Flag=1 and ordered by FormType, then Sort.
            string sqlStr = string.Format(@"WITH R AS (
                        SELECT ObjectId,MAX(AccessLevel) AccessLevel,MAX(AclMark) AclMark FROM (
                        SELECT ObjectId,1 AccessLevel,0 AclMark FROM WorkflowFormDefinition WHERE IsPublic=1 AND FLAG=1
                        UNION
                        SELECT A.ObjectId,B.AccessLevel,1 AclMark FROM WorkflowFormDefinition A LEFT JOIN PORTALACL B ON A.ObjectId= B.SECURITYOBJECTID 
                        WHERE OPERATORID='{0}' AND FLAG=1)T GROUP BY ObjectId)
                        SELECT R.AccessLevel,R.AclMark,W.* FROM R
                        INNER JOIN WorkflowFormDefinition w ON w.ObjectId= r.ObjectId ORDER BY FormType,w.SORT", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(operId));

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr).Tables[0];
        }

        /// <summary>
        /// 检查用户对于模块的访问权限
        /// </summary>
        /// <param name="securityObjectId"></param>
        /// <param name="operatorId"></param>
        /// <returns></returns>
        public AccessLevel GetActionAccessLevel(Guid securityObjectId, Guid operatorId)
        {
            // The level is computed by the stored procedure and returned through p_returnValue.
            // That output parameter is built by hand because AddInParameter only creates input
            // parameters.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetStoredProcCommand("P_ACL_CHECKACTIONRULE");
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_userId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(operatorId));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_moduleId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(securityObjectId));
            DbParameter returnValue = dbCmd.CreateParameter();
            returnValue.Direction = ParameterDirection.Output;
            returnValue.ParameterName = "p_returnValue";
            returnValue.DbType = DbType.Int16;
            dbCmd.Parameters.Add(returnValue);
            // The output value is filled only once the command has run, so it is read after
            // ExecuteNonQuery.
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCmd);
            // None stays the result whenever Enum.Parse throws on the output text. A numeric text
            // that names no AccessLevel member still parses and gives that raw value.
            AccessLevel accLevel = AccessLevel.None;
            try
            {
                accLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), returnValue.Value.ToString());
            }
            catch { }
            return accLevel;
        }
        #endregion

        #region 权限设置
        /// <summary>
        /// 获取指定对象的所有存在的权限
        /// </summary>
        /// <param name="securityObjectId"></param>
        public DataTable GetObjectACL(Guid securityObjectId)
        {
            // ParameterIdFlag is used both as the placeholder in the text and as the parameter
            // name, so the dialect value keeps the two aligned.
            string sqlStr =
                string.Format("SELECT * FROM PORTALACL WHERE SECURITYOBJECTID={0}", Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(securityObjectId));
            // Returns every rule on the object for all operators. The list overloads of
            // AddObjectACL edit this table in place and pass its DataSet to UpdateDataSet.
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// 根据操作员获取安全对象的权限
        /// </summary>
        /// <param name="securityObjectId"></param>
        /// <param name="operatorId"></param>
        /// <returns></returns>
        public DataTable GetObjectACL(List<Guid> securityObjectId, Guid operatorId)
        {
            // A null or empty list returns null rather than an empty table, so callers must check
            // for null.
            if (securityObjectId == null || securityObjectId.Count == 0) return null;
            string objIds = string.Empty;
            string sqlStr = "SELECT * FROM PORTALACL WHERE SECURITYOBJECTID In ({0})";
            foreach (Guid id in securityObjectId)
            {
                objIds += "'" + id.ToString() + "',";
            }
            objIds = objIds.TrimEnd(',');
            sqlStr = string.Format(sqlStr, objIds);

            // Guid.Empty means no operator filter, so every rule on the listed objects is
            // returned.
            if (operatorId != Guid.Empty)
            {
                sqlStr += " And OPERATORID='" + operatorId.ToString() + "'";
            }

            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr).Tables[0];
        }

        /// <summary>
        /// 添加对象访问权限
        /// </summary>
        /// <param name="securityObjectId"></param>
        /// <param name="access"></param>
        /// <param name="oper"></param>
        public void AddObjectACL(Guid securityObjectId, AccessLevel access, SecurityOperator oper, OperatorType operType)
        {
            // Inserts a new rule with a fresh RuleId. Nothing here looks for an existing rule with
            // the same object and operator, so two calls add two rows.
            string sqlStr =
                @"INSERT INTO PORTALACL (RULEID,SECURITYOBJECTID,ACCESSLEVEL,OPERATORID,OPERATORNAME,OPERATORTYPE) VALUES 
                ({0},{1},{2},{3},{4},{5})";

            // FormatSql receives the names in placeholder order, {0} ruleId through {5} operType.
            // The AddInParameter names below must match these exactly.
            sqlStr = Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.FormatSql(sqlStr, "ruleId", "secObjId", "access", "operId", "operName", "operType");

            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "ruleId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "secObjId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(securityObjectId));
            // Enum values are stored as their Int16 numbers, so renumbering AccessLevel,
            // OperatorType or ObjectSecurityType changes the meaning of rows already stored.
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "access", DbType.Int16, (short)access);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "operId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(oper.OperatorId));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "operName", DbType.String, oper.OperatorName);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "operType", DbType.Int16, (short)operType);

            AppConfig.PortalDataBase.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// 添加对象扩展访问权限
        /// </summary>
        /// <param name="securityObjectId"></param>
        /// <param name="access"></param>
        /// <param name="oper"></param>
        public void AddObjectACL(Guid securityObjectId, ObjectSecurityType secObjectType, AccessLevel access, SecurityOperator oper, OperatorType operType, SecurityExtendACL extendACL)
        {
            // Same insert as the basic overload, plus object type, extended level and expiry time.
            // extendACL must not be null, since both of its values are read unconditionally.
            string sqlStr =
                @"INSERT INTO PORTALACL (RULEID,SECURITYOBJECTID,ACCESSLEVEL,OPERATORID,OPERATORNAME,OPERATORTYPE,SecurityObjectType,ExtendACLLevel,ExpireTime)
                VALUES 
                ({0},{1},{2},{3},{4},{5},{6},{7},{8})";

            // Nine names map {0} to {8} in the column order of the INSERT list above.
            sqlStr = Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.FormatSql(sqlStr, "ruleId", "secObjId", "access", "operId", "operName", "operType", "objectType", "extendLevel", "expireTime");

            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);

            AppConfig.PortalDataBase.AddInParameter(dbCmd, "ruleId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "secObjId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(securityObjectId));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "access", DbType.Int16, (short)access);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "operId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(oper.OperatorId));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "operName", DbType.String, oper.OperatorName);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "operType", DbType.Int16, (short)operType);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "objectType", DbType.Int16, (short)secObjectType);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "extendLevel", DbType.Int16, extendACL.ExtendACLLevel);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "expireTime", DbType.DateTime, extendACL.ExpireTime);

            AppConfig.PortalDataBase.ExecuteNonQuery(dbCmd);
        }


        /// <summary>
        /// 添加一个安全对象的多名用户的访问权限
        /// </summary>
        /// <param name="securityObjectId"></param>
        /// <param name="access"></param>
        /// <param name="opers"></param>
        /// <param name="operType"></param>
        public void AddObjectACL(Guid securityObjectId, ObjectSecurityType secObjectType, AccessLevel access, List<SecurityOperator> opers, OperatorType operType, SecurityExtendACL extendACL)
        {
            // Loads every rule on the object once. For each operator it updates the existing rule
            // or adds a new row, then writes all changes back in one UpdateDataSet call. An
            // existing rule keeps its RuleId, OperatorType and SecurityObjectType; only its level,
            // operator name and, when extendACL is given, ExtendACLLevel change. An empty operator
            // list writes nothing new.
            using (DataTable tbl = GetObjectACL(securityObjectId))
            {
                foreach (SecurityOperator oper in opers)
                {
                    // Select searches the loaded rows and any rows added earlier in this loop. An
                    // operator listed twice therefore updates the row just added instead of adding
                    // a second one, and the later entry's values win.
                    DataRow[] rows = tbl.Select(string.Format("SecurityObjectId='{0}' AND OperatorId='{1}'", securityObjectId, oper.OperatorId));
                    if (rows.Length == 0)
                    {
                        DataRow row = tbl.NewRow();
                        // New rows store their ids as upper-case strings, and RuleId is created
                        // here rather than by the database.
                        row["RuleId"] = Guid.NewGuid().ToString().ToUpper();
                        row["SecurityObjectId"] = securityObjectId.ToString().ToUpper();
                        row[AccessLevelFlag] = (short)access;
                        row["OperatorId"] = oper.OperatorId.ToString().ToUpper();
                        row["OperatorName"] = oper.OperatorName;
                        row["OperatorType"] = (short)operType;
                        row["SecurityObjectType"] = (short)secObjectType;
                        // With a null extendACL the column stays unset on new rows and unchanged
                        // on existing ones.
                        if (extendACL != null) row["ExtendACLLevel"] = extendACL.ExtendACLLevel;
                        tbl.Rows.Add(row);
                    }
                    else
                    {
                        rows[0][AccessLevelFlag] = (short)access;
                        if (extendACL != null) rows[0]["ExtendACLLevel"] = extendACL.ExtendACLLevel;
                        rows[0]["OperatorName"] = oper.OperatorName;
                    }
                }

                // The table comes from GetObjectACL, so its rows for operators outside the list
                // stay unchanged and those rules are kept.
                AppConfig.PortalDataBase.UpdateDataSet(tbl.DataSet, "PortalACL", tbl.TableName);
            }
        }

        /// <summary>
        /// Same upsert as the previous overload without extended settings. Existing rules get the
        /// new level and operator name, missing ones are added with a fresh upper-case RuleId, and
        /// all changes are written back together.
        /// </summary>
        public void AddObjectACL(Guid securityObjectId, ObjectSecurityType secObjectType, AccessLevel access, List<SecurityOperator> opers, OperatorType operType)
        {
            using (DataTable tbl = GetObjectACL(securityObjectId))
            {
                foreach (SecurityOperator oper in opers)
                {
                    DataRow[] rows = tbl.Select(string.Format("SecurityObjectId='{0}' AND OperatorId='{1}'", securityObjectId, oper.OperatorId));
                    if (rows.Length == 0)
                    {
                        DataRow row = tbl.NewRow();
                        row["RuleId"] = Guid.NewGuid().ToString().ToUpper();
                        row["SecurityObjectId"] = securityObjectId.ToString().ToUpper();
                        row[AccessLevelFlag] = (short)access;
                        row["OperatorId"] = oper.OperatorId.ToString().ToUpper();
                        row["OperatorName"] = oper.OperatorName;
                        row["OperatorType"] = (short)operType;
                        row["SecurityObjectType"] = (short)secObjectType;
                        tbl.Rows.Add(row);
                    }
                    else
                    {
                        rows[0][AccessLevelFlag] = (short)access;
                        rows[0]["OperatorName"] = oper.OperatorName;
                    }
                }
                AppConfig.PortalDataBase.UpdateDataSet(tbl.DataSet, "PortalACL", tbl.TableName);
            }
        }

        /// <summary>
        /// 向多个对象添加指定的权限
        /// </summary>
        /// <param name="secObjectIds"></param>
        /// <param name="secObjectType"></param>
        /// <param name="access"></param>
        /// <param name="oper"></param>
        /// <param name="operType"></param>
        public void AddObjectACL(List<Guid> secObjectIds, ObjectSecurityType secObjectType, AccessLevel access, SecurityOperator oper, OperatorType operType)
        {
            // Applies one operator's level to many objects in a single transaction on its own
            // connection. For each object the rule is inserted when missing and its level is then
            // set, so running it again only updates levels. A failure on any object rolls back the
            // whole list, and an empty list commits an empty transaction.
            using (DbConnection conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                DbTransaction trans = conn.BeginTransaction();

                // Placeholders are {0} secObjId, {1} operId, {2} ruleId, {3} SecObjType, {4}
                // operName, {5} operType and {6} accessLevel, matching the name order given to
                // FormatSql. The UPDATE runs after an insert too and sets the same level again. On
                // an existing rule it changes only the level, not the name or types.
                string sqlStr = "IF NOT EXISTS (SELECT RULEID FROM PORTALACL WHERE SECURITYOBJECTID={0} AND OPERATORID={1}) BEGIN INSERT INTO PORTALACL (RULEID,SECURITYOBJECTID,SECURITYOBJECTTYPE,ACCESSLEVEL,OPERATORID,OPERATORNAME,OPERATORTYPE) VALUES ({2},{0},{3},{6},{1},{4},{5}); END UPDATE PORTALACL SET ACCESSLEVEL={6} WHERE SECURITYOBJECTID={0} AND OPERATORID={1}";
                // Oracle takes a PL/SQL block here, which counts matching rows into a variable
                // before choosing to insert.
                if (Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.SqlDialectType == Belbeto.SqlDialect.SqlType.Oracle)
                {
                    sqlStr = @"DECLARE VA_COUNT NUMBER;
                                BEGIN
                                SELECT COUNT(*) INTO VA_COUNT FROM PORTALACL WHERE SECURITYOBJECTID={0} AND OPERATORID={1};
                                IF VA_COUNT=0
                                THEN
                                INSERT INTO PORTALACL (RULEID,SECURITYOBJECTID,SECURITYOBJECTTYPE,ACCESSLEVEL,OPERATORID,OPERATORNAME,OPERATORTYPE)
                                VALUES ({2},{0},{3},{6},{1},{4},{5});
                                END IF;
                                UPDATE PORTALACL SET ACCESSLEVEL={6} WHERE SECURITYOBJECTID={0} AND OPERATORID={1};
                                END;";
                }
                // MySql: insert-if-missing as INSERT ... SELECT ... WHERE NOT EXISTS, then the update.
                else if (Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.SqlDialectType == Belbeto.SqlDialect.SqlType.MySql)
                {
                    sqlStr = @"INSERT INTO PORTALACL (RULEID,SECURITYOBJECTID,SECURITYOBJECTTYPE,ACCESSLEVEL,OPERATORID,OPERATORNAME,OPERATORTYPE)
                                SELECT {2},{0},{3},{6},{1},{4},{5} FROM DUAL WHERE NOT EXISTS (SELECT RULEID FROM PORTALACL WHERE SECURITYOBJECTID={0} AND OPERATORID={1});
                                UPDATE PORTALACL SET ACCESSLEVEL={6} WHERE SECURITYOBJECTID={0} AND OPERATORID={1};";
                }
                sqlStr = Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.FormatSql(sqlStr, "secObjId", "operId", "ruleId", "SecObjType", "operName", "operType", "accessLevel");

                DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);

                // Parameters are declared once without values and refilled for each object, so the
                // one command is reused across the loop.
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "ruleId", DbType.String);
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "secObjId", DbType.String);
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "SecObjType", DbType.Int16);
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "accessLevel", DbType.Int16);
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "operId", DbType.String);
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "operName", DbType.String);
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "operType", DbType.Int16);
                try
                {
                    foreach (Guid id in secObjectIds)
                    {
                        // Each object gets a fresh RuleId, which is stored only if the insert
                        // branch runs.
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "ruleId", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()));
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "secObjId", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(id));
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "SecObjType", (short)secObjectType);
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "accessLevel", (short)access);
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "operId", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(oper.OperatorId));
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "operName", oper.OperatorName);
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "operType", (short)operType);
                        // Passing trans enlists each execution in the transaction opened on conn,
                        // so the commit or rollback covers every object.
                        AppConfig.PortalDataBase.ExecuteNonQuery(dbCmd, trans);
                    }
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 删除指定的安全对象的访问权限
        /// </summary>
        /// <param name="ruleId"></param>
        public void DeleteObjectACL(Guid ruleId)
        {
            // Removes one rule by its RuleId. An unknown id deletes nothing and raises no error.
            string sqlStr = string.Format("DELETE FROM PORTALACL WHERE RULEID={0}", Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(ruleId));
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// 删除一个安全对象的所有访问权限
        /// </summary>
        /// <param name="secObjectId"></param>
        public void DeleteSecObjectACL(Guid secObjectId)
        {
            // Removes the rules of every operator on the object, whatever their level or type.
            string sqlStr = string.Format("DELETE FROM PORTALACL WHERE SECURITYOBJECTID={0}", Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(secObjectId));
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// 从多个对象中删除指定的用户的权限
        /// </summary>
        /// <param name="secObjectIds"></param>
        /// <param name="oper"></param>
        public void DeleteObjectACL(List<Guid> secObjectIds, SecurityOperator oper)
        {
            // Removes one operator's rules from many objects inside one transaction. An object
            // with no rule for the operator simply matches no rows, and a failure undoes every
            // deletion made so far.
            using (DbConnection conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                DbTransaction trans = conn.BeginTransaction();

                string sqlStr = "DELETE PORTALACL WHERE SECURITYOBJECTID={0} AND OPERATORID={1}";
                // MySql requires FROM in DELETE.
                if (Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.SqlDialectType == Belbeto.SqlDialect.SqlType.MySql)
                {
                    sqlStr = "DELETE FROM PORTALACL WHERE SECURITYOBJECTID={0} AND OPERATORID={1}";
                }
                sqlStr = Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.FormatSql(sqlStr, "secObjId", "operId");

                DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
                // Declared once without values and refilled for each object; operId is set again
                // on every pass, although it does not change.
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "secObjId", DbType.String);
                AppConfig.PortalDataBase.AddInParameter(dbCmd, "operId", DbType.String);
                try
                {
                    foreach (Guid id in secObjectIds)
                    {
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "secObjId", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(id));
                        AppConfig.PortalDataBase.SetParameterValue(dbCmd, "operId", Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(oper.OperatorId));
                        AppConfig.PortalDataBase.ExecuteNonQuery(dbCmd, trans);
                    }
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw ex;
                }
            }
        }
        #endregion

        #region 权限扩展
        /// <summary>
        /// 获取指定的模块的扩展权限配置
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public DataTable GetModuleAction(Guid moduleId)
        {
            // Lists the extended actions defined for a module in Sort order. GetAllAction reads
            // the ActionName column from this result.
            string sqlStr = string.Format("SELECT * FROM PORTALEXACTION WHERE MODULEID={0} ORDER BY SORT", Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);

            AppConfig.PortalDataBase.AddInParameter(dbCmd, Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(moduleId));

            return AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// 获取模块ACL
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public DataTable GetModuleActionAcl(Guid moduleId)
        {
            // Returns the ACL rows attached to the module's extended actions, each with its action
            // name. The join is on ActionId, so these rules are set per action rather than per
            // module.
            string sqlStr = string.Format(@"SELECT A.*,B.ACTIONNAME FROM PORTALACL A INNER JOIN PORTALEXACTION B ON A.SECURITYOBJECTID=B.ACTIONID
            WHERE B.MODULEID={0}", Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);

            AppConfig.PortalDataBase.AddInParameter(dbCmd, Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(moduleId));

            return AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// 获取指定模块下指定用户可访问的扩展操作列表
        /// </summary>
        /// <param name="moduleId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<string> GetRuleAction(Guid moduleId, Guid userId)
        {
            List<string> actions = new List<string>();

            // The stored procedure decides which actions the user may run. The code only collects
            // the ActionName column of each result row, so the procedure's first result set must
            // contain that column.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetStoredProcCommand("P_ACL_CHECKEXRULE");
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_moduleId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(moduleId));
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_userId", DbType.String, Belbeto.SqlDialect.SqlDialectFactory.ConvertGuidToId(userId));
            DataTable tblResult = AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
            foreach (DataRow row in tblResult.Rows)
            {
                // Names are added in the order the procedure returns them, with no removal of
                // duplicates.
                string action = Convert.ToString(row["ActionName"]);
                actions.Add(action);
            }

            return actions;
        }

        /// <summary>
        /// 获取指定页面所有扩展权限列表
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public List<string> GetAllAction(Guid moduleId)
        {
            // Returns every action name defined for the module regardless of user, in Sort order.
            // GetRuleAction gives the user's permitted subset for comparison.
            DataTable tblActions = GetModuleAction(moduleId);
            List<string> actions = new List<string>();
            foreach (DataRow row in tblActions.Rows)
            {
                string action = Convert.ToString(row["ActionName"]);
                actions.Add(action);
            }

            return actions;
        }
        #endregion
    }
}
