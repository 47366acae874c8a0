-- Tables, views and procedures of the portal for MariaDB (lower_case_table_names=1).
-- Ids are upper-case GUID text (SqlDialectFactory.ConvertGuidToId).

-- 011 portal settings: one XML row per configuration Id (BaseConfig)
CREATE TABLE IF NOT EXISTS PORTALCONFIG (
  CONFIGID varchar(36) NOT NULL PRIMARY KEY,
  EXPRESSION longtext,
  CREATEDATE datetime
);

-- 011 parameter lists (PortalParam)
CREATE TABLE IF NOT EXISTS PortalParam (
  ParamId varchar(36) NOT NULL PRIMARY KEY,
  ParamName varchar(200) NOT NULL,
  ModuleId varchar(36) NULL,
  ParamScope varchar(20),
  CreateDate datetime
);

CREATE TABLE IF NOT EXISTS PortalParamItem (
  ItemId varchar(36) NOT NULL PRIMARY KEY,
  ParamId varchar(36) NOT NULL,
  ItemValue varchar(500),
  ItemText varchar(500),
  Sort int,
  Flag int
);

-- 008 log rows, written by the DBErrorLogger appender (PortalLog)
CREATE TABLE IF NOT EXISTS PortalLog (
  LogId varchar(36) NOT NULL PRIMARY KEY,
  LogCategory varchar(50),
  Title varchar(500),
  LogMessage longtext,
  MachineName varchar(200),
  BizId varchar(36),
  CreateDate datetime,
  CreateUserId varchar(36),
  CreateUserName varchar(100),
  LogDealUserId varchar(36),
  LogDealUserName varchar(100),
  LogDealDate datetime,
  DealOpinion varchar(2000),
  Flag int
);

