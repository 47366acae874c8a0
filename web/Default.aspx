<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= HttpUtility.HtmlEncode(AppConfig.Instance.PortalTitle) %></title>
</head>
<body>
    <h1 id="portalTitle"><%= HttpUtility.HtmlEncode(AppConfig.Instance.PortalTitle) %></h1>
    <dl>
        <dt>日期格式</dt><dd id="dateFormat"><%= HttpUtility.HtmlEncode(AppConfig.Instance.DateStringFormat) %></dd>
        <dt>日期时间格式</dt><dd id="dateTimeFormat"><%= HttpUtility.HtmlEncode(AppConfig.Instance.DateTimeStringFormat) %></dd>
        <dt>XPDL路径</dt><dd id="xpdlStorage"><%= HttpUtility.HtmlEncode(AppConfig.Instance.XPDLStorage) %></dd>
    </dl>
</body>
</html>
