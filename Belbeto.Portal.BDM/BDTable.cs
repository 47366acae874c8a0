/*
 * Describes one table in a data set: its name, code, alias and columns. Two tables count as equal
 * when their codes match with case ignored, and GetTableCode gives the name used in SQL.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 数据集表
    /// </summary>
    public class BDTable
      : IEquatable<BDTable>
    {
        /// <summary>
        /// 表名称
        /// </summary>
        private string name;
        /// <summary>
        /// 表代码
        /// </summary>
        private string code;
        /// <summary>
        /// 表别名
        /// </summary>
        private string aliasCode;

        /// <summary>
        /// 字段集合
        /// </summary>
        private List<Column> columns;

        public BDTable()
        {
            Columns = new List<Column>();
        }

        /// <summary>
        /// 表名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 表代码
        /// </summary>
        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// 表别名
        /// </summary>
        public string AliasCode
        {
            get { return aliasCode; }
            set { aliasCode = value; }
        }

        /// <summary>
        /// 字段集合
        /// </summary>
        public List<Column> Columns
        {
            get { return columns; }
            set { columns = value; }
        }


        /// <summary>
        /// 获取表实际SQL编码
        /// </summary>
        /// <returns></returns>
        public string GetTableCode()
        {
            // The SQL name is the part after the last dot: "dbo.Orders" gives "Orders", and a code
            // without a dot is returned whole.
            var sqlCode = Code.Split(".".ToCharArray());
            return sqlCode[sqlCode.Length - 1];
        }

        public bool Equals(BDTable other)
        {
            // Only Code decides equality, compared with case ignored; Name, AliasCode and Columns
            // play no part.
            return string.Compare(Code, other.Code, true) == 0;
        }
    }
}
