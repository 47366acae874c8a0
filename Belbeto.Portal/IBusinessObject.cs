/*
 * Combines the transaction and object-security contracts with page hooks: event-style handlers for
 * before-load, upload and print, a data loading step, and a string-to-string dictionary with its
 * own initialization method.
 */
using System.Collections.Generic;
using Belbeto.Portal.ACL;
using Belbeto.SOA;

namespace Belbeto.Portal
{
    public interface IBusinessObject : ITransactionObject, IObjectSecurity
    {
        string BusinessObjectName { set; get; }

        /// <summary>
        /// Uses the standard sender and EventArgs signature, as do UploadFile and PrintData, so
        /// each can be attached to an event.
        /// </summary>
        void BeforeLoad(object sender, System.EventArgs e);

        void LoadData();

        void UploadFile(object sender, System.EventArgs e);
        /// <summary>
        /// 打印数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PrintData(object sender, System.EventArgs e);
        /// <summary>
        /// 表单加载动态拼接JSON传输到前台目的是为了REST请求
        /// </summary>
        Dictionary<string, string> BusinessObjectData { get; set; }
        /// <summary>
        /// 初始化业务对象数据比如ID...
        /// </summary>
        void InitBusinessObjectData();
    }
}
