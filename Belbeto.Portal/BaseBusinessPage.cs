/*
 * Serves as a base ASP.NET page that maps one business record, spread over one or more database
 * tables, onto form controls and back. BusinessObjectData pairs each table name with the SELECT
 * text that finds the record. LoadData runs each query and ControlDataBind pushes the first row
 * into controls carrying a Field attribute. SaveData reloads the same rows, lets ControlSaveData
 * copy control values back and writes all tables in one UpdateDataSet call under
 * GlobalTransaction. The data and id survive postbacks in view state, ActionType from the query
 * selects create, modify or read behaviour, and Dict column metadata drives field masking.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Common;
using System.Web.UI;
using System.IO;
using Belbeto.SqlDialect;
using Belbeto.Framework;
using Belbeto.Organization.Standard;
using Belbeto.Portal.UI.Controls;
using Belbeto.Portal.ACL;

namespace Belbeto.Portal
{
    /// <summary>
    /// 业务基础页面
    /// </summary>
    public class BaseBusinessPage : BasePage, IBusinessObject, Belbeto.SOA.ITransactionObject, IObjectSecurity
    {
        /// <summary>
        /// 表示业务表标志的字段名称
        /// </summary>
        public const string FIELD_FLAG_NAME = "flag";

        #region 属性
        /// <summary>
        /// Keys are table names and values are the SELECT statements that locate the record in that
        /// table; once it holds more than one entry, ControlDataBind and ControlSaveData start
        /// matching each control's TableName attribute against the row's table.
        /// </summary>
        private Dictionary<string, string> businessObjectData;
        /// <summary>
        /// 业务对象数据
        /// </summary>
        public Dictionary<string, string> BusinessObjectData
        {
            set
            {
                businessObjectData = value;
            }
            get
            {
                // Created lazily so callers and the Count checks can use the property without a
                // null test; LoadViewState replaces it with the round-tripped dictionary.
                if (businessObjectData == null)
                {
                    businessObjectData = new Dictionary<string, string>();
                }
                return businessObjectData;
            }
        }


        private string businessObjectId;
        /// <summary>
        /// 业务对象ID
        /// </summary>
        public string BusinessObjectId
        {
            set
            {
                businessObjectId = value;
            }
            get
            {               
                // Resolution order: an explicitly set or view-state-restored value, then the bizId
                // request value upper-cased, then a freshly generated id. Once resolved the value
                // stays in the field, and SaveViewState reads it on every render, so a generated
                // id stays the same across postbacks of a new record.
                if (string.IsNullOrEmpty(businessObjectId))
                {
                    // The Request indexer looks in the query string, form, cookies and server
                    // variables in turn, so a posted bizId field also counts.
                    if (string.IsNullOrEmpty(Request["bizId"]))
                    {
                        // A new GUID is passed through the SQL dialect's conversion to get the id
                        // text.
                        businessObjectId = SqlDialect.SqlDialectFactory.ConvertGuidToId(Guid.NewGuid());
                    }
                    else
                    {
                        businessObjectId = Request["bizId"].ToUpper();
                    }
                }
                return businessObjectId;
            }
        }


        /// <summary>
        /// 业务对象名称
        /// </summary>
        public string BusinessObjectName
        {
            get;
            set;
        }

        /// <summary>
        /// 附件自身路径
        /// </summary>
        protected virtual string AttchmentSelfFolder
        {
            get
            {
                // Returns the text of false as given by Boolean.FalseString; being virtual, a
                // derived page can supply its own value.
                return System.Boolean.FalseString;
            }
        }

        /// <summary>
        /// 标识数据是否为临时数据
        /// </summary>
        public bool IsTempData { get; set; }
        #endregion

        #region 事件
        /// <summary>
        /// 当保存业务对象数据时触发
        /// </summary>
        public event DataActionHandler SavingData;

        /// <summary>
        /// 当从数据库中读取数据时触发
        /// </summary>
        public event DataActionHandler LoadingData;

        /// <summary>
        /// 当从数据库中读取数据完成后触发
        /// </summary>
        public event DataActionHandler DataLoaded;
        #endregion




        #region 方法
        /// <summary>
        /// Parsed from the actiontype request value on every read; a missing or non-numeric value
        /// leaves TryParse's result at 0, which is cast straight to AccessLevel, so callers get the
        /// AccessLevel value 0.
        /// </summary>
        public virtual AccessLevel ActionType
        {
            get
            {
                int result = 0;
                try
                {
                    // TryParse does not throw on bad or null text; it just sets result to 0.
                    int.TryParse(Request["actiontype"], out result);
                }
                catch { }
                return (AccessLevel)result;
            }
        }


        /// <summary>
        /// 转移为修改模式
        /// </summary>
        public void TransferToModify(bool saved)
        {
            // With saved true the redirected page gets isSuccess=1, which OnInit turns into a
            // success message on the next GET.
            TransferObject(saved, AccessLevel.Modify);
        }

        /// <summary>
        /// 转移为新建模式
        /// </summary>
        public void TransferToCreate(bool saved)
        {
            // Moving to create mode drops bizid from the query, so the next request generates a
            // fresh id.
            TransferObject(saved, AccessLevel.Create);
        }

        /// <summary>
        /// 由一种操作类型，转移为另外一种类型
        /// </summary>
        protected void TransferObject(bool isSaved, AccessLevel level)
        {
            // Rebuilds the current query string argument by argument, rewriting actiontype to the
            // target level's number and dropping bizid whenever either the current or the target
            // mode is Create.
            System.Collections.Specialized.NameValueCollection nameValues = Request.QueryString;
            string url = "?";
            for (int i = 0; i < nameValues.Count; i++)
            {
                string argName = nameValues.GetKey(i);
                string argValue = nameValues[i];

                // For example, leaving a create page for modify mode drops the old bizid argument
                // here, and the block below re-adds bizid with BusinessObjectId, which holds the
                // id generated or restored for the new record.
                if ((ActionType == AccessLevel.Create || level == AccessLevel.Create) && string.Compare(argName, "bizid", true) == 0)
                    continue;

                if (string.Compare(argName, "actiontype", true) == 0)
                {
                    // GetHashCode on an enum value returns its underlying integer, so the query
                    // carries the numeric access level, not the member name.
                    argValue = level.GetHashCode().ToString();
                }
                url = url + argName + "=" + argValue + "&";
            }
            // The search runs over the whole built text, names and values alike, ignoring case;
            // bizid is appended only for Modify targets, so a modify URL carries the record id
            // even when the incoming query lacked it.
            if (url.IndexOf("bizid", StringComparison.OrdinalIgnoreCase) < 0 && level == AccessLevel.Modify)
            {
                url = url + "bizid" + "=" + this.BusinessObjectId;
            }

            // Appended unless the built query already contains the marker after another argument.
            if (isSaved && url.IndexOf("&isSuccess=1") == -1)
            {
                url += "&isSuccess=1";
            }
            // Passing false leaves the response open, so the rest of the page lifecycle still runs
            // after the redirect is issued; code after a transfer call is not cut off.
            Response.Redirect(Request.Url.AbsolutePath + url, false);
        }

        /// <summary>
        /// 压缩ViewState
        /// </summary>
        protected bool CompressFormViewState
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// When CompressFormViewState is false this is plain base persistence; otherwise control
        /// state goes to the persister as is, and view state is serialized with LosFormatter,
        /// compressed to Base64 and stored before Save.
        /// </summary>
        protected override void SavePageStateToPersistenceMedium(object state)
        {
            if (!CompressFormViewState)
            {
                base.SavePageStateToPersistenceMedium(state);
                return;
            }
            PageStatePersister psp = PageStatePersister;
            object viewState;
            if (state is Pair)
            {
                Pair statePair = (Pair)state;
                psp.ControlState = statePair.First;
                viewState = statePair.Second;
            }
            else
                viewState = state;

            LosFormatter _serializer = new LosFormatter();
            StringWriter writer = new StringWriter();

            _serializer.Serialize(writer, viewState);
            string viewStateString = CompressHelper.CompressToBase64(writer.ToString(), CompressAlgorithm.SharpZipLib);
            psp.ViewState = viewStateString;
            psp.Save();
        }

        /// <summary>
        /// Reverse of the save path: loads the persister, decompresses and deserializes view state,
        /// and pairs it again with control state in the Pair shape the page framework expects.
        /// </summary>
        protected override object LoadPageStateFromPersistenceMedium()
        {
            if (!CompressFormViewState)
            {
                return base.LoadPageStateFromPersistenceMedium();
            }
            PageStatePersister psp = PageStatePersister;
            psp.Load();
            string compressedString = CompressHelper.DeCompressFromBase64(psp.ViewState.ToString(), CompressAlgorithm.SharpZipLib);

            LosFormatter _serializer = new LosFormatter();
            return new Pair(psp.ControlState, _serializer.Deserialize(compressedString));
        }

        /// <summary>
        /// Wraps base view state with the business data and id in a fixed three-slot array;
        /// LoadViewState reads the slots by position, so both methods must keep the same order.
        /// Reading BusinessObjectId here fixes a generated id before the first render.
        /// </summary>
        protected override object SaveViewState()
        {
            return new object[3] { base.SaveViewState(), BusinessObjectData, BusinessObjectId };
        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                // Assumes the shape written by SaveViewState; slot 2 holds the id read through the
                // getter, which generates one when none is set.
                object[] state = (object[])savedState;

                base.LoadViewState(state[0]);

                // A null slot becomes an empty dictionary so later Count checks and loops still
                // work.
                this.BusinessObjectData = state[1] == null ? new Dictionary<string, string>() : (Dictionary<string, string>)state[1];
                this.BusinessObjectId = state[2].ToString();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Only on the first GET after a saving TransferObject redirect; postbacks of that page
            // don't repeat the message.
            if (Request["isSuccess"] == "1" && !IsPostBack)
            {
                ShowJQueryMsg(true, string.Empty);
            }
            base.OnInit(e);
        }

        /// <summary>
        /// 得到DataRow的字段列表
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetFields(DataRow row)
        {
            // Maps each lower-cased column name to its real name, letting callers test for a
            // column with a lower-case key such as createdate regardless of how the table spells
            // it.
            int fieldCount = row.Table.Columns.Count;
            Dictionary<string, string> fields = new Dictionary<string, string>(fieldCount);
            for (int i = 0; i < fieldCount; i++)
            {
                fields.Add(row.Table.Columns[i].ColumnName.ToLower(), row.Table.Columns[i].ColumnName);
            }
            return fields;
        }


        /// <summary>
        /// 将从数据库中读取的数据绑定到控件上
        /// </summary>
        /// <param name="row"></param>
        /// <param name="controls"></param>
        protected virtual void ControlDataBind(DataRow row, Control controls)
        {
            // Walks only the direct children of controls, recursing into panels, HTML containers
            // and update panels; a child binds only when it carries a Field attribute naming a
            // column of row.
            string fieldname = string.Empty;
            string tableFieldname = string.Empty;
            string tableName = string.Empty;
            // With several tables in BusinessObjectData this method runs once per table's row, so
            // each control must name its table in TableName and is skipped for other tables; with
            // a single table TableName is ignored.
            string curTableName = row.Table.TableName;
            Dictionary<string, string> fields = GetFields(row);
            foreach (Control control in controls.Controls)
            {
                if (control is RadioButtonList)
                {
                    RadioButtonList ctl = control as RadioButtonList;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    // Example: with two entries, a TextBox with TableName Orders is filled only
                    // while row.Table.TableName is Orders in any casing.
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }

                    // An empty value leaves the list's current selection alone, and a value
                    // matching no item changes nothing either.
                    if (string.Empty != row[fieldname].ToString())
                    {
                        ListItem item = ctl.Items.FindByValue(row[fieldname].ToString());
                        if (item != null)
                        {
                            // Clears every other selection first so only the matching item ends up
                            // selected.
                            foreach (ListItem li in ctl.Items)
                            {
                                li.Selected = false;
                            }
                            item.Selected = true;
                        }
                    }
                }
                else if (control is Label)
                {
                    Label ctl = control as Label;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    ctl.Text = row[fieldname].Format();
                }
                else if (control is LightObjectSelector)
                {
                    LightObjectSelector ctl = control as LightObjectSelector;
                    //数据匹配XML对象查询结果控件
                    string xmlField = ctl.XmlField;
                    string xmlTableName = ctl.XmlTableName;
                    if (xmlField != null)
                    {
                        if (string.Compare(curTableName, xmlTableName, true) == 0)
                        {
                            ctl.ResultXml = row[xmlField].Format();
                        }
                    }
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    ctl.Value = row[fieldname].Format();
                }
                else if (control is TextBox)
                {
                    TextBox ctl = control as TextBox;
                    fieldname = (control as TextBox).Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Whole-date text boxes show the parsed value as year-month-day hours:minutes,
                    // dropping seconds; DateTime.Parse uses the current culture and throws on text
                    // it cannot read. Empty cells fall through to the plain branch.
                    if (ctl.CssClass == "kpms-textbox-wholedate" && !string.IsNullOrEmpty(row[fieldname].ToString()))
                    {
                        ctl.Text = DateTime.Parse(row[fieldname].ToString()).ToString("yyyy-MM-dd HH:mm");
                    }
                    else
                    {
                        ctl.Text = row[fieldname].Format();
                    }
                }
                else if (control is HtmlInputText)
                {
                    HtmlInputText ctl = control as HtmlInputText;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Same date handling as the TextBox branch, keyed on the class attribute
                    // instead of CssClass.
                    if (ctl.Attributes["class"] == "kpms-textbox-wholedate" && !string.IsNullOrEmpty(row[fieldname].ToString()))
                    {
                        ctl.Value = DateTime.Parse(row[fieldname].ToString()).ToString("yyyy-MM-dd HH:mm");
                    }
                    else
                    {
                        ctl.Value = row[fieldname].Format();
                    }
                }
                else if (control is CheckBox)
                {
                    CheckBox ctl = control as CheckBox;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    (control as CheckBox).Checked = row[fieldname].ParseBool();
                }
                else if (control is DropDownList)
                {
                    DropDownList ctl = control as DropDownList;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Clearing the selection first means a value not in the list leaves nothing
                    // selected outside read mode.
                    ctl.SelectedIndex = -1;
                    ListItem item = ctl.Items.FindByValue(row[fieldname].ToString());
                    if (item != null)
                    {
                        item.Selected = true;
                    }
                    else if (ActionType == AccessLevel.Read && !string.IsNullOrEmpty(row[fieldname].ToString()))
                    {
                        // In read mode an unknown non-empty value is added as its own item and
                        // selected, so the stored value still shows even when it is no longer
                        // among the options.
                        ListItem otherItem = new ListItem(row[fieldname].ToString(), row[fieldname].ToString());
                        ctl.Items.Add(otherItem);
                        ctl.SelectedValue = row[fieldname].ToString();
                    }
                }
                else if (control is HtmlInputHidden)
                {
                    HtmlInputHidden ctl = control as HtmlInputHidden;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Hidden fields and hyperlinks take the raw ToString text rather than the
                    // formatted one.
                    ctl.Value = row[fieldname].ToString();
                }
                else if (control is HyperLink)
                {
                    HyperLink ctl = control as HyperLink;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    ctl.NavigateUrl = row[fieldname].ToString();
                }
                else if (control is HtmlTextArea)
                {
                    // HtmlTextArea derives from HtmlContainerControl, so it has to be tested
                    // before the container branch below or it would be recursed into instead of
                    // bound.
                    HtmlTextArea ctl = control as HtmlTextArea;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    ctl.Value = row[fieldname].Format();
                }
                else if (control is Panel || control is HtmlContainerControl)
                {
                    // Recursion keeps the same row, so nested controls follow the same Field and
                    // TableName rules.
                    ControlDataBind(row, control);
                }
                else if (control is UpdatePanel)
                {
                    // UpdatePanel content sits in ContentTemplateContainer, not in the panel's own
                    // Controls list, hence the explicit descent.
                    UpdatePanel ctl = control as UpdatePanel;
                    ControlDataBind(row, ctl.ContentTemplateContainer);
                }
                // Masking pass, run after the value is bound: only non-container controls are
                // checked, by finding the Dict column whose Code matches fieldname ignoring case.
                if (Dict != null)
                {
                    if (!(control is Panel) && !(control is HtmlContainerControl) && !(control is UpdatePanel))
                    {
                        Belbeto.Portal.BDM.Column nowCol = Dict.Columns.Find(p =>
                        {
                            return string.Compare(p.Code, fieldname, true) == 0;
                        });
                        if (nowCol != null)
                        {
                            if (nowCol.AccessLevel.HasValue)
                            {
                                // A column is protected when its AccessLevel equals the numeric
                                // Denied value and it has a positive PermissionLevel.
                                if (nowCol.AccessLevel.Value == AccessLevel.Denied.GetHashCode())
                                {
                                    if (nowCol.PermissionLevel.HasValue)
                                    {
                                        if (nowCol.PermissionLevel.Value > 0)
                                        {
                                            String nowText = row[fieldname].Format();
                                            Boolean isProtect = false;
                                            // Masking applies only in read mode, when field
                                            // permissions are required and the current field level
                                            // is below the column's; e.g. PermissionLevel 3 with
                                            // CurrentFieldLevel 2 masks, CurrentFieldLevel 3 does
                                            // not.
                                            if (ActionType == AccessLevel.Read)
                                            {
                                                if (RequireFiledPermission)
                                                {
                                                    if (CurrentFieldLevel < nowCol.PermissionLevel.Value)
                                                    {
                                                        isProtect = true;
                                                    }
                                                }
                                            }
                                            // Each control type hides its value its own way: texts
                                            // become a run of mask characters of equal length,
                                            // list items and check boxes also lose their
                                            // selection, and a drop-down gets an extra masked item
                                            // that is selected.
                                            if (control is RadioButtonList)
                                            {
                                                RadioButtonList ctl = control as RadioButtonList;
                                                if (isProtect)
                                                {
                                                    foreach (ListItem li in ctl.Items)
                                                    {
                                                        li.Text = GetStarText(li.Text);
                                                        li.Selected = false;
                                                    }
                                                }
                                            }
                                            else if (control is Label)
                                            {
                                                Label ctl = control as Label;
                                                if (isProtect)
                                                {
                                                    ctl.Text = GetStarText(nowText);
                                                }
                                            }
                                            else if (control is LightObjectSelector)
                                            {
                                                LightObjectSelector ctl = control as LightObjectSelector;
                                                if (isProtect)
                                                {
                                                    ctl.Value = GetStarText(nowText);
                                                }
                                            }
                                            else if (control is TextBox)
                                            {
                                                TextBox ctl = control as TextBox;
                                                if (isProtect)
                                                {
                                                    ctl.Text = GetStarText(nowText);
                                                }
                                            }
                                            else if (control is HtmlInputText)
                                            {
                                                HtmlInputText ctl = control as HtmlInputText;
                                                if (isProtect)
                                                {
                                                    ctl.Value = GetStarText(nowText);
                                                }
                                            }
                                            else if (control is CheckBox)
                                            {
                                                CheckBox ctl = control as CheckBox;
                                                if (isProtect)
                                                {
                                                    // Check boxes mask their caption rather than a
                                                    // stored value and are shown unchecked.
                                                    ctl.Text = GetStarText(ctl.Text);
                                                    ctl.Checked = false;
                                                }

                                            }
                                            else if (control is DropDownList)
                                            {
                                                DropDownList ctl = control as DropDownList;
                                                if (isProtect)
                                                {
                                                    // Using the masked text as both text and value lets
                                                    // SelectedValue pick the new item.
                                                    String starText = GetStarText(nowText);
                                                    ListItem starItem = new ListItem(starText, starText);
                                                    ctl.Items.Add(starItem);
                                                    ctl.SelectedValue = starText;
                                                }
                                            }
                                            else if (control is HtmlInputHidden)
                                            {
                                                HtmlInputHidden ctl = control as HtmlInputHidden;
                                                if (isProtect)
                                                {
                                                    ctl.Value = GetStarText(nowText);
                                                }
                                            }
                                            else if (control is HyperLink)
                                            {
                                                HyperLink ctl = control as HyperLink;
                                                if (isProtect)
                                                {
                                                    ctl.NavigateUrl = GetStarText(nowText);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 初始化控件的colName
        /// </summary>
        /// <param name="controls"></param>
        public void InitFiledTitle(Control controls)
        {
            // Walks the same control types as ControlDataBind and hands each Field-bound control
            // to SetColName; it reads no row data, so it can run before or without a load.
            string fieldname = string.Empty;
            foreach (Control control in controls.Controls)
            {
                if (control is RadioButtonList)
                {
                    RadioButtonList ctl = control as RadioButtonList;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is Label)
                {
                    Label ctl = control as Label;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is LightObjectSelector)
                {
                    LightObjectSelector ctl = control as LightObjectSelector;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is TextBox)
                {
                    TextBox ctl = control as TextBox;
                    fieldname = (control as TextBox).Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is HtmlInputText)
                {
                    HtmlInputText ctl = control as HtmlInputText;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is CheckBox)
                {
                    CheckBox ctl = control as CheckBox;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is DropDownList)
                {
                    DropDownList ctl = control as DropDownList;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is HtmlInputHidden)
                {
                    HtmlInputHidden ctl = control as HtmlInputHidden;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is HyperLink)
                {
                    HyperLink ctl = control as HyperLink;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname != null)
                    {
                        SetColName(fieldname, ctl);
                    }
                }
                else if (control is Panel || control is HtmlContainerControl)
                {
                    // Recurses into panels and HTML containers the same way the binding walk does.
                    InitFiledTitle(control);
                }
                else if (control is UpdatePanel)
                {
                    UpdatePanel ctl = control as UpdatePanel;
                    InitFiledTitle(ctl.ContentTemplateContainer);
                }

            }
        }
        /// <summary>
        /// 获取防窥视字符
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string GetStarText(String val)
        {
            // Returns one mask character per input character, so abcd becomes four mask
            // characters; null or empty input yields an empty string.
            if (!string.IsNullOrEmpty(val))
            {
                return new String('☀', val.Length);
            }
            return string.Empty;
        }

        /// <summary>
        /// 设置列名称和控件的colName属性
        /// </summary>
        /// <param name="field"></param>
        /// <param name="control"></param>
        private void SetColName(string field, WebControl control)
        {
            // Does nothing without Dict or without a matching protected column; otherwise the
            // attribute carries the column name and its permission level, e.g. Name Amount with
            // PermissionLevel 2 gives Amount（M2）.
            if (Dict != null)
            {
                Belbeto.Portal.BDM.Column nowCol = Dict.Columns.Find(p =>
                {
                    return string.Compare(p.Code, field, true) == 0;
                });
                if (nowCol != null)
                {
                    if (nowCol.AccessLevel.HasValue)
                    {

                        if (nowCol.AccessLevel.Value == AccessLevel.Denied.GetHashCode())
                        {
                            if (nowCol.PermissionLevel.HasValue)
                            {
                                if (nowCol.PermissionLevel.Value > 0)
                                {
                                    // A nullable int with a value formats as just that number
                                    // here.
                                    String colName = String.Format("{0}（M{1}）", nowCol.Name, nowCol.PermissionLevel);
                                    control.Attributes.Add("colName", colName);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 设置列名称和控件的colName属性
        /// </summary>
        /// <param name="field"></param>
        /// <param name="control"></param>
        private void SetColName(string field, HtmlControl control)
        {
            // Same rule as the WebControl overload; two overloads exist because WebControl and
            // HtmlControl do not share a base type that exposes Attributes.
            if (Dict != null)
            {
                Belbeto.Portal.BDM.Column nowCol = Dict.Columns.Find(p =>
                {
                    return string.Compare(p.Code, field, true) == 0;
                });
                if (nowCol != null)
                {
                    if (nowCol.AccessLevel.HasValue)
                    {

                        if (nowCol.AccessLevel.Value == AccessLevel.Denied.GetHashCode())
                        {
                            if (nowCol.PermissionLevel.HasValue)
                            {
                                if (nowCol.PermissionLevel.Value > 0)
                                {
                                    String colName = String.Format("{0}（M{1}）", nowCol.Name, nowCol.PermissionLevel);
                                    control.Attributes.Add("colName", colName);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 将控件内容回填至DataRow中
        /// </summary>
        /// <param name="row"></param>
        /// <param name="control"></param>
        public virtual void ControlSaveData(DataRow row, Control control)
        {
            // Stamps creation and flag columns first, then copies visible, enabled, Field-bound
            // controls into row, then stamps last-modify columns; each step writes only columns
            // that exist in row's table.
            Dictionary<string, string> fields = GetFields(row);
            // Create mode sets the creator columns from KPMSUser and the current time, and sets
            // Flag to 5 for temporary data and 0 otherwise.
            if (ActionType == AccessLevel.Create)
            {
                if (fields.ContainsKey("createdate"))
                {
                    row["CreateDate"] = DateTime.Now;
                }
                if (fields.ContainsKey("createuserid"))
                {
                    row["CreateUserID"] = KPMSUser.UserId;
                }
                if (fields.ContainsKey("createusername"))
                {
                    row["CreateUserName"] = KPMSUser.UserName;
                }

                if (fields.ContainsKey(FIELD_FLAG_NAME))
                {
                    if (IsTempData)
                    {
                        row["Flag"] = 5;
                    }
                    else
                    {
                        row["Flag"] = 0;
                    }
                }
            }

            // In modify mode temporary data gets flag 5, and a row flagged 5 that is now saved as
            // non-temporary goes back to 0; any other existing flag is left as it is.
            if (ActionType == AccessLevel.Modify)
            {
                if (fields.ContainsKey(FIELD_FLAG_NAME))
                {
                    if (IsTempData)
                    {
                        row["Flag"] = 5;
                    }
                    else if (Convert.ToString(row["Flag"]) == Convert.ToString(5))
                    {
                        row["Flag"] = 0;
                    }
                }
            }

            // Only direct children are visited here; hidden, literal and disabled controls are
            // skipped, so their columns keep whatever the row already held.
            foreach (Control cl in control.Controls)
            {
                if (!cl.Visible)
                {
                    continue;
                }
                if (cl is LiteralControl)
                {
                    continue;
                }
                if (cl is WebControl)
                {
                    if (!(cl as WebControl).Enabled)
                    {
                        continue;
                    }
                }
                else if (cl is HtmlControl)
                {
                    if ((cl as HtmlControl).Disabled)
                    {
                        continue;
                    }
                }
                // DBNull is the default, so an empty or unselected control clears its column
                // unless its branch sets something else.
                object val = DBNull.Value; // 要保存的字段值
                string fieldname = string.Empty;
                string tableName = string.Empty;
                string curTableName = row.Table.TableName;
                if (cl is RadioButtonList)
                {
                    RadioButtonList ctl = cl as RadioButtonList;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }

                    // A required control carries a Req attribute; when IsDirtyData is false an
                    // empty value throws NoNullAllowedException with the field name, which
                    // SaveData wraps in its own exception.
                    if (-1 != ctl.SelectedIndex)
                    {
                        val = ctl.SelectedItem.Value;
                    }
                    else if (!IsDirtyData && ctl.Attributes["Req"] != null)
                    {
                        throw new NoNullAllowedException(fieldname);
                    }
                }
                else if (cl is Label)
                {
                    Label ctl = cl as Label;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Unlike the other text controls, a Label writes its text even when empty, so
                    // an empty label stores an empty string rather than DBNull.
                    val = ctl.Text;
                    if (ctl.Text == string.Empty)
                    {
                        if (!IsDirtyData && ctl.Attributes["Req"] != null)
                        {
                            throw new NoNullAllowedException(fieldname);
                        }
                    }
                    else
                    {
                        val = ctl.Text;
                    }

                }
                else if (cl is LightObjectSelector)
                {
                    LightObjectSelector ctl = cl as LightObjectSelector;

                    //将控件的数据指定回XML数据模型对象
                    string xmlField = ctl.XmlField;
                    string xmlTableName = ctl.XmlTableName;
                    // The selector's XML column is written before the Field check whenever its
                    // table matches and the column exists: the result XML, or DBNull when that is
                    // empty.
                    if(xmlField != null)
                    {
                        if (string.Compare(curTableName, xmlTableName, true) == 0)
                        {
                            if (fields.ContainsKey(xmlField.ToLower()))
                            {
                                if (!string.IsNullOrEmpty(ctl.ResultXml))
                                {
                                    row[xmlField] = ctl.ResultXml;
                                }
                                else
                                {
                                    row[xmlField] = DBNull.Value;
                                }
                            }
                        }
                    }

                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Trailing whitespace is trimmed before the empty test, so a value of only
                    // spaces counts as empty.
                    string valCtl = ctl.Value.TrimEnd();
                    if (valCtl == string.Empty)
                    {
                        if (!IsDirtyData && ctl.Attributes["Req"] != null)
                        {
                            throw new NoNullAllowedException(fieldname);
                        }
                    }
                    else
                    {
                        val = valCtl;
                    }
                }
                else if (cl is TextBox)
                {
                    TextBox ctl = cl as TextBox;
                    fieldname = (cl as TextBox).Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    string valCtl = ctl.Text.TrimEnd();
                    if (valCtl == string.Empty)
                    {
                        if (!IsDirtyData && ctl.Attributes["Req"] != null)
                        {
                            throw new NoNullAllowedException(fieldname);
                        }
                    }
                    else
                    {
                        val = valCtl;
                    }
                }
                else if (cl is HtmlInputText)
                {
                    HtmlInputText ctl = (cl as HtmlInputText);
                    fieldname = ((cl as HtmlInputText)).Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    string valCtl = (cl as HtmlInputText).Value.TrimEnd();
                    // Values longer than the input's MaxLength are cut, e.g. MaxLength 5 turns
                    // abcdefg into abcde; a MaxLength of 0 or less means no cut.
                    if (ctl.MaxLength > 0 && valCtl.Length > 0 && valCtl.Length > ctl.MaxLength)
                    {
                        valCtl = valCtl.Substring(0, ctl.MaxLength);
                    }
                    if (valCtl == string.Empty)
                    {
                        if (!IsDirtyData && ctl.Attributes["Req"] != null)
                        {
                            throw new NoNullAllowedException(fieldname);
                        }
                    }
                    else
                    {
                        val = valCtl;
                    }
                }
                else if (cl is HtmlTextArea)
                {
                    HtmlTextArea ctl = (cl as HtmlTextArea);
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // The textarea limit comes from a MaxLength attribute; a missing or
                    // non-numeric value makes int.Parse throw, the catch leaves maxLen at 0, and
                    // no truncation happens.
                    string maxLength = ctl.Attributes["MaxLength"];
                    int maxLen = 0;
                    try
                    {
                        maxLen = int.Parse(maxLength);
                    }
                    catch { }
                    string valCtl = (cl as HtmlTextArea).Value.TrimEnd();
                    if (maxLen > 0 && valCtl.Length > 0 && valCtl.Length > maxLen)
                    {
                        valCtl = valCtl.Substring(0, maxLen);
                    }
                    if (valCtl == string.Empty)
                    {
                        if (!IsDirtyData && ctl.Attributes["Req"] != null)
                        {
                            throw new NoNullAllowedException(fieldname);
                        }
                    }
                    else
                    {
                        val = valCtl;
                    }
                }
                else if (cl is CheckBox)
                {
                    CheckBox ctl = cl as CheckBox;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Stored as a byte, 1 for checked and 0 otherwise, so a check box never writes
                    // DBNull and has no Req check.
                    if (ctl.Checked)
                    {
                        val = (byte)1;
                    }
                    else
                    {
                        val = (byte)0;
                    }
                }
                else if (cl is DropDownList)
                {

                    DropDownList ctl = cl as DropDownList;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // An empty SelectedValue, which is also what a list with no selection returns,
                    // counts as empty for the Req check.
                    if (ctl.SelectedValue == string.Empty)
                    {
                        if (!IsDirtyData && ctl.Attributes["Req"] != null)
                        {
                            throw new NoNullAllowedException(fieldname);
                        }
                    }
                    else
                    {
                        // SelectedItem exists whenever SelectedValue is non-empty, so this reads
                        // the same value through the item.
                        val = ctl.SelectedItem.Value;
                    }
                }
                else if (cl is HtmlInputHidden)
                {
                    HtmlInputHidden ctl = cl as HtmlInputHidden;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;

                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Hidden values are not trimmed, unlike text inputs.
                    if (ctl.Value == string.Empty)
                    {
                        if (!IsDirtyData && ctl.Attributes["Req"] != null)
                        {
                            throw new NoNullAllowedException(fieldname);
                        }
                    }
                    else
                    {
                        val = ctl.Value;
                    }
                }
                else if (cl is HyperLink)
                {
                    HyperLink ctl = cl as HyperLink;
                    fieldname = ctl.Attributes["Field"];
                    if (fieldname == null)
                        continue;
                    tableName = ctl.Attributes["TableName"];
                    if (BusinessObjectData.Count > 1)
                    {
                        if (string.Compare(curTableName, tableName, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Hyperlinks save NavigateUrl unchanged with no Req check, so an empty URL
                    // writes an empty string.
                    val = ctl.NavigateUrl;
                }
                else if (cl is Panel || cl is HtmlContainerControl)
                {
                    // Container branches leave fieldname empty, so the write below is skipped for
                    // the container itself.
                    ControlSaveData(row, cl);
                }
                else if (cl is UpdatePanel)
                {
                    UpdatePanel ctl = cl as UpdatePanel;
                    ControlSaveData(row, ctl.ContentTemplateContainer);
                }

                // Only columns present in row's table are written; fields maps lower-cased names,
                // so Field attributes match columns in any casing.
                if (fields.ContainsKey(fieldname.ToLower()))
                {
                    row[fieldname] = val;
                }
            }

            // Last-modify columns are stamped only when the row is new or has been marked modified
            // by the writes above.
            if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
            {
                if (fields.ContainsKey("lastmodifyusername"))
                {
                    row["LastModifyUserName"] = KPMSUser.UserName;
                }
                if (fields.ContainsKey("lastmodifyuserid"))
                {
                    row["LastModifyUserID"] = KPMSUser.UserId;
                }
                if (fields.ContainsKey("lastmodifydate"))
                {
                    row["LastModifyDate"] = DateTime.Now;
                }
            }



        }

        #endregion

        #region IBusinessObject 成员
        /// <summary>
        /// Signature shared by SavingData, LoadingData and DataLoaded: the table key from
        /// BusinessObjectData and the row being saved or bound.
        /// </summary>
        public delegate void DataActionHandler(string tableName, DataRow row);
        /// <summary>
        /// Passed to every PortalDB write in this class, so save, delete, disable and enable can
        /// join a caller's transaction.
        /// </summary>
        public DbTransaction GlobalTransaction { get; set; }
        public virtual void Notify(object o)
        {

        }

        /// <summary>
        /// 保存业务对象数据
        /// </summary>
        /// <param name="sourceControl"></param>
        public virtual void SaveData(Control sourceControl)
        {
            // All tables load into one DataSet and go out in a single UpdateDataSet call at the
            // end, so the rows of every table are prepared before any is sent.
            if (BusinessObjectData != null)
            {
                using (DataSet ds = new DataSet())
                {
                    DataRow row = null;
                    List<string> tableNames = new List<string>(BusinessObjectData.Count);
                    try
                    {
                        foreach (KeyValuePair<string, string> kvp in BusinessObjectData)
                        {
                            string tableName = kvp.Key;
                            if (string.IsNullOrEmpty(tableName))
                            {
                                // A blank key cannot name a DataSet table, so it stops the save at
                                // that entry.
                                throw (new Exception("TableName值为空!"));
                            }
                            tableNames.Add(tableName);
                            PortalDB.LoadScopeDataSet(CommandType.Text, kvp.Value, ds, new string[] { tableName });
                            // An existing record updates its first row; no row means a new one is
                            // added, which ControlSaveData's audit step then sees as Added.
                            if (ds.Tables[tableName].Rows.Count > 0)
                            {
                                row = ds.Tables[tableName].Rows[0];
                            }
                            else
                            {
                                row = ds.Tables[tableName].NewRow();
                                ds.Tables[tableName].Rows.Add(row);
                            }
                            // SavingData runs before the controls are copied, so a handler can
                            // preset columns such as keys, but a column also bound to a control is
                            // then overwritten by the control's value.
                            if (SavingData != null)
                            {
                                SavingData(tableName, row);
                            }
                            ControlSaveData(row, sourceControl);
                        }
                        // Table names are passed twice, once for each array parameter of
                        // UpdateDataSet, all under GlobalTransaction.
                        PortalDB.UpdateDataSet(ds, tableNames.ToArray(), tableNames.ToArray(), GlobalTransaction);
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including a NoNullAllowedException from a required field,
                        // reaches callers as the inner exception of this wrapper.
                        throw (new Exception("保存数据出现错误。", ex));
                    }
                }
            }
        }

        public virtual void TransactionEnd(object o)
        {

        }

        /// <summary>
        /// Saves from the page itself, so every Field-bound control on the page is a candidate.
        /// </summary>
        public virtual void SaveData()
        {
            SaveData(this);
        }

        public virtual void DataSaved()
        {

        }
        /// <summary>
        /// 删除业务对象数据-后续兼容原程序
        /// </summary>
        public override void DeleteData()
        {
            // The parameterless overload performs a logical delete.
            DeleteData(true);
        }

        /// <summary>
        /// 删除业务对象数据
        /// </summary>
        /// <param name="isLogicDelete">true--逻辑删除,false--物理删除</param>
        public virtual void DeleteData(bool isLogicDelete)
        {
            if (isLogicDelete)
            {
                // Logical delete sets FLAG to LogicFlag.Deleted using the WHERE clause cut from
                // each table's SELECT; e.g. select * from T where ID='a1' becomes UPDATE T SET
                // FLAG=n WHERE ID='A1' with n the Deleted value, since the whole script is
                // upper-cased first.
                string sql = "UPDATE {0} SET FLAG={1} {2}";

                foreach (KeyValuePair<string, string> kvp in BusinessObjectData)
                {
                    string tableName = kvp.Key.ToUpper();
                    string script = kvp.Value.ToUpper();
                    // IndexOf returns -1 when the script has no WHERE, and Substring(-1) then
                    // throws ArgumentOutOfRangeException, so each script needs a WHERE clause.
                    string wheresql = script.Substring(script.IndexOf("WHERE"));
                    string execsql = string.Format(sql, tableName, (int)LogicFlag.Deleted, wheresql);
                    // Runs once per table inside GlobalTransaction, so a multi-table record is
                    // flagged in every table.
                    PortalDB.ExecuteNonQuery(GlobalTransaction, CommandType.Text, execsql);
                }

            }
            else
            {
                // Physical delete builds DELETE FROM with the same extracted, upper-cased WHERE
                // clause.
                string sql = "DELETE FROM {0} {1}";
                foreach (KeyValuePair<string, string> kvp in BusinessObjectData)
                {
                    string tableName = kvp.Key.ToUpper();
                    string script = kvp.Value.ToUpper();
                    string wheresql = script.Substring(script.IndexOf("WHERE"));
                    string execsql = string.Format(sql, tableName, wheresql);
                    PortalDB.ExecuteNonQuery(GlobalTransaction, CommandType.Text, execsql);
                }

            }
        }

        public virtual void RollbackData()
        {

        }

        public virtual void InitBusinessObjectData()
        {

        }

        /// <summary>
        /// 从数据库中加载数据
        /// </summary>
        /// <param name="aimControl"></param>
        public virtual void LoadData(Control aimControl)
        {
            // Each table's query loads into a shared DataSet; only the first row is bound, and a
            // table with no rows binds nothing and raises no events.
            if (BusinessObjectData != null)
            {
                using (DataSet ds = new DataSet())
                {
                    foreach (KeyValuePair<string, string> kvp in BusinessObjectData)
                    {
                        string tableName = kvp.Key;
                        string script = kvp.Value;
                        PortalDB.LoadScopeDataSet(CommandType.Text, kvp.Value, ds, new string[] { tableName });
                        if (ds.Tables[tableName].Rows.Count > 0)
                        {
                            DataRow row = ds.Tables[tableName].Rows[0];
                            // LoadingData fires before binding and DataLoaded after, each once per
                            // table that returned a row.
                            if(LoadingData!=null)
                            {
                                LoadingData(tableName,row);
                            }
                            ControlDataBind(row,aimControl);
                            if (DataLoaded != null)
                            {
                                DataLoaded(tableName, row);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 从数据库中加载当前页面的数据
        /// </summary>
        public override void LoadData()
        {
            // Binds into the whole page, so every Field-bound control on it is a target.
            LoadData(this);
        }

        public virtual void BeforeLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 用于附件上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void UploadFile(object sender, EventArgs e)
        {
        }

        public virtual void PrintData(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disable and Enable touch only the table Dict names, not every table in
        /// BusinessObjectData.
        /// </summary>
        public virtual void Disable()
        {
            if (Dict != null)
            {
                // Table and primary-key column come from Dict and BusinessObjectId selects the
                // row; single quotes in the id are doubled so it stays inside the quoted SQL
                // literal.
                string sql = string.Format("UPDATE {0} SET {1}= {2} WHERE {3}='{4}'"
                , Dict.DictCode, FIELD_FLAG_NAME, (int)LogicFlag.Disabled, Dict.GetPKCode(), BusinessObjectId.Replace("'", "''"));
                PortalDB.ExecuteNonQuery(this.GlobalTransaction, CommandType.Text, sql);
            }
        }

        public virtual void Enable()
        {
            if (Dict != null)
            {
                // Same statement as Disable with LogicFlag.Activated as the new flag value.
                string sql = string.Format("UPDATE {0} SET {1}= {2} WHERE {3}='{4}'"
                , Dict.DictCode, FIELD_FLAG_NAME, (int)LogicFlag.Activated, Dict.GetPKCode(), BusinessObjectId.Replace("'", "''"));
                PortalDB.ExecuteNonQuery(this.GlobalTransaction, CommandType.Text, sql);
            }
        }
        #endregion

        /// <summary>
        /// 注册脚本
        /// </summary>
        protected override void RegisterScript()
        {
            base.RegisterScript();
            string jsonCtx = string.Empty;
            // Publishes the current action number and business id to client script as a global
            // $bizCtx object.
            jsonCtx = Newtonsoft.Json.JsonConvert.SerializeObject(new JSONBizContext
            {
                action = (int)this.ActionType,
                bizId = this.BusinessObjectId
            }, new Newtonsoft.Json.JsonSerializerSettings { StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling.EscapeHtml });
            // The EscapeHtml setting above writes HTML-special characters in the id, such as < and
            // >, as unicode escapes inside this inline script block.
            this.ClientScript.RegisterClientScriptBlock(typeof(Page), "JSONBizCtx", "<script>var $bizCtx=" + jsonCtx + ";</script>", false);
        }
    }
}
