/*
 * Resolves the named parameters used in system rule expressions into strings, and lists the names
 * that are available. Common parameters come from the clock or a new id. User and workflow
 * parameters are read by reflection from a public property of the given object. The list methods
 * return the enum names or the properties marked browsable. An unknown name or an unhandled type
 * yields an empty string rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbeto.Organization.Standard;
using System.Reflection;
using Belbeto.Framework;
using System.ComponentModel;
using Belbeto.SqlDialect;

namespace Belbeto.SOA
{
    /// <summary>
    /// 参数工厂对象，用于解析系统规则表达式中出现的固有参数。
    /// </summary>
    public class InherentParamFactory
    { 

        /// <summary>
        /// 解析公共参数
        /// </summary>
        /// <param name="type">公共参数类型</param>
        /// <returns>公共参数的值</returns>
        public static string ResolveCommonParam(CommonParamType type)
        {
            string ret = string.Empty;
            // Any enum value without a case here returns the empty string.
            switch (type)
            { 
                case CommonParamType.Date:
                    ret = DateTime.Now.ToString(AppConfig.Instance.DateStringFormat);
                    break;
                case CommonParamType.DateTime:
                    ret = DateTime.Now.ToString(AppConfig.Instance.DateTimeStringFormat);
                    break;
                case CommonParamType.Guid:
                    // A new Guid is created on each call, so every Guid parameter gets a different
                    // id.
                    ret = SqlDialectFactory.ConvertGuidToId(Guid.NewGuid());
                    break;

            }
            return ret;
        }

        /// <summary>
        /// 解析用户参数
        /// </summary>
        /// <param name="propName">用户属性名称</param>
        /// <param name="user">用户</param>
        /// <returns>用户参数的值</returns>
        public static string ResolveUserParam(string propName, User user)
        {
            string ret = string.Empty;
            // GetType is called before the null check, so a null user must not be passed.
            Type type = user.GetType();
            // GetProperty matches public properties by exact, case-sensitive name on the runtime
            // type, so properties of a subclass are found too.
            PropertyInfo prop = type.GetProperty(propName);
            if (prop != null && user != null)
            {
                ret = Convert.ToString(prop.GetValue(user, null));
            }
            return ret;
        }

        public static string ResolveWorkflowParam(string propName, IMatchFlagContext iContext)
        {
            string ret = string.Empty;
            Type type = iContext.GetType();
            // Looks on the context's runtime type, so properties of the concrete class, not only
            // those of the interface, can be read.
            PropertyInfo prop = type.GetProperty(propName);
            if (prop != null && iContext != null)
            {
                ret = Convert.ToString(prop.GetValue(iContext, null));
            }
            return ret;
        }

        /// <summary>
        /// 获取公共参数
        /// </summary>
        /// <returns></returns>
        public static List<string> GetCommonParams()
        {
            List<string> ret = new List<string>();
            // Enum.GetNames returns the names ordered by their underlying values.
            ret.AddRange(Enum.GetNames(typeof(CommonParamType)));
            return ret;
        }

        /// <summary>
        /// 得到指定模型的参数 
        /// </summary>
        /// <param name="types"></param>
        /// <returns></returns>
        public static List<string> GetModelParams(params Type[] types)
        {
            List<string> ret = new List<string>();
            foreach (Type type in types)
            {
                // Only public properties marked [Browsable(true)] are listed; unmarked and
                // [Browsable(false)] ones are left out, and a name found on two types appears
                // twice.
                PropertyInfo[] props = type.GetProperties();
                ret.AddRange(from p in props
                             where p.GetCustomAttributes(typeof(BrowsableAttribute), false).Length > 0 &&
                             p.GetCustomAttributes(typeof(BrowsableAttribute), false)[0].Equals(BrowsableAttribute.Yes)
                             select p.Name);
            }
            return ret;
        }
    }
}
