/*
 * Holds one plugin row and creates that plugin's object by reflection. FromDataRow copies the
 * joined columns and leaves defaults where type, assembly id or flag are null. CreateInstance gets
 * the assembly from LoadAssembly, finds the class without regard to case, and calls its
 * parameterless constructor.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Belbeto.Framework;

namespace Belbeto.SOA
{
    /// <summary>
    /// 插件信息(插件表 PortalPlugin 的一行，程序集取自 PortalAssembly)
    /// </summary>
    public class PluginInfo
    {
        /// <summary>
        /// 插件标识(规则表达式中的 PluginInfoId)
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 插件名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 插件类型
        /// </summary>
        public PluginType PluginType { get; set; }

        /// <summary>
        /// 程序集标识
        /// </summary>
        public Guid AssemblyId { get; set; }

        /// <summary>
        /// 程序集名称(插件目录下的文件名，可不带 .dll)；为空时为本程序集
        /// </summary>
        public string AssemblyName { get; set; }

        /// <summary>
        /// 程序集全名(已载入或可由 Assembly.Load 载入时使用)
        /// </summary>
        public string AssemblyFullName { get; set; }

        /// <summary>
        /// 插件类全名
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 是否全局插件(每个流程、环节事件都执行)
        /// </summary>
        public bool IsGlobal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 标志
        /// </summary>
        public PortalDataFlag Flag { get; set; }

        /// <summary>
        /// 由插件表的行构建插件信息
        /// </summary>
        /// <param name="row">PortalPlugin 与 PortalAssembly 关联查询的行</param>
        public static PluginInfo FromDataRow(DataRow row)
        {
            PluginInfo info = new PluginInfo();
            // PluginId must hold a valid Guid. A null value converts to an empty string, and the
            // Guid constructor then throws.
            info.Id = new Guid(Convert.ToString(row["PluginId"]));
            info.Name = Convert.ToString(row["PluginName"]);
            info.ClassName = Convert.ToString(row["ClassName"]);
            if (row["PluginType"] != DBNull.Value)
            {
                info.PluginType = (PluginType)Convert.ToInt32(row["PluginType"]);
            }
            // A null or empty assembly id leaves AssemblyId as Guid.Empty.
            if (row["AssemblyId"] != DBNull.Value && Convert.ToString(row["AssemblyId"]) != string.Empty)
            {
                info.AssemblyId = new Guid(Convert.ToString(row["AssemblyId"]));
            }
            info.AssemblyName = Convert.ToString(row["AssemblyName"]);
            info.AssemblyFullName = Convert.ToString(row["AssemblyFullName"]);
            // A null IsGlobal counts as false, so the plugin is not global.
            info.IsGlobal = row["IsGlobal"] != DBNull.Value && Convert.ToBoolean(row["IsGlobal"]);
            info.Memo = Convert.ToString(row["Memo"]);
            if (row["Flag"] != DBNull.Value)
            {
                // 与 RuleMapping 相同：标志按整数存储，Enum.Parse 接受数字文本
                info.Flag = (PortalDataFlag)Enum.Parse(typeof(PortalDataFlag), Convert.ToString(row["Flag"]));
            }
            return info;
        }

        /// <summary>
        /// 创建插件实例
        /// </summary>
        /// <returns>插件类的新实例</returns>
        public virtual object CreateInstance()
        {
            if (string.IsNullOrEmpty(ClassName))
            {
                throw new Exception(string.Format("插件“{0}”未配置插件类。", Name));
            }
            Assembly assembly = LoadAssembly();
            // The class name is matched without regard to case, and a missing type yields null
            // instead of an exception.
            Type type = assembly.GetType(ClassName, false, true);
            if (type == null)
            {
                throw new Exception(string.Format("插件“{0}”的程序集“{1}”中没有类“{2}”。", Name, assembly.GetName().Name, ClassName));
            }
            // The class needs a public parameterless constructor, or Activator throws.
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// 载入插件所在的程序集：未指定时为本程序集；已载入的按名称取；
        /// 否则先找插件目录(AppConfig.BasePluginPath)下的文件，再按全名载入。
        /// </summary>
        protected Assembly LoadAssembly()
        {
            // With neither name set, the class is looked up in the assembly that holds PluginInfo.
            if (string.IsNullOrEmpty(AssemblyName) && string.IsNullOrEmpty(AssemblyFullName))
            {
                return typeof(PluginInfo).Assembly;
            }

            string simpleName = AssemblyName;
            // Example: "Sample.Plugins.DLL" becomes "Sample.Plugins", which is then compared with
            // loaded assembly names.
            if (!string.IsNullOrEmpty(simpleName) && simpleName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                simpleName = simpleName.Substring(0, simpleName.Length - 4);
            }
            if (string.IsNullOrEmpty(simpleName))
            {
                // With only a full name, its simple name is used. For example, "Sample,
                // Culture=neutral" gives "Sample".
                simpleName = new AssemblyName(AssemblyFullName).Name;
            }

            // An assembly already in the AppDomain is reused, matched by simple name without
            // regard to case, so it is not loaded a second time.
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Compare(a.GetName().Name, simpleName, true) == 0);
            if (loaded != null)
            {
                return loaded;
            }

            // The plugin directory is searched only for "<simple name>.dll".
            string file = Path.Combine(AppConfig.Instance.BasePluginPath, simpleName + ".dll");
            if (File.Exists(file))
            {
                return Assembly.LoadFrom(file);
            }
            // The full name is preferred when present. If neither the directory nor the load
            // context has the assembly, Assembly.Load throws.
            return Assembly.Load(string.IsNullOrEmpty(AssemblyFullName) ? simpleName : AssemblyFullName);
        }
    }
}
