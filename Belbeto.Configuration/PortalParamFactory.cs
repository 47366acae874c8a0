/*
 * Caches one PortalParam per key in a process-wide dictionary guarded by a single lock.
 * GetPortalParam builds and reads a PortalParam on the first request for a key and returns that
 * same object afterwards; ClearDict empties the cache so later requests read again.
 */
using System;
using System.Collections.Generic;

namespace Belbeto.Configuration
{
    /// <summary>
    /// 门户参数工厂
    /// </summary>
    public class PortalParamFactory
    {
        private static Dictionary<Object, PortalParam> PortalParamDict = new Dictionary<Object, PortalParam>();
        private static Object ParamObject = new object();

        /// <summary>
        /// 获取门户默认参数
        /// 如根据用户或角色获取fullname=项目全名,moduleid=模块Id
        /// </summary>
        /// <param name="param">用户Id</param>
        /// <returns></returns>
        public static PortalParam GetPortalParam<T>(T param)
        {
            lock (ParamObject)
            {
                // Only string and Guid type arguments build an entry; any other T returns null and
                // nothing is stored. A null key makes ContainsKey throw ArgumentNullException.
                if (!PortalParamDict.ContainsKey(param))
                {
                    Type t0 = typeof(T);
                    PortalParam portalParam = null;
                    if (t0 == typeof(String))
                    {
                        portalParam = new PortalParam(param.ToString());
                    }
                    else if (t0 == typeof(Guid))
                    {
                        // The Guid goes through its string form into the Guid constructor, which
                        // yields an equal value.
                        portalParam = new PortalParam(new Guid(param.ToString()));
                    }

                    if (portalParam != null)
                    {
                        // Read runs while the lock is held, so other callers wait. If it throws,
                        // nothing is added and the next request retries.
                        portalParam.Read();
                        PortalParamDict.Add(param, portalParam);
                    }
                    else
                    {
                        return null;
                    }
                }
                return PortalParamDict[param];
            }
        }

        public static void ClearDict()
        {
            lock (ParamObject)
            {
                PortalParamDict.Clear();
            }
        }
    }
}
