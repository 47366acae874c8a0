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
