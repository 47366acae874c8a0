/*
 * Plain key/value holders, with either one value or a list of values per key, plus a converter
 * that maps a string through a list of KeyValue pairs.
 */
using System;
using System.Collections.Generic;

namespace Belbeto.Framework
{
    [Serializable]
    public class KeyValue
    {
        public string Key
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }

    [Serializable]
    public class KeyValues
    {
        public string Key
        {
            get;
            set;
        }

        public List<string> Values
        {
            get;
            set;
        }
    }

    public class KeyValueConverter : IConverter<string, List<KeyValue>, string>
    {
        public string Convert(string obj, List<KeyValue> param)
        {
            // The first pair whose key equals obj exactly wins, using ordinal, case-sensitive
            // comparison. With no match obj comes back unchanged: for example, "2" against only
            // {"1","Yes"} returns "2".
            foreach (KeyValue kv in param)
            {
                if (kv.Key == obj)
                {
                    return kv.Value;
                }
            }

            return obj;
        }
    }
}