-- 004 XForm data (connection XFormDB): the tables a form is bound to, registered with their key field
CREATE TABLE IF NOT EXISTS BusinessDictionary (
  USTableName varchar(100) NOT NULL PRIMARY KEY,
  KeyField varchar(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS XFormCategory (
  CategoryCode varchar(20) NOT NULL PRIMARY KEY,
  CategoryName varchar(100),
  Flag int
);

CREATE TABLE IF NOT EXISTS XFormExpense (
  ExpenseId varchar(36) NOT NULL PRIMARY KEY,
  Title varchar(200),
  Category varchar(20),
  ExpenseDate datetime,
  Amount int,
  Flag int
);
ALTER TABLE XFormExpense ADD COLUMN IF NOT EXISTS Flag int;

CREATE TABLE IF NOT EXISTS XFormExpenseItem (
  ItemId varchar(36) NOT NULL PRIMARY KEY,
  ExpenseId varchar(36) NOT NULL,
  ItemText varchar(200),
  Amount int
);

-- ==== 003 organisation ====
-- Organisation (part 003, Belbeto.Organization.Standard) for MariaDB 10.11, lower_case_table_names=1.
-- Tables, views and the P_OU_* procedures, with the columns the SQL of 003 (and of 002/007/010, which
-- query the same tables) reads and writes. Ids are upper-case GUID text (SqlDialectFactory.ConvertGuidToId),
-- hence varchar(36). Re-runnable: CREATE TABLE IF NOT EXISTS, CREATE OR REPLACE VIEW, DROP PROCEDURE IF EXISTS.
-- Load with the mariadb client (the procedures use DELIMITER).

-- Administrative units (OrganizationDepartment is [Table ORGANIZATIONOFFICIAL]): company level 1,
-- departments level 2, groups level 3 (a level-3 unit also counts for its parent, GetUnitIdsByUserId).
-- ORGTYPE is a UnitType value. ORGANIZATIONID only names ORGUNITID again for the obsolete
-- OrganizationUnit.GetUsersByGeneralRole (joins OrganizationOfficial.OrganizationId).
CREATE TABLE IF NOT EXISTS ORGANIZATIONOFFICIAL (
  ORGUNITID varchar(36) NOT NULL PRIMARY KEY,
  ORGUNITNAME varchar(200) NOT NULL,
  ORGUNITCODE varchar(50),
  ORGUNITLEVEL int NOT NULL DEFAULT 1,
  PARENTID varchar(36) NULL,
  ORGTYPE int NOT NULL DEFAULT 1,
  FLAG int NOT NULL DEFAULT 1,
  SORT int NOT NULL DEFAULT 0,
  ORGANIZATIONID varchar(36) AS (ORGUNITID) VIRTUAL,
  KEY IX_ORGANIZATIONOFFICIAL_PARENTID (PARENTID),
  KEY IX_ORGANIZATIONOFFICIAL_LEVEL (ORGUNITLEVEL)
);

-- Every unit a role can be held in (administrative units under the same ids, and project or other
-- units): read by Role.GetRolesForUser and UserFactory.GetUsersUnitForRoles.
CREATE TABLE IF NOT EXISTS ORGANIZATIONUNIT (
  ORGANIZATIONID varchar(36) NOT NULL PRIMARY KEY,
  ORGANIZATIONNAME varchar(200) NOT NULL
);

-- People. ORGANIZATIONID is the user's own unit (ORGANIZATIONOFFICIAL). LOGINID is stored upper-case
-- (UserFactory upper-cases it); PWD is compared as given by UserFactory.GetUserByAuthInfo (plain text),
-- so it is compared case-sensitively. FLAG 1 = active. ISADMIN, INSTANTMESSAGING and LASTMODIFYPWD fill
-- User.IsAdmin, InstantMessaging and LastModifyPwd through V_OU_SELECTORGUSERS. ORGUNITID only names
-- ORGANIZATIONID again for the obsolete GetUsersByGeneralRole (reads OUS.OrgUnitId).
CREATE TABLE IF NOT EXISTS ORGANIZATIONUSERS (
  USERID varchar(36) NOT NULL PRIMARY KEY,
  ORGANIZATIONID varchar(36) NOT NULL,
  LOGINID varchar(100) NOT NULL,
  USERNAME varchar(100) NOT NULL,
  USERCODE varchar(50),
  PWD varchar(100) COLLATE utf8mb4_bin,
  ABBRNAME varchar(100),
  EMAIL varchar(200),
  INSTANTMESSAGING varchar(200),
  MOBILEPHONE varchar(50),
  PHONE varchar(50),
  ISADMIN tinyint(1) NOT NULL DEFAULT 0,
  LASTMODIFYPWD datetime NULL,
  FLAG int NOT NULL DEFAULT 1,
  SORT int NOT NULL DEFAULT 0,
  ORGUNITID varchar(36) AS (ORGANIZATIONID) VIRTUAL,
  UNIQUE KEY UX_ORGANIZATIONUSERS_LOGINID (LOGINID),
  KEY IX_ORGANIZATIONUSERS_ORGANIZATIONID (ORGANIZATIONID)
);

-- One profile row per user (UserFactory.BatchInsert writes USERID only).
CREATE TABLE IF NOT EXISTS ORGANIZATIONUSERPROFILE (
  USERID varchar(36) NOT NULL PRIMARY KEY
);

-- Further units a user belongs to besides ORGANIZATIONUSERS.ORGANIZATIONID (GetUnitIdsByUserId).
CREATE TABLE IF NOT EXISTS ORGANIZATIONUSERSEXTEND (
  USERID varchar(36) NOT NULL,
  UNITID varchar(36) NOT NULL,
  PRIMARY KEY (USERID, UNITID)
);

-- Role types. UNITID NULL = a role of every unit (Role.GetRoles); ROLESCOPE is a RoleScope value
-- (0 public, 1 department, 2 project, 3 specialty, 4 verify, 5 special, 6 other).
CREATE TABLE IF NOT EXISTS ORGANIZATIONROLES (
  ROLEID varchar(36) NOT NULL PRIMARY KEY,
  UNITID varchar(36) NULL,
  ROLENAME varchar(100) NOT NULL,
  ROLELEVEL smallint NOT NULL DEFAULT 0,
  ROLEMEMO varchar(500),
  ROLESCOPE smallint NOT NULL DEFAULT 0,
  KEY IX_ORGANIZATIONROLES_ROLENAME (ROLENAME)
);

-- Posts of a unit, for specialty roles (ProjectUserFactory: PARAMSPECIALTYID is a specialty number).
CREATE TABLE IF NOT EXISTS ORGANIZATIONPOSTS (
  ORGANIZATIONPOSTID varchar(36) NOT NULL PRIMARY KEY,
  ORGANIZATIONID varchar(36) NOT NULL,
  PARAMSPECIALTYID int NULL,
  FLAG int NOT NULL DEFAULT 1,
  KEY IX_ORGANIZATIONPOSTS_ORGANIZATIONID (ORGANIZATIONID)
);

-- A user holding a role in a unit (ORGANIZATIONID: ORGANIZATIONUNIT), optionally on a post.
-- FLAG 1 = current (ProjectUserFactory drops other rows unless leavers are asked for); ABSIGN is read
-- back as POSTABSIGN. OPERATORID only names ROLEID again: 002 GetUserPageACL/GetUserFormAcl read the
-- role tier as "SELECT OperatorId FROM OrganizationUsersInRoles" (every other query uses RoleId).
CREATE TABLE IF NOT EXISTS ORGANIZATIONUSERSINROLES (
  ORGANIZATIONUSERSINROLESID varchar(36) NOT NULL PRIMARY KEY,
  USERID varchar(36) NOT NULL,
  ROLEID varchar(36) NOT NULL,
  ORGANIZATIONID varchar(36) NOT NULL,
  ORGANIZATIONPOSTID varchar(36) NULL,
  FLAG int NOT NULL DEFAULT 1,
  ABSIGN varchar(10) NULL,
  OPERATORID varchar(36) AS (ROLEID) VIRTUAL,
  KEY IX_OUIR_USERID (USERID),
  KEY IX_OUIR_ROLEID (ROLEID),
  KEY IX_OUIR_ORGANIZATIONID (ORGANIZATIONID),
  KEY IX_OUIR_POSTID (ORGANIZATIONPOSTID)
);

-- Each unit with its department: the nearest unit at level 2 among itself and three ancestors, or
-- the unit itself (company level, or no level-2 unit above). LEVELS is the unit's own level.
-- Read by UserFactory.GetUserByAuthInfo.
CREATE OR REPLACE VIEW V_OU_GROUPANDDEPT AS
SELECT U.ORGUNITID, U.ORGUNITNAME, U.ORGUNITCODE, U.ORGUNITLEVEL AS LEVELS,
       CASE WHEN U.ORGUNITLEVEL = 2 THEN U.ORGUNITID WHEN P1.ORGUNITLEVEL = 2 THEN P1.ORGUNITID
            WHEN P2.ORGUNITLEVEL = 2 THEN P2.ORGUNITID WHEN P3.ORGUNITLEVEL = 2 THEN P3.ORGUNITID
            ELSE U.ORGUNITID END AS DEPTID,
       CASE WHEN U.ORGUNITLEVEL = 2 THEN U.ORGUNITNAME WHEN P1.ORGUNITLEVEL = 2 THEN P1.ORGUNITNAME
            WHEN P2.ORGUNITLEVEL = 2 THEN P2.ORGUNITNAME WHEN P3.ORGUNITLEVEL = 2 THEN P3.ORGUNITNAME
            ELSE U.ORGUNITNAME END AS DEPTNAME,
       CASE WHEN U.ORGUNITLEVEL = 2 THEN U.ORGUNITCODE WHEN P1.ORGUNITLEVEL = 2 THEN P1.ORGUNITCODE
            WHEN P2.ORGUNITLEVEL = 2 THEN P2.ORGUNITCODE WHEN P3.ORGUNITLEVEL = 2 THEN P3.ORGUNITCODE
            ELSE U.ORGUNITCODE END AS DEPTCODE
FROM ORGANIZATIONOFFICIAL U
LEFT JOIN ORGANIZATIONOFFICIAL P1 ON P1.ORGUNITID = U.PARENTID
LEFT JOIN ORGANIZATIONOFFICIAL P2 ON P2.ORGUNITID = P1.PARENTID
LEFT JOIN ORGANIZATIONOFFICIAL P3 ON P3.ORGUNITID = P2.PARENTID;

-- Every user (active or not) with the fields of User, mapped by name (Dapper) or read as a DataTable
-- (user picker, search). No password.
CREATE OR REPLACE VIEW V_OU_SELECTORGUSERS AS
SELECT A.USERID, A.LOGINID, A.USERNAME, A.USERCODE, A.ABBRNAME, A.EMAIL, A.INSTANTMESSAGING,
       A.MOBILEPHONE, A.PHONE, A.ISADMIN, A.LASTMODIFYPWD, A.FLAG, A.SORT,
       A.ORGANIZATIONID, B.ORGUNITNAME AS ORGANIZATIONNAME, B.ORGUNITCODE AS ORGANIZATIONCODE,
       B.LEVELS AS ORGUNITLEVEL, B.DEPTID, B.DEPTNAME, B.DEPTCODE
FROM ORGANIZATIONUSERS A
LEFT JOIN V_OU_GROUPANDDEPT B ON B.ORGUNITID = A.ORGANIZATIONID;

DELIMITER //

-- The ancestors of a unit, nearest first (User.GetExecuteDepartment reads OrgUnitId, OrgUnitName,
-- OrgUnitCode, OrgUnitLevel and takes the first row at the wanted level).
DROP PROCEDURE IF EXISTS P_OU_GetParentDepartment //
CREATE PROCEDURE P_OU_GetParentDepartment(IN p_childUnitId varchar(36))
BEGIN
  WITH RECURSIVE UP (ORGUNITID, PARENTID, DEPTH) AS (
    SELECT ORGUNITID, PARENTID, 0 FROM ORGANIZATIONOFFICIAL WHERE ORGUNITID = p_childUnitId
    UNION ALL
    SELECT P.ORGUNITID, P.PARENTID, UP.DEPTH + 1
    FROM UP JOIN ORGANIZATIONOFFICIAL P ON P.ORGUNITID = UP.PARENTID
    WHERE UP.DEPTH < 32
  )
  SELECT O.ORGUNITID AS OrgUnitId, O.ORGUNITNAME AS OrgUnitName, O.ORGUNITCODE AS OrgUnitCode,
         O.ORGUNITLEVEL AS OrgUnitLevel, O.PARENTID AS ParentId, O.ORGTYPE AS OrgType, O.FLAG AS Flag,
         O.SORT AS Sort
  FROM UP JOIN ORGANIZATIONOFFICIAL O ON O.ORGUNITID = UP.ORGUNITID
  WHERE UP.DEPTH > 0
  ORDER BY UP.DEPTH;
END //

-- The active units below a unit, at any depth, the unit itself left out
-- (OrganizationDepartment.GetChildDepartment; GetAllUsers reads OrgUnitId).
DROP PROCEDURE IF EXISTS P_OU_GetChildDepartment //
CREATE PROCEDURE P_OU_GetChildDepartment(IN p_parentDeptId varchar(36))
BEGIN
  WITH RECURSIVE DOWN (ORGUNITID, DEPTH) AS (
    SELECT ORGUNITID, 1 FROM ORGANIZATIONOFFICIAL WHERE PARENTID = p_parentDeptId AND FLAG = 1
    UNION ALL
    SELECT C.ORGUNITID, DOWN.DEPTH + 1
    FROM DOWN JOIN ORGANIZATIONOFFICIAL C ON C.PARENTID = DOWN.ORGUNITID
    WHERE C.FLAG = 1 AND DOWN.DEPTH < 32
  )
  SELECT O.ORGUNITID AS OrgUnitId, O.ORGUNITNAME AS OrgUnitName, O.ORGUNITCODE AS OrgUnitCode,
         O.ORGUNITLEVEL AS OrgUnitLevel, O.PARENTID AS ParentId, O.ORGTYPE AS OrgType, O.FLAG AS Flag,
         O.SORT AS Sort
  FROM DOWN JOIN ORGANIZATIONOFFICIAL O ON O.ORGUNITID = DOWN.ORGUNITID
  ORDER BY DOWN.DEPTH, O.SORT;
END //

-- The active users holding the role named p_roleName in unit p_userOrgId (OrganizationUnit.GetUsersByRole,
-- and GetUnitRoles once per unit and role). User rows as UserFactory.GetUsersUnitForRoles gives them:
-- the view's columns, GroupCode/PosUnitId/OwnerOrgId = the unit the role is held in, OwnerOrgName its name.
DROP PROCEDURE IF EXISTS P_OU_GETUSERSBYROLE //
CREATE PROCEDURE P_OU_GETUSERSBYROLE(IN p_roleName varchar(100), IN p_userOrgId varchar(36))
BEGIN
  SELECT V.*, OUR.ORGANIZATIONID AS GroupCode, OUR.ORGANIZATIONID AS PosUnitId,
         OUR.ORGANIZATIONID AS OwnerOrgId, OU.ORGANIZATIONNAME AS OwnerOrgName
  FROM ORGANIZATIONUSERSINROLES OUR
  JOIN ORGANIZATIONROLES R ON R.ROLEID = OUR.ROLEID
  JOIN V_OU_SELECTORGUSERS V ON V.USERID = OUR.USERID
  LEFT JOIN ORGANIZATIONUNIT OU ON OU.ORGANIZATIONID = OUR.ORGANIZATIONID
  WHERE V.FLAG = 1 AND OUR.FLAG = 1 AND R.ROLENAME = p_roleName AND OUR.ORGANIZATIONID = p_userOrgId
  ORDER BY V.SORT, V.USERNAME;
END //

-- The same for many (unit, role) pairs in one call: Xml is a run of
-- <RoleName UnitID='unit id' Value='role name'></RoleName> elements (GetUnitRoles' SQL Server branch).
DROP PROCEDURE IF EXISTS P_OU_GETUSERSBYROLEXML //
CREATE PROCEDURE P_OU_GETUSERSBYROLEXML(IN Xml longtext)
BEGIN
  DECLARE v_count int DEFAULT 0;
  DECLARE v_i int DEFAULT 1;
  DROP TEMPORARY TABLE IF EXISTS TMP_OU_UNITROLES;
  CREATE TEMPORARY TABLE TMP_OU_UNITROLES (UNITID varchar(36), ROLENAME varchar(100));
  SET v_count = CAST(ExtractValue(Xml, 'count(/RoleName)') AS UNSIGNED);
  WHILE v_i <= v_count DO
    INSERT INTO TMP_OU_UNITROLES (UNITID, ROLENAME)
    VALUES (ExtractValue(Xml, CONCAT('/RoleName[', v_i, ']/@UnitID')),
            ExtractValue(Xml, CONCAT('/RoleName[', v_i, ']/@Value')));
    SET v_i = v_i + 1;
  END WHILE;
  SELECT V.*, OUR.ORGANIZATIONID AS GroupCode, OUR.ORGANIZATIONID AS PosUnitId,
         OUR.ORGANIZATIONID AS OwnerOrgId, OU.ORGANIZATIONNAME AS OwnerOrgName
  FROM ORGANIZATIONUSERSINROLES OUR
  JOIN ORGANIZATIONROLES R ON R.ROLEID = OUR.ROLEID
  JOIN V_OU_SELECTORGUSERS V ON V.USERID = OUR.USERID
  LEFT JOIN ORGANIZATIONUNIT OU ON OU.ORGANIZATIONID = OUR.ORGANIZATIONID
  WHERE V.FLAG = 1 AND OUR.FLAG = 1
    AND EXISTS (SELECT 1 FROM TMP_OU_UNITROLES T WHERE T.UNITID = OUR.ORGANIZATIONID AND T.ROLENAME = R.ROLENAME)
  ORDER BY V.SORT, V.USERNAME;
  DROP TEMPORARY TABLE IF EXISTS TMP_OU_UNITROLES;
END //

DELIMITER ;

-- ==== 010/002 portal and access control ====
-- Portal (part 010, Belbeto.Portal) and its access control (part 002, Belbeto.Portal.ACL) for MariaDB 10.11,
-- lower_case_table_names=1. Tables, the ACL function and the P_ACL_* procedures, with the columns the SQL of
-- 010/002 reads and writes. Ids are upper-case GUID text (SqlDialectFactory.ConvertGuidToId), hence varchar(36).
-- Re-runnable: CREATE TABLE IF NOT EXISTS, DROP ... IF EXISTS. The ACL reads the organisation tables above.

-- Modules: pages belong to a module (AccessController.GetUserPageACL joins MODULENAME; the extra actions of
-- PORTALEXACTION are configured per module). ISPUBLIC 1 = everybody may use it.
CREATE TABLE IF NOT EXISTS PORTALMODULE (
  MODULEID varchar(36) NOT NULL PRIMARY KEY,
  MODULENAME varchar(200) NOT NULL,
  ISPUBLIC tinyint NOT NULL DEFAULT 0,
  SORT int NOT NULL DEFAULT 0
);

-- Pages (PortalApp.AllPages, AccessController page queries, AclPageExpFactory). PAGEID is the secid of the page
-- URL. ISPUBLIC/ACTIONISPUBLIC 1 = open: BasePage checks no permission when both are 1. DICTCODE binds the page
-- to a business dictionary (BasePage.DictCode). ACLPAGEEXP holds the XML of AclPageExp.
CREATE TABLE IF NOT EXISTS PORTALPAGES (
  PAGEID varchar(36) NOT NULL PRIMARY KEY,
  PARENTPAGEID varchar(36) NULL,
  MODULEID varchar(36) NULL,
  PAGENAME varchar(200) NOT NULL,
  PAGEURL varchar(500) NULL,
  DICTCODE varchar(100) NULL,
  ISPUBLIC tinyint NOT NULL DEFAULT 0,
  ACTIONISPUBLIC tinyint NOT NULL DEFAULT 0,
  SORT int NOT NULL DEFAULT 0,
  ACLPAGEEXP longtext NULL,
  KEY IX_PORTALPAGES_PARENTPAGEID (PARENTPAGEID),
  KEY IX_PORTALPAGES_MODULEID (MODULEID)
);

-- Access rules. SECURITYOBJECTID: a page, module, form, extra action, metro/group/tile ...; SECURITYOBJECTTYPE
-- an ObjectSecurityType (0 module, 1 page, 2 form, 3 row, 4 field, 5 web part, 6 data entity; AddObjectACL
-- without type leaves it NULL). ACCESSLEVEL an AccessLevel (0 = denied, 1 read, 2 create, 3 update, 4 delete,
-- 5 control, 6 version). OPERATORTYPE an OperatorType: 0 user (OPERATORID = USERID), 1 role (ROLEID), 2 unit
-- (ORGUNITID), 3 unit+role post (ORGANIZATIONPOSTID). A rule with EXPIRETIME in the past no longer counts.
CREATE TABLE IF NOT EXISTS PORTALACL (
  RULEID varchar(36) NOT NULL PRIMARY KEY,
  SECURITYOBJECTID varchar(36) NOT NULL,
  SECURITYOBJECTTYPE smallint NULL,
  ACCESSLEVEL smallint NOT NULL DEFAULT 0,
  OPERATORID varchar(36) NOT NULL,
  OPERATORNAME varchar(200) NULL,
  OPERATORTYPE smallint NOT NULL DEFAULT 0,
  EXTENDACLLEVEL smallint NULL,
  EXPIRETIME datetime NULL,
  KEY IX_PORTALACL_OBJECT (SECURITYOBJECTID, OPERATORTYPE),
  KEY IX_PORTALACL_OPERATORID (OPERATORID)
);

-- Data filters (FilterController): SECURITYOBJECTTYPE 3 row filter, 4 field filter. OPERATOREXP is the XML of a
-- ConditionExp on the operator (User/Role/Unit); EXTENDEDATTRIBUTE is <Fields IsVisible=..><Field name=../></Fields>
-- or <Expression Level=..>condition XML</Expression>. CREATEDATE orders the list (never written by the code).
CREATE TABLE IF NOT EXISTS PORTALACLFILTER (
  FILTERID varchar(36) NOT NULL PRIMARY KEY,
  SECURITYOBJECTID varchar(36) NOT NULL,
  SECURITYOBJECTTYPE smallint NOT NULL,
  OPERATOREXP longtext NULL,
  EXTENDEDATTRIBUTE longtext NULL,
  REMARK varchar(500) NULL,
  CREATEDATE datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY IX_PORTALACLFILTER_OBJECT (SECURITYOBJECTID, SECURITYOBJECTTYPE)
);

-- Extra actions (buttons with an ExAction attribute) of a module; granted per ACTIONID in PORTALACL.
CREATE TABLE IF NOT EXISTS PORTALEXACTION (
  ACTIONID varchar(36) NOT NULL PRIMARY KEY,
  MODULEID varchar(36) NOT NULL,
  ACTIONNAME varchar(100) NOT NULL,
  SORT int NOT NULL DEFAULT 0,
  KEY IX_PORTALEXACTION_MODULEID (MODULEID)
);

-- Ribbon (RibbonHelper.AllGroups, RibbonGroup): groups, a child group names its parent in PARENTID (NULL = a
-- top group, one ribbon tab). SCOPE is an ActionScope, by name or number (Global/0, List/1, Editor/2).
CREATE TABLE IF NOT EXISTS PORTALRIBBONGROUP (
  GROUPID varchar(36) NOT NULL PRIMARY KEY,
  PARENTID varchar(36) NULL,
  LABEL varchar(100) NOT NULL,
  ICON varchar(200) NULL,
  SCOPE varchar(20) NOT NULL DEFAULT '0',
  SORT int NOT NULL DEFAULT 0,
  KEY IX_PORTALRIBBONGROUP_PARENTID (PARENTID)
);

-- Ribbon items: the actions (UIAction) of a business dictionary placed in a ribbon group. RibbonHelper refuses to
-- delete a group that still has rows here; BDDict.DeleteDict deletes a dictionary's rows.
CREATE TABLE IF NOT EXISTS BD_DICTACTION (
  ACTIONID varchar(36) NOT NULL PRIMARY KEY,
  GROUPID varchar(36) NOT NULL,
  DICTID varchar(36) NULL,
  LABEL varchar(100) NOT NULL,
  ICON varchar(200) NULL,
  SCOPE varchar(20) NOT NULL DEFAULT '0',
  SORT int NOT NULL DEFAULT 0,
  KEY IX_BD_DICTACTION_GROUPID (GROUPID),
  KEY IX_BD_DICTACTION_DICTID (DICTID)
);

-- Metro views (MetroView, mapped by name with Dapper). CONTENTTYPE a MetroContentType (0 MetroView,
-- 1 UndragMetroView, 2 Page). FLAG 1 = shown. ISPUBLIC 1 = everybody sees it. MODULEADMINIDS/NAMES: users
-- (ids, comma separated) who administer the item and always see it.
CREATE TABLE IF NOT EXISTS PORTALMETRO (
  METROID varchar(36) NOT NULL PRIMARY KEY,
  METRONAME varchar(200) NOT NULL,
  CONTENTTYPE int NOT NULL DEFAULT 0,
  ICON varchar(200) NULL,
  URL varchar(500) NULL,
  SORT int NOT NULL DEFAULT 0,
  FLAG int NOT NULL DEFAULT 1,
  ISPUBLIC int NOT NULL DEFAULT 0,
  MODULEADMINIDS varchar(2000) NULL,
  MODULEADMINNAMES varchar(2000) NULL
);

-- Groups of a metro view (MetroGroup; ICONALIGN a MetroGroupIconAlign, 0 left, 1 right).
CREATE TABLE IF NOT EXISTS PORTALMETROGROUP (
  GROUPID varchar(36) NOT NULL PRIMARY KEY,
  METROID varchar(36) NOT NULL,
  GROUPNAME varchar(200) NOT NULL,
  ICON varchar(200) NULL,
  ICONALIGN int NOT NULL DEFAULT 0,
  `ROWNUM` int NOT NULL DEFAULT 1,
  COLNUM int NOT NULL DEFAULT 1,
  ISPUBLIC int NOT NULL DEFAULT 0,
  SORT int NOT NULL DEFAULT 0,
  HEIGHT int NOT NULL DEFAULT 0,
  WIDTH int NOT NULL DEFAULT 0,
  CELLPADDING int NOT NULL DEFAULT 0,
  FLAG int NOT NULL DEFAULT 1,
  MODULEADMINIDS varchar(2000) NULL,
  MODULEADMINNAMES varchar(2000) NULL,
  KEY IX_PORTALMETROGROUP_METROID (METROID)
);

-- Tiles of a group (MetroTile; TILETYPE a MetroTileType: 0 Webpart, 1 BDList, 2 BDChart, 3 PortalPage,
-- 4 UserPage).
CREATE TABLE IF NOT EXISTS PORTALMETROTILE (
  TILEID varchar(36) NOT NULL PRIMARY KEY,
  TILENAME varchar(200) NOT NULL,
  GROUPID varchar(36) NOT NULL,
  TILEICON varchar(200) NULL,
  ICON varchar(200) NULL,
  TILETYPE int NOT NULL DEFAULT 3,
  URL varchar(500) NULL,
  ROWSPAN int NOT NULL DEFAULT 1,
  COLSPAN int NOT NULL DEFAULT 1,
  SORT int NOT NULL DEFAULT 0,
  TARGET varchar(50) NULL,
  FLAG int NOT NULL DEFAULT 1,
  ISPUBLIC int NOT NULL DEFAULT 0,
  XVIEWID varchar(36) NULL,
  MODULEADMINIDS varchar(2000) NULL,
  MODULEADMINNAMES varchar(2000) NULL,
  PROJECTCODE varchar(50) NULL,
  KEY IX_PORTALMETROTILE_GROUPID (GROUPID)
);

-- Per-user settings (UserConfig): the XML of the whole UserConfig object. (UserProfiles keeps its values in
-- cookies and needs no table.)
CREATE TABLE IF NOT EXISTS PORTALUSERCONFIG (
  USERID varchar(36) NOT NULL PRIMARY KEY,
  EXPRESSION longtext NULL
);

-- Sample business table for a BaseBusinessPage (load/save/delete): the column conventions the page base
-- fills (CreateDate/CreateUserID/CreateUserName and Flag on create, LastModify* on save; Flag 0 normal,
-- 1 disabled/ended, 2 deleted (logical delete), 5 temporary).
CREATE TABLE IF NOT EXISTS PORTALNOTICE (
  NOTICEID varchar(36) NOT NULL PRIMARY KEY,
  TITLE varchar(200) NOT NULL,
  CONTENT text NULL,
  ISTOP tinyint NOT NULL DEFAULT 0,
  PUBLISHDATE datetime NULL,
  CREATEDATE datetime NULL,
  CREATEUSERID varchar(36) NULL,
  CREATEUSERNAME varchar(100) NULL,
  LASTMODIFYUSERID varchar(36) NULL,
  LASTMODIFYUSERNAME varchar(100) NULL,
  LASTMODIFYDATE datetime NULL,
  FLAG int NOT NULL DEFAULT 0
);

DELIMITER //

-- The access level a user has on one security object, tiered: the user's own rules first; if there is none,
-- the rules of the user's units (ORGANIZATIONUSERS.ORGANIZATIONID and ORGANIZATIONUSERSEXTEND, with all their
-- parent units); if none, the rules of the user's roles (OPERATORTYPE 1) and unit+role posts (3). Within a tier
-- a denial (level 0) beats every grant, else the highest level counts. NULL when no tier has a rule.
-- Expired rules are left out.
DROP FUNCTION IF EXISTS F_ACL_USERLEVEL //
CREATE FUNCTION F_ACL_USERLEVEL(p_objectId varchar(36), p_userId varchar(36)) RETURNS smallint
READS SQL DATA
BEGIN
  DECLARE v_level smallint DEFAULT NULL;

  SELECT CASE WHEN MIN(ACCESSLEVEL) = 0 THEN 0 ELSE MAX(ACCESSLEVEL) END INTO v_level
  FROM PORTALACL
  WHERE SECURITYOBJECTID = p_objectId AND OPERATORTYPE = 0 AND OPERATORID = p_userId
    AND (EXPIRETIME IS NULL OR EXPIRETIME > NOW());
  IF v_level IS NOT NULL THEN
    RETURN v_level;
  END IF;

  WITH RECURSIVE UNITS (ORGUNITID, PARENTID, DEPTH) AS (
    SELECT O.ORGUNITID, O.PARENTID, 0 FROM ORGANIZATIONOFFICIAL O
    WHERE O.ORGUNITID IN (SELECT ORGANIZATIONID FROM ORGANIZATIONUSERS WHERE USERID = p_userId
                          UNION SELECT UNITID FROM ORGANIZATIONUSERSEXTEND WHERE USERID = p_userId)
    UNION ALL
    SELECT P.ORGUNITID, P.PARENTID, U.DEPTH + 1
    FROM UNITS U JOIN ORGANIZATIONOFFICIAL P ON P.ORGUNITID = U.PARENTID
    WHERE U.DEPTH < 32
  )
  SELECT CASE WHEN MIN(A.ACCESSLEVEL) = 0 THEN 0 ELSE MAX(A.ACCESSLEVEL) END INTO v_level
  FROM PORTALACL A
  WHERE A.SECURITYOBJECTID = p_objectId AND A.OPERATORTYPE = 2
    AND A.OPERATORID IN (SELECT ORGUNITID FROM UNITS)
    AND (A.EXPIRETIME IS NULL OR A.EXPIRETIME > NOW());
  IF v_level IS NOT NULL THEN
    RETURN v_level;
  END IF;

  SELECT CASE WHEN MIN(A.ACCESSLEVEL) = 0 THEN 0 ELSE MAX(A.ACCESSLEVEL) END INTO v_level
  FROM PORTALACL A
  WHERE A.SECURITYOBJECTID = p_objectId
    AND ((A.OPERATORTYPE = 1 AND A.OPERATORID IN
           (SELECT ROLEID FROM ORGANIZATIONUSERSINROLES WHERE USERID = p_userId AND FLAG = 1))
      OR (A.OPERATORTYPE = 3 AND A.OPERATORID IN
           (SELECT ORGANIZATIONPOSTID FROM ORGANIZATIONUSERSINROLES
            WHERE USERID = p_userId AND FLAG = 1 AND ORGANIZATIONPOSTID IS NOT NULL)))
    AND (A.EXPIRETIME IS NULL OR A.EXPIRETIME > NOW());
  RETURN v_level;
END //

-- Page access check (AccessController.GetActionAccessLevel, called by BasePage.OnInit with the page's secid as
-- p_moduleId): the user's tiered level on the page (or module). Without any rule, a public page or module gives
-- 1 (read); otherwise p_returnValue is NULL, which the caller reads as AccessLevel.None (denied).
DROP PROCEDURE IF EXISTS P_ACL_CHECKACTIONRULE //
CREATE PROCEDURE P_ACL_CHECKACTIONRULE(IN p_userId varchar(36), IN p_moduleId varchar(36), OUT p_returnValue smallint)
READS SQL DATA
BEGIN
  SET p_returnValue = F_ACL_USERLEVEL(p_moduleId, p_userId);
  IF p_returnValue IS NULL
     AND (EXISTS (SELECT 1 FROM PORTALPAGES WHERE PAGEID = p_moduleId AND ISPUBLIC = 1)
          OR EXISTS (SELECT 1 FROM PORTALMODULE WHERE MODULEID = p_moduleId AND ISPUBLIC = 1)) THEN
    SET p_returnValue = 1;
  END IF;
END //

-- The extra actions of a module the user may perform (AccessController.GetRuleAction reads ActionName): each
-- action of PORTALEXACTION on which the user's tiered level is above 0, in SORT order.
DROP PROCEDURE IF EXISTS P_ACL_CHECKEXRULE //
CREATE PROCEDURE P_ACL_CHECKEXRULE(IN p_moduleId varchar(36), IN p_userId varchar(36))
READS SQL DATA
BEGIN
  SELECT E.ACTIONID AS ActionId, E.ACTIONNAME AS ActionName
  FROM PORTALEXACTION E
  WHERE E.MODULEID = p_moduleId AND IFNULL(F_ACL_USERLEVEL(E.ACTIONID, p_userId), 0) > 0
  ORDER BY E.SORT;
END //

-- Field rules at or above a level (AccessController.CheckFieldsSecurityRule): the field-type rules
-- (SECURITYOBJECTTYPE 4) whose object the user reaches at accessLevel or higher, with the user's level.
DROP PROCEDURE IF EXISTS P_ACL_CHECKSECURITYFIELDRULE //
CREATE PROCEDURE P_ACL_CHECKSECURITYFIELDRULE(IN userId varchar(36), IN accessLevel smallint)
READS SQL DATA
BEGIN
  SELECT T.SECURITYOBJECTID AS SecurityObjectId, T.USERLEVEL AS AccessLevel
  FROM (SELECT D.SECURITYOBJECTID, F_ACL_USERLEVEL(D.SECURITYOBJECTID, userId) AS USERLEVEL
        FROM (SELECT DISTINCT SECURITYOBJECTID FROM PORTALACL WHERE SECURITYOBJECTTYPE = 4) D) T
  WHERE T.USERLEVEL >= accessLevel AND T.USERLEVEL > 0;
END //

-- Metro items the user sees (MetroHelper.GetMetroData; p_type is the class name MetroAcl, GroupAcl or TileAcl,
-- p_parentid the metro id for groups and the group id for tiles). An item is listed when shown (FLAG 1) and
-- public, or the user is one of its MODULEADMINIDS, or the user's tiered level on it is at least p_accesslevel
-- (and not a denial).
DROP PROCEDURE IF EXISTS P_ACL_METROACL //
CREATE PROCEDURE P_ACL_METROACL(IN p_type varchar(20), IN p_userid varchar(36), IN p_accesslevel int, IN p_parentid varchar(36))
READS SQL DATA
BEGIN
  IF p_type = 'MetroAcl' THEN
    SELECT M.METROID FROM PORTALMETRO M
    WHERE M.FLAG = 1
      AND (M.ISPUBLIC = 1 OR INSTR(UPPER(IFNULL(M.MODULEADMINIDS, '')), UPPER(p_userid)) > 0
           OR IFNULL(F_ACL_USERLEVEL(M.METROID, p_userid), 0) >= GREATEST(p_accesslevel, 1))
    ORDER BY M.SORT;
  ELSEIF p_type = 'GroupAcl' THEN
    SELECT G.GROUPID FROM PORTALMETROGROUP G
    WHERE G.METROID = p_parentid AND G.FLAG = 1
      AND (G.ISPUBLIC = 1 OR INSTR(UPPER(IFNULL(G.MODULEADMINIDS, '')), UPPER(p_userid)) > 0
           OR IFNULL(F_ACL_USERLEVEL(G.GROUPID, p_userid), 0) >= GREATEST(p_accesslevel, 1))
    ORDER BY G.SORT;
  ELSEIF p_type = 'TileAcl' THEN
    SELECT T.TILEID FROM PORTALMETROTILE T
    WHERE T.GROUPID = p_parentid AND T.FLAG = 1
      AND (T.ISPUBLIC = 1 OR INSTR(UPPER(IFNULL(T.MODULEADMINIDS, '')), UPPER(p_userid)) > 0
           OR IFNULL(F_ACL_USERLEVEL(T.TILEID, p_userid), 0) >= GREATEST(p_accesslevel, 1))
    ORDER BY T.SORT;
  ELSE
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'P_ACL_METROACL: p_type must be MetroAcl, GroupAcl or TileAcl';
  END IF;
END //

DELIMITER ;

-- ==== 007 workflow ====
-- SOA / workflow (part 007, Belbeto.SOA) for MariaDB 10.11, lower_case_table_names=1.
-- Portal tables (AppConfig.PortalDataBase): rules, rule mappings, triggers, notifications, plugins,
-- form definitions and their scopes. Workflow tables (AppConfig.WorkflowDataBase, "WorkflowTrackingData";
-- the same database here): process and activity instances, extensions, forwards, consigns, attention,
-- object tracking, alert settings, and the procedures P_WF_FORCEPROCESSFINISH and P_WF_ACTIVITYDELIVER.
-- The four instance tables are saved through DataAdapter/CommandBuilder from the typed DataSet
-- Belbeto.XPDL.Common.WorkflowData, so their column names are spelt as that DataSet spells them and each
-- has a primary key. Ids are upper-case GUID text (SqlDialectFactory.ConvertGuidToId), hence varchar(36).
-- Status values: ActivityStatus (1 to-do, 2 open not running, 3 suspended, 5 forward, 7 completed,
-- 16 delivered, 20 aborted), ProcessTypeStatus (0 created, 1 running, 2 active, 3 deleted, 7 completed).
-- Re-runnable: CREATE TABLE IF NOT EXISTS, DROP PROCEDURE IF EXISTS. Load with the mariadb client.

-- ---------------------------------------------------------------------------------------------
-- Portal: business rules (BusinessRule): EventRuleType holds the enum name, EventRuleExp the XML of
-- EventRuleExp (expression and/or plugin id).
CREATE TABLE IF NOT EXISTS PortalRule (
  RuleId varchar(36) NOT NULL PRIMARY KEY,
  RuleCode varchar(100),
  RuleName varchar(200),
  EventRuleType varchar(50) NOT NULL,
  EventRuleExp longtext,
  Memo varchar(1000),
  ModuleId varchar(36),
  KEY IX_PortalRule_RuleCode (RuleCode)
);

-- Rule mappings (RuleMapping): ObjectId is the dotted key, e.g. "processId", "processId.activityId",
-- "processId.transitionId", "processId.participantId", "triggerId.Condition"; MatchFlag is XML.
CREATE TABLE IF NOT EXISTS PortalRuleMapping (
  MappingId varchar(36) NOT NULL PRIMARY KEY,
  ObjectId varchar(300) NOT NULL,
  RuleId varchar(36) NOT NULL,
  MatchFlag longtext,
  IsASync tinyint(1) NOT NULL DEFAULT 0,
  Flag int NOT NULL DEFAULT 0,
  KEY IX_PortalRuleMapping_ObjectId (ObjectId)
);

-- Form triggers (TriggerFeature): Expression is the XML of the feature; FeatureType is a
-- TriggerFeature.SOAFeatureType value, FeatureObjectType a FeatureObjectType value.
CREATE TABLE IF NOT EXISTS PortalTrigger (
  TriggerFeatureId varchar(36) NOT NULL PRIMARY KEY,
  FeatureType smallint NOT NULL,
  FeatureObjectType smallint NOT NULL,
  FeatureObjectId varchar(36),
  TriggerParam varchar(4000),
  Expression longtext,
  Flag int NOT NULL DEFAULT 1,
  TriggerCode varchar(100),
  TriggerName varchar(200),
  KEY IX_PortalTrigger_Object (FeatureObjectId)
);

-- Pushed notices (NotificationMgr, read into the Message struct): flag 1 active, 2 switched off;
-- receiver is an upper-case user id; ExtendedProps is JSON.
CREATE TABLE IF NOT EXISTS PortalNotifications (
  msgId varchar(36) NOT NULL PRIMARY KEY,
  title varchar(500),
  content text,
  sender varchar(36),
  receiver varchar(36),
  source varchar(100),
  prilevel smallint NOT NULL DEFAULT 0,
  flag int NOT NULL DEFAULT 1,
  ExtendedProps longtext,
  CreateDate datetime,
  EventFlag varchar(50),
  KEY IX_PortalNotifications_Receiver (receiver, flag)
);

-- Plugin tables, read by PluginFactory (PluginInfo): an assembly (Name = file in the Plugins folder or a
-- loaded assembly's name, FullName = assembly full name) and the plugins in it. PluginType is a
-- PluginType value (0 message, 1 workflow); IsGlobal plugins run for every process and activity event;
-- Flag 2 (PortalDataFlag.Failure) switches a plugin off. The id is the PluginInfoId of a rule.
CREATE TABLE IF NOT EXISTS PortalAssembly (
  AssemblyId varchar(36) NOT NULL PRIMARY KEY,
  Name varchar(200) NOT NULL,
  FullName varchar(500),
  Memo varchar(1000),
  Flag int NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS PortalPlugin (
  PluginId varchar(36) NOT NULL PRIMARY KEY,
  PluginName varchar(200) NOT NULL,
  PluginType smallint NOT NULL DEFAULT 1,
  AssemblyId varchar(36),
  ClassName varchar(500) NOT NULL,
  IsGlobal tinyint(1) NOT NULL DEFAULT 0,
  Memo varchar(1000),
  Flag int NOT NULL DEFAULT 0,
  KEY IX_PortalPlugin_Assembly (AssemblyId)
);

-- Form definitions (WorkflowForm, WorkflowFactory): FormID is numeric text (next = MAX+1);
-- FORMCREATEEXP is the XML of FormCreateExp.
CREATE TABLE IF NOT EXISTS WorkflowFormDefinition (
  ObjectId varchar(36) NOT NULL PRIMARY KEY,
  FormID varchar(20) NOT NULL,
  FormName varchar(200),
  FormCode varchar(100),
  PackageName varchar(200),
  XPDLID varchar(100),
  FormType varchar(50),
  FormURI varchar(500),
  FormCover varchar(500),
  Sort int,
  IsXForm smallint,
  BDDataSource longtext,
  IsPublic smallint NOT NULL DEFAULT 0,
  AppAcl smallint,
  ModuleId varchar(36),
  PrimaryVersion varchar(20),
  MinorVersion varchar(20),
  Flag smallint,
  IsDirectCreate smallint,
  StartMode smallint,
  VersionState smallint,
  VersionId varchar(36),
  FormIcon varchar(200),
  AppFlag varchar(100),
  FORMCREATEEXP longtext,
  KEY IX_WorkflowFormDefinition_FormID (FormID)
);

-- Business scopes of forms (a menu tree per module and label) and the form-scope relation.
CREATE TABLE IF NOT EXISTS WorkFlowFormScope (
  ScopeId varchar(36) NOT NULL PRIMARY KEY,
  ScopeName varchar(200) NOT NULL,
  Sort int NOT NULL DEFAULT 0,
  Label varchar(100),
  ParentId varchar(36),
  ScopeIcon varchar(200)
);

CREATE TABLE IF NOT EXISTS WorkflowScopeRelation (
  FormObjectId varchar(36) NOT NULL,
  ScopeId varchar(36) NOT NULL,
  PRIMARY KEY (FormObjectId, ScopeId)
);

-- ---------------------------------------------------------------------------------------------
-- Workflow: process instances (WorkflowData.WorkflowProcessInstance; DOCUMENTURL only in SQL).
CREATE TABLE IF NOT EXISTS WORKFLOWPROCESSINSTANCE (
  PROCESSINSTANCEID varchar(36) NOT NULL PRIMARY KEY,
  PROCESSINSTANCENAME varchar(500),
  PARENTPROCESSINSTANCEID varchar(36),
  PARENTACTIVITYINSTANCEID varchar(36),
  PACKAGENAME varchar(200),
  PROCESSID varchar(100),
  PROCESSNAME varchar(200),
  FORMID varchar(36),
  PRIORITYLEVEL int,
  SECRETLEVEL int,
  CREATORID varchar(36),
  CREATORNAME varchar(100),
  CREATORORGANIZATIONID varchar(36),
  CREATORORGANIZATIONNAME varchar(200),
  STARTDATETIME datetime,
  FINISHDATETIME datetime,
  BUSINESSID varchar(36),
  DOCUMENTURL varchar(500),
  PROCESSSTATUS int NOT NULL DEFAULT 0,
  LASTRUNDATE datetime,
  PROCESSMODE varchar(50),
  KEY IX_WFPI_BUSINESSID (BUSINESSID),
  KEY IX_WFPI_PARENT (PARENTPROCESSINSTANCEID),
  KEY IX_WFPI_STATUS (PROCESSSTATUS)
);

-- Activity instances (WorkflowData.ProcessActivityInstance). READDATETIME, DIGITALSIGNATURE, DEADLINE,
-- ALERTINTERVAL (-1 = alerts off), OPINIONCONTENT/OPINIONTITLE (opinions when ExtendIsOn is false) and
-- SENDTYPE/SENDTYPEID (stamped by the manager when present) are used by the SQL only.
CREATE TABLE IF NOT EXISTS PROCESSACTIVITYINSTANCE (
  ACTIVITYINSTANCEID varchar(36) NOT NULL PRIMARY KEY,
  ACTIVITYSEQUENCEID varchar(36),
  PROCESSINSTANCEID varchar(36) NOT NULL,
  PARENTINSTANCEID varchar(36),
  ACTIVITYID varchar(100),
  ACTIVITYNAME varchar(200),
  PARTICIPANTNAME varchar(200),
  ACTIVITYSTATUS int NOT NULL DEFAULT 1,
  ACTIVITYSETID varchar(100),
  ACTIVITYSETINSTANCEID varchar(36),
  ACTIVITYLEVELCODE varchar(200),
  ACTIVITYTYPE varchar(50),
  PARTID varchar(36),
  PARTNAME varchar(100),
  PARTORGANIZATIONID varchar(36),
  PARTORGANIZATIONNAME varchar(200),
  DEPUTYID varchar(36),
  DEPUTYNAME varchar(100),
  RECEIVEDATETIME datetime,
  READDATETIME datetime,
  FINISHDATETIME datetime,
  BASEORGANIZATIONID varchar(36),
  DIGITALSIGNATURE text,
  DEADLINE datetime,
  ALERTDATETIME datetime,
  ALERTTIMES int,
  ALERTINTERVAL int,
  WORKTIME decimal(18,2),
  PREALERT decimal(18,2),
  EXTENDEDATTRIBUTE longtext,
  PROCESSMODE varchar(50),
  OPINIONCONTENT text,
  OPINIONTITLE varchar(500),
  SENDTYPE varchar(50),
  SENDTYPEID varchar(36),
  KEY IX_PAI_PROCESS (PROCESSINSTANCEID),
  KEY IX_PAI_PART (PARTID, ACTIVITYSTATUS),
  KEY IX_PAI_DEPUTY (DEPUTYID),
  KEY IX_PAI_SEQUENCE (ACTIVITYSEQUENCEID),
  KEY IX_PAI_PARENT (PARENTINSTANCEID)
);

-- Activity extension (opinions when ExtendIsOn, delivery link): PREACTIVITYINSTANCEID is the activity
-- a delivered task came from; DELIVERSTATUS 0 = delivered away, 1 = received by delivery (RollbackTask
-- does not re-create rows with 0 or 2).
CREATE TABLE IF NOT EXISTS ACTIVITYINSTANCEEXTEND (
  ACTIVITYINSTANCEID varchar(36) NOT NULL PRIMARY KEY,
  PROCESSINSTANCEID varchar(36) NOT NULL,
  PREACTIVITYINSTANCEID varchar(36),
  DIGITALSIGNSTRING text,
  OPINIONCONTENT text,
  APPROVERESULT varchar(100),
  DELIVERSTATUS smallint,
  KEY IX_AIE_PROCESS (PROCESSINSTANCEID),
  KEY IX_AIE_PRE (PREACTIVITYINSTANCEID)
);

-- Forwards to readers (WorkflowData.ActivityInstanceForward; READDATETIME set by SetForwardRead).
CREATE TABLE IF NOT EXISTS ACTIVITYINSTANCEFORWARD (
  FORWARDID varchar(36) NOT NULL PRIMARY KEY,
  FORMID varchar(36),
  PROCESSINSTANCEID varchar(36) NOT NULL,
  ACTIVITYINSTANCEID varchar(36),
  SENDUSERID varchar(36),
  SENDUSERNAME varchar(100),
  RECEIVEUSERID varchar(36),
  RECEIVEUSERNAME varchar(100),
  PROCESSINSTANCENAME varchar(500),
  RECEIVEDATETIME datetime,
  READDATETIME datetime,
  EXTENDID varchar(36),
  KEY IX_AIF_RECEIVE (RECEIVEUSERID),
  KEY IX_AIF_PROCESS (PROCESSINSTANCEID)
);

-- Supplementary opinions (read only: WorkflowTaskManager.GetExtenOpinion).
CREATE TABLE IF NOT EXISTS ActivityInstanceExtendOpinion (
  OpinionId varchar(36) NOT NULL PRIMARY KEY,
  ProcessInstanceId varchar(36) NOT NULL,
  ActivityInstanceId varchar(36),
  UserId varchar(36),
  UserName varchar(100),
  OpinionContent text,
  FillDate datetime,
  KEY IX_AIEO_PROCESS (ProcessInstanceId)
);

-- Work consigns (delegation): UserId hands the forms FormId to ConsignUserId between StartDate and EndDate.
CREATE TABLE IF NOT EXISTS ACTIVITYWORKCONSIGN (
  FLAGID varchar(36) NOT NULL PRIMARY KEY,
  FORMID varchar(36),
  FORMNAME varchar(200),
  USERID varchar(36) NOT NULL,
  USERNAME varchar(100),
  CONSIGNUSERID varchar(36) NOT NULL,
  CONSIGNUSERNAME varchar(100),
  STARTDATE datetime,
  ENDDATE datetime,
  CREATEDATE datetime,
  ACCESSLEVEL smallint,
  KEY IX_AWC_USER (USERID),
  KEY IX_AWC_CONSIGNUSER (CONSIGNUSERID)
);

-- Processes a user follows (WorkflowAttentionManager, the Attention column of the to-do list).
CREATE TABLE IF NOT EXISTS WorkflowAttentionMapping (
  ProcessInstanceId varchar(36) NOT NULL,
  UserId varchar(36) NOT NULL,
  CreateDate datetime,
  PRIMARY KEY (ProcessInstanceId, UserId)
);

-- Objects a user tracks (ObjectTrackManager; TRACKTYPE 0 = RecycleProcess, shown in done/recycle lists).
CREATE TABLE IF NOT EXISTS PORTALOBJECTTRACK (
  USERID varchar(36) NOT NULL,
  OBJECTID varchar(36) NOT NULL,
  TRACKTYPE int NOT NULL DEFAULT 0,
  PRIMARY KEY (USERID, OBJECTID, TRACKTYPE)
);

-- Deadline and alert settings per process, form and activity (WorkflowFactory.SetAlertCfg; Flag is an
-- ActivityYjSet value, 1 = work-time alert).
CREATE TABLE IF NOT EXISTS ActivityExCfg (
  ProcessId varchar(100) NOT NULL,
  ActivityId varchar(100) NOT NULL,
  FormId varchar(36) NOT NULL,
  WorkTime decimal(18,2),
  PreAlert decimal(18,2),
  Flag int NOT NULL DEFAULT 1,
  PRIMARY KEY (ProcessId, FormId, ActivityId)
);

-- Process log and to-do users, kept by P_WF_FORCEPROCESSFINISH (see its caller's comment).
CREATE TABLE IF NOT EXISTS WORKFLOWPROCESSLOG (
  LOGID varchar(36) NOT NULL PRIMARY KEY,
  PROCESSINSTANCEID varchar(36) NOT NULL,
  ACTIVITYINSTANCEID varchar(36),
  ACTIVITYID varchar(100),
  ACTIVITYNAME varchar(200),
  ACTION varchar(50) NOT NULL,
  REMARK varchar(1000),
  CREATEDATE datetime NOT NULL,
  KEY IX_WFPL_PROCESS (PROCESSINSTANCEID)
);

CREATE TABLE IF NOT EXISTS USERWORKINGON (
  USERID varchar(36) NOT NULL,
  PROCESSINSTANCEID varchar(36) NOT NULL,
  ACTIVITYINSTANCEID varchar(36) NOT NULL,
  PRIMARY KEY (USERID, ACTIVITYINSTANCEID),
  KEY IX_UWO_PROCESS (PROCESSINSTANCEID)
);

-- ---------------------------------------------------------------------------------------------
DELIMITER //

-- Force-finish a process (WorkflowProcessManager.ForceProcessFinish, called with the values
-- prcInstId, id and name of the process's end activity): every open activity instance is completed and
-- logged, the end activity gets a completed instance, the to-do users are removed and the process is
-- marked completed.
DROP PROCEDURE IF EXISTS P_WF_FORCEPROCESSFINISH //
CREATE PROCEDURE P_WF_FORCEPROCESSFINISH(
  IN p_prcInstId varchar(36),
  IN p_actId varchar(100),
  IN p_actName varchar(200))
BEGIN
  DECLARE v_now datetime DEFAULT NOW();

  INSERT INTO WORKFLOWPROCESSLOG (LOGID, PROCESSINSTANCEID, ACTIVITYINSTANCEID, ACTIVITYID, ACTIVITYNAME, ACTION, REMARK, CREATEDATE)
  SELECT UPPER(UUID()), PROCESSINSTANCEID, ACTIVITYINSTANCEID, ACTIVITYID, ACTIVITYNAME, 'ForceFinish',
         CONCAT('强制结束：', IFNULL(PARTNAME, '')), v_now
    FROM PROCESSACTIVITYINSTANCE
   WHERE PROCESSINSTANCEID = p_prcInstId AND ACTIVITYSTATUS IN (1, 2);

  UPDATE PROCESSACTIVITYINSTANCE
     SET ACTIVITYSTATUS = 7, FINISHDATETIME = v_now
   WHERE PROCESSINSTANCEID = p_prcInstId AND ACTIVITYSTATUS IN (1, 2);

  INSERT INTO PROCESSACTIVITYINSTANCE (ACTIVITYINSTANCEID, ACTIVITYSEQUENCEID, PROCESSINSTANCEID, ACTIVITYID, ACTIVITYNAME,
         ACTIVITYSTATUS, ACTIVITYTYPE, RECEIVEDATETIME, FINISHDATETIME)
  VALUES (UPPER(UUID()), UPPER(UUID()), p_prcInstId, p_actId, p_actName, 7, 'End', v_now, v_now);

  INSERT INTO WORKFLOWPROCESSLOG (LOGID, PROCESSINSTANCEID, ACTIVITYINSTANCEID, ACTIVITYID, ACTIVITYNAME, ACTION, REMARK, CREATEDATE)
  VALUES (UPPER(UUID()), p_prcInstId, NULL, p_actId, p_actName, 'ForceFinish', '流程强制结束', v_now);

  DELETE FROM USERWORKINGON WHERE PROCESSINSTANCEID = p_prcInstId;

  UPDATE WORKFLOWPROCESSINSTANCE
     SET PROCESSSTATUS = 7, FINISHDATETIME = v_now, LASTRUNDATE = v_now
   WHERE PROCESSINSTANCEID = p_prcInstId;
END //

-- Deliver (hand on) a to-do to another participant (WorkflowTaskManager.DeliverTask): the open
-- instance p_actInstId becomes Delivered (16) and a new to-do with the same sequence, parent and
-- activity is created for the target; the extension links the new instance to the old one
-- (PREACTIVITYINSTANCEID, read back by DeliverTask) and keeps the remark as the deliverer's opinion.
-- p_returnValue: 0 done, 1 the task is no longer open ("当前工作已经完成").
DROP PROCEDURE IF EXISTS P_WF_ACTIVITYDELIVER //
CREATE PROCEDURE P_WF_ACTIVITYDELIVER(
  IN p_prcInstId varchar(36),
  IN p_actInstId varchar(36),
  IN p_toPartId varchar(36),
  IN p_toPartName varchar(100),
  IN p_toPartOrgId varchar(36),
  IN p_toPartOrgName varchar(200),
  IN p_remark varchar(4000),
  OUT p_returnValue smallint)
BEGIN
  DECLARE v_now datetime DEFAULT NOW();
  DECLARE v_newId varchar(36) DEFAULT UPPER(UUID());
  DECLARE v_open int DEFAULT 0;

  SELECT COUNT(*) INTO v_open
    FROM PROCESSACTIVITYINSTANCE A JOIN WORKFLOWPROCESSINSTANCE W ON W.PROCESSINSTANCEID = A.PROCESSINSTANCEID
   WHERE A.ACTIVITYINSTANCEID = p_actInstId AND A.PROCESSINSTANCEID = p_prcInstId
     AND A.ACTIVITYSTATUS IN (1, 2) AND W.PROCESSSTATUS IN (0, 1, 2);

  IF v_open = 0 THEN
    SET p_returnValue = 1;
  ELSE
    INSERT INTO PROCESSACTIVITYINSTANCE (ACTIVITYINSTANCEID, ACTIVITYSEQUENCEID, PROCESSINSTANCEID, PARENTINSTANCEID,
           ACTIVITYID, ACTIVITYNAME, PARTICIPANTNAME, ACTIVITYSTATUS, ACTIVITYSETID, ACTIVITYSETINSTANCEID, ACTIVITYLEVELCODE,
           ACTIVITYTYPE, PARTID, PARTNAME, PARTORGANIZATIONID, PARTORGANIZATIONNAME, RECEIVEDATETIME, BASEORGANIZATIONID,
           DEADLINE, WORKTIME, PREALERT, EXTENDEDATTRIBUTE, PROCESSMODE)
    SELECT v_newId, ACTIVITYSEQUENCEID, PROCESSINSTANCEID, PARENTINSTANCEID,
           ACTIVITYID, ACTIVITYNAME, PARTICIPANTNAME, 1, ACTIVITYSETID, ACTIVITYSETINSTANCEID, ACTIVITYLEVELCODE,
           ACTIVITYTYPE, p_toPartId, p_toPartName, p_toPartOrgId, p_toPartOrgName, v_now, BASEORGANIZATIONID,
           DEADLINE, WORKTIME, PREALERT, EXTENDEDATTRIBUTE, PROCESSMODE
      FROM PROCESSACTIVITYINSTANCE WHERE ACTIVITYINSTANCEID = p_actInstId;

    UPDATE PROCESSACTIVITYINSTANCE SET ACTIVITYSTATUS = 16, FINISHDATETIME = v_now
     WHERE ACTIVITYINSTANCEID = p_actInstId;

    INSERT INTO ACTIVITYINSTANCEEXTEND (ACTIVITYINSTANCEID, PROCESSINSTANCEID, PREACTIVITYINSTANCEID, DELIVERSTATUS)
    VALUES (v_newId, p_prcInstId, p_actInstId, 1);

    INSERT INTO ACTIVITYINSTANCEEXTEND (ACTIVITYINSTANCEID, PROCESSINSTANCEID, OPINIONCONTENT, DELIVERSTATUS)
    VALUES (p_actInstId, p_prcInstId, p_remark, 0)
    ON DUPLICATE KEY UPDATE DELIVERSTATUS = 0, OPINIONCONTENT = IFNULL(p_remark, OPINIONCONTENT);

    UPDATE WORKFLOWPROCESSINSTANCE SET LASTRUNDATE = v_now WHERE PROCESSINSTANCEID = p_prcInstId;

    SET p_returnValue = 0;
  END IF;
END //

DELIMITER ;

-- ==== 015 business data model ====
-- Business data model (part 015 Belbeto.Portal.BDM): data connections, data dictionary, dictionary
-- features and relations, custom data sets. MariaDB 10.11, lower_case_table_names=1; ids are
-- varchar(36) upper-case GUID text. Re-runnable. BD_DICTACTION is in the portal section, PortalTrigger and
-- WorkflowFormDefinition (BDDATASOURCE) in the workflow section.
SET NAMES utf8mb4;

-- External data connections (BDDataCon, read with SELECT * by Dapper, names matched upper-cased).
-- ConnectionString holds {0} where the password goes; Password is DES-encrypted (base64) with
-- AppConfig.RandomDesKey. SqlType is the Belbeto.SqlDialect.SqlType value: 0 SQL Server, 1 Oracle,
-- 2 MySql/MariaDB.
CREATE TABLE IF NOT EXISTS BD_DataCon (
  ID varchar(36) NOT NULL PRIMARY KEY,
  NAME varchar(100) NOT NULL,
  ConnectionString varchar(1000) NOT NULL,
  Password varchar(500) NULL,
  SqlType int NOT NULL DEFAULT 0,
  CreateDate datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY IX_BD_DataCon_NAME (NAME)
);

-- Data dictionary (BDDict): Expression is the XML of the BDDict; DictCode upper-case; DictType
-- 0 Table, 1 View, 2 XTable; DataConName empty for the portal database. The user ids are written
-- as GUID parameters.
CREATE TABLE IF NOT EXISTS BD_Dict (
  DictId varchar(36) NOT NULL PRIMARY KEY,
  DataConName varchar(100) NULL,
  DictCode varchar(128) NOT NULL,
  DictName varchar(200) NULL,
  ModuleId varchar(36) NULL,
  Expression longtext NULL,
  DictType smallint NOT NULL DEFAULT 0,
  CreateUserId varchar(36) NULL,
  CreateUserName varchar(100) NULL,
  CreateDate datetime NULL,
  LastModifyUserID varchar(36) NULL,
  LastModifyUserName varchar(100) NULL,
  LastModifyDate datetime NULL,
  KEY IX_BD_Dict_DictCode (DictCode)
);

-- Features attached to a dictionary (deleted with it by BDDict.DeleteDict).
CREATE TABLE IF NOT EXISTS BD_DictFeature (
  FeatureId varchar(36) NOT NULL PRIMARY KEY,
  DictId varchar(36) NOT NULL,
  KEY IX_BD_DictFeature_DictId (DictId)
);

-- Relations attached to a dictionary object (deleted with it by BDDict.DeleteDict).
CREATE TABLE IF NOT EXISTS BD_Relation (
  RelationId varchar(36) NOT NULL PRIMARY KEY,
  ObjectId varchar(36) NOT NULL,
  KEY IX_BD_Relation_ObjectId (ObjectId)
);

-- Custom data sets for lists and charts (BDDataSet): BDDataSet is the XML of the BDDataSet.
CREATE TABLE IF NOT EXISTS BD_List (
  ListId varchar(36) NOT NULL PRIMARY KEY,
  BDDataSet longtext NULL
);

-- ==== 005 Gantt plans ====
-- Gantt plan data (part 005, Belbeto.GanttLib) for MariaDB 10.11, lower_case_table_names=1.
-- Tables and the P_Gantt_* procedures that web/Config/GanttMapping.xml names. DBAccess calls every
-- procedure by position (EntLib stand-in: parameters discovered, values given in order), so each
-- procedure's parameters are in the order of its USP's <Fields> in the mapping; result columns are the
-- Field Names the DataConverter reads. Ids are upper-case GUID text (SqlDialectFactory.ConvertGuidToId),
-- hence varchar(36); the MySql branch of DBAccess passes every Guid in that form.
-- Re-runnable: CREATE TABLE IF NOT EXISTS, DROP PROCEDURE IF EXISTS. The access and resource-item
-- procedures read ORGANIZATIONUSERS and the role tables of the organisation part above.

-- Plans (ContractProject: ID, Code, Name, ParentID)
CREATE TABLE IF NOT EXISTS GanttProject (
  PROJECTID varchar(36) NOT NULL PRIMARY KEY,
  PROJECTCODE varchar(100) NULL,
  PROJECTNAME varchar(200) NOT NULL,
  PARENTID varchar(36) NULL,
  CREATEDATE datetime NULL,
  LASTMODIFYDATE datetime NULL
);

-- Tasks and WBS summary items (ContractTask). ISWBS 1 = summary item, loaded by the WBS config;
-- PARENTID NULL = top level (the client sends Guid.Empty for it).
CREATE TABLE IF NOT EXISTS GanttTask (
  TASKID varchar(36) NOT NULL PRIMARY KEY,
  PROJECTID varchar(36) NOT NULL,
  PARENTID varchar(36) NULL,
  TASKCODE int NOT NULL DEFAULT 0,
  WBSCODE varchar(100) NULL,
  TASKNAME varchar(200) NOT NULL,
  DESCRIPTION varchar(2000) NULL,
  STARTTIME datetime NULL,
  ENDTIME datetime NULL,
  EFFORT double NOT NULL DEFAULT 0,
  PERCENTCOMPLETE double NOT NULL DEFAULT 0,
  SORTORDER int NOT NULL DEFAULT 0,
  TASKLEVEL int NOT NULL DEFAULT 0,
  ISMILESTONE tinyint(1) NOT NULL DEFAULT 0,
  ISWBS tinyint(1) NOT NULL DEFAULT 0,
  KEY IX_GanttTask_PROJECTID (PROJECTID),
  KEY IX_GanttTask_PARENTID (PARENTID)
);

-- Dependencies (ContractDependency): STARTTASKID is the predecessor of TASKID. RELATIONTYPE holds the
-- ContractDependencyType name (FinishToStart, StartToStart, FinishToFinish, StartToFinish, None).
CREATE TABLE IF NOT EXISTS GanttTaskRelation (
  TASKID varchar(36) NOT NULL,
  STARTTASKID varchar(36) NOT NULL,
  PROJECTID varchar(36) NOT NULL,
  RELATIONTYPE varchar(20) NOT NULL DEFAULT 'FinishToStart',
  DELAYDAYS double NOT NULL DEFAULT 0,
  PRIMARY KEY (TASKID, STARTTASKID),
  KEY IX_GanttTaskRelation_PROJECTID (PROJECTID)
);

-- Resources assigned to tasks (ContractResource). RESOURCEID is the user id when the resource was picked
-- from the organisation (P_Gantt_GetResourceItems); name, code, unit and role are kept as assigned.
CREATE TABLE IF NOT EXISTS GanttTaskResource (
  TASKID varchar(36) NOT NULL,
  RESOURCEID varchar(36) NOT NULL,
  RESOURCENAME varchar(200) NULL,
  RESOURCECODE varchar(100) NULL,
  UNITNAME varchar(200) NULL,
  ROLENAME varchar(200) NULL,
  PRIMARY KEY (TASKID, RESOURCEID)
);

-- Custom field values (CustomFieldValue): FIELDID is a CustomField FieldId of the mapping.
CREATE TABLE IF NOT EXISTS GanttCustomFieldValue (
  TASKID varchar(36) NOT NULL,
  FIELDID varchar(100) NOT NULL,
  FIELDVALUE varchar(4000) NULL,
  PRIMARY KEY (TASKID, FIELDID)
);

-- Who may do what on a plan, per project configuration name (ProjectConfig Name): ACCESSLEVEL is an
-- AccessLevel name (Read, Update, Create, Delete).
CREATE TABLE IF NOT EXISTS GanttProjectAccess (
  PROJECTID varchar(36) NOT NULL,
  USERID varchar(36) NOT NULL,
  CONFIGNAME varchar(100) NOT NULL,
  ACCESSLEVEL varchar(20) NOT NULL DEFAULT 'Read',
  PRIMARY KEY (PROJECTID, USERID, CONFIGNAME)
);

-- Field-level access: FIELDTYPE 'Standard' (FIELDNAME = a ContractTask property name) or 'Custom'
-- (FIELDNAME = a CustomField FieldId); ACCESSLEVEL is a FieldAccessLevel name (None, Read, Update).
-- USERID NULL = the default for every user of the plan.
CREATE TABLE IF NOT EXISTS GanttFieldAccess (
  FIELDACCESSID varchar(36) NOT NULL PRIMARY KEY,
  PROJECTID varchar(36) NOT NULL,
  USERID varchar(36) NULL,
  CONFIGNAME varchar(100) NOT NULL,
  FIELDTYPE varchar(20) NOT NULL,
  FIELDNAME varchar(100) NOT NULL,
  ACCESSLEVEL varchar(20) NOT NULL DEFAULT 'Read',
  KEY IX_GanttFieldAccess_PROJECTID (PROJECTID)
);

DELIMITER //

-- ---- Project (ProjectConfig USPS) ----

-- Read: one row, the columns of the project Fields.
DROP PROCEDURE IF EXISTS P_Gantt_GetProject //
CREATE PROCEDURE P_Gantt_GetProject(IN p_projectId varchar(36))
BEGIN
  SELECT PROJECTID, PROJECTCODE, PROJECTNAME, PARENTID
  FROM GanttProject
  WHERE PROJECTID = p_projectId;
END //

-- Update (Fields ID, Code, Name, ParentID)
DROP PROCEDURE IF EXISTS P_Gantt_UpdateProject //
CREATE PROCEDURE P_Gantt_UpdateProject(IN p_projectId varchar(36), IN p_projectCode varchar(100),
  IN p_projectName varchar(200), IN p_parentId varchar(36))
BEGIN
  UPDATE GanttProject
  SET PROJECTCODE = p_projectCode, PROJECTNAME = p_projectName,
      PARENTID = NULLIF(NULLIF(p_parentId, ''), '00000000-0000-0000-0000-000000000000'),
      LASTMODIFYDATE = NOW()
  WHERE PROJECTID = p_projectId;
END //

-- ---- Access (AccessLevelConfig, CustomFieldAccessConfigs, StandardFieldAccessConfigs) ----
-- DBAccess passes (userId, projectId, project configuration name). The user id is the signed-in login
-- (Forms ticket name) or a USERID: both are matched against ORGANIZATIONUSERS.

-- The user's access level on the plan, one cell: the GanttProjectAccess row, else Delete for an
-- administrator, else Read.
DROP PROCEDURE IF EXISTS P_Gantt_GetProjectAccess //
CREATE PROCEDURE P_Gantt_GetProjectAccess(IN p_userId varchar(100), IN p_projectId varchar(36),
  IN p_configName varchar(100))
BEGIN
  SELECT COALESCE(
    (SELECT A.ACCESSLEVEL FROM GanttProjectAccess A
       JOIN ORGANIZATIONUSERS U ON U.USERID = A.USERID
     WHERE A.PROJECTID = p_projectId AND A.CONFIGNAME = p_configName
       AND (U.USERID = p_userId OR U.LOGINID = p_userId)
     LIMIT 1),
    (SELECT 'Delete' FROM ORGANIZATIONUSERS U
     WHERE (U.USERID = p_userId OR U.LOGINID = p_userId) AND U.ISADMIN = 1
     LIMIT 1),
    'Read') AS ACCESSLEVEL;
END //

-- Field access rows of one kind: the user's own rows, and the default rows (USERID NULL) for fields
-- the user has no row of.
DROP PROCEDURE IF EXISTS P_Gantt_GetFieldAccess //
CREATE PROCEDURE P_Gantt_GetFieldAccess(IN p_fieldType varchar(20), IN p_userId varchar(100),
  IN p_projectId varchar(36), IN p_configName varchar(100))
BEGIN
  SELECT F.FIELDNAME, F.PROJECTID, F.ACCESSLEVEL
  FROM GanttFieldAccess F
  LEFT JOIN ORGANIZATIONUSERS U ON U.USERID = F.USERID
  WHERE F.PROJECTID = p_projectId AND F.CONFIGNAME = p_configName AND F.FIELDTYPE = p_fieldType
    AND ((F.USERID IS NOT NULL AND (U.USERID = p_userId OR U.LOGINID = p_userId))
      OR (F.USERID IS NULL AND NOT EXISTS (
            SELECT 1 FROM GanttFieldAccess O JOIN ORGANIZATIONUSERS OU ON OU.USERID = O.USERID
            WHERE O.PROJECTID = F.PROJECTID AND O.CONFIGNAME = F.CONFIGNAME AND O.FIELDTYPE = F.FIELDTYPE
              AND O.FIELDNAME = F.FIELDNAME AND (OU.USERID = p_userId OR OU.LOGINID = p_userId))))
  ORDER BY F.FIELDNAME;
END //

-- Custom field access (Fields FieldId, ProjectId, AccessLevel)
DROP PROCEDURE IF EXISTS P_Gantt_GetCustomFieldAccess //
CREATE PROCEDURE P_Gantt_GetCustomFieldAccess(IN p_userId varchar(100), IN p_projectId varchar(36),
  IN p_configName varchar(100))
BEGIN
  CALL P_Gantt_GetFieldAccess('Custom', p_userId, p_projectId, p_configName);
END //

-- Standard field access (Fields PropertyName, ProjectId, AccessLevel)
DROP PROCEDURE IF EXISTS P_Gantt_GetStandardFieldAccess //
CREATE PROCEDURE P_Gantt_GetStandardFieldAccess(IN p_userId varchar(100), IN p_projectId varchar(36),
  IN p_configName varchar(100))
BEGIN
  CALL P_Gantt_GetFieldAccess('Standard', p_userId, p_projectId, p_configName);
END //

-- ---- Tasks (TaskConfigs) and WBS items (WBSConfigs) ----

-- Ordinary tasks of the plan. HASCHILD: another task names it as parent.
DROP PROCEDURE IF EXISTS P_Gantt_GetTasks //
CREATE PROCEDURE P_Gantt_GetTasks(IN p_projectId varchar(36))
BEGIN
  SELECT T.TASKID, T.PROJECTID, T.PARENTID, T.TASKCODE, T.WBSCODE, T.TASKNAME, T.DESCRIPTION,
         T.STARTTIME, T.ENDTIME, T.EFFORT, T.PERCENTCOMPLETE, T.SORTORDER, T.TASKLEVEL,
         IF(EXISTS (SELECT 1 FROM GanttTask C WHERE C.PARENTID = T.TASKID), 1, 0) AS HASCHILD,
         T.ISMILESTONE, T.ISWBS
  FROM GanttTask T
  WHERE T.PROJECTID = p_projectId AND T.ISWBS = 0
  ORDER BY T.SORTORDER, T.TASKCODE;
END //

-- WBS summary items of the plan (the converter marks them IsWBS and HasChild).
DROP PROCEDURE IF EXISTS P_Gantt_GetWBS //
CREATE PROCEDURE P_Gantt_GetWBS(IN p_projectId varchar(36))
BEGIN
  SELECT T.TASKID, T.PROJECTID, T.PARENTID, T.TASKCODE, T.WBSCODE, T.TASKNAME, T.DESCRIPTION,
         T.STARTTIME, T.ENDTIME, T.EFFORT, T.PERCENTCOMPLETE, T.SORTORDER, T.TASKLEVEL,
         T.ISMILESTONE, T.ISWBS
  FROM GanttTask T
  WHERE T.PROJECTID = p_projectId AND T.ISWBS = 1
  ORDER BY T.SORTORDER, T.TASKCODE;
END //

-- Create (Fields ID, ProjectID, ParentID, TaskCode, WBSCode, Name, Description, StartTime, EndTime,
-- Effort, Percent, SortOrder, Level, IsMilestone, IsWBS); used by the task and the WBS config.
DROP PROCEDURE IF EXISTS P_Gantt_CreateTask //
CREATE PROCEDURE P_Gantt_CreateTask(IN p_taskId varchar(36), IN p_projectId varchar(36),
  IN p_parentId varchar(36), IN p_taskCode int, IN p_wbsCode varchar(100), IN p_taskName varchar(200),
  IN p_description varchar(2000), IN p_startTime datetime, IN p_endTime datetime, IN p_effort double,
  IN p_percent double, IN p_sortOrder int, IN p_level int, IN p_isMilestone tinyint, IN p_isWBS tinyint)
BEGIN
  INSERT INTO GanttTask (TASKID, PROJECTID, PARENTID, TASKCODE, WBSCODE, TASKNAME, DESCRIPTION,
    STARTTIME, ENDTIME, EFFORT, PERCENTCOMPLETE, SORTORDER, TASKLEVEL, ISMILESTONE, ISWBS)
  VALUES (p_taskId, p_projectId, NULLIF(NULLIF(p_parentId, ''), '00000000-0000-0000-0000-000000000000'),
    IFNULL(p_taskCode, 0), p_wbsCode, p_taskName, p_description, p_startTime, p_endTime,
    IFNULL(p_effort, 0), IFNULL(p_percent, 0), IFNULL(p_sortOrder, 0), IFNULL(p_level, 0),
    IFNULL(p_isMilestone, 0), IFNULL(p_isWBS, 0));
  UPDATE GanttProject SET LASTMODIFYDATE = NOW() WHERE PROJECTID = p_projectId;
END //

-- Update (same Fields as Create). Only a task of the given plan is changed.
DROP PROCEDURE IF EXISTS P_Gantt_UpdateTask //
CREATE PROCEDURE P_Gantt_UpdateTask(IN p_taskId varchar(36), IN p_projectId varchar(36),
  IN p_parentId varchar(36), IN p_taskCode int, IN p_wbsCode varchar(100), IN p_taskName varchar(200),
  IN p_description varchar(2000), IN p_startTime datetime, IN p_endTime datetime, IN p_effort double,
  IN p_percent double, IN p_sortOrder int, IN p_level int, IN p_isMilestone tinyint, IN p_isWBS tinyint)
BEGIN
  UPDATE GanttTask
  SET PARENTID = NULLIF(NULLIF(p_parentId, ''), '00000000-0000-0000-0000-000000000000'),
      TASKCODE = IFNULL(p_taskCode, 0), WBSCODE = p_wbsCode, TASKNAME = p_taskName,
      DESCRIPTION = p_description, STARTTIME = p_startTime, ENDTIME = p_endTime,
      EFFORT = IFNULL(p_effort, 0), PERCENTCOMPLETE = IFNULL(p_percent, 0),
      SORTORDER = IFNULL(p_sortOrder, 0), TASKLEVEL = IFNULL(p_level, 0),
      ISMILESTONE = IFNULL(p_isMilestone, 0), ISWBS = IFNULL(p_isWBS, 0)
  WHERE TASKID = p_taskId AND PROJECTID = p_projectId;
  UPDATE GanttProject SET LASTMODIFYDATE = NOW() WHERE PROJECTID = p_projectId;
END //

-- Delete (Fields ID, ProjectID): the task with its dependencies (either side), resources and custom
-- values. Child tasks are sent by the client as deleted items of their own.
DROP PROCEDURE IF EXISTS P_Gantt_DeleteTask //
CREATE PROCEDURE P_Gantt_DeleteTask(IN p_taskId varchar(36), IN p_projectId varchar(36))
BEGIN
  IF EXISTS (SELECT 1 FROM GanttTask WHERE TASKID = p_taskId AND PROJECTID = p_projectId) THEN
    DELETE FROM GanttTaskRelation WHERE TASKID = p_taskId OR STARTTASKID = p_taskId;
    DELETE FROM GanttTaskResource WHERE TASKID = p_taskId;
    DELETE FROM GanttCustomFieldValue WHERE TASKID = p_taskId;
    DELETE FROM GanttTask WHERE TASKID = p_taskId;
    UPDATE GanttProject SET LASTMODIFYDATE = NOW() WHERE PROJECTID = p_projectId;
  END IF;
END //

-- ---- Dependencies (TaskRelationConfigs) ----

DROP PROCEDURE IF EXISTS P_Gantt_GetTaskRelations //
CREATE PROCEDURE P_Gantt_GetTaskRelations(IN p_projectId varchar(36))
BEGIN
  SELECT TASKID, PROJECTID, STARTTASKID, RELATIONTYPE, DELAYDAYS
  FROM GanttTaskRelation
  WHERE PROJECTID = p_projectId
  ORDER BY TASKID, STARTTASKID;
END //

-- Create and Update (Fields TaskId, ProjectId, StartTaskId, Type, DelayDays): one dependency per pair of
-- tasks, so a second create of the same pair changes it.
DROP PROCEDURE IF EXISTS P_Gantt_SaveTaskRelation //
CREATE PROCEDURE P_Gantt_SaveTaskRelation(IN p_taskId varchar(36), IN p_projectId varchar(36),
  IN p_startTaskId varchar(36), IN p_relationType varchar(20), IN p_delayDays double)
BEGIN
  INSERT INTO GanttTaskRelation (TASKID, STARTTASKID, PROJECTID, RELATIONTYPE, DELAYDAYS)
  VALUES (p_taskId, p_startTaskId, p_projectId, IFNULL(p_relationType, 'FinishToStart'), IFNULL(p_delayDays, 0))
  ON DUPLICATE KEY UPDATE PROJECTID = VALUES(PROJECTID), RELATIONTYPE = VALUES(RELATIONTYPE),
    DELAYDAYS = VALUES(DELAYDAYS);
END //

-- Delete (Fields TaskId, ProjectId, StartTaskId)
DROP PROCEDURE IF EXISTS P_Gantt_DeleteTaskRelation //
CREATE PROCEDURE P_Gantt_DeleteTaskRelation(IN p_taskId varchar(36), IN p_projectId varchar(36),
  IN p_startTaskId varchar(36))
BEGIN
  DELETE FROM GanttTaskRelation
  WHERE TASKID = p_taskId AND STARTTASKID = p_startTaskId AND PROJECTID = p_projectId;
END //

-- ---- Resources (ResourceConfigs, ResourceItemsConfig) ----

-- Resources of every task of the plan (Fields ID, Name, Code, Unit, TaskId, Role).
DROP PROCEDURE IF EXISTS P_Gantt_GetTaskResources //
CREATE PROCEDURE P_Gantt_GetTaskResources(IN p_projectId varchar(36))
BEGIN
  SELECT R.RESOURCEID, R.RESOURCENAME, R.RESOURCECODE, R.UNITNAME, R.TASKID, R.ROLENAME
  FROM GanttTaskResource R
  JOIN GanttTask T ON T.TASKID = R.TASKID
  WHERE T.PROJECTID = p_projectId
  ORDER BY T.SORTORDER, R.RESOURCENAME;
END //

-- Create (Fields TaskId, ID, Name, Code, Unit, Role)
DROP PROCEDURE IF EXISTS P_Gantt_CreateTaskResource //
CREATE PROCEDURE P_Gantt_CreateTaskResource(IN p_taskId varchar(36), IN p_resourceId varchar(36),
  IN p_resourceName varchar(200), IN p_resourceCode varchar(100), IN p_unitName varchar(200),
  IN p_roleName varchar(200))
BEGIN
  INSERT INTO GanttTaskResource (TASKID, RESOURCEID, RESOURCENAME, RESOURCECODE, UNITNAME, ROLENAME)
  VALUES (p_taskId, p_resourceId, p_resourceName, p_resourceCode, p_unitName, p_roleName)
  ON DUPLICATE KEY UPDATE RESOURCENAME = VALUES(RESOURCENAME), RESOURCECODE = VALUES(RESOURCECODE),
    UNITNAME = VALUES(UNITNAME), ROLENAME = VALUES(ROLENAME);
END //

-- Delete (Fields TaskId, ID)
DROP PROCEDURE IF EXISTS P_Gantt_DeleteTaskResource //
CREATE PROCEDURE P_Gantt_DeleteTaskResource(IN p_taskId varchar(36), IN p_resourceId varchar(36))
BEGIN
  DELETE FROM GanttTaskResource WHERE TASKID = p_taskId AND RESOURCEID = p_resourceId;
END //

-- The people that can still be assigned to a task (DBAccess.GetResourceItems, Fields ID, Name, Code,
-- Role): the active users not yet on the task, with their unit and role names.
DROP PROCEDURE IF EXISTS P_Gantt_GetResourceItems //
CREATE PROCEDURE P_Gantt_GetResourceItems(IN p_taskId varchar(36))
BEGIN
  SELECT U.USERID, U.USERNAME, U.USERCODE,
         (SELECT GROUP_CONCAT(IFNULL(R.ROLEMEMO, R.ROLENAME) ORDER BY R.ROLENAME SEPARATOR ',')
          FROM ORGANIZATIONUSERSINROLES UR JOIN ORGANIZATIONROLES R ON R.ROLEID = UR.ROLEID
          WHERE UR.USERID = U.USERID) AS ROLENAME
  FROM ORGANIZATIONUSERS U
  WHERE U.FLAG = 1
    AND NOT EXISTS (SELECT 1 FROM GanttTaskResource G WHERE G.TASKID = p_taskId AND G.RESOURCEID = U.USERID)
  ORDER BY U.SORT, U.USERNAME;
END //

-- ---- Custom field values (CustomFieldValueConfigs) ----

-- Values of the plan's tasks (Fields TaskId, FieldId, FieldValue). Each row carries its FieldId, so one
-- Read USP serves every plain (non-resource) custom field.
DROP PROCEDURE IF EXISTS P_Gantt_GetCustomFieldValues //
CREATE PROCEDURE P_Gantt_GetCustomFieldValues(IN p_projectId varchar(36))
BEGIN
  SELECT V.TASKID, V.FIELDID, V.FIELDVALUE
  FROM GanttCustomFieldValue V
  JOIN GanttTask T ON T.TASKID = V.TASKID
  WHERE T.PROJECTID = p_projectId
  ORDER BY T.SORTORDER, V.FIELDID;
END //

-- Update (Fields TaskId, FieldId, FieldValue): writes or replaces the value; an empty value removes it.
DROP PROCEDURE IF EXISTS P_Gantt_SaveCustomFieldValue //
CREATE PROCEDURE P_Gantt_SaveCustomFieldValue(IN p_taskId varchar(36), IN p_fieldId varchar(100),
  IN p_fieldValue varchar(4000))
BEGIN
  IF p_fieldValue IS NULL OR p_fieldValue = '' THEN
    DELETE FROM GanttCustomFieldValue WHERE TASKID = p_taskId AND FIELDID = p_fieldId;
  ELSE
    INSERT INTO GanttCustomFieldValue (TASKID, FIELDID, FIELDVALUE)
    VALUES (p_taskId, p_fieldId, p_fieldValue)
    ON DUPLICATE KEY UPDATE FIELDVALUE = VALUES(FIELDVALUE);
  END IF;
END //

DELIMITER ;

-- ==== 006 file storage ====
-- 006 file storage (Belbeto.FileStorage: DiskStorageProvider, FileStorageFactory, FileStorageMgr,
-- VersionPolicy) for MariaDB (lower_case_table_names=1). The content lives on disk under
-- AppConfig.BaseFileStorage/<FILEPATH>/<FILEID>; these tables hold the profiles, versions, relations and
-- the download log. Ids are upper-case GUID text (SqlDialectFactory.ConvertGuidToId), hence varchar(36).
-- Re-runnable: CREATE TABLE IF NOT EXISTS, DROP PROCEDURE IF EXISTS.

-- One row per stored file or version (DiskStorageProvider.CreateFile/GetProfile/UpdateFile/DeleteFile).
-- FILEPATH is the folder below the storage root (FileEntity.FolderId, e.g. 'Form\202501').
-- FLAG: 1 = a counted version (default), 0 = a copy being edited after a checkout (GetCurrentEditId);
-- VersionPolicy counts FLAG 1 and 7. CURRENTID, on the root row, is the id of the current version;
-- CHECKOUTUSERID, on the root row, is the user who holds the checkout. VERLABEL is "1", "2", ...
CREATE TABLE IF NOT EXISTS PORTALFILESTORAGE (
  FILEID varchar(36) NOT NULL PRIMARY KEY,
  FILENAME varchar(500),
  FILESOURCEID varchar(36),
  FILESOURCEFLAG varchar(50),
  FILEPATH varchar(500),
  CREATEDATE datetime,
  CREATEUSERID varchar(36),
  CREATEUSERNAME varchar(100),
  FILESIZE double,
  LASTMODIFYDATE datetime,
  FLAG smallint NOT NULL DEFAULT 1,
  CURRENTID varchar(36),
  VERLABEL varchar(50),
  FILETYPE varchar(50),
  FILECODE varchar(100),
  SECRETLEVEL int,
  CHECKOUTUSERID varchar(36),
  KEY IX_PORTALFILESTORAGE_SOURCE (FILESOURCEID)
);

-- Ids of the same file in external stores (GetProfile: StorageType.PW, UNIS, Documentum).
CREATE TABLE IF NOT EXISTS PORTALFILESTORAGEEXTEND (
  FILEID varchar(36) NOT NULL PRIMARY KEY,
  PW varchar(200),
  UNIS varchar(200),
  DOCUMENTUM varchar(200)
);

-- Every version of a file points at its root (the file first stored). OPFLAG: 2 = created (CreateFile),
-- 1 = checked out (P_File_Checkout), 3 = checked in (P_File_Checkin).
CREATE TABLE IF NOT EXISTS PORTALFILEVERSION (
  ROOTID varchar(36) NOT NULL,
  FILEID varchar(36) NOT NULL PRIMARY KEY,
  OPFLAG int,
  KEY IX_PORTALFILEVERSION_ROOT (ROOTID)
);

-- Files linked to business records (FileStorageMgr.CreateFileRelation).
CREATE TABLE IF NOT EXISTS PORTALFILERELATION (
  FILEID varchar(36) NOT NULL,
  OBJECTID varchar(36) NOT NULL,
  PRIMARY KEY (FILEID, OBJECTID)
);

-- One row per download (FileStorageMgr.CreateFileDownloadLog).
CREATE TABLE IF NOT EXISTS PORTALFILEDOWNLOADLOG (
  LOGID varchar(36) NOT NULL PRIMARY KEY,
  USERID varchar(36),
  FILEID varchar(36),
  DOWNLOADTIME datetime,
  KEY IX_PORTALFILEDOWNLOADLOG_FILE (FILEID)
);

DELIMITER //

-- FileStorageFactory.CheckoutFile: checks out the file that p_fileId (any version) belongs to for
-- p_currUserId. Returns one row with the id of the edit copy: p_newFileId, a new row (FLAG 0) copied from
-- the current version's profile, whose content the caller then copies (CopyContent from GetCurrentId);
-- or the user's own edit copy when the user holds the checkout already; or NULL when another user
-- holds it (the caller then names that user from GetCheckoutUserId).
DROP PROCEDURE IF EXISTS P_File_Checkout //
CREATE PROCEDURE P_File_Checkout(IN p_fileId varchar(36), IN p_newFileId varchar(36), IN p_currUserId varchar(36))
BEGIN
  DECLARE v_rootId varchar(36);
  DECLARE v_currentId varchar(36);
  DECLARE v_checkoutUserId varchar(36);
  DECLARE v_editId varchar(36);

  SELECT MAX(ROOTID) INTO v_rootId FROM PORTALFILEVERSION WHERE FILEID = p_fileId;
  IF v_rootId IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'P_File_Checkout: the file has no version record.';
  END IF;

  -- The root row is locked for the transaction, so two checkouts of one file run one after the other.
  SELECT IFNULL(CURRENTID, FILEID), CHECKOUTUSERID INTO v_currentId, v_checkoutUserId
    FROM PORTALFILESTORAGE WHERE FILEID = v_rootId FOR UPDATE;

  IF v_checkoutUserId IS NOT NULL AND v_checkoutUserId <> '' AND v_checkoutUserId <> p_currUserId THEN
    SELECT NULL AS CURRENTID;
  ELSE
    SELECT MAX(S.FILEID) INTO v_editId FROM PORTALFILESTORAGE S
      JOIN PORTALFILEVERSION V ON V.FILEID = S.FILEID
      WHERE V.ROOTID = v_rootId AND S.FLAG = 0 AND S.CREATEUSERID = p_currUserId;
    IF v_editId IS NULL THEN
      INSERT INTO PORTALFILESTORAGE (FILEID, FILENAME, FILESOURCEID, FILESOURCEFLAG, FILEPATH, CREATEDATE,
          CREATEUSERID, CREATEUSERNAME, FILESIZE, LASTMODIFYDATE, FLAG, CURRENTID, VERLABEL, FILETYPE, FILECODE,
          SECRETLEVEL)
        SELECT p_newFileId, S.FILENAME, S.FILESOURCEID, S.FILESOURCEFLAG, S.FILEPATH, NOW(),
          p_currUserId, U.USERNAME, S.FILESIZE, NOW(), 0, NULL, NULL, S.FILETYPE, S.FILECODE, S.SECRETLEVEL
        FROM PORTALFILESTORAGE S
        LEFT JOIN ORGANIZATIONUSERS U ON U.USERID = p_currUserId
        WHERE S.FILEID = v_currentId;
      INSERT INTO PORTALFILEVERSION (ROOTID, FILEID, OPFLAG) VALUES (v_rootId, p_newFileId, 1);
      SET v_editId = p_newFileId;
    END IF;
    UPDATE PORTALFILESTORAGE SET CHECKOUTUSERID = p_currUserId WHERE FILEID = v_rootId;
    SELECT v_editId AS CURRENTID;
  END IF;
END //

-- FileStorageFactory.CheckinFile: the edit copy p_editFileId (from GetCurrentEditId) becomes the current
-- version of the root p_RootFileId with the label p_ver, and the checkout held by p_currUserId ends.
DROP PROCEDURE IF EXISTS P_File_Checkin //
CREATE PROCEDURE P_File_Checkin(IN p_RootFileId varchar(36), IN p_editFileId varchar(36), IN p_ver varchar(50),
  IN p_currUserId varchar(36))
BEGIN
  DECLARE v_rootId varchar(36);

  IF p_editFileId IS NULL OR p_editFileId = '' THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'P_File_Checkin: the file is not checked out by this user.';
  END IF;

  -- p_RootFileId may name any version; the checkout lives on the root row.
  SELECT IFNULL(MAX(ROOTID), p_RootFileId) INTO v_rootId FROM PORTALFILEVERSION WHERE FILEID = p_RootFileId;

  UPDATE PORTALFILESTORAGE SET FLAG = 1, VERLABEL = p_ver, LASTMODIFYDATE = NOW() WHERE FILEID = p_editFileId;
  UPDATE PORTALFILEVERSION SET OPFLAG = 3 WHERE FILEID = p_editFileId;
  UPDATE PORTALFILESTORAGE SET CURRENTID = p_editFileId, CHECKOUTUSERID = NULL WHERE FILEID = v_rootId;
END //

DELIMITER ;
