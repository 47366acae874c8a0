/*
 * Plain data holder for one view-design category; ParentId, Sort and the other values are stored
 * as given, with no checks.
 */
namespace Belbeto.SOA.Workflow
{
    /// <summary>
    /// 视图设计 分类（业务 or 管理）
    /// </summary>
    public class FormScope
    {
        public string ScopeId { get; set; }
        public string ScopeName { get; set; }
        public string Label { get; set; }
        public int Sort { get; set; }
        public string ParentId { get; set; }

        public string ScopeIcon { get; set; }
    }
}
