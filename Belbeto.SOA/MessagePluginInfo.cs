/*
 * Describes the message plugin to the plugin factory as a lazily created singleton. The
 * constructor fixes the id, plugin type and global flag. It then takes the plugin class from
 * configuration, falling back to DefaultMessagePlugin with no assembly name when no class name is
 * set. Configuration is read only once, on first access to Instance, so later changes are not seen
 * by this instance.
 */
using System;

namespace Belbeto.SOA
{
    /// <summary>
    /// 消息插件信息：插件程序集和类取自系统配置 MsgPluginAssembly、MsgPluginClassName，
    /// 未配置类时使用本程序集的 DefaultMessagePlugin。
    /// </summary>
    public class MessagePluginInfo : PluginInfo
    {
        /// <summary>
        /// 消息插件的固定标识，NotificationMgr 以此从插件工厂取实例
        /// </summary>
        public static readonly Guid MessagePluginId = new Guid("6F1C0B4E-2D8A-4C57-9E3B-5A0D7C1E9B42");

        private static MessagePluginInfo instance;
        private static readonly object instanceLock = new object();

        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        private MessagePluginInfo()
        {
            Id = MessagePluginId;
            PluginType = PluginType.Message;
            IsGlobal = true;
            Flag = Belbeto.Framework.PortalDataFlag.Normal;

            // A null or empty class name selects the default, and the assembly setting is then
            // ignored.
            string className = AppConfig.Instance.MsgPluginClassName;
            if (string.IsNullOrEmpty(className))
            {
                // 未配置消息插件时使用默认插件(邮件走 SmtpClient，短信写短信网关)
                Name = "DefaultMessagePlugin";
                ClassName = typeof(DefaultMessagePlugin).FullName;
                AssemblyName = null;
            }
            else
            {
                Name = className;
                ClassName = className;
                AssemblyName = AppConfig.Instance.MsgPluginAssembly;
            }
        }

        /// <summary>
        /// 消息插件信息(单例)
        /// </summary>
        public static MessagePluginInfo Instance
        {
            get
            {
                // The unlocked test skips the lock once the instance exists. The second test
                // inside the lock stops two threads that both saw null from building two
                // instances.
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                        {
                            instance = new MessagePluginInfo();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
