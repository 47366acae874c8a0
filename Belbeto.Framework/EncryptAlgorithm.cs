/*
 * Symmetric cipher choices; Des is an alias that shares the value of DES.
 */
namespace Belbeto.Framework
{
    /// <summary>
    /// 对称加密算法。
    /// </summary>
    public enum EncryptAlgorithm
    {
        DES,
        Des = DES,
        AES,
        TripleDES,
    }
}
