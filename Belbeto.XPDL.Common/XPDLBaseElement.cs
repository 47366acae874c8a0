/*
 * Gives every XPDL element an Id and Name, stored as XML attributes, plus a list of extended
 * attributes, and lets callers read an attribute's Value or its element text and write a Value
 * back. The two readers and SetProperty all use the first attribute whose name matches exactly
 * (case-sensitive), so a value written with SetProperty is read back by GetExtendedAttributeValue
 * under the same name. The nested DataFields is a list of data fields with unique Ids that can
 * also be passed as event data.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using Belbeto.XPDL.Standard;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// XPDL 元素的基类：Id、Name 和扩展属性。活动、流程、参与者、转移都由它派生，
    /// 引擎的自定义设置(SysActName、ChoiceMode、RoleName 等)都存放在扩展属性中。
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
    public abstract class XPDLBaseElement
    {
        private string idField;
        private string nameField;
        /// <summary>
        /// Starts as an empty list, so a new or deserialized element can be queried without a null
        /// check; the public setter can still store null, which the methods below guard against.
        /// </summary>
        private ExtendedAttributes extendedAttributesField = new ExtendedAttributes();

        [XmlAttribute]
        public virtual string Id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [XmlAttribute]
        public virtual string Name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        /// <summary>
        /// 扩展属性；没有定义时为空集合，不为 null。
        /// </summary>
        [XmlArrayItem("ExtendedAttribute", IsNullable = false)]
        public ExtendedAttributes ExtendedAttributes
        {
            get { return this.extendedAttributesField; }
            set { this.extendedAttributesField = value; }
        }

        /// <summary>
        /// 取第一个同名扩展属性的 Value；没有该属性或没有 Value 时返回空串(调用方直接对结果调用 Equals)。
        /// </summary>
        public string GetExtendedAttributeValue(string name)
        {
            // Lookup goes through the string indexer, so when a name repeats, as with several
            // UnitId entries, only the first match is seen.
            ExtendedAttribute attribute = this.ExtendedAttributes == null ? null : this.ExtendedAttributes[name];
            if (attribute == null || attribute.Value == null)
            {
                return string.Empty;
            }
            return attribute.Value;
        }

        /// <summary>
        /// 取第一个同名扩展属性的元素文本(如 ExePlugin、KeyJoinAndExist 写在元素内容里)；没有时返回空串。
        /// </summary>
        public string GetExtendedAttributeText(string name)
        {
            ExtendedAttribute attribute = this.ExtendedAttributes == null ? null : this.ExtendedAttributes[name];
            if (attribute == null || attribute.Text == null)
            {
                return string.Empty;
            }
            // Mixed-content XML text can arrive as several string pieces; Concat joins them before
            // trimming, e.g. pieces " A" and "B " give "AB".
            return string.Concat(attribute.Text).Trim();
        }

        /// <summary>
        /// 把值写入同名扩展属性的 Value(没有则新增)，之后可用 GetExtendedAttributeValue 读回。
        /// </summary>
        public void SetProperty(string name, object value)
        {
            // Recreates the list if a caller set it to null, so the lookup and Add below do not
            // fail on a null list.
            if (this.ExtendedAttributes == null)
            {
                this.ExtendedAttributes = new ExtendedAttributes();
            }
            ExtendedAttribute attribute = this.ExtendedAttributes[name];
            // Only the first attribute with the name is updated; a new one is appended only when
            // none exists, and a null name makes Add throw ArgumentException.
            if (attribute == null)
            {
                attribute = new ExtendedAttribute();
                attribute.Name = name;
                this.ExtendedAttributes.Add(attribute);
            }
            // Convert.ToString turns a null value into an empty string and other values into their
            // string form, e.g. 5 becomes "5".
            attribute.Value = Convert.ToString(value);
        }

        #region DataFields
        /// <summary>
        /// 数据域集合。定义中的 &lt;DataFields&gt; 读入这里；运行时由宿主填入 CurrentParticipant、
        /// ProcessActivityData 等数据域，并作为事件参数(EventArgs)传给流程事件。
        /// </summary>
        [Serializable]
        [XmlType(Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
        public class DataFields : EventArgs, ICollection
        {
            /// <summary>
            /// Keeps DataField items in insertion order; every index, lookup and enumeration goes
            /// through this list.
            /// </summary>
            private ArrayList list = new ArrayList();

            /// <summary>
            /// Id 必须有且不能重复(按字符串值比较)。
            /// </summary>
            public int Add(DataField value)
            {
                if (value.Id == null)
                {
                    throw new ArgumentException("DataFieldID是必须的！");
                }
                foreach (DataField item in this.list)
                {
                    // Ids are compared with ==, which is case-sensitive, so "Amount" and "amount"
                    // can both be added; each Add scans the whole list.
                    if (item.Id == value.Id) throw new ArgumentException("重复的DataFieldID！");
                }
                return this.list.Add(value);
            }

            public DataField this[int index]
            {
                get { return (DataField)this.list[index]; }
            }

            /// <summary>
            /// 找不到时返回 null；GetDataFieldById 则抛出异常。
            /// </summary>
            public DataField this[string id]
            {
                get
                {
                    foreach (DataField item in this.list)
                    {
                        if (item.Id == id) return item;
                    }
                    return null;
                }
            }

            public DataField GetDataFieldById(string id)
            {
                DataField dataField = this[id];
                if (dataField == null)
                {
                    throw new ObjectNotFound("DataField Not Found! Id=" + id);
                }
                return dataField;
            }

            public int Count
            {
                get { return this.list.Count; }
            }

            public IEnumerator GetEnumerator()
            {
                return this.list.GetEnumerator();
            }

            /// <summary>
            /// CopyTo, IsSynchronized and SyncRoot pass straight to the list; no locking is done
            /// here, which is why IsSynchronized reports false.
            /// </summary>
            void ICollection.CopyTo(Array array, int index)
            {
                this.list.CopyTo(array, index);
            }

            bool ICollection.IsSynchronized
            {
                get { return false; }
            }

            object ICollection.SyncRoot
            {
                get { return this.list.SyncRoot; }
            }
        }
        #endregion
    }
}
