/*
 * Generic contract turning an object, guided by a parameter, into a result.
 */
namespace Belbeto.Framework
{
    /// <summary>
    /// 转换器接口：按参数把对象转换为结果。
    /// </summary>
    public interface IConverter<TObj, TParam, TResult>
    {
        TResult Convert(TObj obj, TParam param);
    }
}
