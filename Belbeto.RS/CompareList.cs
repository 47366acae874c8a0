/*
 * Compares lists by content with ordinal, case-sensitive string equality, so order matters: a, b
 * equals a, b but not b, a or A, b. GetHashCode folds the elements in the same order with the same
 * comparer, which keeps equal lists on equal hashes. Because the hash follows the contents, a list
 * must not change while it sits in a hash-based collection.
 */
using System;
using System.Collections.Generic;

namespace Belbeto.RS
{
    /// <summary>
    /// 分组值列表：按值比较的字符串列表，两个列表元素个数相同且逐个相等时视为相等，
    /// 用于判断一组分组值是否已出现（List.Contains）以及作为字典的值。
    /// </summary>
    [Serializable]
    public class CompareList : List<string>, IEquatable<CompareList>
    {
        public CompareList()
        {
        }

        public CompareList(IEnumerable<string> values)
            : base(values)
        {
        }

        public bool Equals(CompareList other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (this.Count != other.Count)
                return false;
            for (int i = 0; i < this.Count; i++)
            {
                if (!string.Equals(this[i], other[i], StringComparison.Ordinal))
                    return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CompareList);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (string value in this)
            {
                hash = unchecked(hash * 31 + (value == null ? 0 : StringComparer.Ordinal.GetHashCode(value)));
            }
            return hash;
        }
    }
}
