namespace Belbeto.Framework
{
    /// <summary>
    /// 条件之间的关系，名称直接写入SQL。
    /// </summary>
    public enum Relation
    {
        AND,
        OR,
    }
}
