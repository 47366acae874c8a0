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
