-- The plainest rows the start needs. Loaded with the user variable @webroot set to the web folder.

-- AppConfig (Id A6E28266-082B-40E8-9A8F-01FAE1060F6A), as its XmlSerializer writes it
REPLACE INTO PORTALCONFIG (CONFIGID, EXPRESSION, CREATEDATE) VALUES ('A6E28266-082B-40E8-9A8F-01FAE1060F6A', CONCAT(
'<AppConfig>',
'<PortalTitle>Belbeto 企业门户</PortalTitle>',
'<AppCopyright>Belbeto</AppCopyright>',
'<BaseOrgUnitName>Belbeto</BaseOrgUnitName>',
'<DefaultPageUrl>~/Default.aspx</DefaultPageUrl>',
'<PwdExpireDays>90</PwdExpireDays>',
'<XPDLStorage>', @webroot, '/App_Data/XPDL</XPDLStorage>',
'<WfFormEncryptOn>true</WfFormEncryptOn>',
'<BaseFileStorage>', @webroot, '/App_Data/Storage</BaseFileStorage>',
'<DateStringFormat>yyyy-MM-dd</DateStringFormat>',
'<DateTimeStringFormat>yyyy-MM-dd HH:mm</DateTimeStringFormat>',
'<ResourceCNFilePath>', @webroot, '/App_Data/Resource/Resource.zh-CN.resources</ResourceCNFilePath>',
'<ResourceENFilePath>', @webroot, '/App_Data/Resource/Resource.en-US.resources</ResourceENFilePath>',
'</AppConfig>'), NOW());

-- The sample XForm (web/App_Data/XForm/Expense.xml) and one claim with two detail rows
REPLACE INTO BusinessDictionary (USTableName, KeyField) VALUES ('XFormExpense', 'ExpenseId'), ('XFormExpenseItem', 'ItemId');
REPLACE INTO XFormCategory (CategoryCode, CategoryName, Flag) VALUES ('TRAVEL', '差旅', 1), ('OFFICE', '办公', 1), ('OLD', '停用类别', 0);
REPLACE INTO XFormExpense (ExpenseId, Title, Category, ExpenseDate, Amount) VALUES ('6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001', '上海出差', 'TRAVEL', '2026-11-02', 1800);
REPLACE INTO XFormExpenseItem (ItemId, ExpenseId, ItemText, Amount) VALUES
  ('6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0011', '6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001', '机票', 1200),
  ('6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0012', '6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001', '住宿', 600);

-- ==== 003 organisation ====
-- Organisation seed (part 003): a company with three departments and a group, a project unit, four
-- users (login ADMIN is the administrator), the roles Manager and Director with one member each, and
-- two project roles. Re-runnable (REPLACE).
-- Passwords are stored as plain text: UserFactory.GetUserByAuthInfo compares PWD with the password as
-- given (no MD5). Logins are stored upper-case, as UserFactory upper-cases the login it looks up.
SET NAMES utf8mb4;

-- Administrative units: level 1 company, level 2 departments, level 3 group (ORGTYPE 1 = UnitType.OrgUnit)
REPLACE INTO ORGANIZATIONOFFICIAL (ORGUNITID, ORGUNITNAME, ORGUNITCODE, ORGUNITLEVEL, PARENTID, ORGTYPE, FLAG, SORT) VALUES
('0A000000-0000-4000-8000-000000000001', 'Belbeto', 'BB', 1, NULL, 1, 1, 1),
('0A000000-0000-4000-8000-000000000002', '综合管理部', 'BB-ADM', 2, '0A000000-0000-4000-8000-000000000001', 1, 1, 2),
('0A000000-0000-4000-8000-000000000003', '技术研发部', 'BB-RD', 2, '0A000000-0000-4000-8000-000000000001', 1, 1, 3),
('0A000000-0000-4000-8000-000000000004', '软件开发组', 'BB-RD-SW', 3, '0A000000-0000-4000-8000-000000000003', 1, 1, 4),
('0A000000-0000-4000-8000-000000000005', '工程项目部', 'BB-PRJ', 2, '0A000000-0000-4000-8000-000000000001', 1, 1, 5);

-- All units roles are held in: the administrative units under the same ids, and one project unit
REPLACE INTO ORGANIZATIONUNIT (ORGANIZATIONID, ORGANIZATIONNAME) VALUES
('0A000000-0000-4000-8000-000000000001', 'Belbeto'),
('0A000000-0000-4000-8000-000000000002', '综合管理部'),
('0A000000-0000-4000-8000-000000000003', '技术研发部'),
('0A000000-0000-4000-8000-000000000004', '软件开发组'),
('0A000000-0000-4000-8000-000000000005', '工程项目部'),
('0B000000-0000-4000-8000-000000000001', '示范工程项目');

