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
  Amount int
);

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
