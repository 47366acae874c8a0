/*
 * Holds one task's value for one custom field, identified by TaskId and FieldId and serialized as
 * a data contract. It raises PropertyChanged when FieldValue changes so that bound views can
 * refresh.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Belbeto.GanttLib.ContractType
{
    [DataContract]
    public class CustomFieldValue : INotifyPropertyChanged
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }

        /// <summary>
        /// 任务对应的自定义字段ID
        /// </summary>
        [DataMember]
        public string FieldId { get; set; }

        /// <summary>
        /// Backing field, so the setter can compare against the previous value before it notifies.
        /// </summary>
        private object fieldValue;
        /// <summary>
        /// 字段值
        /// </summary>
        [DataMember]
        public object FieldValue
        {
            get { return fieldValue; }
            set 
            {
                // Both operands are object, so this compares references: a new boxed 5 replacing
                // an earlier boxed 5 still counts as a change and raises the event.
                if(fieldValue != value)
                {
                    this.fieldValue = value;
                    NotifyPropertyChanged("FieldValue");
                }
            }
        }

        /// <summary>
        /// 字段是否有更新
        /// </summary>
        [DataMember]
        public bool IsDirty { get; set; }

        #region INotifyPropertyChanged的实现

        /// <summary>
        /// INotifyPropertyChanged.PropertyChanged事件实现
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性值更改的方法封装
        /// </summary>
        /// <param name="prop">属性名称</param>
        public void NotifyPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)//如果属性发生变化
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));//则通知客户端
        }
        #endregion
    }
}