-- Users (password = login in lower case)
REPLACE INTO ORGANIZATIONUSERS (USERID, ORGANIZATIONID, LOGINID, USERNAME, USERCODE, PWD, ABBRNAME, EMAIL, MOBILEPHONE, PHONE, ISADMIN, LASTMODIFYPWD, FLAG, SORT) VALUES
('0C000000-0000-4000-8000-000000000001', '0A000000-0000-4000-8000-000000000002', 'ADMIN', '系统管理员', 'U0001', 'admin', 'XTGLY', 'admin@localhost', NULL, NULL, 1, NOW(), 1, 1),
('0C000000-0000-4000-8000-000000000002', '0A000000-0000-4000-8000-000000000002', 'ZHANGSAN', '张三', 'U0002', 'zhangsan', 'ZS', 'zhangsan@localhost', '13800000002', '010-80000002', 0, NOW(), 1, 2),
('0C000000-0000-4000-8000-000000000003', '0A000000-0000-4000-8000-000000000003', 'LISI', '李四', 'U0003', 'lisi', 'LS', 'lisi@localhost', '13800000003', '010-80000003', 0, NOW(), 1, 3),
('0C000000-0000-4000-8000-000000000004', '0A000000-0000-4000-8000-000000000004', 'WANGWU', '王五', 'U0004', 'wangwu', 'WW', 'wangwu@localhost', '13800000004', '010-80000004', 0, NOW(), 1, 4);

REPLACE INTO ORGANIZATIONUSERPROFILE (USERID) VALUES
('0C000000-0000-4000-8000-000000000001'),
('0C000000-0000-4000-8000-000000000002'),
('0C000000-0000-4000-8000-000000000003'),
('0C000000-0000-4000-8000-000000000004');

-- WANGWU also works in the project department
REPLACE INTO ORGANIZATIONUSERSEXTEND (USERID, UNITID) VALUES
('0C000000-0000-4000-8000-000000000004', '0A000000-0000-4000-8000-000000000005');

-- Roles: Manager and Director for every unit (public roles), two project roles
REPLACE INTO ORGANIZATIONROLES (ROLEID, UNITID, ROLENAME, ROLELEVEL, ROLEMEMO, ROLESCOPE) VALUES
('0D000000-0000-4000-8000-000000000001', NULL, 'Manager', 2, '部门经理', 0),
('0D000000-0000-4000-8000-000000000002', NULL, 'Director', 3, '主管领导', 0),
('0D000000-0000-4000-8000-000000000003', NULL, 'ProjectManager', 2, '项目经理', 2),
('0D000000-0000-4000-8000-000000000004', NULL, 'SpecialtyLead', 1, '专业负责人', 3);

-- A specialty post of the project (specialty 1)
REPLACE INTO ORGANIZATIONPOSTS (ORGANIZATIONPOSTID, ORGANIZATIONID, PARAMSPECIALTYID, FLAG) VALUES
('0E000000-0000-4000-8000-000000000001', '0B000000-0000-4000-8000-000000000001', 1, 1);

-- Memberships: ZHANGSAN is Manager of 综合管理部, LISI is Director of 技术研发部, WANGWU is
-- ProjectManager of the project and, on its specialty-1 post, SpecialtyLead
REPLACE INTO ORGANIZATIONUSERSINROLES (ORGANIZATIONUSERSINROLESID, USERID, ROLEID, ORGANIZATIONID, ORGANIZATIONPOSTID, FLAG, ABSIGN) VALUES
('0F000000-0000-4000-8000-000000000001', '0C000000-0000-4000-8000-000000000002', '0D000000-0000-4000-8000-000000000001', '0A000000-0000-4000-8000-000000000002', NULL, 1, 'A'),
('0F000000-0000-4000-8000-000000000002', '0C000000-0000-4000-8000-000000000003', '0D000000-0000-4000-8000-000000000002', '0A000000-0000-4000-8000-000000000003', NULL, 1, 'A'),
('0F000000-0000-4000-8000-000000000003', '0C000000-0000-4000-8000-000000000004', '0D000000-0000-4000-8000-000000000003', '0B000000-0000-4000-8000-000000000001', NULL, 1, 'A'),
('0F000000-0000-4000-8000-000000000004', '0C000000-0000-4000-8000-000000000004', '0D000000-0000-4000-8000-000000000004', '0B000000-0000-4000-8000-000000000001', '0E000000-0000-4000-8000-000000000001', 1, 'A');

-- ==== 010/002 portal and access control ====
-- Portal seed (parts 010/002): two modules, five pages, extra actions, ACL rules, one ribbon with groups and
-- items, one metro view with a group and three tiles, one user setting and a sample notice. Re-runnable (REPLACE).
-- The rules name the seeded users and roles: ADMIN 0C..01 is administrator and
-- passes every check; ZHANGSAN 0C..02 holds role Manager 0D..01; LISI 0C..03 holds role Director 0D..02;
-- WANGWU 0C..04 holds ProjectManager/SpecialtyLead.
SET NAMES utf8mb4;

-- Modules
REPLACE INTO PORTALMODULE (MODULEID, MODULENAME, ISPUBLIC, SORT) VALUES
('1A000000-0000-4000-8000-000000000001', '系统管理', 0, 1),
('1A000000-0000-4000-8000-000000000002', '业务办理', 0, 2);

