using System;

namespace Belbeto.Framework
{
    /// <summary>
    /// 可序列化的对象
    /// </summary>
    [Serializable]
    public abstract class SerializeObject : ISerialize
    {
        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public virtual string Serialize()
        {
            return SerializeObjectWrapper.SerializeToXml(this, GetType(), null);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual T Deserialize<T>(string s)
        {
            return (T)SerializeObjectWrapper.DesializeFromXml(s, GetType(), null);
        }
    }
}
