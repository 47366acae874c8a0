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
'<BaseFileStorage>', @webroot, '/App_Data/Storage</BaseFileStorage>',
'<DateStringFormat>yyyy-MM-dd</DateStringFormat>',
'<DateTimeStringFormat>yyyy-MM-dd HH:mm</DateTimeStringFormat>',
'</AppConfig>'), NOW());

-- The sample XForm (web/App_Data/XForm/Expense.xml) and one claim with two detail rows
REPLACE INTO BusinessDictionary (USTableName, KeyField) VALUES ('XFormExpense', 'ExpenseId'), ('XFormExpenseItem', 'ItemId');
REPLACE INTO XFormCategory (CategoryCode, CategoryName, Flag) VALUES ('TRAVEL', '差旅', 1), ('OFFICE', '办公', 1), ('OLD', '停用类别', 0);
REPLACE INTO XFormExpense (ExpenseId, Title, Category, ExpenseDate, Amount) VALUES ('6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001', '上海出差', 'TRAVEL', '2026-11-02', 1800);
REPLACE INTO XFormExpenseItem (ItemId, ExpenseId, ItemText, Amount) VALUES
  ('6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0011', '6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001', '机票', 1200),
  ('6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0012', '6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001', '住宿', 600);