-- Pages (PAGEID = the secid of the page URL)
--  ..01 portal home: open to everybody (no check)
--  ..02 business data (J23): not public; allowed to role Manager at level 3 (update), so ZHANGSAN may edit and
--       sees the extra action Export, LISI and WANGWU (no rule) are denied
--  ..03 report: public page whose actions are not public: everybody reads (level 1), role Director is denied
--  ..04 ACL administration (J19/J20): no rule, only the administrator
--  ..05 user selector (J24): open to everybody
REPLACE INTO PORTALPAGES (PAGEID, PARENTPAGEID, MODULEID, PAGENAME, PAGEURL, DICTCODE, ISPUBLIC, ACTIONISPUBLIC, SORT, ACLPAGEEXP) VALUES
('2A000000-0000-4000-8000-000000000001', NULL, '1A000000-0000-4000-8000-000000000002', '个人门户', '~/Default.aspx', NULL, 1, 1, 1, NULL),
('2A000000-0000-4000-8000-000000000002', NULL, '1A000000-0000-4000-8000-000000000002', '业务数据', '~/Business.aspx', NULL, 0, 0, 2, NULL),
('2A000000-0000-4000-8000-000000000003', NULL, '1A000000-0000-4000-8000-000000000002', '数据报表', '~/Business.aspx', NULL, 1, 0, 3, NULL),
('2A000000-0000-4000-8000-000000000004', NULL, '1A000000-0000-4000-8000-000000000001', '权限管理', '~/AclAdmin.aspx', NULL, 0, 0, 4, NULL),
('2A000000-0000-4000-8000-000000000005', NULL, '1A000000-0000-4000-8000-000000000001', '人员选择', '~/Sys/OrgUsers/UserSelector.aspx', NULL, 1, 1, 5, NULL);
-- ..11 workflow administration (Sys/Workflow/Admin.aspx): no rule, only the administrator
REPLACE INTO PORTALPAGES (PAGEID, PARENTPAGEID, MODULEID, PAGENAME, PAGEURL, DICTCODE, ISPUBLIC, ACTIONISPUBLIC, SORT, ACLPAGEEXP) VALUES
('2A000000-0000-4000-8000-000000000011', NULL, '1A000000-0000-4000-8000-000000000001', '流程管理', '~/Sys/Workflow/Admin.aspx', NULL, 0, 0, 11, NULL);

-- Extra actions of the business module (buttons with ExAction="Export" / ExAction="Approve")
REPLACE INTO PORTALEXACTION (ACTIONID, MODULEID, ACTIONNAME, SORT) VALUES
('3A000000-0000-4000-8000-000000000001', '1A000000-0000-4000-8000-000000000002', 'Export', 1),
('3A000000-0000-4000-8000-000000000002', '1A000000-0000-4000-8000-000000000002', 'Approve', 2);

-- ACL rules (OPERATORTYPE 1 = role; SECURITYOBJECTTYPE 1 = page, 0 = module/action, 5 = web part)
REPLACE INTO PORTALACL (RULEID, SECURITYOBJECTID, SECURITYOBJECTTYPE, ACCESSLEVEL, OPERATORID, OPERATORNAME, OPERATORTYPE, EXTENDACLLEVEL, EXPIRETIME) VALUES
-- business data page allowed to role Manager (update)
('4A000000-0000-4000-8000-000000000001', '2A000000-0000-4000-8000-000000000002', 1, 3, '0D000000-0000-4000-8000-000000000001', 'Manager', 1, NULL, NULL),
-- report page denied to role Director
('4A000000-0000-4000-8000-000000000002', '2A000000-0000-4000-8000-000000000003', 1, 0, '0D000000-0000-4000-8000-000000000002', 'Director', 1, NULL, NULL),
-- extra action Export allowed to role Manager
('4A000000-0000-4000-8000-000000000003', '3A000000-0000-4000-8000-000000000001', 0, 1, '0D000000-0000-4000-8000-000000000001', 'Manager', 1, NULL, NULL),
-- metro tile "部门报表" allowed to role Manager (read)
('4A000000-0000-4000-8000-000000000004', '7A000000-0000-4000-8000-000000000002', 5, 1, '0D000000-0000-4000-8000-000000000001', 'Manager', 1, NULL, NULL);

-- Ribbon: one top group (tab) with two child groups, three items (UIAction) in them
REPLACE INTO PORTALRIBBONGROUP (GROUPID, PARENTID, LABEL, ICON, SCOPE, SORT) VALUES
('5A000000-0000-4000-8000-000000000001', NULL, '日常办公', 'office.png', 'Global', 1),
('5A000000-0000-4000-8000-000000000002', '5A000000-0000-4000-8000-000000000001', '新建', 'new.png', 'List', 2),
('5A000000-0000-4000-8000-000000000003', '5A000000-0000-4000-8000-000000000001', '处理', 'edit.png', 'Editor', 3);

REPLACE INTO BD_DICTACTION (ACTIONID, GROUPID, DICTID, LABEL, ICON, SCOPE, SORT) VALUES
('5B000000-0000-4000-8000-000000000001', '5A000000-0000-4000-8000-000000000002', NULL, '新建报销', 'add.png', 'List', 1),
('5B000000-0000-4000-8000-000000000002', '5A000000-0000-4000-8000-000000000003', NULL, '保存', 'save.png', 'Editor', 2),
('5B000000-0000-4000-8000-000000000003', '5A000000-0000-4000-8000-000000000003', NULL, '删除', 'delete.png', 'Editor', 3);

-- Metro: one public view with one public group and three tiles: a public one, one granted to role Manager by
-- the ACL above, one only for its module administrator (ADMIN)
REPLACE INTO PORTALMETRO (METROID, METRONAME, CONTENTTYPE, ICON, URL, SORT, FLAG, ISPUBLIC, MODULEADMINIDS, MODULEADMINNAMES) VALUES
('6A000000-0000-4000-8000-000000000001', '我的门户', 0, 'home.png', NULL, 1, 1, 1, NULL, NULL);

