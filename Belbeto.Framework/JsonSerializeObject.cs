/*
 * Base for types that serialise themselves as JSON. It implements SerializeObject's Serialize and
 * Deserialize<T> by passing straight to SerializeObjectWrapper's JSON methods.
 */
using System;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.Xml.Serialization;

namespace Belbeto.Framework
{
    [Serializable]
    public abstract class JsonSerializeObject : SerializeObject
    {
        /// <summary>
        /// js对象序列化
        /// </summary>
        /// <returns>序列化后的json字符串</returns>
        public override string Serialize()
        {
            return SerializeObjectWrapper.SerializeToJSON(this);
        }

        /// <summary>
        /// json反序列化
        /// </summary>
        /// <typeparam name="T">延迟申明的类型</typeparam>
        /// <param name="s">序列化后的json字符串</param>
        /// <returns>反序列化获得的对象</returns>
        public override T Deserialize<T>(string s)
        {
            // Deserialize ignores the current instance and returns a new T built from s.
            return SerializeObjectWrapper.DesializeFromJson<T>(s);
        }
    }
}
