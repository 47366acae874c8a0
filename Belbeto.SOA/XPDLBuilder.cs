/*
 * Saves XPDL package files into one storage folder and loads them back as PackageType objects
 * cached by file name. The static methods share a lazily created singleton whose constructor
 * starts a FileSystemWatcher on the folder; its Changed event clears both the package cache and
 * the cached list of .xpdl paths, so the next request rereads from disk. The folder must exist
 * before the singleton is first used, because the watcher constructor throws for a missing
 * directory; PermissionRequire creates it. File names pass through GetStorageFilePath, which keeps
 * them inside the folder.
 */
using System;
using System.Collections;

using System.IO;
using System.Xml.Serialization;
using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;
using Belbeto.Configuration;

namespace Belbeto.SOA
{
    /// <summary>
    /// XPDL 构造器
    /// </summary>
    public class XPDLBuilder
    {
        /// <summary>
        /// XPDL包文件权限确认
        /// </summary>
        public static void PermissionRequire()
        {
            if (!Directory.Exists(XPDLStoragePath))
            {
                Directory.CreateDirectory(XPDLStoragePath);
            }
        }

        /// <summary>
        /// 设置自动保存XPDL包文件的路径
        /// </summary>
        public static void SetXPDLStoragePath(string path)
        {
            // Only later path lookups see the new value; a watcher already created keeps watching
            // the old folder.
            XPDLStoragePath = path;
        }

        /// <summary>
        /// 创建XPDL包文件
        /// </summary>
        /// <returns></returns>
        public static string CreateXPDL(string xpdlStr, string xpdlName)
        {
            string result = string.Empty;

            try
            {
                //文件名
                string fileName = null;
                // Path.GetExtension is empty only when the name has no extension, so "order"
                // becomes "order.xpdl" while "order.v2" is kept as is.
                if (string.IsNullOrEmpty(System.IO.Path.GetExtension(xpdlName)))
                {
                    fileName = xpdlName + ".xpdl";
                }
                else fileName = xpdlName;

                string filePath = GetStorageFilePath(fileName);

                // Malformed XML that has a declaration throws here, before the file is opened, so
                // nothing is written.
                xpdlStr = UXMLFormat.FormatXML(xpdlStr);

                using (StreamWriter write = new StreamWriter(filePath, false))
                {
                    write.Write(xpdlStr);
                }
            }
            catch (Exception ex)
            {
                // Errors are returned, not thrown: an empty string means the file was written,
                // otherwise the text is the exception message.
                result = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// 取得存储目录下指定文件的完整路径
        /// </summary>
        private static string GetStorageFilePath(string fileName)
        {
            // A null or empty storage path resolves against the current directory.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(XPDLStoragePath) ? "." : XPDLStoragePath);
            string fullPath = Path.GetFullPath(Path.Combine(XPDLStoragePath ?? string.Empty, fileName));
            // The trailing separator stops a sibling folder with the same prefix from passing:
            // with base C:\xpdl, the path C:\xpdl2\a.xpdl does not start with C:\xpdl\.
            string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? basePath : basePath + Path.DirectorySeparatorChar;

            // A name such as ..\a.xpdl resolves above the folder and is rejected with
            // ArgumentException.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The file name must refer to a file inside the XPDL storage folder.", "fileName");

            return fullPath;
        }

        /// <summary>
        /// XPDL Package 集合
        /// </summary>
        protected Hashtable Packages = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// XPDL构造器
        /// </summary>
        private XPDLBuilder()
        {
            if (XPDLFileWatcher == null)
            {
                XPDLFileWatcher = new FileSystemWatcher(XPDLStoragePath);
                XPDLFileWatcher.NotifyFilter = NotifyFilters.FileName
                    | NotifyFilters.Size
                    | NotifyFilters.LastWrite;
                XPDLFileWatcher.Changed += new FileSystemEventHandler(XPDLFileWatcher_Changed);
                XPDLFileWatcher.EnableRaisingEvents = true;
            }
        }

        protected static FileSystemWatcher XPDLFileWatcher = null;

        /// <summary>
        /// XPDL存放目录发生修改
        /// </summary>
        private void XPDLFileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Any change in the folder empties the whole cache rather than one entry.
            Instance.Packages.Clear();
            xpdlPackagePathList = null;
        }


        /// <summary>
        /// XPDL 包文件自动存储目录
        /// </summary>
        private static string XPDLStoragePath = AppConfig.Instance.XPDLStorage;

        private static XPDLBuilder instance;

        protected static XPDLBuilder Instance
        {
            get
            {
                if (instance == null) instance = new XPDLBuilder();

                return instance;
            }
        }

        /// <summary>
        /// XpdlPackagePathList
        /// </summary>
        public static string[] XPDLPackagePathList
        {
            get
            {
                // The file list is read once and reused until the watcher clears it.
                // Touching the instance starts the folder watcher before the list is cached.
                XPDLBuilder builder = Instance;
                if (xpdlPackagePathList == null)
                    xpdlPackagePathList =
                        Directory.GetFiles(XPDLStoragePath, "*.xpdl");

                return xpdlPackagePathList;
            }
        }

        private static string[] xpdlPackagePathList = null;

        /// <summary>
        /// 取得指定名称的Package
        /// </summary>
        public static PackageType GetPackageTypeByName(string packageName)
        {
            // The lock keeps two callers from both loading the same name, which would make
            // Hashtable.Add throw on the duplicate key.
            lock (InstanceObject)
            {
                if (!Instance.Packages.ContainsKey(packageName))
                {
                    FileStream file = null;
                    PackageType package = null;
                    XmlSerializer ser = new XmlSerializer(typeof(PackageType));

                    // The name is used exactly as the file name, with no .xpdl added here.
                    string xpdlPath = GetStorageFilePath(packageName);

                    // FileShare.ReadWrite lets the file be read while another process has it open
                    // for writing.
                    using (file = new FileStream(xpdlPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        package = (PackageType)ser.Deserialize(file);
                    Instance.Packages.Add(packageName, package);
                }
            }
            return Instance.Packages[packageName] as PackageType;
        }

        private static object InstanceObject = new object();
    }
}