REPLACE INTO PORTALMETROGROUP (GROUPID, METROID, GROUPNAME, ICON, ICONALIGN, `ROWNUM`, COLNUM, ISPUBLIC, SORT, HEIGHT, WIDTH, CELLPADDING, FLAG, MODULEADMINIDS, MODULEADMINNAMES) VALUES
('6B000000-0000-4000-8000-000000000001', '6A000000-0000-4000-8000-000000000001', '常用功能', 'star.png', 0, 2, 3, 1, 1, 120, 120, 4, 1, NULL, NULL);

REPLACE INTO PORTALMETROTILE (TILEID, TILENAME, GROUPID, TILEICON, ICON, TILETYPE, URL, ROWSPAN, COLSPAN, SORT, TARGET, FLAG, ISPUBLIC, XVIEWID, MODULEADMINIDS, MODULEADMINNAMES, PROJECTCODE) VALUES
('7A000000-0000-4000-8000-000000000001', '业务数据', '6B000000-0000-4000-8000-000000000001', 'tile-data.png', 'data.png', 3, '~/Business.aspx?secid=2A000000-0000-4000-8000-000000000002', 1, 1, 1, 'workSpace', 1, 1, NULL, NULL, NULL, NULL),
('7A000000-0000-4000-8000-000000000002', '部门报表', '6B000000-0000-4000-8000-000000000001', 'tile-report.png', 'report.png', 3, '~/Business.aspx?secid=2A000000-0000-4000-8000-000000000003', 1, 1, 2, 'workSpace', 1, 0, NULL, NULL, NULL, NULL),
('7A000000-0000-4000-8000-000000000003', '权限管理', '6B000000-0000-4000-8000-000000000001', 'tile-acl.png', 'acl.png', 3, '~/AclAdmin.aspx?secid=2A000000-0000-4000-8000-000000000004', 1, 2, 3, '_blank', 1, 0, NULL, '0C000000-0000-4000-8000-000000000001', '系统管理员', NULL);

-- User setting of ZHANGSAN (the XML UserConfig.Save writes; FontSize/SysStyle pick the custom theme files)
REPLACE INTO PORTALUSERCONFIG (USERID, EXPRESSION) VALUES
('0C000000-0000-4000-8000-000000000002', '<UserConfig><ShowFormTracking>false</ShowFormTracking><ShowNewPortal>true</ShowNewPortal><SysStyle>blue</SysStyle><FontSize>14px</FontSize><IsRepeat>0</IsRepeat><RemindNum>0</RemindNum><IntervalHours>0</IntervalHours></UserConfig>');

-- One notice in the sample business table (business data page, secid 2A..02)
REPLACE INTO PORTALNOTICE (NOTICEID, TITLE, CONTENT, ISTOP, PUBLISHDATE, CREATEDATE, CREATEUSERID, CREATEUSERNAME, LASTMODIFYUSERID, LASTMODIFYUSERNAME, LASTMODIFYDATE, FLAG) VALUES
('8A000000-0000-4000-8000-000000000001', '门户上线通知', '新门户已上线，请使用新账号登录。', 1, '2026-01-05 09:00:00', '2026-01-05 09:00:00', '0C000000-0000-4000-8000-000000000001', '系统管理员', NULL, NULL, NULL, 0);

-- ==== 007 workflow ====
-- SOA seed (part 007): the form definition of the sample workflow package web/App_Data/XPDL/Sample.xpdl
-- (package Id "Sample", process Id "ExpenseClaim" 费用报销), so that WorkflowFactory.InitWorkflows lists it
-- and a process can be started with PackageName "Sample" and WorkflowProcessId "ExpenseClaim".
-- The form is the sample XForm web/App_Data/XForm/Expense.xml (business table XFormExpense).
-- Re-runnable (REPLACE).
REPLACE INTO WorkflowFormDefinition
  (ObjectId, FormID, FormName, FormCode, PackageName, XPDLID, FormType, FormURI, FormCover, Sort, IsXForm, BDDataSource,
   IsPublic, AppAcl, ModuleId, PrimaryVersion, MinorVersion, Flag, IsDirectCreate, StartMode, VersionState, VersionId, FormIcon, AppFlag, FORMCREATEEXP)
VALUES
  ('5E0C2A71-3B8D-4F16-A2C4-7D9E1B0F0001', '1', '费用报销', 'EXPENSE', 'Sample.xpdl', 'ExpenseClaim', 'Workflow', 'XForm.aspx?form=Expense', NULL, 1, 1,
   '<BDDataSource><DataSources><DataSource><SourceId>5e0c2a71-3b8d-4f16-a2c4-7d9e1b0f0011</SourceId><TableCode>XFormExpense</TableCode><TableName>报销单</TableName><PKCode>ExpenseId</PKCode><DataSourceType>MainTable</DataSourceType></DataSource></DataSources></BDDataSource>',
   1, 0, NULL, NULL, NULL, 1, 1, 0, 0, '1', NULL, NULL,
   '<FormCreateExp><MainTable>XFormExpense</MainTable><TitleField>Title</TitleField><HasFile>false</HasFile><ExTables><string>XFormExpenseItem</string></ExTables><DefaultItems /></FormCreateExp>');

