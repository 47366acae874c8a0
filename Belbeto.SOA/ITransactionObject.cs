using System.Data.Common;

namespace Belbeto.SOA
{
    /// <summary>
    /// 事务接口
    /// </summary>
    public interface ITransactionObject
    {
        /// <summary>
        /// 保存
        /// </summary>
        void SaveData();
        /// <summary>
        /// 删除
        /// </summary>
        void DeleteData();
        /// <summary>
        /// Undoes work from SaveData or DeleteData; GlobalTransaction lets several objects share
        /// one database transaction.
        /// </summary>
        void RollbackData();
        /// <summary>
        /// 通知
        /// </summary>
        void Notify(object o);
        /// <summary>
        /// 设置或返回当前业务对象编号
        /// </summary>
        string BusinessObjectId { get; set; }

        /// <summary>
        /// 事务结束
        /// </summary>
        void TransactionEnd(object o);
        /// <summary>
        /// 设置或返回全局事务
        /// </summary>
        DbTransaction GlobalTransaction { get; set; }
    }
}
