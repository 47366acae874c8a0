/*
 * Uses reflection to find an entity type's mapped properties, key properties and business-label
 * properties, and caches each list per type so reflection runs once per type. TypePropertiesCache
 * is the base list, and the key and label lookups filter it, so a property excluded by
 * [Write(false)] can be neither a key nor a label. The three caches are static and shared across
 * threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belbeto.Framework
{
    /// <summary>
    /// 实体映射信息：按实体类型缓存其可写属性、主键属性（[Key]）与业务标签属性（[BizLabel]）。
    /// </summary>
    public static class SqlMapperExtensions
    {
        /// <summary>
        /// Keyed by RuntimeTypeHandle, and entries are never removed; in a race GetOrAdd may build
        /// a list twice but stores only one.
        /// </summary>
        private static readonly ConcurrentDictionary<RuntimeTypeHandle, IEnumerable<PropertyInfo>> typeProperties = new ConcurrentDictionary<RuntimeTypeHandle, IEnumerable<PropertyInfo>>();
        private static readonly ConcurrentDictionary<RuntimeTypeHandle, IEnumerable<PropertyInfo>> keyProperties = new ConcurrentDictionary<RuntimeTypeHandle, IEnumerable<PropertyInfo>>();
        private static readonly ConcurrentDictionary<RuntimeTypeHandle, IEnumerable<PropertyInfo>> bizProperties = new ConcurrentDictionary<RuntimeTypeHandle, IEnumerable<PropertyInfo>>();

        /// <summary>
        /// 实体的属性：可读的公共实例属性，不含索引器与标记 [Write(false)] 的属性
        /// </summary>
        public static IEnumerable<PropertyInfo> TypePropertiesCache(Type type)
        {
            // Indexers are dropped because they need arguments to be read; ToList stores the
            // result so later enumerations don't repeat the reflection.
            return typeProperties.GetOrAdd(type.TypeHandle, h => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsWriteable(p))
                .ToList());
        }

        /// <summary>
        /// 实体的主键属性：标记 [Key] 的属性；没有时取名为 Id 的属性（不区分大小写）
        /// </summary>
        public static IEnumerable<PropertyInfo> KeyPropertiesCache(Type type)
        {
            return keyProperties.GetOrAdd(type.TypeHandle, h =>
            {
                List<PropertyInfo> all = TypePropertiesCache(type).ToList();
                // Inherited [Key] attributes count, and several keyed properties form a composite
                // key.
                List<PropertyInfo> keys = all.Where(p => p.GetCustomAttributes(typeof(KeyAttribute), true).Length > 0).ToList();
                if (keys.Count == 0)
                {
                    // The fallback applies only when no [Key] exists, e.g. a property named ID
                    // then becomes the key; with neither, the list is empty.
                    PropertyInfo id = all.FirstOrDefault(p => string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase));
                    if (id != null)
                        keys.Add(id);
                }
                return keys;
            });
        }

        /// <summary>
        /// 实体的业务标签属性：标记 [BizLabel] 的属性（如业务标识 BizId、显示名称 Label）
        /// </summary>
        public static IEnumerable<PropertyInfo> BizPropertiesCache(Type type)
        {
            return bizProperties.GetOrAdd(type.TypeHandle, h => TypePropertiesCache(type)
                .Where(p => p.GetCustomAttributes(typeof(BizLabelAttribute), true).Length > 0)
                .ToList());
        }

        private static bool IsWriteable(PropertyInfo property)
        {
            // Without exactly one directly declared [Write], the property counts as writeable;
            // otherwise that attribute's Write flag decides.
            object[] attributes = property.GetCustomAttributes(typeof(WriteAttribute), false);
            if (attributes.Length != 1)
                return true;
            return ((WriteAttribute)attributes[0]).Write;
        }
    }
}
