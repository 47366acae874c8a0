/*
 * Server control that renders a ul element and registers startup scripts that build a client-side
 * zTree from JSON. SetDataSource converts a DataTable to that JSON through
 * JsonTreeObjectEntity.Parse, using the configured id, parent and name columns plus any extra
 * attribute columns, and keeps it in view state. During rendering, RenderChildren registers one
 * script defining a page variable with the data and another calling $.fn.zTree.init with settings
 * from BuildSetting; both script keys include ClientID, so each tree on a page registers its own.
 * OnPreRender sets the ztree CSS class, and a hidden field child is rendered inside the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;
using Belbeto.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:ZTreeView runat=server></{0}:ZTreeView>")]
    [DefaultProperty("Text")]
    public class ZTreeView:CompositeControl
    {
        #region 类常量
        /// <summary>
        /// Suffix appended to ID to name the JS variable that holds the tree data, e.g. ID
        /// "deptTree" gives deptTree_ZTreeData.
        /// </summary>
        private const string ID_DATA_SUFFIX = "_ZTreeData";
        #endregion

        #region 构造函数
        public ZTreeView()
        { 
       
        }
        #endregion

        #region 设置项属性

        #region TreeView控件特殊设置项属性
        [Bindable(true)]
        [DefaultValue("ItemId")]
        [Category("自定义类别")]
        [Localizable(true)]
        [Description("数据表中Id列")]
        public string SelfIdColumn
        {
            get
            {
                // The view-state key is ItemId, not the property name; when unset the getter
                // returns an empty string, since the DefaultValue attribute does not set a value.
                String s = (String)ViewState["ItemId"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["ItemId"] = value;
            }
        }

        [Bindable(true)]
        [DefaultValue("ParentId")]
        [Category("自定义类别")]
        [Localizable(true)]
        [Description("数据表中的分层列")]
        public string ParentIdColumn
        {
            get
            {
                String s = (String)ViewState["ParentColumn"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["ParentColumn"] = value;
            }
        }

        [Bindable(true)]
        [DefaultValue("NameColumn")]
        [Category("自定义类别")]
        [Localizable(true)]
        [Description("数据表中名称列")]
        public string NameColumn
        {
            // Convert.ToString turns an unset (null) entry into an empty string.
            get { return Convert.ToString(ViewState["NameCol"]); }
            set { ViewState["NameCol"] = value; }
        }

        public string JsonData
        {
            get
            {
                return Convert.ToString(ViewState["Json"]);
            }
            set { ViewState["Json"] = value; }
        }

        /// <summary>
        /// 是否显示树节点图标
        /// </summary>
        public bool ShowIcon
        {
            get
            {
                // Stored as a bool but read back by string parsing; unset or unparsable gives
                // false, so icons are hidden unless ShowIcon is set to true.
                bool v = false;
                bool.TryParse(Convert.ToString(ViewState["showIcon"]), out v);
                return v;
            }
            set { ViewState["showIcon"] = value; }
        }
        public string OnClientClick
        {
            get
            {
                // Raw JavaScript, such as a function name, that BuildSetting places unquoted into
                // the settings.
                return Convert.ToString(ViewState["OnClientClick"]);
            }
            set { ViewState["OnClientClick"] = value; }
        }

        /// <summary>
        /// 存储Json数据的JS 变量
        /// </summary>
        private string JsonDataVarId
        {
            get { return ID + ID_DATA_SUFFIX; }
        }

        public string ExAttrs
        {
            // Comma-separated extra column names for Parse; entries are not trimmed, so "a, b"
            // yields "a" and " b".
            get { return Convert.ToString(ViewState["ExAttrs"]); }
            set { ViewState["ExAttrs"] = value; }
        }
        
        
        #endregion
        #endregion

        #region 控件实现方法
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // The outer tag is ul; its id is ClientID, which the init script selects.
                return HtmlTextWriterTag.Ul;
            }
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // Renders the hidden field child inside the ul before the scripts are registered.
            base.RenderChildren(writer);

          
            #region 写入与Json相关数据
            //1.生成Json数据
            string jsonData = string.IsNullOrEmpty(JsonData) ? Newtonsoft.Json.JsonConvert.Null : JsonData;
            // With no data the variable is set to null, e.g. var tree1_ZTreeData=null;.
            string jsonDataScript = "var " + JsonDataVarId + "=" + jsonData + ";";
            // The script key includes the ClientID, so each tree's data script is registered.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "ZTreeData" + ClientID, jsonDataScript, true);
            //2.FileTree setting配置
            string callback = null;
            if (!string.IsNullOrEmpty(OnClientClick))
            {
                callback = "onClick:" + OnClientClick;
            }
            
            // Uses ClientID as a jQuery selector, matching the id the ul is rendered with. The
            // tree settings are built by BuildSetting.
            string initTreeScript = string.Format(INIT_TREE_FORMAT, this.ClientID, BuildSetting(), JsonDataVarId);
            // Registered after the data script, whose variable the init call passes by name.
            ScriptManager.RegisterStartupScript(this, GetType(), "InitZTree" + ClientID, initTreeScript, true);
            
            #endregion
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            EnsureChildControls();
            // Set on every PreRender, overriding any CssClass assigned earlier.
            CssClass = "ztree";
        }

        protected override void CreateChildControls()
        {
            // Hidden field child; CompositeControl is a naming container, so its client id is
            // prefixed with the tree's ClientID.
            var hiSel = new System.Web.UI.WebControls.HiddenField();
            hiSel.ID = "hiSelId";
            Controls.Add(hiSel);
        }

        /// <summary>
        /// {0} is the ClientID, {1} the settings JSON and {2} the data variable name, so the data
        /// variable must already be defined when this runs.
        /// </summary>
        public const string INIT_TREE_FORMAT = "$.fn.zTree.init($(\"#{0}\"),{1},{2});";

        private class Setting
        {
            /// <summary>
            /// A null view or callback is left out of the JSON, so with icons shown and no click
            /// handler the settings serialize as {}.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public View view { get; set; }

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public Callback callback { get; set; }
        }

        private class View
        {
            public bool showIcon { get; set; }
        }

        private class Callback
        {
            /// <summary>
            /// JRaw writes the string verbatim, so the handler appears as code, e.g.
            /// "onClick":myClick, rather than as a quoted string.
            /// </summary>
            public JRaw onClick { get; set; }
        }

        /// <summary>
        /// 生成TreeView初始化Setting的Json串
        /// </summary>
        /// <returns></returns>
        private string BuildSetting()
        {
            string str = null;
            Setting setting = new Setting();

            // Only hiding icons is written; when ShowIcon is true the view entry is left out.
            if (!ShowIcon)
            {
                setting.view = new View();
                setting.view.showIcon = false;
            }

            if (!string.IsNullOrEmpty(OnClientClick))
            {
                setting.callback = new Callback();
                setting.callback.onClick = new JRaw(OnClientClick);
            }

            // E.g. ShowIcon false and OnClientClick "onNodeClick" give
            // {"view":{"showIcon":false},"callback":{"onClick":onNodeClick}}.
            str = JsonConvert.SerializeObject(setting);
            return str;
        }

        public void SetDataSource(DataTable dataSource)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            // Cleared first, so if Parse throws, JsonData stays null and the tree renders null
            // data instead of the previous data.
            JsonData = null;
            List<JsonTreeObjectEntity> jsonTreeList = null;
            string[] exAttrs = null;
            if (!string.IsNullOrEmpty(ExAttrs))
            {
                exAttrs = ExAttrs.Split(',');
            }
            // Column names are read from the properties above, so they must be set before this
            // call; the second argument is passed as null.
            jsonTreeList = JsonTreeObjectEntity.Parse(dataSource, null, SelfIdColumn, ParentIdColumn, NameColumn, exAttrs);

            JsonData = JsonConvert.SerializeObject(jsonTreeList, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });

        }

        #endregion
    }
}