-- The sample's rules (PortalRule, PortalRuleMapping) and trigger (PortalTrigger), run when a claim is sent from
-- FormDetail.aspx: the transition Apply_End (ConditionSourceType UserConfirm in Sample.xpdl) is decided by the
-- form's ConditionEval through the rule EXPENSE-SMALL mapped to ExpenseClaim.Apply_End; when the claim enters
-- End, the trigger EXPENSE-DONE forwards it to the readers of its participant rule EXPENSE-READER (WANGWU).
REPLACE INTO PortalRule (RuleId, RuleCode, RuleName, EventRuleType, EventRuleExp, Memo, ModuleId) VALUES
('9B24A4B2-BFCF-45E9-B7C1-0B86C6BF6FCA', 'EXPENSE-SMALL', '金额不超过1000', 'TransitionEvent',
 '<EventRuleExp><Expression p2:type="TransitionRuleExp" xmlns:p2="http://www.w3.org/2001/XMLSchema-instance"><Sql>SELECT Amount FROM XFormExpense WHERE ExpenseId=@BizId</Sql><Expression>Amount &lt;= 1000</Expression></Expression><PluginInfoId>00000000-0000-0000-0000-000000000000</PluginInfoId></EventRuleExp>', NULL, '00000000-0000-0000-0000-000000000000'),
('340E9A3C-D0F0-4EAA-8969-BE6467C9EB4F', 'EXPENSE-READER', '报销传阅人(王五)', 'ParticipantEvent',
 '<EventRuleExp><Expression p2:type="ParticipantRuleExp" xmlns:p2="http://www.w3.org/2001/XMLSchema-instance"><Sql>SELECT USERID FROM ORGANIZATIONUSERS WHERE LOGINID=''WANGWU''</Sql><Users /><Depts /><Roles /><DeptRoles /></Expression><PluginInfoId>00000000-0000-0000-0000-000000000000</PluginInfoId></EventRuleExp>', NULL, '00000000-0000-0000-0000-000000000000');
REPLACE INTO PortalRuleMapping (MappingId, ObjectId, RuleId, MatchFlag, IsASync, Flag) VALUES
('BCD668A2-3C85-4938-BBCA-55FA88748D14', 'ExpenseClaim.Apply_End', '9B24A4B2-BFCF-45E9-B7C1-0B86C6BF6FCA', '<MatchFlag><MatchRules /></MatchFlag>', 0, 0),
('90B337C9-1AD9-4867-A554-F8C6CE4A0ECC', '2AB2E019-A57E-4B43-B906-A3D3E4E0400E.Participant', '340E9A3C-D0F0-4EAA-8969-BE6467C9EB4F', '<MatchFlag><MatchRules /></MatchFlag>', 0, 0);
REPLACE INTO PortalTrigger (TriggerFeatureId, FeatureType, FeatureObjectType, FeatureObjectId, TriggerParam, Expression, Flag, TriggerCode, TriggerName) VALUES
('2AB2E019-A57E-4B43-B906-A3D3E4E0400E', 1, 0, '5E0C2A71-3B8D-4F16-A2C4-7D9E1B0F0001', 'End',
 '<ForwardFormFeature><IsActualTaskUser>false</IsActualTaskUser><QuoteActivities /></ForwardFormFeature>', 1, 'EXPENSE-DONE', '报销完成传阅');

-- A business scope that the workflow admin page (Sys/Workflow/Admin.aspx) links forms to.
REPLACE INTO WorkFlowFormScope (ScopeId, ScopeName, Sort, Label, ParentId, ScopeIcon) VALUES
('5F000000-0000-4000-8000-000000000001', '费用类', 1, 'Workflow', NULL, NULL);

-- ==== 015 business data model ====
-- Business data model seed (part 015): a data connection to the portal's own MariaDB database,
-- the dictionary of table XFormCategory and a data set over XFormExpense joined to XFormCategory
-- through that connection. Re-runnable (REPLACE).
-- The connection string matches the Portal connection of web/Web.config; its password 'belbeto' is
-- DES-encrypted with the default AppConfig.RandomDesKey (YOUR_DES_KEY): change both together.
SET NAMES utf8mb4;

REPLACE INTO BD_DataCon (ID, NAME, ConnectionString, Password, SqlType, CreateDate) VALUES
('B0D00000-0000-4000-8000-000000000001', 'PortalDB',
 'Server=127.0.0.1;Port=3316;Database=belbeto;User ID=belbeto;Password={0};GuidFormat=None;Allow User Variables=true',
 'R/C6nlSHvf8=', 2, NOW());

