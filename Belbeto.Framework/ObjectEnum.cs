/*
 * Turns enum members into display data: a member's DescriptionAttribute text when present,
 * otherwise its name. The two GetDisplayName overloads look up one member by number or by name and
 * return an empty string when none matches. GetEnumList builds an ObjectEnum for each member and
 * caches the list per enum type in a shared static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace Belbeto.Framework
{
    public class ObjectEnum
    {
        private static Dictionary<object, List<ObjectEnum>> enumDict = new Dictionary<object, List<ObjectEnum>>();

        private static object InstanceObject = new object();

        public static string GetDisplayName(Type objEnum, short index)
        {
            foreach (Enum currentEnum in Enum.GetValues(objEnum))
            {
                // Enum.GetHashCode returns the hash of the underlying value, which for an
                // int-backed enum is the value itself. So index 2 matches the member whose value
                // is 2.
                if (currentEnum.GetHashCode() == index)
                {
                    FieldInfo fieldInfo = currentEnum.GetType().GetField(currentEnum.ToString());
                    object[] attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes.Count() > 0)
                    {
                        DescriptionAttribute attribute = attributes[0] as DescriptionAttribute;
                        return attribute.Description;
                    }
                    else
                        return currentEnum.ToString();
                }
            }

            return string.Empty;
        }

        public static string GetDisplayName(Type objEnum, string value)
        {
            foreach (Enum currentEnum in Enum.GetValues(objEnum))
            {
                // The comparison is ordinal and case-sensitive against the member name, not
                // against its description.
                if (currentEnum.ToString() == value)
                {
                    FieldInfo fieldInfo = currentEnum.GetType().GetField(currentEnum.ToString());
                    object[] attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes.Count() > 0)
                    {
                        DescriptionAttribute attribute = attributes[0] as DescriptionAttribute;
                        return attribute.Description;
                    }
                    else
                        return currentEnum.ToString();
                }
            }

            return string.Empty;
        }

        public static List<ObjectEnum> GetEnumList(Type objEnum)
        {
            // The check is repeated inside the lock so that two threads that both miss the cache
            // build and add the list only once. Dictionary.Add would throw on a second add.
            if (!enumDict.ContainsKey(objEnum))
            {
                lock (InstanceObject)
                {
                    if (!enumDict.ContainsKey(objEnum))
                    {
                        List<ObjectEnum> result = new List<ObjectEnum>();
                        foreach (Enum currentEnum in Enum.GetValues(objEnum))
                        {
                            ObjectEnum item = new ObjectEnum();

                            FieldInfo fieldInfo = currentEnum.GetType().GetField(currentEnum.ToString());
                            object[] attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                            if (attributes.Count() > 0)
                            {
                                DescriptionAttribute attribute = attributes[0] as DescriptionAttribute;
                                item.DisplayName = attribute.Description;
                            }
                            else
                            {
                                item.DisplayName = currentEnum.ToString();
                            }

                            // Index uses the same GetHashCode value that GetDisplayName(Type,
                            // short) compares. An item's Index can therefore be looked up again
                            // there when it fits in a short.
                            item.Index = currentEnum.GetHashCode();
                            item.Code = currentEnum.ToString();
                            result.Add(item);
                        }

                        enumDict.Add(objEnum, result);
                    }
                }
            }

            // The cached list object itself is returned, so any change a caller makes to it is
            // seen by every later caller for that type.
            return enumDict[objEnum];
        }

        public string DisplayName { get; set; }

        public string Code { get; set; }

        public int Index { get; set; }
    }
}
