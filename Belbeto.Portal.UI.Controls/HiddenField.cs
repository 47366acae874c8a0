/*
 * HiddenFieldContainer is a standard hidden input whose value is replaced at render time with a
 * JSON array of entries. Each entry holds a field name, table name and value under the short keys
 * df, tn and val. The entries live in HiddenFieldCollection, and both the entry and the collection
 * implement IStateManager by hand, so the container's view state is just an array of three-string
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Web.UI;
using System.ComponentModel;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 自定义的服务端HIDDENFIELD控件，用于客户端访问服务器端中间数据
    /// </summary>
    [DataContract]
    public class HiddenField : IStateManager
    {
        /// <summary>
        /// This flag is only reported through IsTrackingViewState. No member here checks it before
        /// changing state.
        /// </summary>
        bool isTracking = false;

        /// <summary>
        /// 绑定数据字段名
        /// </summary>
        [DataMember(Name = "df")]
        [Category("Data")]
        public virtual string DataField
        {
            get;
            set;

        }
        /// <summary>
        /// 数据表名
        /// </summary>
        [DataMember(Name="tn")]
        [Category("Data")]
        public virtual string TableName
        {
            get;
            set;

        }

        /// <summary>
        /// 值
        /// </summary>
        [DataMember(Name="val")]
        [Category("Data")]
        public virtual string Value
        {
            get;
            set;

        }

        bool System.Web.UI.IStateManager.IsTrackingViewState
        {
            get { return isTracking; }
        }

        /// <summary>
        /// Reads back in the order SaveViewState wrote: table name, data field, value.
        /// Convert.ToString turns nulls into empty strings.
        /// </summary>
        void System.Web.UI.IStateManager.LoadViewState(object state)
        {
            if (state != null)
            {
                object[] os = (object[])state;
                TableName = Convert.ToString(os[0]);
                DataField = Convert.ToString(os[1]);
                Value = Convert.ToString(os[2]);
                
            }
        }

        object System.Web.UI.IStateManager.SaveViewState()
        {
            object[] os = new object[3];
            os[0] = TableName;
            os[1] = DataField;
            os[2] = Value;
            return os;
        }

        void System.Web.UI.IStateManager.TrackViewState()
        {
            isTracking = true;
        }
    }

    /// <summary>
    /// HiddenField 控件容器集合，用户定义统一的控件ID来运动服务端和客户端交互
    /// </summary>
    public class HiddenFieldCollection : List<HiddenField>, IStateManager
    {
        private bool isTracking = false;

        bool System.Web.UI.IStateManager.IsTrackingViewState
        {
            get { return isTracking; }
        }

        /// <summary>
        /// Appends a new entry for each saved array and loads that entry's state into it.
        /// </summary>
        void System.Web.UI.IStateManager.LoadViewState(object state)
        {
            if (state != null)
            {
                object[] os = (object[])state;
                for (int i = 0; i < os.Length; i++)
                {
                    HiddenField f = new HiddenField();
                    Add(f);
                    ((IStateManager)this[i]).LoadViewState(os[i]);
                }
            }
        }

        object System.Web.UI.IStateManager.SaveViewState()
        {
            object[] os = new object[this.Count];
            for (int i = 0; i < this.Count; i++)
            {
                // Each slot holds one entry's three-string array, in list order.
                os[i] = ((IStateManager)this[i]).SaveViewState();
            }
            return os;
        }

        void System.Web.UI.IStateManager.TrackViewState()
        {
            isTracking = true;
        }
    }
    /// <summary>
    /// 用于存储客户端中间数据的容器
    /// </summary>
    [ToolboxData("<{0}:HiddenFieldContainer runat=server></{0}:HiddenFieldContainer>")]
    public class HiddenFieldContainer : System.Web.UI.WebControls.HiddenField
    {
        private HiddenFieldCollection fields = null;

        public HiddenFieldCollection Fields
        {
            get
            {
                if (fields == null)
                {
                    fields = new HiddenFieldCollection();
                }
                return fields;
            }
            set
            {
                fields = value;
            }

        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The JSON is written into Value before the base renders, so the rendered input
            // carries the current Fields. For example, one entry gives
            // [{"df":"Name","tn":"T","val":"x"}].
            RenderHiddenValue(writer);
            base.Render(writer);
        }
        /// <summary>
        /// The container's entire view state is the Fields array. SaveViewState below returns only
        /// that, so the base HiddenField's own view state is not kept.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            ((IStateManager)Fields).LoadViewState(savedState);
        }


        protected override object SaveViewState()
        {
            return ((IStateManager)Fields).SaveViewState();
        }

        /// <summary>
        /// 建立客户端获取或保存HIDDENFIELD控件的JS代码
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void RenderHiddenValue(HtmlTextWriter writer)
        {
            // Entries are serialized with the DataMember names df, tn and val, not the property
            // names.
            System.Runtime.Serialization.Json.DataContractJsonSerializer ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(HiddenFieldCollection));
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                ser.WriteObject(ms, Fields);
                this.Value = Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
