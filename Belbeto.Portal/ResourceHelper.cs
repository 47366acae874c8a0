/*
 * Keeps Chinese and English resource strings in memory, read from two .resources files whose paths
 * come from AppConfig. The static constructor loads both once. Lookups pick the English or the
 * Chinese dictionary and return the key itself when it is missing. SaveResInfo rewrites a file on
 * disk but leaves the loaded dictionaries unchanged until ResetRes reloads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Web;
using Belbeto.Framework;

namespace Belbeto.Portal
{
    /// <summary>
    /// 系统资源帮助类
    /// </summary>
    public class ResourceHelper
    {
        /// <summary>
        /// Only ResetRes locks on this; the first load runs in the static constructor, which the
        /// runtime runs once.
        /// </summary>
        private static object SyncRoot = new object();

        /// <summary>
        /// 默认情况下是资源中文文件路径
        /// </summary>
        public static string ResCNFilePath = AppConfig.Instance.ResourceCNFilePath;

        /// <summary>
        /// 默认情况下是资源英文文件路径
        /// </summary>
        public static string ResENFilePath = AppConfig.Instance.ResourceENFilePath; 

        /// <summary>
        /// 默认情况下是中文的资源数据集合
        /// </summary>
        public static Dictionary<Object, Object> myRes = null;

        /// <summary>
        /// 默认情况下是英文的资源数据集合
        /// </summary>
        public static Dictionary<Object, Object> myRes4En = null;

        /// <summary>
        /// 中文的资源数据集合
        /// </summary>
        public static Dictionary<Object, Object> MyRes
        {
            get { return myRes; }
        }

        /// <summary>
        /// 英文的资源数据集合
        /// </summary>
        public static Dictionary<Object, Object> MyRes4En
        {
            get { return myRes4En; }
        }

        /// <summary>
        /// Static field initializers run before this body, so ResCNFilePath and ResENFilePath are
        /// already set when InitResourceInfo reads them.
        /// </summary>
        static ResourceHelper()
        {
            InitResourceInfo();
        }

        /// <summary>
        /// 初始化资源信息
        /// </summary>
        private static void InitResourceInfo()
        {
            // Both files are read into fresh dictionaries, and the public fields are swapped only
            // at the end, so a reader never sees a dictionary while it is being filled.
            Dictionary<object, object> cnRes = new Dictionary<object, object>();
            Dictionary<object, object> enRes = new Dictionary<object, object>();
            try
            {                
                GetResByFileName(ResCNFilePath, cnRes);//获取默认是中文的文件数据集合
                GetResByFileName(ResENFilePath, enRes);//获取默认是英文的文件数据集合
            }
            catch (Exception e)
            {
                // A failure is only logged, and the dictionaries keep what they got so far. For
                // example, if the Chinese file fails, the English one is never read and stays
                // empty.
                LogHelper.WriteError(e);
            }
            myRes = cnRes;
            myRes4En = enRes;
        }
        /// <summary>
        /// 根据文件名字和数据字典集合取得存在的系统资源数据集合
        /// </summary>
        /// <param name="resFile">文件路径</param>
        /// <param name="dictRes">数据字典集合</param>
        private static void GetResByFileName(string resFile, Dictionary<Object, Object> dictRes)
        { 
            //判断是否有该文件，如果没有就创建一个该路径下带资源的文件
            if (!File.Exists(resFile))
            {
                // A missing file is first created as an empty resource file, so the reader below
                // always has a file to open and lookups fall back to returning keys.
                ResourceWriter srrw = new ResourceWriter(resFile);//创建一个
                srrw.Generate();//写入数据
                srrw.Close();//关闭文件
            }
            using (ResourceReader rr = new ResourceReader(resFile))//获取此文件
            {
                IDictionaryEnumerator ide = rr.GetEnumerator();
                while (ide.MoveNext())
                {
                    dictRes.Add(ide.Key, ide.Value);
                }
            }
        }

        /// <summary>
        /// 根据
        /// <param name="lang">根据语言时</param>
        /// <param name="key">查找的字典的key</param>
        /// </summary>
        /// <returns>返回查找键值对应的值</returns>
        public static object GetResValueByLangKey(string lang, object key)
        {
            // A null key gives null. lang is compared to en-us ignoring case, so EN-US picks
            // English and any other value, such as zh-cn, picks Chinese; a null lang throws
            // NullReferenceException.
            if (key == null)
            {
                return null;
            } 
            Dictionary<Object, Object> dict = new Dictionary<object, object>();
            //默认情况下 当要查询的是英文时采用英文的资源字典集合其他的情况下都是查找中文的资源集合
            if (lang.ToLower() == "en-us")
            {
                dict = MyRes4En;
            }
            else
            {
                dict = MyRes;
            }
            if (!dict.ContainsKey(key))
            {
                // A missing key returns the key itself, so an untranslated key appears as-is
                // instead of failing.
                return key;
            }
            return dict[key];
        }

        /// <summary>
        /// 根据资源类型查询出 键值对应的相应的语言的值
        /// </summary>
        /// <param name="type">资源类型</param>
        /// <param name="key">查找的key</param>
        /// <returns></returns>
        public static object GetResValueByLangKey(ResType type, object key)
        {
            if (key == null)
            {
                return null;
            }
            Dictionary<Object, Object> dict = new Dictionary<object, object>();

            // Only ResType.EN selects English; every other ResType uses the Chinese dictionary,
            // and a missing key again returns the key.
            if (type == ResType.EN)
            {
                dict = MyRes4En;
            }
            else
            {
                dict = MyRes;
            }
            if (!dict.ContainsKey(key))
            {
                return key;
            }
            return dict[key];
        }

        /// <summary>
        /// 传入资源类型 和字典的集合保存资源信息
        /// <param name="resType">保存资源的类型</param>
        /// <param name="dic">传入的是键值对字典的集合</param> 
        /// </summary>
        public static void SaveResInfo(ResType resType, Dictionary<string, string> dic)
        {
            // Only CN and EN map to a file; any other ResType leaves resPath null, and nothing is
            // written.
            string resPath = null;
            //根据资源的类型得到文件的路径
            switch (resType)
            {
                case ResType.CN:
                    resPath = ResCNFilePath;
                    break;
                case ResType.EN:
                    resPath = ResENFilePath;
                    break;
            }

            if (string.IsNullOrEmpty(resPath))
            {
                return;
            }

            //根据文件路径创建 资源编辑类
            using (ResourceWriter rw = new ResourceWriter(resPath))
            {
                // The file is rewritten from scratch with just these entries, so keys left out of
                // dic are gone from it. The in-memory dictionaries change only after ResetRes.
                foreach (var item in dic)
                {
                    string key = item.Key;
                    string value = item.Value;
                    rw.AddResource(key, value);
                }
                rw.Generate();//生成数据
                rw.Close();//关闭
            }
        }

        /// <summary>
        /// 重置系统资源缓存
        /// </summary>
        public static void ResetRes()
        {
            // The lock keeps two resets from loading at once. Lookups do not lock and see the old
            // dictionaries until the swap.
            lock (SyncRoot)
            {
                InitResourceInfo();
            }
        }
    }
}
