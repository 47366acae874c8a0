<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        // log4net reads its loggers (DBErrorLogger, FileLogger, EmailLogger) from Web.config.
        log4net.Config.XmlConfigurator.Configure();
        // The workflow catalogue, the triggers and the message plugin are loaded once.
        Belbeto.SOA.WorkflowFactory.InitWorkflows();
        Belbeto.SOA.TriggerFactory.InitTriggers();
        Belbeto.SOA.NotificationMgr.InitMessagePlugin();
    }

    void Application_Error(object sender, EventArgs e)
    {
        Exception ex = Server.GetLastError();
        if (ex != null)
        {
            Belbeto.Framework.LogHelper.HandleException(ex.GetBaseException());
        }
    }
</script>