REPLACE INTO BD_Dict (DictId, DataConName, DictCode, DictName, ModuleId, Expression, DictType, CreateUserId, CreateUserName, CreateDate, LastModifyUserID, LastModifyUserName, LastModifyDate) VALUES
('B0D10000-0000-4000-8000-000000000001', NULL, 'XFORMCATEGORY', '报销类别', '00000000-0000-0000-0000-000000000000',
 '<BDDict><DictType>Table</DictType><Id>b0d10000-0000-4000-8000-000000000001</Id><DictName>报销类别</DictName><DictCode>XFORMCATEGORY</DictCode><ColIndex>3</ColIndex><UNIndex>0</UNIndex><CKIndex>0</CKIndex><FKIndex>0</FKIndex><ModuleId>00000000-0000-0000-0000-000000000000</ModuleId><Columns><Column><DictCode>XFORMCATEGORY</DictCode><Enabled>true</Enabled><Id>b0d10000-0000-4000-8000-000000000011</Id><Name>类别编码</Name><Code>CategoryCode</Code><Type>varchar</Type><Length>20</Length><DecimalLength>0</DecimalLength><CanNull>false</CanNull><IsPK>true</IsPK><Visible>true</Visible><IsTempField>false</IsTempField><AccessLevel p4:nil="true" xmlns:p4="http://www.w3.org/2001/XMLSchema-instance" /><PermissionLevel p4:nil="true" xmlns:p4="http://www.w3.org/2001/XMLSchema-instance" /><AggregateType>None</AggregateType><AsFilter>false</AsFilter><AsSort>false</AsSort><AsSum>false</AsSum></Column><Column><DictCode>XFORMCATEGORY</DictCode><Enabled>true</Enabled><Id>b0d10000-0000-4000-8000-000000000012</Id><Name>类别名称</Name><Code>CategoryName</Code><Type>nvarchar</Type><Length>100</Length><DecimalLength>0</DecimalLength><CanNull>false</CanNull><IsPK>false</IsPK><Visible>true</Visible><IsTempField>false</IsTempField><AccessLevel p4:nil="true" xmlns:p4="http://www.w3.org/2001/XMLSchema-instance" /><PermissionLevel p4:nil="true" xmlns:p4="http://www.w3.org/2001/XMLSchema-instance" /><AggregateType>None</AggregateType><AsFilter>false</AsFilter><AsSort>false</AsSort><AsSum>false</AsSum></Column><Column><DictCode>XFORMCATEGORY</DictCode><Enabled>true</Enabled><Id>b0d10000-0000-4000-8000-000000000013</Id><Name>启用</Name><Code>Flag</Code><Type>int</Type><Length>0</Length><DecimalLength>0</DecimalLength><CanNull>true</CanNull><IsPK>false</IsPK><Visible>true</Visible><IsTempField>false</IsTempField><AccessLevel p4:nil="true" xmlns:p4="http://www.w3.org/2001/XMLSchema-instance" /><PermissionLevel p4:nil="true" xmlns:p4="http://www.w3.org/2001/XMLSchema-instance" /><AggregateType>None</AggregateType><AsFilter>false</AsFilter><AsSort>false</AsSort><AsSum>false</AsSum></Column></Columns><FKRelations /><Uniques /><Template>None</Template></BDDict>',
 0, '0C000000-0000-4000-8000-000000000001', '系统管理员', NOW(), '0C000000-0000-4000-8000-000000000001', '系统管理员', NOW());

REPLACE INTO BD_List (ListId, BDDataSet) VALUES
('B0D20000-0000-4000-8000-000000000001',
 '<BDDataSet><Id>b0d20000-0000-4000-8000-000000000001</Id><DataConName>PortalDB</DataConName><Tables><BDTable><Name>报销单</Name><Code>XFormExpense</Code><Columns><Column><Enabled>true</Enabled><Id>b0d20000-0000-4000-8000-000000000011</Id><Name>标题</Name><Code>XFormExpense.Title</Code><Type>nvarchar</Type><Length>200</Length><DecimalLength>0</DecimalLength><CanNull>true</CanNull><IsPK>false</IsPK><Visible>true</Visible><IsTempField>false</IsTempField><AccessLevel p6:nil="true" xmlns:p6="http://www.w3.org/2001/XMLSchema-instance" /><PermissionLevel p6:nil="true" xmlns:p6="http://www.w3.org/2001/XMLSchema-instance" /><AggregateType>None</AggregateType><AsFilter>true</AsFilter><AsSort>false</AsSort><AsSum>false</AsSum></Column><Column><Enabled>true</Enabled><Id>b0d20000-0000-4000-8000-000000000012</Id><Name>日期</Name><Code>XFormExpense.ExpenseDate</Code><Type>date</Type><Length>0</Length><DecimalLength>0</DecimalLength><CanNull>true</CanNull><IsPK>false</IsPK><Visible>true</Visible><IsTempField>false</IsTempField><AccessLevel p6:nil="true" xmlns:p6="http://www.w3.org/2001/XMLSchema-instance" /><PermissionLevel p6:nil="true" xmlns:p6="http://www.w3.org/2001/XMLSchema-instance" /><AggregateType>None</AggregateType><AsFilter>false</AsFilter><AsSort>true</AsSort><AsSum>false</AsSum></Column><Column><Enabled>true</Enabled><Id>b0d20000-0000-4000-8000-000000000013</Id><Name>金额</Name><Code>XFormExpense.Amount</Code><Type>decimal</Type><Length>18</Length><DecimalLength>2</DecimalLength><CanNull>true</CanNull><IsPK>false</IsPK><Visible>true</Visible><IsTempField>false</IsTempField><AccessLevel p6:nil="true" xmlns:p6="http://www.w3.org/2001/XMLSchema-instance" /><PermissionLevel p6:nil="true" xmlns:p6="http://www.w3.org/2001/XMLSchema-instance" /><AggregateType>None</AggregateType><AsFilter>false</AsFilter><AsSort>false</AsSort><AsSum>true</AsSum></Column></Columns></BDTable><BDTable><Name>报销类别</Name><Code>XFormCategory</Code><Columns><Column><Enabled>true</Enabled><Id>b0d20000-0000-4000-8000-000000000014</Id><Name>类别</Name><Code>XFormCategory.CategoryName</Code><Type>nvarchar</Type><Length>100</Length><DecimalLength>0</DecimalLength><CanNull>true</CanNull><IsPK>false</IsPK><Visible>true</Visible><IsTempField>false</IsTempField><AccessLevel p6:nil="true" xmlns:p6="http://www.w3.org/2001/XMLSchema-instance" /><PermissionLevel p6:nil="true" xmlns:p6="http://www.w3.org/2001/XMLSchema-instance" /><AggregateType>None</AggregateType><AsFilter>false</AsFilter><AsSort>false</AsSort><AsSum>false</AsSum></Column></Columns></BDTable></Tables><JoinRelations><JoinRelation><LeftTable>XFormExpense</LeftTable><JoinType>LeftJoin</JoinType><RightTable>XFormCategory</RightTable><JoinFields><JoinField><RightCode>CategoryCode</RightCode><LeftCode>Category</LeftCode></JoinField></JoinFields></JoinRelation></JoinRelations></BDDataSet>');

