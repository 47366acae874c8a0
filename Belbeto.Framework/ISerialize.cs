namespace Belbeto.Framework
{
    /// <summary>
    /// 可序列化对象接口
    /// </summary>
    public interface ISerialize
    {
        /// <summary>
        /// 序列化
        /// </summary>
        string Serialize();

        /// <summary>
        /// 反序列化
        /// </summary>
        T Deserialize<T>(string s);
    }
}