-- ==== 005 Gantt plans ====
-- Gantt sample plan (part 005): project "示范工程项目进度计划" with one WBS item and three tasks under it,
-- one dependency (方案设计 after 需求调研), one resource (WANGWU on 方案设计), one custom field value
-- (Risk of 方案设计), and the access rows: WANGWU may update the plan (ADMIN is administrator, so
-- Delete; everybody else Read). Re-runnable (REPLACE).
SET NAMES utf8mb4;

REPLACE INTO GanttProject (PROJECTID, PROJECTCODE, PROJECTNAME, PARENTID, CREATEDATE, LASTMODIFYDATE) VALUES
('A5000000-0000-4000-8000-000000000001', 'PLAN-001', '示范工程项目进度计划', NULL, '2026-03-01 09:00:00', '2026-03-01 09:00:00');

-- WBS item (level 1) and its tasks (level 2)
REPLACE INTO GanttTask (TASKID, PROJECTID, PARENTID, TASKCODE, WBSCODE, TASKNAME, DESCRIPTION, STARTTIME, ENDTIME,
  EFFORT, PERCENTCOMPLETE, SORTORDER, TASKLEVEL, ISMILESTONE, ISWBS) VALUES
('A5000000-0000-4000-8000-000000000011', 'A5000000-0000-4000-8000-000000000001', NULL, 1, '1', '阶段一：设计', '设计阶段', '2026-03-02 08:00:00', '2026-03-16 17:00:00', 11, 45, 1, 1, 0, 1),
('A5000000-0000-4000-8000-000000000012', 'A5000000-0000-4000-8000-000000000001', 'A5000000-0000-4000-8000-000000000011', 2, '1.1', '需求调研', '走访用户，整理需求清单', '2026-03-02 08:00:00', '2026-03-06 17:00:00', 5, 100, 2, 2, 0, 0),
('A5000000-0000-4000-8000-000000000013', 'A5000000-0000-4000-8000-000000000001', 'A5000000-0000-4000-8000-000000000011', 3, '1.2', '方案设计', '总体方案与详细设计', '2026-03-09 08:00:00', '2026-03-13 17:00:00', 5, 40, 3, 2, 0, 0),
('A5000000-0000-4000-8000-000000000014', 'A5000000-0000-4000-8000-000000000001', 'A5000000-0000-4000-8000-000000000011', 4, '1.3', '设计评审', NULL, '2026-03-16 08:00:00', '2026-03-16 17:00:00', 0, 0, 4, 2, 1, 0);

-- 方案设计 starts when 需求调研 is finished
REPLACE INTO GanttTaskRelation (TASKID, STARTTASKID, PROJECTID, RELATIONTYPE, DELAYDAYS) VALUES
('A5000000-0000-4000-8000-000000000013', 'A5000000-0000-4000-8000-000000000012', 'A5000000-0000-4000-8000-000000000001', 'FinishToStart', 0);

-- WANGWU (user 0C…04, 软件开发组) works on 方案设计
REPLACE INTO GanttTaskResource (TASKID, RESOURCEID, RESOURCENAME, RESOURCECODE, UNITNAME, ROLENAME) VALUES
('A5000000-0000-4000-8000-000000000013', '0C000000-0000-4000-8000-000000000004', '王五', 'U0004', '软件开发组', '项目经理');

-- Custom field Risk (风险等级, Text) of 方案设计
REPLACE INTO GanttCustomFieldValue (TASKID, FIELDID, FIELDVALUE) VALUES
('A5000000-0000-4000-8000-000000000013', 'Risk', '中');

-- WANGWU may update the plan of configuration "Plan"
REPLACE INTO GanttProjectAccess (PROJECTID, USERID, CONFIGNAME, ACCESSLEVEL) VALUES
('A5000000-0000-4000-8000-000000000001', '0C000000-0000-4000-8000-000000000004', 'Plan', 'Update');

-- Field access: everybody may update Percent and read Risk; WANGWU may update Risk
REPLACE INTO GanttFieldAccess (FIELDACCESSID, PROJECTID, USERID, CONFIGNAME, FIELDTYPE, FIELDNAME, ACCESSLEVEL) VALUES
('A5000000-0000-4000-8000-000000000101', 'A5000000-0000-4000-8000-000000000001', NULL, 'Plan', 'Standard', 'Percent', 'Update'),
('A5000000-0000-4000-8000-000000000102', 'A5000000-0000-4000-8000-000000000001', NULL, 'Plan', 'Custom', 'Risk', 'Read'),
('A5000000-0000-4000-8000-000000000103', 'A5000000-0000-4000-8000-000000000001', '0C000000-0000-4000-8000-000000000004', 'Plan', 'Custom', 'Risk', 'Update');

-- ==== 009 directory sync settings ====
-- 009 directory sync settings (LDAPSync, PORTALCONFIG row under its fixed Id): the local test directory
-- of run.sh (slapd on 127.0.0.1:3389, db/ldap.ldif), bound as its administrator account. Written only
-- when no settings are stored, so settings saved on the Directory page are kept.
INSERT IGNORE INTO PORTALCONFIG (CONFIGID, EXPRESSION, CREATEDATE) VALUES ('592FECEC-BB86-4439-AD46-4241E44BC9BB', CONCAT(
'<LDAPSync>',
'<Path>LDAP://127.0.0.1:3389/DC=belbeto,DC=local</Path>',
'<LoginName>cn=ldapadmin,cn=Users,dc=belbeto,dc=local</LoginName>',
'<Password>LdapAdmin#1</Password>',
'<IsCreateRoot>false</IsCreateRoot>',
'<RootName>Belbeto</RootName>',
'<IsCreateCode>true</IsCreateCode>',
'<IsSyncUser>true</IsSyncUser>',
'<IsThisRoot>false</IsThisRoot>',
'<OUSelects /><OrgRelations /><UserRelations />',
'</LDAPSync>'), NOW());

-- ==== 015 list editor data source (Dictionary/DataSet pages) ====
-- ==== 015 data source of a list editor (bdmpages) ====
-- A list editor's data sources (BDDataSource.GetObjectByEditorId reads BD_List.BDDataSet as a BDDataSource,
-- while BDDataSetFactory reads the same column as a BDDataSet): the main table XFormExpense keyed by
-- ExpenseId. Re-runnable (REPLACE). Load after the 015 seed rows.
SET NAMES utf8mb4;

REPLACE INTO BD_List (ListId, BDDataSet) VALUES
('B0D20000-0000-4000-8000-000000000002',
 '<BDDataSource><DataSources><DataSource><SourceId>b0d10000-0000-4000-8000-000000000002</SourceId><TableCode>XFormExpense</TableCode><TableName>报销单</TableName><PKCode>ExpenseId</PKCode><DataSourceType>MainTable</DataSourceType></DataSource></DataSources></BDDataSource>');

-- ==== 010/002 notice list page and its data filters ====
-- Portal pages seed (J20 grid page with data filters). Re-runnable (REPLACE).
SET NAMES utf8mb4;

-- ..06 notice list (J20, NoticeList.aspx): public page whose actions are not public, so everybody reads (level 1)
--      and BasePage applies the column ACL to its grid; its rows open the business page (J23, Notice.aspx, secid 2A..02)
-- ..07 organisation administration (J17, Organization.aspx): module 系统管理, not public, as 权限管理
REPLACE INTO PORTALPAGES (PAGEID, PARENTPAGEID, MODULEID, PAGENAME, PAGEURL, DICTCODE, ISPUBLIC, ACTIONISPUBLIC, SORT, ACLPAGEEXP) VALUES
('2A000000-0000-4000-8000-000000000006', NULL, '1A000000-0000-4000-8000-000000000002', '通知列表', '~/NoticeList.aspx', NULL, 1, 0, 6, NULL),
('2A000000-0000-4000-8000-000000000007', NULL, '1A000000-0000-4000-8000-000000000001', '组织管理', '~/Organization.aspx', NULL, 0, 0, 7, NULL);

-- Data filters of the notice list for role Manager (ZHANGSAN): the column 内容 is hidden (SECURITYOBJECTTYPE 4,
-- field filter) and only the rows the user created are listed (SECURITYOBJECTTYPE 3, row filter, level 1).
-- OPERATOREXP: the ConditionExp (Type AclOperator) that picks the operators; the row condition is the ConditionExp
-- kept as the text of <Expression Level=..>.
REPLACE INTO PORTALACLFILTER (FILTERID, SECURITYOBJECTID, SECURITYOBJECTTYPE, OPERATOREXP, EXTENDEDATTRIBUTE, REMARK) VALUES
('9B000000-0000-4000-8000-000000000001', '2A000000-0000-4000-8000-000000000006', 4,
 '<ConditionExp><Type>AclOperator</Type><Items><ConditionItem><Relation>AND</Relation><Code>@Role</Code><Operator>In</Operator><Value>&lt;root&gt;&lt;o id="0D000000-0000-4000-8000-000000000001" name="Manager"/&gt;&lt;/root&gt;</Value></ConditionItem></Items></ConditionExp>',
 '<Fields IsVisible=''False''><Field name="内容"/></Fields>', '经理不看通知内容'),
('9B000000-0000-4000-8000-000000000002', '2A000000-0000-4000-8000-000000000006', 3,
 '<ConditionExp><Type>AclOperator</Type><Items><ConditionItem><Relation>AND</Relation><Code>@Role</Code><Operator>In</Operator><Value>&lt;root&gt;&lt;o id="0D000000-0000-4000-8000-000000000001" name="Manager"/&gt;&lt;/root&gt;</Value></ConditionItem></Items></ConditionExp>',
 '<Expression Level=''1''>&lt;ConditionExp&gt;&lt;Items&gt;&lt;ConditionItem&gt;&lt;Relation&gt;AND&lt;/Relation&gt;&lt;Code&gt;CREATEUSERID&lt;/Code&gt;&lt;Type&gt;varchar&lt;/Type&gt;&lt;Operator&gt;Equal&lt;/Operator&gt;&lt;Value&gt;@UserId&lt;/Value&gt;&lt;/ConditionItem&gt;&lt;/Items&gt;&lt;/ConditionExp&gt;</Expression>', '经理只看自己发的通知');
